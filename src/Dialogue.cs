/*
 * Stores every line the hedgehog companion can say, as fixed string arrays grouped by situation,
 * and offers one helper that draws a random line from whatever list it is given. Nothing here
 * decides when a group is used: Pick takes the group as an argument along with a caller-owned
 * Random, so the method and the arrays share no state beyond the arrays themselves. The static
 * field initializers create all the arrays before any field of the class is first read, so no
 * setup call has to come before Pick. A few groups hold {0} format slots and need formatting
 * before display, or the braces show as written.
 */
using System;
using System.Collections.Generic;

namespace JaldeVik;

/// <summary>
/// Being static, the class cannot be instantiated or inherited, and every member is reached as
/// Dialogue.Name. Each field is static readonly, which fixes only which array the field refers to.
/// The elements stay writable, so an assignment such as Dialogue.Generic[0] = "..." changes what
/// every later Pick on that array can return.
/// </summary>
public static class Dialogue
{
    /// <summary>
    /// Returns one element of lines, chosen uniformly: random.Next(lines.Count) yields an index
    /// from 0 to Count − 1, which then indexes the list. For a twelve-line array, Next(12) gives 0
    /// to 11, and a result of 7 returns the eighth line. No record of earlier picks is kept, so the
    /// same line can come up twice in a row. With an empty list, Next(0) returns 0 and the indexer
    /// then throws. A null random or lines throws before any pick. System.Random is not
    /// thread-safe, so one instance should not serve several threads at once.
    /// </summary>
    public static string Pick(Random random, IReadOnlyList<string> lines) => lines[random.Next(lines.Count)];

    /// <summary>
    /// Twenty-four all-purpose encouragements tied to no topic, so none depends on what the user is
    /// doing. With Next(24), a given line comes back on about one Pick in twenty-four.
    /// </summary>
    public static readonly string[] Generic = {
        "I'm happy to be your little desk buddy.",
        "You're doing great. Tiny paws promise.",
        "I like spending my day with you.",
        "Whatever you're making, I'm already a fan.",
        "You have excellent ideas. I checked twice.",
        "This looks important. I brought moral support.",
        "I believe in you with my whole tiny body.",
        "Your focus is very impressive from down here.",
        "A small reminder: you're doing better than you think.",
        "I hope you know how capable you are.",
        "You make hard things look surprisingly possible.",
        "Your desk has excellent human energy today.",
        "I would give that effort eleven snuffles out of ten.",
        "Keep going. I'll guard the bottom of the screen.",
        "That was clever. I saw it.",
        "You're my favorite person to quietly cheer for.",
        "No rush. Good work is still good when it takes time.",
        "You and this project make a fine team.",
        "Tiny paws are crossed for you.",
        "I am officially impressed and unofficially very cozy.",
        "You have this. Also, I have a nose.",
        "Today seems better with you in it.",
        "Excellent clicking. Very decisive.",
        "You keep creating things that did not exist before. That's amazing."
    };

    /// <summary>
    /// Fifteen remarks about movement keys, several naming WASD or forward/left/back/right. They
    /// read naturally only when key movement is the subject. With fifteen entries, Pick calls
    /// Next(15) and gets 0 to 14.
    /// </summary>
    public static readonly string[] Gaming = {
        "Those movement keys are busy. Where are we exploring?",
        "I see the WASD paws are doing important travel work.",
        "You keep moving; I will guard this corner of the adventure.",
        "That looks like game movement, not paperwork. Excellent choice.",
        "Your character has places to be and very determined feet.",
        "I hope the next checkpoint has snacks.",
        "Forward, left, back, right—your keyboard is mapping a whole world.",
        "You handle the movement; I will provide tiny quest support.",
        "That was some serious adventuring on the movement keys.",
        "A gaming expedition is underway. I can tell by the traveling fingers.",
        "Keep an eye out for secret passages. I am professionally curious.",
        "Your in-game footsteps sound very focused from down here.",
        "If there is treasure ahead, I officially helped find it.",
        "You are steering through that world like you know every trail.",
        "Movement-key activity detected. Tiny co-pilot ready."
    };

    /// <summary>
    /// Fifteen lines of praise for arithmetic work. Because this field is named Math, the bare name
    /// Math inside Dialogue resolves to this string array rather than System.Math. Any numeric
    /// helper added to this class must write System.Math.Max and the like, or it will not compile.
    /// </summary>
    public static readonly string[] Math = {
        "You're so good at math!",
        "Those numbers picked the right human.",
        "That equation looks less scary when you look at it.",
        "I counted your good ideas. There were too many.",
        "Numbers are behaving because you're watching.",
        "You found the pattern! My quills felt it.",
        "Carry the one. I'll carry the snacks.",
        "That answer has a very confident shape.",
        "I cannot count past four paws, so this is extremely impressive.",
        "You make fractions look almost friendly.",
        "The calculator wishes it had your instincts.",
        "A plus work. That is also a math joke.",
        "Your logic is delightfully tidy.",
        "I checked the arithmetic with my nose. Perfect.",
        "Every problem is getting a little more solved."
    };

    /// <summary>
    /// Fifteen general programming remarks about bugs, builds, functions and the compiler.
    /// CodeWindow further down is separate: its lines are worded as if sitting on top of a code
    /// window.
    /// </summary>
    public static readonly string[] Code = {
        "Look at you making things!",
        "Your tiny coding assistant believes in you.",
        "That bug should be nervous.",
        "Your code has excellent structural integrity. I inspected it.",
        "One more function, one more victory.",
        "You speak fluent computer. I speak fluent snuffle.",
        "That solution is cleaner than my little paws.",
        "The compiler and I are both paying attention.",
        "You turned an idea into instructions. Wizard behavior.",
        "I approve this variable. It has character.",
        "Your debugging face is very determined.",
        "If it builds, we celebrate. If it doesn't, we investigate with snacks.",
        "That logic clicked into place beautifully.",
        "You are teaching electricity to do useful things.",
        "I found no bugs under this window. Carry on."
    };

    /// <summary>
    /// Twelve lines about words, sentences and pages. WritingWindow holds the matching lines spoken
    /// from a perch on the window itself.
    /// </summary>
    public static readonly string[] Writing = {
        "Your words are going places!",
        "One little sentence at a time. You've got this.",
        "That phrase has a lovely rhythm.",
        "You made the blank page blink first.",
        "Your ideas sound good in sentences.",
        "That paragraph is really finding its feet.",
        "I would read the next page.",
        "Excellent word. Very round. Very dependable.",
        "You're giving the idea somewhere to live.",
        "The cursor can wait. You're thinking.",
        "That edit made everything clearer.",
        "Your voice comes through beautifully."
    };

    /// <summary>
    /// Twelve lines about colour, shapes and composition, the general counterpart to the
    /// ledge-based PaintWindow lines.
    /// </summary>
    public static readonly string[] Art = {
        "You make such lovely things!",
        "A masterpiece? I brought my best snout.",
        "That color is doing wonderful work.",
        "You have a very good eye. I have two tiny ones.",
        "The little details make it feel alive.",
        "I like where this is going.",
        "That shape has personality.",
        "You made the screen more beautiful.",
        "Your imagination leaves excellent footprints.",
        "I would hang that over my bed.",
        "That composition deserves a proud little nod.",
        "Every mark is making the idea clearer."
    };

    /// <summary>
    /// Twelve reactions to being lifted, all worded as in-the-air remarks. Landing holds the lines
    /// for being set down, so the two pools pair up around a single lift.
    /// </summary>
    public static readonly string[] Pickup = {
        "Air Hazel!",
        "A lift! Where are we going?",
        "I have been gently acquired.",
        "Up we go!",
        "Please support the tiny cargo.",
        "Oh! A scenic flight.",
        "My paws have left the premises.",
        "I trust your excellent hands.",
        "Portable hedgehog reporting for duty.",
        "The floor is suddenly very far away.",
        "Tiny passenger secured!",
        "Where shall we relocate these paws?"
    };

    /// <summary>
    /// Twelve touchdown lines, each about an ordinary landing. Hard tumbles have their own pool,
    /// BigFall, whose lines ask for comfort instead.
    /// </summary>
    public static readonly string[] Landing = {
        "Soft paws. Perfect landing.",
        "Nailed it. All four paws.",
        "Ground located successfully.",
        "A graceful arrival, mostly.",
        "The floor and I are reunited.",
        "Tiny impact. Huge dignity.",
        "Good landing, team.",
        "I meant to do that little bounce.",
        "Surface confirmed. Paws deployed.",
        "A neat little touchdown!",
        "Back on something solid.",
        "Ten out of ten landing snuffles."
    };

    /// <summary>
    /// Twelve lines phrased as a first hello through petting ("You remembered me!", "A perfect
    /// little hello"). PetAgain's lines, by contrast, all assume an earlier pet ("More cuddles?",
    /// "Again?").
    /// </summary>
    public static readonly string[] PetFirst = {
        "Your hands are my favorite place.",
        "Oh, that's exactly the spot.",
        "A perfect little hello.",
        "I feel very loved right now.",
        "My quills say yes, gently.",
        "You remembered me!",
        "That goes directly into my heart.",
        "Best human hands. Official ruling.",
        "One cuddle added to today's treasures.",
        "My tiny heart noticed that.",
        "Hello through the universal language of pets.",
        "That made the whole desktop warmer."
    };

    /// <summary>
    /// Twelve repeat-affection lines, each presuming a pet just happened. Choosing between this
    /// pool and PetFirst decides whether the wording reads as a greeting or a follow-up.
    /// </summary>
    public static readonly string[] PetAgain = {
        "More cuddles? Best day ever.",
        "I can fit one more pet into my schedule.",
        "Again? I accept this excellent proposal.",
        "Maximum cozy achieved.",
        "My tiny heart is doing a happy wiggle.",
        "I could get used to this.",
        "Premium head pats!",
        "You are very good at hedgehog friendship.",
        "Repeat affection approved.",
        "There is always room for another gentle pet.",
        "My happy meter agrees with this plan.",
        "A bonus cuddle! Excellent policy."
    };

    /// <summary>
    /// Twelve lines about settling into a bed. They describe lying down, not waking up; BedRested
    /// covers waking.
    /// </summary>
    public static readonly string[] Bed = {
        "This bed understands me.",
        "I am one blanket away from perfection.",
        "Reserved for one sleepy potato.",
        "The cozy level is off the charts.",
        "I shall become a small comma now.",
        "A five-star nest!",
        "Wake me if the snacks organize themselves.",
        "I fit. Therefore I nap.",
        "This is exactly my size and softness.",
        "I have found the coziest coordinate.",
        "Tucking in every tiny paw.",
        "My bed and I have important resting plans."
    };

    /// <summary>
    /// Ten thank-you lines for food, two fewer than most pools here, so Next(10) gives each line a
    /// one-in-ten chance. AlreadyFed holds the refusals for a pet that is full.
    /// </summary>
    public static readonly string[] Snack = {
        "One happy tummy. Thank you for my meal!",
        "Crunch report: outstanding.",
        "A magnificent little feast!",
        "My compliments to the human.",
        "This snack has excellent texture.",
        "I saved you the invisible last bite.",
        "Tiny bowl, enormous joy.",
        "The snack committee approves.",
        "I feel powered by crumbs.",
        "Delicious. I shall remember this for several minutes."
    };

    /// <summary>
    /// Ten thank-you lines for a drink, all about water or sipping. Next(10) returns 0 to 9, and 9
    /// selects the last entry, the one about being ready for adventures.
    /// </summary>
    public static readonly string[] Drink = {
        "That was refreshing. Thank you for the water!",
        "Hydration complete. My little nose approves.",
        "A perfect drink for a thirsty hedgehog.",
        "Thank you! Every tiny sip was lovely.",
        "Fresh water, happy Hazel.",
        "My thirst has officially floated away.",
        "That hit the spot. Tiny refreshed snuffle!",
        "The hydration department reports success.",
        "A very satisfying drink. Thank you!",
        "All refreshed and ready for tiny adventures."
    };

    /// <summary>
    /// Twelve polite refusals, all saying the belly is full and several pointing to tomorrow. They
    /// fit a declined treat rather than a finished meal.
    /// </summary>
    public static readonly string[] AlreadyFed = {
        "My tummy is happy for today. Thank you!",
        "I have eaten like a tiny queen today.",
        "Save that treat for tomorrow, please.",
        "Full belly, grateful heart.",
        "I am currently one hundred percent snack.",
        "Tomorrow's crunch will be worth the wait.",
        "The tummy department reports all full.",
        "I appreciate the offer, but I am pleasantly stuffed.",
        "No emergency crumbs needed right now.",
        "My belly says we planned this perfectly.",
        "That looks lovely for later.",
        "I have reached optimal roundness."
    };

    /// <summary>
    /// Ten past-tense lines for after play with the ball is over. BallChase holds the present-tense
    /// lines for the chase itself.
    /// </summary>
    public static readonly string[] Ball = {
        "That was the best tiny adventure!",
        "Again! I love playing with you.",
        "The ball is fast, but I am rounder.",
        "I chased it with tremendous professionalism.",
        "Playtime accomplished!",
        "I nearly caught my own enthusiasm.",
        "Excellent throw. Excellent pursuit. Excellent us.",
        "That ball knows who the boss is now.",
        "My paws are pleasantly zoomy.",
        "A sporting triumph for hedgehogs everywhere."
    };

    /// <summary>
    /// Twelve lines for being woken by a bell, voiced as curious rather than cross. Jingle's lines
    /// assume the pet was already awake, and WakeEarly holds the grumpy version of an interrupted
    /// nap.
    /// </summary>
    public static readonly string[] JingleWake = {
        "Was that my little bell?",
        "Jingle detected. Nap suspended.",
        "My ears woke up before the rest of me.",
        "A musical summons!",
        "Did the tiny stars ring?",
        "I'm awake! Where is the jingler?",
        "That sound traveled all the way into my dream.",
        "Bell? Bell! Bell.",
        "The dream concert followed me out.",
        "I heard my favorite tiny noise.",
        "Who rang the official wake-up bell?",
        "My ears have voted to investigate."
    };

    /// <summary>
    /// Twelve reactions to a bell heard while awake, all eager rather than drowsy.
    /// </summary>
    public static readonly string[] Jingle = {
        "Jingle jingle! You have my attention.",
        "The sacred bell has spoken.",
        "I heard that with both tiny ears.",
        "A concert just for me!",
        "Shake it again—scientific reasons.",
        "That toy makes my paws curious.",
        "Music! Sort of!",
        "I have arrived for the jingling.",
        "A tiny sound with enormous importance.",
        "My paws request one bell inspection.",
        "That jingle has excellent sparkle.",
        "The bell and I have an appointment."
    };

    /// <summary>
    /// Twelve lines about the fern as a pleasant spot. PlantVisit further down is worded as a
    /// return visit, and FernNibble covers eating the fern.
    /// </summary>
    public static readonly string[] Plant = {
        "A tiny forest, just for us.",
        "I shall inspect every leaf.",
        "This plant has calm thoughts.",
        "A respectable piece of wilderness.",
        "I promise to only sniff it professionally.",
        "It makes the desktop feel like home.",
        "Hello, tall green neighbor.",
        "A perfect place for secret hedgehog meetings.",
        "The fern is having a very green day.",
        "I like our leafy little corner.",
        "One careful botanical snuffle.",
        "This leaf arrangement is deeply cozy."
    };

    /// <summary>
    /// Ten lines for starting to dig with no stated destination. DigToItem holds the versions aimed
    /// at an object, and Emerge has the lines for surfacing.
    /// </summary>
    public static readonly string[] Dig = {
        "Taking the scenic underground route!",
        "The floor has interesting secrets.",
        "Excuse me while I become subterranean.",
        "Time for a very small tunnel.",
        "I heard the dirt calling my name.",
        "Going down! Mind the quills.",
        "This shortcut is approximately underground.",
        "I have important burrowing business.",
        "Meet you on the other side!",
        "Deploying excavation paws."
    };

    /// <summary>
    /// Twelve digging lines aimed at a target object. None has a {0} slot, so unlike
    /// ItemLiftRequest they never name the object.
    /// </summary>
    public static readonly string[] DigToItem = {
        "A tiny shortcut to my things.",
        "Why walk when the floor is available?",
        "Underground delivery route engaged.",
        "I know a tunnel to that.",
        "Coming, beloved object!",
        "This calls for express burrowing.",
        "The direct route appears to be beneath us.",
        "I can tunnel right to it.",
        "One underground item retrieval, please.",
        "My paws know a secret route.",
        "I will meet that treasure from below.",
        "Commencing tiny subterranean delivery."
    };

    /// <summary>
    /// Ten lines for coming up out of a tunnel, the end of the sequence that Dig or DigToItem
    /// opens.
    /// </summary>
    public static readonly string[] Emerge = {
        "Peekaboo!",
        "Found a new bit of floor!",
        "Surface acquired.",
        "I have returned from beneath.",
        "Surprise hedgehog delivery!",
        "The tunnel worked. I am a genius.",
        "Hello again, upper world.",
        "Did you miss this nose?",
        "A dramatic entrance!",
        "Freshly excavated Hazel, at your service."
    };

    /// <summary>
    /// Twenty lines, one of the larger pools, mixing remarks about a window edge with talk of
    /// burrowing toward it. With Next(20), each line turns up about once in twenty picks. The
    /// per-app pools further down, CalculatorWindow through GenericWindow, are separate and hold
    /// twelve lines each.
    /// </summary>
    public static readonly string[] Window = {
        "A tiny expedition!",
        "This window may need a tunnel.",
        "I can see my house from here.",
        "The underground route looks promising.",
        "I am conducting a ledge inspection.",
        "What a fine digital mountain.",
        "The view was worth the burrow.",
        "Explorer Hazel reports for duty.",
        "Oh, where does this lead?",
        "A new route has appeared at nose height.",
        "This edge seems to go all the way up.",
        "I wonder what lives on top of this window.",
        "Burrow route detected.",
        "These little paws were made for digging.",
        "There is definitely something interesting up there.",
        "One careful tunnel at a time.",
        "A subterranean adventure has presented itself.",
        "Let me inspect this curious border.",
        "I found a path beneath the desktop!",
        "This ledge is asking for a tunnel."
    };

    /// <summary>
    /// Ten lines for choosing to nap. ExhaustedNap holds the forced-sleep versions for when energy
    /// is gone.
    /// </summary>
    public static readonly string[] Nap = {
        "You keep going. I'll dream of snacks.",
        "My eyelids have made a compelling argument.",
        "Just a tiny recharge.",
        "I am off to inspect the dream burrows.",
        "Wake me for something jingly.",
        "Time to curl into maximum roundness.",
        "A quick nap for a busy little nose.",
        "I shall be unconscious, but supportive.",
        "Please hold my compliments until I wake.",
        "Entering cozy mode."
    };

    /// <summary>
    /// Twelve privacy requests for a dry bathroom break, whose aftermath uses Mess and Cleanup. The
    /// wet versions are WetPottySoon and WetPotty.
    /// </summary>
    public static readonly string[] Potty = {
        "Um... tiny privacy, please?",
        "Nature is calling very quietly.",
        "One moment. Hedgehog business.",
        "I may have a small situation.",
        "Please avert your eyes with dignity.",
        "A tiny biological intermission.",
        "Excuse me, this is private hedgehog paperwork.",
        "I need one very small bathroom break.",
        "Could you look over there for a moment?",
        "Tummy says it is time for a brief pause.",
        "Official tiny-pet business in progress.",
        "I will be dignified about this if you will."
    };
/// <summary>
/// Twelve warnings, each tied to a recent drink, that a wet break is coming. Several mention the
/// sponge in advance, which pairs them with WetPotty, spoken once the puddle exists, and with
/// MopCleanup, spoken once it is wiped.
/// </summary>
public static readonly string[] WetPottySoon = {
        "That drink went through one very small hedgehog quickly.",
        "Tiny bathroom break incoming. A clean sponge may be useful.",
        "Excuse me... hydrated hedgehog business.",
        "I drank a lot for such little paws.",
        "One private moment, please. This one needs the sponge.",
        "My tiny bladder has submitted an urgent request.",
        "A quick puddle break, then back to adventuring.",
        "Please look away while I handle a very small emergency.",
        "The beverage has reached its next destination.",
        "Hydration consequence approaching. Tiny privacy?",
        "This is why responsible hedgehogs keep a sponge nearby.",
        "I need a quick bathroom pause after that drink."
    };

    /// <summary>
    /// Twelve lines about a puddle already made, worded around a wet spot and the sponge. Mess, by
    /// contrast, asks for the bin.
    /// </summary>
    public static readonly string[] WetPotty = {
        "Um... the little sponge, please.",
        "I left a tiny wet cleanup quest.",
        "Sorry! That puddle needs a quick sponge.",
        "A small splashy chore appeared behind me.",
        "Could the sponge visit this spot when you have a moment?",
        "Hydrated Hazel has created one damp responsibility.",
        "That is a puddle, definitely not a new toy.",
        "Tiny paws would appreciate a dry floor again.",
        "The cleanup department has a small wet assignment.",
        "I made a little bathroom puddle. Sorry, human.",
        "One gentle sponge wipe and our floor will be cozy again.",
        "Please help me make this spot dry and tidy."
    };

    /// <summary>
    /// Twelve lines that blame a spill on the cup moving too fast. The resulting puddle calls for
    /// the same sponge as WetPotty, and MopCleanup's lines speak of a dried floor in general.
    /// </summary>
    public static readonly string[] DrinkSpill = {
        "Oh no! The drink splashed out. Sponge mission!",
        "That cup moved faster than its drink could hold on.",
        "Splash! I think we need the little sponge.",
        "The beverage has escaped onto the desktop.",
        "Oops... that was a very enthusiastic cup toss.",
        "Fast cup, loose drink, tiny puddle.",
        "A spill appeared! The sponge can make it cozy again.",
        "That drink tried to fly and became a puddle instead.",
        "Careful with the zoomy cups—this one spilled.",
        "The floor is hydrated now. Sponge, please?",
        "The cup is empty and the desktop is decidedly damp.",
        "Tiny spill emergency! Deploy the clean sponge."
    };

    /// <summary>
    /// Twelve thank-you lines for drying the floor with the sponge. They are the wet counterpart to
    /// Cleanup, which thanks the user for taking a mess to the bin.
    /// </summary>
    public static readonly string[] MopCleanup = {
        "All dry! Thank you, mighty sponge human.",
        "The little sponge saved our cozy floor.",
        "Clean, dry, and ready for tiny paws again.",
        "That puddle never stood a chance.",
        "Excellent wiping! The desktop sparkles.",
        "Thank you for cleaning up my damp little mistake.",
        "The floor feels cozy again.",
        "Sponge mission complete. Tiny high five!",
        "Dry paws restored. You are wonderful.",
        "The cleanup crew has achieved a spotless victory.",
        "No more splashy spot. Nicely done!",
        "Fresh floor, happy hedgehog, heroic human."
    };

    /// <summary>
    /// Twelve sleepy thank-you lines for being covered with a blanket, all assuming the pet is
    /// settling down to sleep. BlanketPlay and WakeBlanketPlay have the pet dragging the blanket
    /// while awake.
    /// </summary>
    public static readonly string[] BlanketTuck = {
        "Oh... tucked in by my favorite human.",
        "This is exactly the right amount of cozy.",
        "A blanket! My dreams just became softer.",
        "Thank you. I feel warm and very safe.",
        "Maximum tuck achieved. Tiny goodnight.",
        "You remembered my blanket. Sweet dreams to us both.",
        "Warm paws, sleepy nose, happy heart.",
        "This blanket feels like a portable little home.",
        "I am now the coziest hedgehog on the desktop.",
        "A perfect tuck for a very small sleeper.",
        "The blanket is soft, and you are kind.",
        "I shall dream under this excellent patchwork cloud."
    };

    /// <summary>
    /// Twelve lines for carrying a blanket by one corner, describing a drag still in progress.
    /// BlanketDone holds the lines for setting it down.
    /// </summary>
    public static readonly string[] BlanketPlay = {
        "I have the corner! The blanket comes with me.",
        "This soft thing requires a tiny parade.",
        "Blanket relocation service, operated by teeth.",
        "Come along, cozy fabric. We are adventuring.",
        "I am helping with the blanket. Clearly.",
        "One corner in my mouth, four determined little feet.",
        "The blanket looked lonely over there.",
        "I found the official carrying corner.",
        "Soft treasure acquired. Commencing careful drag.",
        "This is how hedgehogs redecorate.",
        "Tiny teeth, enormous interior-design ambitions.",
        "I am taking my cozy for a walk."
    };

    /// <summary>
    /// Twelve lines for finishing a blanket move, worded in the past tense or announcing the
    /// blanket's new spot.
    /// </summary>
    public static readonly string[] BlanketDone = {
        "There. The blanket lives here now.",
        "A successful soft-object expedition.",
        "I moved it all by myself! Mostly.",
        "New blanket location approved by my nose.",
        "That was excellent cozy hauling.",
        "The corner survived my tiny teeth.",
        "Redecorating complete. I feel accomplished.",
        "I brought the cozy over here for safekeeping.",
        "Blanket journey complete. Time for a proud snuffle.",
        "This spot needed something soft.",
        "My work here is adorably finished.",
        "The blanket and I have reached our destination."
    };

    /// <summary>
    /// Twelve variants of BlanketPlay that also announce waking from a nap, so they fit only a drag
    /// that starts right after sleep.
    /// </summary>
    public static readonly string[] WakeBlanketPlay = {
        "Good morning! I am taking my cozy with me.",
        "I woke up, but the blanket is coming too.",
        "This corner was too comfy to leave behind.",
        "Morning blanket parade! I have the leading corner.",
        "I am awake and still emotionally attached to this blanket.",
        "The nap is over. The cozy adventure continues.",
        "Come along, sleepy blanket. We have places to snuffle.",
        "I brought a little piece of bedtime with me.",
        "Awake paws, sleepy heart, blanket firmly acquired.",
        "I refuse to end this excellent cozy feeling just yet.",
        "The blanket and I are going for a post-nap stroll.",
        "One last cuddle with the corner while I explore."
    };

    /// <summary>
    /// Twelve lines for going into the little house. One speaks of "six cozy seconds"; that figure
    /// is plain text, and nothing in this class ties it to any duration.
    /// </summary>
    public static readonly string[] HouseVisit = {
        "A doorway exactly one Hazel wide!",
        "My own little hideaway. I feel very safe here.",
        "House inspection complete: exceptionally snug.",
        "I can hear the desktop from inside my tiny home.",
        "This is a proper burrow with walls and a roof.",
        "I shall peek from the doorway like a mysterious woodland creature.",
        "The little cushion inside remembers my shape.",
        "A quiet house makes my quills feel soft.",
        "I have claimed this excellent nook for six cozy seconds.",
        "Small house, enormous sense of security.",
        "Everything outside can wait while I enjoy my hideaway.",
        "This doorway has passed the nose inspection."
    };

    /// <summary>
    /// Twelve lines for sitting on the floor cushion. They mention its tuft, piping and tassels, so
    /// they describe one particular item's look.
    /// </summary>
    public static readonly string[] CushionVisit = {
        "Oh! A throne for my tiny haunches.",
        "This cushion is delightfully squishable.",
        "I am sitting here with great importance.",
        "The tuft is exactly where a tuft should be.",
        "Soft underneath, proud on top.",
        "I have become queen of the floor cushion.",
        "Please admire my excellent cozy posture.",
        "This little seat understands me.",
        "A cushion makes any desktop corner feel intentional.",
        "I could conduct serious snuffling business from here.",
        "My paws approve of the piping and tassels.",
        "A brief, dignified cushion loaf is required."
    };

    /// <summary>
    /// Twelve lines for meeting the stuffed toy, mentioning its ears and stitched nose.
    /// </summary>
    public static readonly string[] PlushVisit = {
        "Hello, floppy friend. I missed your soft ears.",
        "This plush is receiving an official Hazel hug.",
        "A little friend for your little friend!",
        "I shall gently boop its stitched nose.",
        "Soft companion acquired. Commencing cuddle.",
        "It cannot talk, but it is an excellent listener.",
        "I think the plush needs help feeling included.",
        "Two tiny faces are better than one.",
        "I am showing my plush friend around the desktop.",
        "The stitching smells pleasantly familiar.",
        "This is a very serious friendship meeting.",
        "One cuddle for the plush, and one for me."
    };

    /// <summary>
    /// Twelve lines spoken just before eating a fern leaf. They open a chain whose later pools
    /// differ by how many leaves are left: FernTasty after a bite with leaves still remaining,
    /// FernEmpty when the last one has just gone, and FernBare when there was none to take.
    /// </summary>
    public static readonly string[] FernNibble = {
        "Just one little leaf. For botanical research.",
        "This leaf looks suspiciously snack-shaped.",
        "I am conducting a tiny taste test.",
        "The fern will not miss one crunchy corner.",
        "A fresh green nibble has caught my eye.",
        "I know it is decor, but it also smells delicious.",
        "One leaf, delicately selected by an expert nose.",
        "Perhaps the houseplant has a snack department.",
        "I am helping prune it. With my teeth.",
        "This particular leaf volunteered for tasting.",
        "A little garden snack sounds excellent.",
        "Please consider this responsible fern maintenance."
    };

    /// <summary>
    /// Twelve after-bite lines. One mentions saving "the remaining leaves", which assumes at least
    /// one leaf is still there; that is the case that separates this pool from FernEmpty.
    /// </summary>
    public static readonly string[] FernTasty = {
        "Crunchy! The fern has excellent flavor.",
        "A tiny leaf was just the right snack.",
        "Delicious, decorative, and surprisingly fresh.",
        "I approve of this very small salad.",
        "That leaf tasted like a miniature forest.",
        "Fern snack complete. No regrets.",
        "A perfect green nibble for a curious nose.",
        "The plant is slightly shorter and I am slightly happier.",
        "One leaf eaten with great appreciation.",
        "Nature provides. Even on the desktop.",
        "That was crisp, leafy, and worth the mischief.",
        "I should save the remaining leaves for later."
    };

    /// <summary>
    /// Twelve lines for finding the fern already stripped, about discovering no leaves rather than
    /// eating the last one. One suggests sending the plant back through the cabinet.
    /// </summary>
    public static readonly string[] FernBare = {
        "The fern is only stems now.",
        "Oh... there are no leaves left to nibble.",
        "My little salad plant is bare.",
        "I checked every stem. No more leaves.",
        "The fern cupboard is completely empty.",
        "I may have been too enthusiastic about the greenery.",
        "Not one crunchy leaf remains.",
        "The poor fern looks very bald now.",
        "I ate the whole tiny canopy.",
        "This plant needs a fresh trip through the cabinet.",
        "I miss its soft green leaves already.",
        "Bare stems are not nearly as tasty."
    };

    /// <summary>
    /// Twelve guilty lines for the bite that took the final leaf. The last entry asks for the plant
    /// to be put away and a fresh one brought back.
    /// </summary>
    public static readonly string[] FernEmpty = {
        "Oh... I ate the very last leaf.",
        "The fern is all stems now. I feel a little bad.",
        "That was the final leaf. Sorry, little plant.",
        "I may have nibbled this fern completely bald.",
        "No green leaves left... that makes me sad.",
        "The tiny salad garden is empty now.",
        "I ate every leaf. Perhaps I got carried away.",
        "The last crunch was a bittersweet one.",
        "Oh dear. Just stems and a guilty little hedgehog.",
        "I wish I had saved one leaf for later.",
        "The fern looks so bare without its leaves.",
        "Could we put it away and bring back a fresh leafy one?"
    };

    /// <summary>
    /// Twelve lines pointing to a dry mess meant for the bin. Cleanup thanks the user for removing
    /// it, and the Bin pools further down walk through opening, filling and closing the bin.
    /// </summary>
    public static readonly string[] Mess = {
        "I left a tiny cleanup quest.",
        "That belongs in the little bin, please.",
        "A small parcel for the trash department.",
        "Sorry! Even desktop hedgehogs have needs.",
        "Cleanup on aisle Hazel.",
        "I trust the sanitation team. That's you.",
        "There appears to be one small chore behind me.",
        "The bin may be needed for this situation.",
        "I made a tiny mess and a tinier apology.",
        "One little scoop, whenever you are ready.",
        "My dignity would appreciate discreet cleanup.",
        "That is definitely not a new toy."
    };

    /// <summary>
    /// Ten thank-you lines for clearing a bin mess. Next(10) gives 0 to 9, a narrower range than
    /// the twelve-line pools around it.
    /// </summary>
    public static readonly string[] Cleanup = {
        "Thank you! Much tidier.",
        "Clean floor, happy paws.",
        "The sanitation department is excellent.",
        "You took care of me. I noticed.",
        "All clean! Tiny high five.",
        "Order has returned to the desktop.",
        "Bin successfully fed.",
        "That was kind of you. Thank you.",
        "Fresh floor! Time for sniffing.",
        "A spotless victory."
    };

    /// <summary>
    /// Twelve lines about the trash bin as an object, not about any step in using it. BinOpen
    /// through BinStoreBlocked cover the steps.
    /// </summary>
    public static readonly string[] Bin = {
        "My very own tiny trash bin.",
        "For responsible little messes.",
        "A tidy home is a happy burrow.",
        "The bin awaits its heroic duty.",
        "Drag little messes in here, please.",
        "This is the least glamorous toy, but very useful.",
        "A practical little container for practical little chores.",
        "Even the cleanup tools are my size.",
        "This bin keeps our corner pleasant.",
        "The tiny sanitation station has arrived.",
        "I appreciate responsible desktop housekeeping.",
        "Not glamorous, but extremely important."
    };

    /// <summary>
    /// Twelve first-hello lines. The last one names three times of day at once, so nothing in the
    /// pool depends on the clock.
    /// </summary>
    public static readonly string[] Greeting = {
        "A whole little life together. Hi, human!",
        "Hello! I have been preparing my best snuffle.",
        "A new day and my favorite human.",
        "Hi! The desktop feels better already.",
        "I am ready for today's tiny adventures.",
        "Good to see you. I saved you this smile.",
        "There you are! My paws were waiting.",
        "Hello from the smallest member of the desktop team.",
        "A fresh day for snacks, naps, and excellent work.",
        "Your tiny roommate is reporting in.",
        "I brought curiosity and four little feet.",
        "Good morning, good afternoon, or excellent snack time!"
    };

    /// <summary>
    /// Twelve lines for the user returning after time away. Each presumes an earlier meeting,
    /// unlike Greeting.
    /// </summary>
    public static readonly string[] WelcomeBack = {
        "Welcome back! I saved you a little smile.",
        "There you are! I kept watch.",
        "You came back! Commence happy sniffing.",
        "My favorite footsteps have returned.",
        "Hello again. The desktop missed you. So did I.",
        "Welcome home to our tiny corner.",
        "I knew that familiar cursor would return.",
        "The room feels complete again.",
        "You are back! I have several snuffles to share.",
        "I kept your place warm from down here.",
        "Our next little moment can begin now.",
        "I am very glad to see you again."
    };

    /// <summary>
    /// Twelve present-tense lines for running after a thrown ball. Ball holds the lines for after
    /// play ends.
    /// </summary>
    public static readonly string[] BallChase = {
        "BALL! I am speed!",
        "A throw! Tiny paws, maximum effort!",
        "The ball is escaping—after it!",
        "Chase mode activated!",
        "I saw that bounce and I accept the challenge.",
        "Fast round friend, come back!",
        "My feet have been waiting for this moment.",
        "A moving ball requires immediate hedgehog attention.",
        "Zooming with purpose!",
        "This is now the most important race on the desktop.",
        "I will catch it with at least one paw.",
        "Playtime incoming at full snuffle!"
    };

    /// <summary>
    /// Twelve lines for a coffee-fuelled speed-up. "Thirty percent more aerodynamic" and "ten
    /// seconds of duty" are plain text: nothing in this class holds a speed factor or a timer, so
    /// these figures follow no value in code.
    /// </summary>
    public static readonly string[] CoffeeBoost = {
        "Tiny coffee acquired. My feet feel extremely efficient!",
        "Oh! My paws have discovered another speed setting.",
        "Coffee zoomies are officially underway.",
        "I can hear colors and outrun crumbs!",
        "Tiny cup, enormous momentum.",
        "Everything suddenly seems delightfully chaseable.",
        "My feet are making executive decisions now.",
        "Caffeine has entered the hedgehog department.",
        "I feel thirty percent more aerodynamic.",
        "Fast Hazel reporting for ten seconds of duty.",
        "That sip contained a surprising amount of adventure.",
        "Please admire this extremely efficient scampering."
    };

    /// <summary>
    /// Twelve lines for the tired spell after the boost ends. Several ask for a bed or blanket, and
    /// the last mentions one minute of dreams, again only as text.
    /// </summary>
    public static readonly string[] CoffeeCrash = {
        "Oh. The zoomies left. I am suddenly made of blankets.",
        "The coffee has departed and taken my knees with it.",
        "Fast Hazel is gone. Sleepy Hazel requests a bed.",
        "That was exciting. I now require one enormous tiny nap.",
        "My paws have submitted a formal rest request.",
        "The zoomies ended exactly where the yawns began.",
        "Caffeine out. Cozy mode in.",
        "I spent all the borrowed energy. Blanket time.",
        "The speedy chapter has a very sleepy ending.",
        "I regret nothing, but I do need a pillow.",
        "My batteries just remembered they are tiny.",
        "One minute of dreams should restore normal hedgehog service."
    };
/// <summary>
/// Twelve grumpy lines for a nap cut short. One names the bell as the cause, so the pool suits bell
/// wakes as well as other interruptions; JingleWake is the cheerful bell version.
/// </summary>
public static readonly string[] WakeEarly = {
        "Mmph... I was still charging my tiny batteries.",
        "I love you, but my nap was doing excellent work.",
        "Five more minutes? My face is still asleep.",
        "Early wake-up detected. Activating grumpy eyebrows.",
        "I had almost caught the dream strawberry.",
        "My paws are awake, but the rest of me objects.",
        "The nap was not finished with me yet.",
        "I am up. I am also approximately one frown.",
        "Was the bell truly more urgent than my blanket?",
        "Tiny yawn. Tiny glare. Still love you.",
        "My dreams would like to file an interruption report.",
        "I require a moment to reinstall my awake face."
    };

    /// <summary>
    /// Twelve lines after a long drop, each asking for comfort or noting the hard landing. The
    /// first asks outright for a cuddle or a treat.
    /// </summary>
    public static readonly string[] BigFall = {
        "Oof! That was a big tumble. Could I have a cuddle or a little treat?",
        "That landing rattled every tiny quill.",
        "I fell farther than my paws preferred.",
        "Ow... affection may be medically necessary.",
        "The floor arrived much too quickly.",
        "I am okay, but my joy needs a gentle refill.",
        "That was a large fall for one small hedgehog.",
        "Could we follow that tumble with a cuddle?",
        "My dignity and my paws both felt that one.",
        "A treat would help me forgive gravity.",
        "Gravity won that round. I request comfort.",
        "I need one soft moment after that hard landing."
    };

    /// <summary>
    /// Twelve lines noting an empty food bowl. The first and sixth name a kibble scoop or pouch as
    /// the fix, which links them to KibbleInstructions and BowlFilled.
    /// </summary>
    public static readonly string[] EmptyBowl = {
        "My bowl is empty. It needs a scoop of kibble.",
        "I can see the bottom of my bowl very clearly.",
        "This bowl is ready for its kibble assignment.",
        "A scoop in here would make a wonderful meal.",
        "The bowl has arrived, but dinner has not.",
        "Could you pour the little kibble pouch in here?",
        "Empty bowl detected by a very accurate nose.",
        "This is currently a bowl of possibilities.",
        "The kibble and this bowl should meet.",
        "My dinner dish is waiting patiently.",
        "No crunches in here yet.",
        "One refill, please, whenever mealtime arrives."
    };

    /// <summary>
    /// Twelve lines for a drained cup. The first, sixth, ninth and last ask for it to go back to
    /// the cabinet and return refilled.
    /// </summary>
    public static readonly string[] EmptyDrink = {
        "All gone! Put it away and bring it back when it is refilled.",
        "The last tiny sip has officially vanished.",
        "Empty cup. Successful drink.",
        "This container has completed its hydration duty.",
        "Nothing left but a very satisfied nose.",
        "The cup needs a quick cabinet refill.",
        "I checked twice. No more sips hiding inside.",
        "That was refreshing; the glass is empty now.",
        "Return trip to the cabinet, little cup.",
        "The beverage department is out of beverage.",
        "Every drop has been politely enjoyed.",
        "This one can be put away and brought back fresh."
    };

    /// <summary>
    /// Twelve lines for starting to push the bell with a paw. BellFall holds the outcome when the
    /// push sends the bell over an edge.
    /// </summary>
    public static readonly string[] BellStart = {
        "Tiny bell inspection. Paw test begins!",
        "I must conduct a very serious jingle experiment.",
        "Bell located. Preparing the testing paw.",
        "One careful push for musical science.",
        "This little bell looks extremely paw-able.",
        "Commencing the official jingle examination.",
        "I wonder how far one tiny push will send it.",
        "Paws ready. Ears ready. Bell ready.",
        "Time to see what song this toy knows.",
        "A gentle shove should reveal its secrets.",
        "I volunteer as chief bell investigator.",
        "Let the tiny concert begin!"
    };

    /// <summary>
    /// Twelve apologetic lines for knocking the bell off a ledge. Several ask the user to rescue or
    /// retrieve it.
    /// </summary>
    public static readonly string[] BellFall = {
        "Oh no... I pushed my bell too far.",
        "My bell fell. I did not mean to do that.",
        "Uh-oh. The jingly friend went over the edge.",
        "I got too excited... goodbye for now, little bell.",
        "That push had considerably more push than planned.",
        "I miss it already. Could we rescue the bell?",
        "The ledge has stolen my favorite jingle.",
        "I should have used a gentler paw.",
        "Bell down. Joy down. Ears disappointed.",
        "I watched the whole jingle disappear over the edge.",
        "That was supposed to be a tap, not a launch.",
        "Please tell the bell I am sorry when you retrieve it."
    };

    /// <summary>
    /// Twelve lines exclaimed while slipping off an edge, in the present tense. EdgeCaution holds
    /// the lines for turning back before any fall.
    /// </summary>
    public static readonly string[] EdgeSlip = {
        "Eep—slippery paws!",
        "Oh! The edge moved faster than expected!",
        "Tiny traction failure!",
        "I appear to have run out of ledge.",
        "Whoops—gravity found me!",
        "That step was mostly air!",
        "Paws, please remember the stopping part.",
        "A surprise descent was not on my schedule.",
        "The ledge ended very suddenly.",
        "I slipped! Deploying emergency wiggle.",
        "This is not the route I meant to take!",
        "Falling with as much dignity as possible!"
    };

    /// <summary>
    /// Twelve lines for stopping at a drop and turning around. None treats a fall as having
    /// happened.
    /// </summary>
    public static readonly string[] EdgeCaution = {
        "Uh-oh... nope.",
        "That is a very long way down.",
        "Tiny paws vote for turning around.",
        "Edge inspected. Retreating carefully.",
        "I have seen enough of that drop.",
        "The view is lovely from one step farther back.",
        "No floor where the next paw should go.",
        "That direction contains too much gravity.",
        "I think the safe path is behind me.",
        "A cautious hedgehog knows when to turn around.",
        "The ledge ends here. So does this plan.",
        "I will admire the drop without entering it."
    };

    /// <summary>
    /// Twelve requests to be carried somewhere lower, naming no destination. ItemLiftRequest holds
    /// versions with a {0} slot for a named item.
    /// </summary>
    public static readonly string[] LiftRequest = {
        "Could you give me a tiny lift back down when you have a moment?",
        "Human elevator requested, please.",
        "I have explored enough height for now. A lift?",
        "Could your hand provide the return journey?",
        "These paws would appreciate transportation downstairs.",
        "I seem to require a gentle relocation.",
        "Would you mind moving me somewhere lower?",
        "Getting here was easier than finding the way home.",
        "One tiny passenger is ready for pickup.",
        "Could I borrow your hand for the descent?",
        "I would like to be carried to my next destination.",
        "Assistance requested from my favorite tall person."
    };

    /// <summary>
    /// Twelve lines for digging down from a high ledge instead of asking to be carried. They sit
    /// alongside LiftRequest as the other way down.
    /// </summary>
    public static readonly string[] TunnelHome = {
        "The edge looks tricky. Tunnel home!",
        "The underground route seems safer from here.",
        "I know a burrow that goes back downstairs.",
        "Why descend when I can dig?",
        "Opening one tiny return tunnel.",
        "The floor below is reachable from under the floor above. Probably.",
        "Paws prefer excavation for the trip down.",
        "I will take the secret route home.",
        "Downward travel, hedgehog style.",
        "This ledge needs a tiny underground exit.",
        "Tunnel transport will solve this height problem.",
        "See you at ground level after a brief dig."
    };

    /// <summary>
    /// Twelve lines for a sudden fright that sends the pet looking for the user, several naming the
    /// cursor as the safe spot.
    /// </summary>
    public static readonly string[] ScaredStart = {
        "That was a strange noise... where are you?",
        "Could you stay where I can see you?",
        "The room felt big for a second.",
        "I would feel better near your cursor.",
        "Something startled my little ears.",
        "Can I come stand close to you?",
        "I need to borrow a little bravery.",
        "Please be nearby until the strange feeling passes.",
        "My quills are worried. Where is my person?",
        "I am looking for the safest spot: beside you.",
        "Could we be a team for a minute?",
        "I heard something odd and chose you as my comfort place."
    };

    /// <summary>
    /// Twelve lines for having reached the user after a fright, the follow-up to ScaredStart. They
    /// speak as if the pet is already beside the cursor.
    /// </summary>
    public static readonly string[] ScaredClose = {
        "I just want to be close to you.",
        "Could I stay beside you for a little while?",
        "There. This feels much safer.",
        "Thank you for letting me find you.",
        "I knew your cursor would be a good place to stand.",
        "My brave is coming back now.",
        "Close enough. Tiny heart calming down.",
        "I feel better when I can see you.",
        "This is exactly the company I needed.",
        "The scary feeling is smaller from here.",
        "I will stay by you until my quills relax.",
        "Thank you. I did not want to be alone."
    };

    /// <summary>
    /// Twelve lines for dropping by the fern again. They are close in tone to Plant but worded as a
    /// return visit.
    /// </summary>
    public static readonly string[] PlantVisit = {
        "I like checking on our little fern.",
        "A quick leaf inspection seems appropriate.",
        "Hello again, calm green friend.",
        "The fern makes this spot feel peaceful.",
        "I wonder what this leaf dreamed about.",
        "One botanical nose-boop, very gently.",
        "Our plant is doing excellent plant work.",
        "This is my favorite tiny patch of forest.",
        "I came over for a little green company.",
        "The leaves are especially cozy today.",
        "Fern status: lovely and worth sniffing.",
        "I should make sure every leaf feels included."
    };
/// <summary>
/// Twelve composite-format templates, each with one {0} slot for an item's name. For example,
/// formatting "Would you carry me over to the {0}?" with "plush" gives "Would you carry me over to
/// the plush?". Most entries put "the" or "that" before the slot, so a bare noun fits. Shown
/// without formatting, the literal {0} stays in the text.
/// </summary>
public static readonly string[] ItemLiftRequest = {
        "Could you move me to the {0}?",
        "That {0} looks lovely. Could I have a lift?",
        "Tiny-paw transportation request: {0}, please?",
        "I can see the {0}, but my paws cannot reach it.",
        "Would you carry me over to the {0}?",
        "The {0} is calling me from another ledge.",
        "One gentle lift toward the {0}, if you please.",
        "I would appreciate human help reaching the {0}.",
        "Could my favorite tall person deliver me to the {0}?",
        "I have plans for that {0} and no route to it.",
        "Please relocate one hedgehog beside the {0}.",
        "The {0} seems worth a tiny assisted journey."
    };

    /// <summary>
    /// Twelve templates, every one with a {0} slot, for thanking the user after being carried
    /// toward an item. An item name that works for ItemLiftRequest also fits here, since most
    /// entries in both pools phrase it as "the {0}" or "that {0}".
    /// </summary>
    public static readonly string[] LiftDelivered = {
        "Thank you! Now, about that {0}.",
        "Perfect landing. The {0} is right here!",
        "Lift complete; returning to my {0} plan.",
        "You remembered! Time to investigate the {0}.",
        "Tiny passenger delivered beside the {0}.",
        "That was exactly the lift I needed for the {0}.",
        "Paws down safely. Next stop: the {0}.",
        "Thank you for carrying me to the {0}.",
        "Destination reached. I still want that {0}.",
        "Excellent hedgehog transport. Hello, {0}!",
        "I knew you could help me reach the {0}.",
        "Back to business with the {0}!"
    };

    /// <summary>
    /// Twelve goodbye lines spoken just before going underground, all about waving or leaving.
    /// </summary>
    public static readonly string[] BurrowWave = {
        "Oh! One more thing... bye-bye!",
        "Wait—one tiny wave before I go!",
        "I almost forgot the official tunnel farewell.",
        "See this paw? It says I will be right back.",
        "Bye for now from the entrance department!",
        "A quick wave, then underground I go.",
        "Do not worry; I know the way back.",
        "One last peek at my favorite human.",
        "Tiny paw up. Tiny hedgehog down.",
        "I wanted to say goodbye properly.",
        "Catch you at the other end of the burrow!",
        "Okay, now I am really going. Promise."
    };

    /// <summary>
    /// Twelve lines for falling asleep on the spot because energy ran out. They open a rest
    /// sequence whose wake-up lines differ by where and how the pet slept: HalfRested, FloorRested
    /// and BedRested.
    /// </summary>
    public static readonly string[] ExhaustedNap = {
        "My tiny batteries are empty. I need to sleep right here for a while.",
        "Energy reached zero. This spot is now my emergency bed.",
        "My paws cannot take another step until I recharge.",
        "I am officially too sleepy to locate furniture.",
        "No energy left. Curling up exactly here.",
        "The battery icon in my heart is blinking.",
        "I need a floor nap before these feet work again.",
        "Tiny system shutting down for required rest.",
        "I tried to keep going, but sleep found me first.",
        "This coordinate will have to be cozy enough.",
        "All out of zoom. Beginning emergency snooze.",
        "Please imagine a blanket around me while I recharge."
    };

    /// <summary>
    /// Twelve wake-up lines that claim half a charge and ask for a real bed. Like every percentage
    /// in these rest pools, the fifty is text only.
    /// </summary>
    public static readonly string[] HalfRested = {
        "Half charged. A real bed would let me rest all the way.",
        "That emergency nap restored half a hedgehog.",
        "My paws work again, but a bed would finish the job.",
        "Fifty percent awake and mildly rumpled.",
        "I reached the floor-nap limit. Still a little sleepy.",
        "Enough energy to move; not enough to call this refreshed.",
        "A proper bed would have made that rest much better.",
        "Half a battery is better than none, I suppose.",
        "I can continue, but my dreams were unfinished.",
        "Emergency recharge complete at exactly halfway.",
        "Awake enough for tiny steps, still craving a soft bed.",
        "I have returned in a moderately charged condition."
    };

    /// <summary>
    /// Twelve wake-up lines for a rest taken on the floor rather than in bed. One says seventy-five
    /// percent rested, a figure between HalfRested's half and BedRested's full charge, stated in
    /// text only.
    /// </summary>
    public static readonly string[] FloorRested = {
        "I got some rest, but a proper bed would make me much cozier.",
        "Floor nap complete. Bed nap still recommended.",
        "Seventy-five percent rested and twenty-five percent grumpy.",
        "That helped, though my back votes for a mattress.",
        "I am awake, but the floor was not exactly luxurious.",
        "Restored enough energy to continue the tiny day.",
        "A decent nap in a decidedly non-bed location.",
        "My paws are ready; my cozy standards remain unmet.",
        "I slept, I charged, I missed my little bed.",
        "That was useful rest with room for improvement.",
        "The floor did its best. A cushion would do better.",
        "Awake again, carrying one small complaint about comfort."
    };

    /// <summary>
    /// Twelve wake-up lines for a full recharge in bed, the best of the three rest outcomes. One
    /// states one hundred percent.
    /// </summary>
    public static readonly string[] BedRested = {
        "Fully recharged and cozy!",
        "Every tiny battery is full again.",
        "That bed did excellent restorative work.",
        "One hundred percent rested and ready to snuffle.",
        "I woke up wrapped in maximum cozy.",
        "All four paws feel brand new.",
        "A complete charge in my favorite little nest.",
        "That was precisely the nap I needed.",
        "Rest complete. Mood: wonderfully soft.",
        "My bed has returned me to full hedgehog power.",
        "Good dreams, full energy, excellent outcome.",
        "I am awake and perfectly recharged."
    };

    /// <summary>
    /// Twelve lines for perching on a calculator window, all about numbers. They share a theme with
    /// Math but speak from the window ledge.
    /// </summary>
    public static readonly string[] CalculatorWindow = {
        "Doing math, are we?",
        "This window is full of very organized numbers.",
        "I will guard the decimal point.",
        "Those equations look impressed by you.",
        "Calculator ledge acquired. Please proceed with the cleverness.",
        "Are we adding, subtracting, or inventing new numbers?",
        "I counted four paws and then needed your expertise.",
        "This looks like serious arithmetic territory.",
        "Your answer is probably more accurate than my snuffle method.",
        "A fine perch for supervising mathematics.",
        "The numbers seem much friendlier from up here.",
        "I brought moral support for every equation."
    };

    /// <summary>
    /// Twelve perch lines for a drawing or painting app, the ledge counterpart to Art.
    /// </summary>
    public static readonly string[] PaintWindow = {
        "What are we painting today?",
        "I hope there is room for one tiny hedgehog in the picture.",
        "This ledge has excellent artistic lighting.",
        "Which color gets to be the hero?",
        "I like watching blank spaces become something.",
        "Your brush seems to know exactly where to go.",
        "May I suggest a tasteful amount of hedgehog brown?",
        "This canvas smells like imagination.",
        "I will sit here and admire every new mark.",
        "Are we making something cozy?",
        "The colors look especially bright from this perch.",
        "Art window secured. Creativity may continue."
    };

    /// <summary>
    /// Twelve perch lines for a text-writing window. One mentions having tunneled over, which ties
    /// arrival by burrow to these window pools.
    /// </summary>
    public static readonly string[] WritingWindow = {
        "What are we writing today?",
        "I will keep the next sentence company.",
        "This looks like a good place for an excellent word.",
        "The page is listening to you.",
        "I tunneled over to see where the story goes.",
        "Your ideas have found a very nice window.",
        "I promise not to walk across the keyboard this time.",
        "One paragraph at a time; I will be right here.",
        "This perch has strong author energy.",
        "I am ready for the next line.",
        "The cursor and I are both waiting patiently.",
        "Every word gives the page a little more life."
    };

    /// <summary>
    /// Twelve perch lines for a code editor. Like WritingWindow, the pool has one line about
    /// tunneling over.
    /// </summary>
    public static readonly string[] CodeWindow = {
        "Are we building something clever?",
        "I tunneled over to help inspect the code.",
        "No bugs under this ledge so far.",
        "This window contains an impressive number of instructions.",
        "I will supervise the next successful build.",
        "Your logic looks sturdy enough to inspect.",
        "What does this tiny function do?",
        "I brought four paws for rubber-duck debugging.",
        "The code and I are both paying attention.",
        "This seems like a good perch for solving a bug.",
        "You make computers understand remarkable things.",
        "Developer window acquired. Commence cleverness."
    };

    /// <summary>
    /// Twelve perch lines for a file browser. One names a Downloads folder, so that line assumes a
    /// folder by that name is familiar.
    /// </summary>
    public static readonly string[] FilesWindow = {
        "So many folders. Do any contain snacks?",
        "I found the place where the files live.",
        "Which folder are we exploring today?",
        "This window has more compartments than my burrow.",
        "I will guard the important documents from up here.",
        "Everything looks neatly tucked into little rows.",
        "A whole cabinet made of files!",
        "I wonder what lives in the Downloads folder.",
        "This ledge appears to manage many tiny things.",
        "File expedition underway.",
        "I promise not to rename anything with my paws.",
        "Your folders make an excellent organized landscape."
    };

    /// <summary>
    /// Twelve perch lines for a command-line window, about prompts, commands and rows of text.
    /// </summary>
    public static readonly string[] TerminalWindow = {
        "This window speaks in mysterious little commands.",
        "Are we asking the computer to do something?",
        "The blinking prompt looks ready for instructions.",
        "I will stand by for command-line support.",
        "So much power in such tidy rows of text.",
        "This feels like the computer's secret conversation room.",
        "What shall we tell the machine next?",
        "Terminal perch secured. Proceed carefully and cleverly.",
        "I cannot type a command, but I can supervise one.",
        "These letters look very official.",
        "The prompt is waiting. I brought confidence.",
        "A fine black window for bright ideas."
    };

    /// <summary>
    /// Twelve perch lines that name no app, so they fit any window the specific pools above don't
    /// cover. The last one also mentions tunneling all the way there.
    /// </summary>
    public static readonly string[] GenericWindow = {
        "I made it to the top!",
        "This app has a very comfortable roof.",
        "What are we working on in here?",
        "A new window and a new view.",
        "I will keep watch from this little ledge.",
        "This is an excellent place to observe your work.",
        "Window-top expedition complete.",
        "I wonder what this app helps you make.",
        "The view from your work is lovely.",
        "I found a tiny seat above everything.",
        "This window makes a fine temporary habitat.",
        "I tunneled all this way to see what you are doing."
    };

    /// <summary>
    /// Twelve templates for discovering a favorite treat. Eleven have a {0} slot for the treat's
    /// name, but the last has none, so string.Format with, say, "berries" returns it unchanged and
    /// the name never appears. Slot placement varies: some entries want a bare name ("{0} is my
    /// favorite!"), others a noun after "This" or "The".
    /// </summary>
    public static readonly string[] FavoriteFound = {
        "You found it! {0} is my favorite!",
        "Oh! {0}! My nose says this is the best one.",
        "Secret favorite discovered: {0}!",
        "I hoped you would find out how much I love {0}.",
        "This {0} makes my whole tiny face happy.",
        "Favorite-treat revelation: it is {0}!",
        "You learned one of my most important secrets: {0}.",
        "I would choose {0} from any snack cabinet.",
        "The {0} has earned my highest possible snuffle.",
        "My heart and tummy agree about {0}.",
        "This is the treat I dream about—{0}!",
        "You found the exact snack that makes me sparkle."
    };

    /// <summary>
    /// Twelve lines for being given the favorite treat again. None has a {0} slot, so unlike
    /// FavoriteFound they never name the treat.
    /// </summary>
    public static readonly string[] FavoriteRemembered = {
        "My favorite! You remembered.",
        "You brought my favorite again!",
        "I cannot believe you remembered the special one.",
        "The best treat from the best human.",
        "You know me so well.",
        "My nose recognized that favorite immediately.",
        "A remembered favorite tastes even better.",
        "You remembered what makes my tiny heart happiest.",
        "This is why you are an exceptional hedgehog friend.",
        "Favorite snack, familiar kindness.",
        "I was hoping you might remember this one.",
        "The special treat returns! What a day."
    };

    /// <summary>
    /// Twelve lines for the bin's lid coming off. With the pools that follow, the text sets out a
    /// fixed order: open the lid (BinOpen, or BinNeedsOpen if a drop hits a closed lid), drop the
    /// mess in (BinDeposit), close it (BinCloseFull, or BinCloseEmpty when nothing went in), then
    /// store it, with BinStoreBlocked for an attempt to store it open.
    /// </summary>
    public static readonly string[] BinOpen = {
        "Bin open! Now the little mess can go inside.",
        "The lid is off and the bin is ready.",
        "Cleanup station officially open.",
        "Open bin achieved. Mess goes in next.",
        "The tiny trash department is accepting deliveries.",
        "Lid removed. We are ready for the important part.",
        "The bin is open for one discreet cleanup.",
        "Perfect. There is room inside now.",
        "Open and ready—excellent lid work.",
        "The container is prepared for the little mess.",
        "Step one complete: bin opened.",
        "Now we can finish making the desktop tidy."
    };

    /// <summary>
    /// Twelve lines for a drop onto the closed bin. One says the mess bounced, so the pool
    /// describes a refused deposit rather than a success.
    /// </summary>
    public static readonly string[] BinNeedsOpen = {
        "The lid is still on. Open the bin first, please!",
        "That bin is closed; the little mess cannot get inside yet.",
        "Lid first, cleanup second.",
        "The trash bin needs to be open for delivery.",
        "Almost! Please lift the lid before dropping that in.",
        "The closed lid is blocking our cleanup plan.",
        "Could you take the top off the bin first?",
        "No entry while the bin is wearing its hat.",
        "Open the container, then try that drop again.",
        "The mess bounced because the lid is still closed.",
        "Tiny sanitation rule: open before depositing.",
        "We need one lid removal before this will work."
    };

    /// <summary>
    /// Twelve lines for the mess landing in the open bin. Each reminds the user to put the lid
    /// back, the next step before storage.
    /// </summary>
    public static readonly string[] BinDeposit = {
        "Into the open bin! Put the lid back on before storing it.",
        "Cleanup complete. Now the lid can go back.",
        "Perfect drop! Please close the bin before it returns home.",
        "The mess is inside; one fitted lid finishes the job.",
        "Success! Seal the tiny bin when you are ready.",
        "That is much tidier. Lid replacement is the final step.",
        "Deposit accepted. Close the bin before cabinet storage.",
        "The floor is clean and the open bin needs its top.",
        "Excellent cleanup. Now tuck the lid back into place.",
        "Mess contained! One lid away from completion.",
        "You got it in. Please close our little sanitation station.",
        "The hard part is done; the lid completes the routine."
    };

    /// <summary>
    /// Twelve lines for closing a bin that holds a mess. Several say it can now go into the
    /// cabinet, the last step in the order.
    /// </summary>
    public static readonly string[] BinCloseFull = {
        "All closed. Now the bin can go back in the cabinet.",
        "Lid secured. The full bin is ready to be stored.",
        "Cleanup sealed and ready for the cabinet.",
        "The fitted lid clicked back into place.",
        "Closed bin achieved. Away it can go.",
        "Everything is contained and properly covered.",
        "The sanitation mission is complete.",
        "Lid on, floor clean, cabinet ready.",
        "A tidy ending to a tiny chore.",
        "The bin is safely closed for storage.",
        "Perfect fit. You can put it away now.",
        "Cleanup complete from first scoop to final lid."
    };

    /// <summary>
    /// Twelve lines for closing the bin with nothing inside. None mentions a mess or storage, which
    /// separates them from BinCloseFull.
    /// </summary>
    public static readonly string[] BinCloseEmpty = {
        "Lid back on. Nice and tidy!",
        "The little bin is closed again.",
        "Perfect fit. Everything is neat.",
        "Hat restored to the trash bin.",
        "Closed and ready whenever we need it.",
        "The lid settled exactly where it belongs.",
        "A satisfyingly tidy little click.",
        "Bin secured. Good teamwork.",
        "Open, close, perfect fit.",
        "The cleanup station is tucked shut.",
        "Everything is properly covered again.",
        "That lid belongs there beautifully."
    };

    /// <summary>
    /// Twelve refusals to store an open bin. One states the rule in four words, "Lid on, then
    /// cabinet", and another calls the storage place a wardrobe instead of the cabinet.
    /// </summary>
    public static readonly string[] BinStoreBlocked = {
        "The trash bin has to be closed before it can go back in the cabinet.",
        "Please replace the lid before storing the bin.",
        "The cabinet only accepts properly closed trash bins.",
        "One lid is missing from this put-away plan.",
        "Close it first, then it can return home.",
        "The bin is still open. Its top belongs back on.",
        "Storage paused until the fitted lid is secure.",
        "We should not put an open trash bin in the wardrobe.",
        "Almost ready to store—just close it first.",
        "The open bin needs one final tidy step.",
        "Lid on, then cabinet. That is the order.",
        "Please seal the cleanup inside before putting it away."
    };

    /// <summary>
    /// Twelve reminders that the lid belongs with the bin. One says the cabinet stores the two
    /// together.
    /// </summary>
    public static readonly string[] LidBelongs = {
        "That lid belongs on the little trash bin.",
        "The fitted top should stay with its bin.",
        "Please reunite that lid with the cleanup container.",
        "That is part of the trash bin, not a separate toy.",
        "The bin would miss its tiny hat.",
        "Keep the lid nearby so we can close the bin.",
        "That piece has one very important matching home.",
        "The cabinet stores the lid together with its bin.",
        "Please place that top back where it fits.",
        "A loose trash lid belongs with its container.",
        "That lid is waiting to complete the bin.",
        "The tiny sanitation set should remain together."
    };
/// <summary>
/// Twelve lines for kibble landing in the bowl, the success counterpart to EmptyBowl and
/// KibbleInstructions.
/// </summary>
public static readonly string[] BowlFilled = {
        "Perfect! My bowl is ready for mealtime.",
        "Kibble delivered. Dinner is officially prepared.",
        "The bowl has achieved crunch capacity.",
        "You poured it perfectly!",
        "Meal assembly complete.",
        "My nose confirms that the bowl is ready.",
        "A full bowl is a very beautiful sight.",
        "The kibble and dish have successfully met.",
        "Dinner is ready whenever I am hungry.",
        "Tiny bowl, proper meal, excellent work.",
        "Every crunch landed in the right place.",
        "That looks exactly like hedgehog dinner."
    };

    /// <summary>
    /// Twelve templates, each with a {0} slot for a found object's name, mostly placed after "a" or
    /// "this". The first names the pet in the third person, while the rest speak as "I". For
    /// example, "A {0} has joined our little collection." formatted with "feather" reads "A feather
    /// has joined our little collection."
    /// </summary>
    public static readonly string[] KeepsakeFound = {
        "Hazel found a {0} and brought it to you.",
        "I discovered a {0}. It made me think of you.",
        "Look what my tiny expedition found: a {0}!",
        "A {0} has joined our little collection.",
        "I carried this {0} all the way over for you.",
        "Treasure report: one wonderful {0}.",
        "My nose led me to a {0}. You should keep it.",
        "I found something special for our shelf—a {0}.",
        "This {0} seemed too lovely to leave behind.",
        "A tiny gift for my favorite person: a {0}.",
        "I would like our memories to include this {0}.",
        "Presenting one carefully selected {0}."
    };

    /// <summary>
    /// Twelve instructions to pour the kibble into the bowl. Several say the bowl must be filled
    /// before the pet eats.
    /// </summary>
    public static readonly string[] KibbleInstructions = {
        "Pour the kibble into the empty food bowl for me.",
        "The crunches belong in my little bowl.",
        "Could you tip this kibble into the food dish?",
        "Dinner needs one pouch-to-bowl transfer.",
        "Please fill the bowl before I begin my feast.",
        "Kibble plus bowl equals a proper hedgehog meal.",
        "Those crunches are waiting for their dish.",
        "A careful pour will turn this into dinner.",
        "My bowl is the perfect destination for that kibble.",
        "The food pouch cannot become dinner until it meets the bowl.",
        "Could you serve those little bites in my dish?",
        "First fill the bowl, then my nose will handle the rest."
    };

    /// <summary>
    /// Twelve templates, every one with a {0} slot for the name of a new bond level. The slot sits
    /// where a level name without an article reads naturally, as in "we are now {0}" or "Welcome to
    /// {0}".
    /// </summary>
    public static readonly string[] BondGrowth = {
        "Our bond grew: {0}. I trust you a little more!",
        "Friendship update: we are now {0}.",
        "All these little moments made us {0}.",
        "My tiny heart says our bond is {0} now.",
        "We reached {0}! That feels wonderfully cozy.",
        "I have filed us under {0} in my important memories.",
        "New friendship chapter: {0}.",
        "Your kindness moved our bond to {0}.",
        "Look at us—we have become {0}.",
        "The official snuffle report calls us {0}.",
        "I trust you more every day. We are {0} now.",
        "A new bond level! Welcome to {0}."
    };

    /// <summary>
    /// Twelve lines for loading the timed feeder. The text spells out its arithmetic: one pouch
    /// makes ten portions, one served at once and nine kept for hourly refills (1 + 9 = 10),
    /// covering ten hours. These figures are text only, and nothing in this class enforces them.
    /// </summary>
    public static readonly string[] FeederLoaded = {
        "Ten little meals are tucked inside. I am ready for a cozy night!",
        "Feeder loaded: one bowl now and nine hourly refills waiting.",
        "My overnight crunch station is officially prepared.",
        "Ten portions secured. Future Hazel sends her thanks.",
        "The hopper is full and the first tiny dinner is served.",
        "That should keep my tummy comfortable for the next ten hours.",
        "Kibble schedule activated. Very responsible and very crunchy.",
        "You stocked my feeder! I can look after my tummy while you rest.",
        "One pouch became ten well-timed little meals.",
        "My midnight snack plan has excellent engineering.",
        "The automatic dinner machine is ready for duty.",
        "Food security achieved. Please accept one grateful snuffle."
    };

    /// <summary>
    /// Twelve lines for an unloaded feeder. Most point to a kibble pouch or loading the hopper as
    /// the fix, and one repeats the ten-portion figure.
    /// </summary>
    public static readonly string[] FeederEmpty = {
        "The timed feeder needs a kibble pouch before it can help.",
        "My automatic dinner machine is empty. Could you load the hopper?",
        "No crunches inside yet—drag the kibble onto this feeder.",
        "This clever feeder is waiting for its ten portions.",
        "The tray is empty because the hopper has not been loaded.",
        "Kibble goes in the top, hourly meals come out below.",
        "Could you stock this with one kibble pouch?",
        "The feeder is ready; it only needs dinner ingredients.",
        "An empty hopper is a very quiet snack machine.",
        "Please load the feeder before bedtime.",
        "This can watch over my tummy once it has kibble.",
        "Automatic meals require one manual pouch first."
    };

    /// <summary>
    /// Twelve lines for a loaded feeder between servings, repeating the one-portion-per-hour rule.
    /// The text says that even with portions still in the hopper, nothing more comes until the hour
    /// passes.
    /// </summary>
    public static readonly string[] FeederWaiting = {
        "The next portion is still getting ready. It dispenses once each hour.",
        "No tray refill yet—the feeder is keeping its hourly schedule.",
        "The hopper is loaded. My next little meal arrives on the hour.",
        "Future kibble is safely stored; this tray is between servings.",
        "The snack clock is ticking very responsibly.",
        "My next portion will dispense after its one-hour pause.",
        "The feeder has more food, but it will not overfeed me.",
        "A fresh serving is scheduled. Tiny patience required.",
        "The automatic tray is resting between hourly meals.",
        "More crunches are coming when the timer says so.",
        "The hopper still has meals tucked away for later.",
        "One portion per hour keeps my tummy cared for without overdoing it."
    };

    /// <summary>
    /// Twelve lines for switching the floor-cleaning robot on and sending it out from its dock.
    /// CleanerOff, CleanerFoundMess and CleanerDocking cover the rest of its cycle.
    /// </summary>
    public static readonly string[] CleanerOn = {
        "Tiny cleaner awake. Patrol begins now!",
        "Power on. The little brushes are ready.",
        "Cleanup rover reporting for duty.",
        "Dock released. Commencing one very tidy lap.",
        "The green light means go clean everything.",
        "Brushes spinning. Crumbs should be nervous.",
        "Our tiny floor helper has begun its rounds.",
        "Patrol mode activated with maximum neatness.",
        "Off it goes on its first cleaning circuit.",
        "The cleaner is awake and mapping a cozy route.",
        "One small robot, one very large monitor patrol.",
        "Cleaning mission accepted. The dock will wait here."
    };

    /// <summary>
    /// Twelve lines for powering the cleaner down. Most have it heading back to its dock rather
    /// than stopping where it is.
    /// </summary>
    public static readonly string[] CleanerOff = {
        "Power off. It will return to its dock.",
        "Home time, little cleaner.",
        "Patrol cancelled. Returning to charge.",
        "The cleaner heard you and is heading home.",
        "Brushes slowing; docking route selected.",
        "Back to the station for a quiet rest.",
        "Cleanup patrol complete for now.",
        "It is finding its little parking spot.",
        "Power-down requested. Docking carefully.",
        "The tiny cleaner is going home.",
        "Return-to-dock mode is active.",
        "Its green light is dimming on the way back."
    };

    /// <summary>
    /// Twelve lines for the cleaner picking up a mess. Most say it has to return to the dock and
    /// wash before carrying on.
    /// </summary>
    public static readonly string[] CleanerFoundMess = {
        "Mess collected! It needs a quick dock cleaning now.",
        "Tiny sanitation mission complete. Back to the station!",
        "The cleaner caught it. Time to rinse its brushes.",
        "One mess aboard; returning home to clean itself.",
        "Scoop successful. Dock cycle required.",
        "That spot is tidy again. The robot is heading back.",
        "Collected and contained. Now for a station wash.",
        "The spinning brush found its target.",
        "Clean floor achieved. Docking for maintenance.",
        "One cleanup finished, one return trip beginning.",
        "The mess is gone and the cleaner needs its bath.",
        "Automatic cleanup complete. Please allow one tiny pit stop."
    };

    /// <summary>
    /// Twelve lines for the cleaner parked and washing at its dock, the step after
    /// CleanerFoundMess. One says patrol will resume soon after.
    /// </summary>
    public static readonly string[] CleanerDocking = {
        "Docked safely. Its brushes are getting clean.",
        "The station is washing away the last little mess.",
        "Tiny cleaner bath in progress.",
        "Dock contacts connected. Cleaning cycle started.",
        "The robot is home for a quick scrub.",
        "Brush rinse underway; patrol will resume soon.",
        "A little maintenance after a very useful trip.",
        "The dock is cleaning every spinning bristle.",
        "Sanitation station engaged.",
        "It parked perfectly and started its wash cycle.",
        "The cleaner is refreshing itself for the next mess.",
        "Home, charging, and getting wonderfully tidy."
    };

    /// <summary>
    /// Thirty short encouraging sayings, the largest pool here. Pick's Next(30) returns 0 to 29, so
    /// any one saying comes up about once in thirty draws. Unlike the situation pools, none refers
    /// to an event, so they fit any moment.
    /// </summary>
    public static readonly string[] Hazelisms = {
        "One small paw across the desk can begin one enormous adventure.",
        "A huge task is often tiny tasks wearing one very large coat.",
        "You do not have to finish the whole forest. One leaf is progress.",
        "If today feels prickly, we can still find one soft corner.",
        "Slow progress is still progress. I have very short legs; I checked.",
        "Rest belongs in the adventure. Even brave paws need a blanket.",
        "You made it through every difficult minute that brought you here.",
        "A mistake means you were brave enough to try something.",
        "Some days the victory is simply not rolling under the furniture.",
        "Take a breath. I will handle the extremely important sniffing.",
        "You bring the plan; I will bring approximately four useful paws.",
        "Tiny steps count double when the hill is large.",
        "Be kind to yourself. I am small, but I will enforce this rule.",
        "The future arrives one minute at a time—conveniently bite-sized.",
        "A pause is a strategic hedgehog loaf.",
        "You may begin again without scolding the version of you who tried first.",
        "I believe in you with my whole heart and half my snack budget.",
        "We only need possible today. Perfect can wait outside.",
        "Your pace is allowed to look exactly like your pace.",
        "Courage sometimes sounds like: fine, I will try one little thing.",
        "Please drink some water. This message was sponsored by your desk hedgehog.",
        "I checked beneath the keyboard. Your motivation may be napping.",
        "If the plan fails, we call it field research and look thoughtful.",
        "I considered the problem carefully. My conclusion is snacks.",
        "The cursor keeps running away, yet I remain optimistic.",
        "I would help with paperwork, but my signature is mostly paw.",
        "Today's forecast: scattered tasks with a strong chance of cozy.",
        "Even your computer needs sleep, and it never apologizes for restarting.",
        "I am gathering emotional moss. It looks suspiciously like procrastinating.",
        "We make a good team: you know things, and I fit behind windows."
    };
    /// <summary>
    /// Six warm, sincere lines; with KindFriend, the smallest pools here. Next(6) gives each line a
    /// one-in-six chance, so repeats within a few picks are likely. These two pools use typographic
    /// apostrophes (’) where the rest of the class uses straight ones, so an exact match against a
    /// straight-apostrophe copy of these strings fails.
    /// </summary>
    public static readonly string[] NoticeGood =
    {
        "I’m really glad you’re here with me. You matter to me.",
        "You make this little corner feel safer just by being here.",
        "I noticed that you came back. I’m always happy when you do.",
        "You have been trying, even when today made that hard. I see that.",
        "I like sharing ordinary minutes with you. They feel important to me.",
        "Something good I noticed: you are still here, and we still have each other."
    };

    /// <summary>
    /// Six gentle reassurance lines, the same size as NoticeGood. Pick keeps no record of its last
    /// choice, so two picks in a row return the same line one time in six.
    /// </summary>
    public static readonly string[] KindFriend =
    {
        "You don’t have to carry all of today by yourself. I’m here with you.",
        "You deserve the same patience you would give someone you love.",
        "Whatever today asked of you, I’m proud that you made it this far.",
        "You never have to earn kindness from me. You already have it.",
        "We can take the next part one small step at a time, together.",
        "I care about you on the difficult days too. Especially those days."
    };
}
