/*
 * Holds one companion's live state (kind, pose, dozens of timers, held and targeted items, burrow,
 * spin dash and together-activity data) and turns it into read-only views for drawing, status text
 * and tests. Pose changes made through Set record the old pose and a transition length from
 * PetAnimation, which TransitionProgress and Transitioning read back. Many views compare absolute
 * timer fields with lastGameTime, so they reflect the last time that field was stored, which Reset
 * does first. Reset, also run by SetKind, clears almost all state and reschedules future events
 * from g.Time plus random offsets. React and ShowConversationEmote set short-lived emotes but do
 * nothing while burrowing.
 */
using System;
using System.Windows;

namespace JaldeVik;

public sealed partial class HedgehogBrain
{
 /// <summary>
 /// Profile is looked up from Kind on every read. Pose is a public field, so assigning it directly
 /// skips Set and leaves PreviousPose, PoseTime and the transition timing untouched.
 /// </summary>
 public CompanionKind Kind{get;private set;}=CompanionKind.Hedgehog; public PetPose Pose=PetPose.Land; public PetPose PreviousPose{get;private set;}=PetPose.Land; public CompanionProfile Profile=>Companions.Get(Kind); public PetEmote Emote{get;private set;}=PetEmote.None;
 public double PoseTime,TransitionTime,TransitionLength,HoleLife,StepDistance,ExitHoleLife; public Point Hole,ExitHole; Point burrowDestination,bedPosition;
 /// <summary>
 /// All four distances are measured from the hide log's X position. They are used together by
 /// HideLogLiftForTest and, through HideLogWoodFrontStartForTest, by
 /// HideLogFrontShellCoversForTest.
 /// </summary>
 const double HideLogOpeningOffset=48,HideLogExitOffset=96;
 const double HideLogStepUp=10,HideLogInteriorStartOffset=18;
 internal const double HideLogOpeningOffsetForTest=HideLogOpeningOffset;
 /// <summary>
 /// EnergyMultiplier returns this factor only while the run timer is still ahead of the game time.
 /// </summary>
 internal const double RunSpeedMultiplier=1.3;
 internal const double BackpackPutOnSeconds=2.4;
 internal const double DressUpSeconds=1.8;

 /// <summary>
 /// Most of these fields hold absolute game times that are compared with lastGameTime or g.Time, so
 /// 0 reads as expired. Grumpy is the exception: it only tests grumpyUntil against zero.
 /// </summary>
 double followUntil,digStartX,digTargetX,nextStepSound,idle,mouseRecent,emoteUntil,ballChaseUntil,hyperUntil,runUntil,lastGameTime,grumpyUntil,nextDreamAt,dreamUntil,scaredUntil,thoughtUntil,nextBlanketPlay,nextSnackSeekAt,blanketCarryUntil,pendingWakeBlanketDuration,nextComfortVisit,nextHideLogVisit,plushCarryUntil,logPauseUntil,nearJoyTick,bellMotionDuration,bellMotionStartX,bellMotionDistance,postBurrowInteractionAt,pausedBackpackUntil;
 int logPassCount,earthBurrowCount;bool crossingLog,hideLogOccluded,backpackDuringCare,resumingBackpack,waveBeforeBurrow,coffeeCrashPending,wetPotty,longBlanketCarry,bellPull,carriedAsleep,sleepCarryTooFast;
 Rect? burrowArrivalPlatform,platform;long burrowArrivalSupportId,bellPlaySupportId;public bool Typing;
 Point sleepCarryLastPoint,actionTarget,lastMouse,jumpStart;double sleepCarryLastTime;
 int stage;bool climbRightSide,platformTouchesGround,movingWithBackpack;double exploreTargetX,exploreUntil,edgePauseUntil,pendingEdgeTarget,fallVelocity,fallStartY,tossVelocityX,houseExitSide;int bellPushes;
 PetItem liftRequestedItem,activeToy,dressingItem;double toyAge,dressingStarted;int leafVisits;bool toyNest;Game leafSoundGame;string leafSoundCue;
 int spinDashStage,togetherBreaths;double spinDashStageStartedAt,spinDashEndsAt,spinDashAchievementUntil,lastSpinDashBounceAt,lastSpinDashBallHitAt;
 Vector spinDashVelocity;bool spinDashHadHorizontalBounce,spinDashHadWindowBounce,spinDashShowAchievement;
 double togetherStartedAt,togetherUntil;
 internal string TogetherActivityForTest=>togetherActivity;
 internal int TogetherBreathsForTest=>togetherBreaths;
 /// <summary>
 /// The paused backpack is reported only while backpackDuringCare is set; otherwise this is null
 /// even if pausedBackpack still holds an item.
 /// </summary>
 internal PetItem CareBackpackForRender=>backpackDuringCare?pausedBackpack:null;
 internal bool CareBackpackBehindForRender=>CareBackpackForRender!=null&&Pose is PetPose.Eat or PetPose.Drink;
 /// <summary>
 /// The care backpack takes priority. Otherwise the target counts as worn only when it is a plush
 /// that is marked in use.
 /// </summary>
 internal PetItem WornTeddy=>CareBackpackForRender??(TargetItem?.Kind==ItemKind.Plush&&TargetItem.InUse?TargetItem:null);
 /// <summary>
 /// True in any of the six burrow poses. HiddenUnderground is the subset of those poses in which
 /// she is not drawn above ground.
 /// </summary>
 public bool Burrowing=>Pose is PetPose.Dig or PetPose.HoleWave or PetPose.Underground or PetPose.BreakingOut or PetPose.Emerging or PetPose.EmergeSettle;
 public bool HiddenUnderground=>Pose is PetPose.Underground or PetPose.BreakingOut;
 /// <summary>
 /// Hyper is checked before Running, and both are checked before the pose. For example, a Walk pose
 /// during a run reads "zooming around after her ball", not the walk text. Poses that are not
 /// listed fall through to the default text.
 /// </summary>
 public string Status=>Hyper?"racing around with coffee zoomies":Running?"zooming around after her ball":Pose switch{
  PetPose.Sniff=>Kind switch{CompanionKind.Owl=>"observing thoughtfully",CompanionKind.Axolotl=>"peeking out shyly",CompanionKind.Otter=>"looking for the next game",CompanionKind.Treefrog=>"waiting for a fly",CompanionKind.Kitty=>"supervising your cursor",CompanionKind.Dinosaur=>"stomping around",_=>"snuffling around"},
  PetPose.Walk=>ChasingBall?"excitedly chasing her bouncy ball":"taking a tiny stroll",
  PetPose.Follow=>"following your cursor at a polite distance",
  PetPose.Type=>Kind==CompanionKind.Owl?"studying beside you":"sitting up and typing on her tiny keyboard",
  PetPose.Dig=>WaterPortal?"diving through a tiny puddle":"digging a proper little tunnel",
  PetPose.HoleWave=>"waving goodbye from her new burrow",
  PetPose.Underground=>"exploring a secret tunnel underground",
  PetPose.BreakingOut=>"cracking open a new tunnel exit",
  PetPose.Emerging=>"carefully crawling out of a fresh little hole",
  PetPose.EmergeSettle=>"planting her paws and shaking off the tunnel dirt",
  PetPose.Rest=>"resting flat and awake on her little tummy",
  PetPose.SpinDash=>SpinDashStageForRender==1?"coiling into a secret spin dash":SpinDashStageForRender==2?"ricocheting through a blue rolling-energy shell":"wobbling after her secret spin dash",
  PetPose.Curl=>"curling into a cozy sleeping ball",
  PetPose.Sleep=>SleepingInHouse?"sleeping safely inside her little house":SleepingOnCushion?"sleeping curled up on her cushion":SleepingInBed?"sleeping snugly in her cozy bed":"napping right where she curled up",
  PetPose.Wake=>"stretching and blinking herself awake",
  PetPose.Climb=>Kind==CompanionKind.Treefrog?"sticking to a window edge":"waiting safely on the floor",
  PetPose.Peer=>"peering carefully over a window ledge",
  PetPose.Held=>"being carried safely in your hand",
  PetPose.Fall=>"tumbling through the air",
  PetPose.Jump=>"making an enthusiastic little leap",
  PetPose.Land=>"steadying her paws after a jump",
  PetPose.Eat=>"holding and enjoying a tasty snack",
  PetPose.Drink=>"holding her cup and taking careful sips",
  PetPose.FountainDrink=>"lapping from her little moving water fountain",
  PetPose.Coffee=>"sitting up for a tiny coffee break",
  PetPose.FernNibble=>"nibbling one crunchy fern leaf",
  PetPose.FeederEat=>"nibbling kibble from her timed feeder",
  PetPose.ItemInteract=>TargetItem==null?"investigating a little object":"carefully investigating the "+PetItem.Name(TargetItem.Kind).ToLowerInvariant(),
  PetPose.HouseRest=>"peeking contentedly from her little house",
  PetPose.CushionSit=>"sitting proudly on her tufted cushion",
  PetPose.PlushPlay=>"cuddling her floppy plush friend",
  PetPose.PlushCarry=>"taking her tiny teddy backpack on an adventure",
  PetPose.Play=>"playing with one of her favorite things",
  PetPose.BallPlay=>"pouncing, batting, and nose-booping her ball",
  PetPose.BellPlay=>"pushing and pawing her jingly bell",
  PetPose.BlanketDrag=>"carrying her blanket by one corner",
  PetPose.Cuddle=>"enjoying a gentle little head pat",
  PetPose.Potty=>"having a private little potty moment",
  PetPose.Hide=>"hiding somewhere that feels safe",
  PetPose.Hunt=>"hunting a very suspicious fly",
  PetPose.Swat=>"playfully ambushing your cursor",
  PetPose.Chew=>"taste-testing a window corner",
  PetPose.Stretch=>"doing a long, sleepy stretch",
  PetPose.Groom=>"carefully grooming her soft little quills",
  PetPose.Yawn=>"letting out a tremendous tiny yawn",
  PetPose.Emote=>Emote switch{PetEmote.Heart=>"sending you a tiny heart",PetEmote.Snack=>"daydreaming about a favorite snack",PetEmote.Play=>"thinking excitedly about playtime",PetEmote.Sleepy=>"getting adorably sleepy",PetEmote.Leaf=>"admiring something leafy",PetEmote.Grumpy=>"feeling a little grumpy",_=>"sharing a little feeling with you"},
  _=>"enjoying her day on your desktop"};
 /// <summary>
 /// carriedAsleep keeps her asleep while Pose is Held, so SleepingWhileHeld and the bed checks
 /// below can all be true at once.
 /// </summary>
 public bool Asleep=>carriedAsleep||Pose is PetPose.Sleep or PetPose.Curl;
 /// <summary>
 /// A house or cushion also satisfies this check. Status tests house, then cushion, then bed, so
 /// the more specific wording wins.
 /// </summary>
 public bool SleepingInBed=>Asleep&&restingBed!=null;
 public bool SleepingInHouse=>Asleep&&restingBed?.Kind==ItemKind.House;
 public bool SleepingOnCushion=>Asleep&&restingBed?.Kind==ItemKind.Cushion;
 /// <summary>
 /// Yawn and Wake count as resting here but not in Asleep, so the bed stays drawn through the yawn
 /// before sleep and the wake after it, until she starts to leave the house.
 /// </summary>
 internal PetItem RestingBedForRender=>!HouseExiting&&Pose is PetPose.Sleep or PetPose.Curl or PetPose.Yawn or PetPose.Wake?restingBed:null;
 public bool ActiveExercise=>Pose is PetPose.Follow or PetPose.Play or PetPose.BallPlay or PetPose.BellPlay or PetPose.Jump or PetPose.Hunt or PetPose.Swat or PetPose.Chew or PetPose.PlushPlay or PetPose.PlushCarry or PetPose.SpinDash||ChasingBall||Running;
 public bool DreamNeedsCare{get;private set;}
 public ItemKind? ThoughtItem{get;private set;}
 internal double ThoughtUntilForRender=>thoughtUntil;internal double DreamUntilForRender=>dreamUntil;internal double EmoteUntilForRender=>emoteUntil;
 public bool Grumpy=>grumpyUntil>0;
 public bool Held=>Pose==PetPose.Held||movingWithBackpack;
 public bool Falling=>Pose==PetPose.Fall;
 public bool SpinDashActive=>spinDashStage!=0;
 internal int SpinDashStageForRender=>spinDashStage;
 /// <summary>
 /// Stage 1 fills over 1.15 s and stage 3 over 1.35 s. Stage 2 fills over the span up to
 /// spinDashEndsAt, with a .01 floor that keeps the divisor above zero. For example, stage 2
 /// starting at 10 and ending at 12 gives .5 at time 11. Any other stage gives 0.
 /// </summary>
 internal double SpinDashStageProgressForRender=>spinDashStage switch{1=>Math.Clamp((lastGameTime-spinDashStageStartedAt)/1.15,0,1),2=>Math.Clamp((lastGameTime-spinDashStageStartedAt)/Math.Max(.01,spinDashEndsAt-spinDashStageStartedAt),0,1),3=>Math.Clamp((lastGameTime-spinDashStageStartedAt)/1.35,0,1),_=>0};
 internal Vector SpinDashVelocityForRender=>spinDashVelocity;internal double SpinDashAchievementUntilForRender=>spinDashAchievementUntil;
 internal int RapidPetCountForTest=>petClickTimes.Count;
 internal bool SpinDashHadHorizontalBounceForTest=>spinDashHadHorizontalBounce;internal bool SpinDashHadWindowBounceForTest=>spinDashHadWindowBounce;
 /// <summary>
 /// Speed is always 1450, and direction only picks the horizontal sign: a value of -3 gives
 /// negative X and a value of 0 counts as rightward. Y is negative, so the ball launches upward in
 /// screen coordinates.
 /// </summary>
 internal static Vector SpinDashBallLaunchVelocity(double direction){double s=direction<0?-1:1,angle=0.9599310885968813;return new(s*Math.Cos(angle)*1450,-Math.Sin(angle)*1450);}
 /// <summary>
 /// An empty activity string means no together activity; Reset sets it to "".
 /// </summary>
 public bool TogetherActive=>togetherActivity.Length>0;
 internal bool QuietTogetherActive=>togetherActivity=="Quiet minute";
 internal bool TogetherDeskResetActive=>togetherActivity is "Tiny desk reset" or "Tidy together";
 PetItem togetherResetTarget;
 internal ItemKind? TogetherRenderItemForRender=>togetherActivity=="Water break"?ItemKind.Water:null;
 /// <summary>
 /// Age is measured from togetherStartedAt against lastGameTime and floored at 0. Breathing scales
 /// both axes from 1 up to 1.1: at age 2 the cycle is .5, so the wave is 1 and the scale is 1.1.
 /// Stretching widens only X, up to 1.2, and returns to 1 at 4.8 s.
 /// </summary>
 internal Vector TogetherScaleForRender{get{double age=Math.Max(0,lastGameTime-togetherStartedAt);
   // One normalized cycle over four seconds keeps the animation seamless.
   if(togetherActivity=="Slow breathing"){double cycle=age/4,wave=.5-.5*Math.Cos((cycle-Math.Floor(cycle))*Math.PI*2);double v=1+.1*wave;return new(v,v);}
   // Rise, hold, and settle make one ending state explicit.
   if(togetherActivity=="Gentle stretch"){double p=Math.Clamp(age/4.8,0,1),e=p<.25?SmoothStep(p/.25):p<.72?1:1-SmoothStep((p-.72)/.28);return new(1+.2*e,1);}
   return new Vector(1,1);}}
 /// <summary>
 /// Clamps to 0..1, then eases with zero slope at both ends. For example, .25 maps to .15625 and .5
 /// maps to .5.
 /// </summary>
 static double SmoothStep(double p){p=Math.Clamp(p,0,1);return p*p*(3-2*p);}
 bool backpackFalling,sleepingWithBackpack;
 double backpackFallLag;
 internal bool BackpackFallingForRender=>backpackFalling;
 internal double BackpackFallLagForRender=>backpackFallLag;
 /// <summary>
 /// All three conditions must hold: the flag is set, the pose is Sleep, Curl or Yawn, and the
 /// target is an in-use plush. Clearing the plush target therefore hides the sleeping backpack even
 /// if the flag stays set.
 /// </summary>
 internal bool SleepingWithBackpackForRender=>sleepingWithBackpack&&Pose is PetPose.Sleep or PetPose.Curl or PetPose.Yawn&&TargetItem?.Kind==ItemKind.Plush&&TargetItem.InUse;bool sleepAfterLanding, exhaustedAfterLanding; public double LastFallDistance { get; private set; } public long SupportId => supportId;
 long supportId; public PetItem TargetItem { get; private set; } PetItem burrowItem,restingBed,pendingWakeBlanket,wakeTargetItem,postBurrowItem,postFountainItem,pausedBackpack;
 bool fountainExiting;double fountainExitStartedAt,fountainExitStartX,fountainExitTargetX;

 internal PetItem PostBurrowItemForTest=>postBurrowItem;internal bool FountainExitingForTest=>fountainExiting;internal PetItem PostFountainItemForTest=>postFountainItem;
 internal PetItem LiftRequestedItemForTest=>liftRequestedItem;
 internal PetItem WakeTargetItemForTest=>wakeTargetItem;
 /// <summary>
 /// Otters and axolotls use the water portal, which changes the Dig status text and shortens the
 /// break-out and emerge durations below.
 /// </summary>
 public bool Exploring => platform.HasValue; public double NextNapAt => nextNap; public bool WaterPortal => Kind is CompanionKind.Otter or CompanionKind.Axolotl;
 public bool DraggingBlanket => false;
 public bool KeepingTuckedBlanket(PetItem blanket) => false;
 /// <summary>
 /// With a uniform roll in 0..1 this succeeds 30% of the time.
 /// </summary>
 internal static bool WakeBlanketCarryRoll(double roll)=>roll<.3;
 /// <summary>
 /// Maps the roll onto 10..30 seconds, so a roll of .5 gives 20. Clamping below 1 keeps even an
 /// out-of-range roll just under 30.
 /// </summary>
 internal static double WakeBlanketCarryDuration(double roll)=>10+Math.Clamp(roll,0,.999999)*20;
 internal void StartWakeBlanketCarryForTest(Game g,PetItem blanket,double duration){}
 /// <summary>
 /// Both conditions are needed: the target must be a ball and the chase timer must be ahead of the
 /// last stored time.
 /// </summary>
 public bool ChasingBall => TargetItem?.Kind == ItemKind.Ball && ballChaseUntil > lastGameTime;
 public bool Hyper => hyperUntil > lastGameTime; public bool Running => runUntil > lastGameTime; internal bool SleepingWhileHeld => Held && carriedAsleep;
 /// <summary>
 /// TransitionProgress is 1 when no transition length is set. For example, a length of .4 with .1
 /// elapsed gives .25. Transitioning also needs PreviousPose to differ from Pose, so re-entering
 /// the same pose never reports a transition.
 /// </summary>
 public double DigDuration => digDuration; public double UndergroundDuration => undergroundDuration; public double BreakOutDuration => WaterPortal ? .95 : 1.45; public double EmergeDuration => WaterPortal ? .95 : 1.9; public double EmergeSettleDuration => WaterPortal ? .35 : .85; public bool WavingFromHole => Pose == PetPose.HoleWave; public bool ClimbingRightSide => climbRightSide; public bool PeeringAtEdge => Pose == PetPose.Peer; public double TransitionProgress => TransitionLength <= 0 ? 1 : Math.Clamp(TransitionTime / TransitionLength, 0, 1); public bool Transitioning => TransitionProgress < 1 && PreviousPose != Pose; internal bool EdgeSlipOutcomeForTest() => ShouldSlipAtEdge(); internal int UnreachableDecisionForTest() => NextUnreachableDecision();
 internal double BellMotionDurationForTest=>bellMotionDuration;internal bool BellPullingForTest=>bellPull;
 internal void ConfigureBellMotionForTest(double duration,double distance,bool pull){bellMotionDuration=duration;bellMotionDistance=distance;bellPull=pull;}
 /// <summary>
 /// Each trigger moves the next visit to the current game time so it is due straight away. Setting
 /// logPassCount to 2 prepares the log-pause state.
 /// </summary>
 internal void TriggerComfortVisitForTest(Game g)=>nextComfortVisit=g.Time;internal void TriggerHideLogVisitForTest(Game g)=>nextHideLogVisit=g.Time;internal void PrepareHideLogPauseForTest()=>logPassCount=2;internal bool CrossingHideLogForTest=>crossingLog;internal bool HideLogOccludedForRender=>hideLogOccluded;
 /// <summary>
 /// The wooden front begins 18 units left of the log, the same point where the lift's rise ends.
 /// </summary>
 internal static double HideLogWoodFrontStartForTest(double logX)=>logX-HideLogInteriorStartOffset;
 /// <summary>
 /// The lift has four zones measured from the log: zero outside the range from -48 to +96, an eased
 /// rise over the 30 units from -48 to -18, a flat 10 units of step-up through the interior up to
 /// +48, then an eased fall over the last 48 units. For example, a pet 33 units left of the log is
 /// halfway up the rise, so its lift is 10*SmoothStep(.5) = 5.
 /// </summary>
 internal static double HideLogLiftForTest(double petX,double logX){double d=petX-logX;if(d<=-HideLogOpeningOffset||d>=HideLogExitOffset)return 0;if(d<-HideLogInteriorStartOffset)return HideLogStepUp*SmoothStep((d+HideLogOpeningOffset)/30);if(d<=HideLogOpeningOffset)return HideLogStepUp;return HideLogStepUp*(1-SmoothStep((d-HideLogOpeningOffset)/48));}
 /// <summary>
 /// Both ends are exclusive. For a log at 200 the shell covers pets strictly between 182 and 247.
 /// </summary>
 internal static bool HideLogFrontShellCoversForTest(double petX,double logX)=>petX>HideLogWoodFrontStartForTest(logX)&&petX<logX+HideLogOpeningOffset-1;
 /// <summary>
 /// Unlike Running, EnergyMultiplier compares with the passed game time, not lastGameTime.
 /// RunSeconds maps a roll onto 5..15 seconds, so .5 gives 10.
 /// </summary>
 public double EnergyMultiplier(Game g)=>g.Time<runUntil?RunSpeedMultiplier:1; internal double RunRemainingForTest(Game g)=>Math.Max(0,runUntil-g.Time);internal static double RunSeconds(double roll)=>5+Math.Clamp(roll,0,.999999)*10;
 /// <summary>
 /// Only the owl speaks here, and after a word it waits an hour before nextWord is due again. Every
 /// other kind returns without changing anything.
 /// </summary>
 public void TeachWord(Game g){if(Kind==CompanionKind.Owl){g.Say(CompanionVoice.Word(voice),8,false);g.Sound("hoot");nextWord=g.Time+3600;}}
 int explorePasses,edgeVisits,unreachableDecisions,returnDecisions;
 internal void TriggerScaredForTest(Game g)=>nextScaredAt=g.Time;
 /// <summary>
 /// Reset runs before Say, so the greeting uses the profile of the new kind.
 /// </summary>
 public void SetKind(CompanionKind kind,Game g){Kind=kind;Reset(g);g.Say($"Hi! I'm {Profile.Name}, your {Profile.Animal.ToLowerInvariant()} friend.",5,false);}
 /// <summary>
 /// Schedules the next nap 30 to 180 seconds after the current time.
 /// </summary>
 void ScheduleNap(Game g) => nextNap=g.Time+30+random.NextDouble()*150;
 /// <summary>
 /// lastGameTime is stored first, so the timer-based views compare against the reset time. InUse
 /// and BeingDraggedByPet are cleared on every room item, not just the ones she was using.
 /// NextHazelismAt is rescheduled only if it is already due, so a pending one survives. The final
 /// target is 100 units right of her, clamped within the area with a 55-unit margin.
 /// </summary>
 public void Reset(Game g){lastGameTime=g.Time;SyncDressing();RoyalWear.Sync(g);Memory.EnsureNeeds();if(activeToy!=null&&!ToyActive)ClearToy();foreach(var i in g.Room.Items)i.InUse=i.BeingDraggedByPet=false;ClearToy();Pose=PreviousPose=PetPose.Land;PoseTime=TransitionTime=TransitionLength=0;HoleLife=0;platform=null;stage=0;supportId=0;TargetItem=liftRequestedItem=null;burrowItem=null;restingBed=null;pendingWakeBlanket=wakeTargetItem=postBurrowItem=postFountainItem=null;burrowArrivalPlatform=null;burrowArrivalSupportId=bellPlaySupportId=0;fallVelocity=tossVelocityX=backpackFallLag=0;movingWithBackpack=backpackFalling=sleepingWithBackpack=false;Emote=PetEmote.None;emoteUntil=ballChaseUntil=hyperUntil=runUntil=0;coffeeCrashPending=false;carriedAsleep=sleepCarryTooFast=sleepAfterLanding=exhaustedAfterLanding=false;sleepCarryLastPoint=g.PetPosition;sleepCarryLastTime=g.Time;petClickTimes.Clear();spinDashStage=0;spinDashStageStartedAt=spinDashEndsAt=spinDashAchievementUntil=lastSpinDashBounceAt=lastSpinDashBallHitAt=0;lastSpinDashBallId="";spinDashVelocity=new();spinDashHadHorizontalBounce=spinDashHadWindowBounce=spinDashShowAchievement=false;togetherActivity="";togetherStartedAt=togetherUntil=0;togetherBreaths=0;togetherResetItems.Clear();togetherResetTarget=null;Typing=false;idle=0;mouseRecent=0;nextDig=g.Time+120+random.Next(61);ScheduleNap(g);nextCompliment=g.Time+14;if(Memory.NextHazelismAt<=Memory.ActiveSeconds)Memory.NextHazelismAt=Memory.ActiveSeconds+600+random.Next(301);nextSpeciesAction=g.Time+8;nextWord=g.Time+3600;nextScaredAt=g.Time+3300+random.Next(601);grumpyUntil=nextDreamAt=dreamUntil=scaredUntil=thoughtUntil=0;floorSleepTarget=75;DreamText="";DreamNeedsCare=false;ThoughtItem=null;nextFollowAt=g.Time+8;followUntil=0;nextAmbientSound=g.Time+18+random.Next(28);nextStepSound=0;nextIdlePerformance=g.Time+18+random.Next(24);nextNeedThoughtAt=g.Time+180+random.Next(61);nextBlanketPlay=g.Time+75+random.Next(106);nextSnackSeekAt=0;nextComfortVisit=g.Time+35+random.Next(56);nextHideLogVisit=g.Time+45+random.Next(46);StepDistance=0;ExitHoleLife=0;explorePasses=edgeVisits=unreachableDecisions=returnDecisions=bellPushes=logPassCount=0;edgePauseUntil=pendingEdgeTarget=blanketCarryUntil=pendingWakeBlanketDuration=plushCarryUntil=postBurrowInteractionAt=fountainExitStartedAt=fountainExitStartX=fountainExitTargetX=logPauseUntil=0;longBlanketCarry=false;pausedBackpack=null;pausedBackpackUntil=0;resumingBackpack=false;backpackDuringCare=false;platformTouchesGround=fountainExiting=crossingLog=hideLogOccluded=false;var area=g.PetAreaAt(g.PetPosition);targetX=Game.ClampWithinMargin(g.PetPosition.X+100,area.Left,area.Right,55);}
 /// <summary>
 /// Entering Wake always sets requestedNapRemaining to -1, even when already awake. The transition
 /// length is worked out from the old pose before Pose is overwritten, and setting the current pose
 /// again leaves PoseTime running.
 /// </summary>
 void Set(PetPose pose){if(pose==PetPose.Wake)requestedNapRemaining=-1;if(Pose!=pose){PreviousPose=Pose;TransitionTime=0;TransitionLength=PetAnimation.TransitionDuration(Pose,pose);Pose=pose;PoseTime=0;}}
 /// <summary>
 /// Fed gives Snack and Petted gives Heart; any other action gives Play. The emote lasts 3.4 s and
 /// is ignored while burrowing or during a together activity.
 /// </summary>
 public void React(CareAction action,Game g){if(Burrowing||TogetherActive)return;Emote=action==CareAction.Fed?PetEmote.Snack:action==CareAction.Petted?PetEmote.Heart:PetEmote.Play;emoteUntil=g.Time+3.4;}
 /// <summary>
 /// Unlike React, this still shows during a together activity and is blocked only by burrowing.
 /// </summary>
 public void ReactKeepsake(Game g){if(!Burrowing){Emote=PetEmote.Proud;emoteUntil=g.Time+4;}}
 /// <summary>
 /// Math.Max keeps a longer emote already running. For example, if emoteUntil is 20 and until is
 /// 15, the end time stays 20 while the emote itself is replaced.
 /// </summary>
 internal void ShowConversationEmote(PetEmote emote,double until){if(Burrowing||TogetherActive)return;Emote=emote;emoteUntil=Math.Max(emoteUntil,until);}
}
