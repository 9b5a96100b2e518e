/*
 * Picks a spoken line for a companion from per-kind phrase pools keyed by a moment string, and
 * builds the word-of-the-hour message. Hedgehogs are served from the shared `Dialogue` tables.
 * Every other kind uses the dictionaries here or inline arrays chosen by nested kind checks, with
 * a uniform pick from the `Random` the caller supplies. Unknown moment strings fall back to the
 * ambient pool.
 */
using System;
using System.Collections.Generic;

namespace JaldeVik;

public static class CompanionVoice
{
    /// <summary>
    /// Idle chatter, also used for any moment string that Pick does not recognise. Each of the
    /// seven kinds has at least one line, so the indexer in Pick finds an entry for every kind
    /// listed here.
    /// </summary>
    static readonly Dictionary<CompanionKind, string[]> Ambient = new()
    {
        [CompanionKind.Hedgehog] = new[]{"This is a very good corner.", "Tiny steps still count.", "I believe in your next little try.", "Your desk smells productive."},
        [CompanionKind.Owl] = new[]{"Practice turns difficult things into familiar things.", "A patient mind notices more.", "Ask one good question, then follow it.", "Rest is part of learning too.", "You do not need the whole path—only the next step.", "Curiosity is intelligence in motion."},
        [CompanionKind.Axolotl] = new[]{"I am cheering very quietly.", "Could I stay near this corner?", "You make brave look possible.", "I peeked. Your work looks lovely.", "Small progress is still progress."},
        [CompanionKind.Otter] = new[]{"Important question: can it be a game?", "I found fun! It was over here!", "Race you to the next task!", "That deserves a victory splash.", "Work first, belly slide immediately after."},
        [CompanionKind.Treefrog] = new[]{"Ribbit! That idea has legs.", "New plan: leap, stick, succeed.", "I can see a very snack-shaped speck.", "You are doing un-frog-gettably well.", "One jump at a time!"},
        [CompanionKind.Kitty] = new[]{"I saved you a warm spot.", "Your cursor looks chaseable.", "You may continue. I will supervise.", "That was excellent. Petting is an acceptable reward.", "I fit, therefore I sit."},
        [CompanionKind.Dinosaur] = new[]{"RAWR means excellent work.", "I have tiny arms and enormous confidence.", "This window corner looks delicious.", "Do the big thing. I will do the big roar.", "Your cursor cannot hide forever."}
    };
    /// <summary>
    /// Lines for being lifted, two per kind; looked up for the "pickup" moment.
    /// </summary>
    static readonly Dictionary<CompanionKind, string[]> Pickup = new()
    {
        [CompanionKind.Hedgehog] = new[]{"Air Hazel!", "Oh! A lift!"},
        [CompanionKind.Owl] = new[]{"A useful change in perspective.", "Observe: flight by human."},
        [CompanionKind.Axolotl] = new[]{"Oh! Gentle hands, please.", "I trust you... mostly."},
        [CompanionKind.Otter] = new[]{"Wheee! Again!", "Portable otter mode!"},
        [CompanionKind.Treefrog] = new[]{"Hop assist!", "New branch acquired!"},
        [CompanionKind.Kitty] = new[]{"I meant to be carried.", "Warm hands. Acceptable."},
        [CompanionKind.Dinosaur] = new[]{"The mighty beast has been lifted!", "Higher! I survey my kingdom!"}
    };
    /// <summary>
    /// Reaction after a play session; only the otter has more than one line.
    /// </summary>
    static readonly Dictionary<CompanionKind, string[]> Play = new()
    {
        [CompanionKind.Hedgehog] = new[]{"That was a lovely little game."},
        [CompanionKind.Owl] = new[]{"Play sharpens the mind."},
        [CompanionKind.Axolotl] = new[]{"I had fun... thank you."},
        [CompanionKind.Otter] = new[]{"BEST GAME. REMATCH!", "Again again again!"},
        [CompanionKind.Treefrog] = new[]{"It moved! I chased! Perfect!"},
        [CompanionKind.Kitty] = new[]{"I defeated it. Obviously."},
        [CompanionKind.Dinosaur] = new[]{"The toy has been conquered!"}
    };
    /// <summary>
    /// One line per kind after eating, returned for "food".
    /// </summary>
    static readonly Dictionary<CompanionKind, string[]> Food = new()
    {
        [CompanionKind.Hedgehog] = new[]{"Cronch. Thank you."},
        [CompanionKind.Owl] = new[]{"Nutrition supports cognition."},
        [CompanionKind.Axolotl] = new[]{"A snack? For me?"},
        [CompanionKind.Otter] = new[]{"Snack secured!"},
        [CompanionKind.Treefrog] = new[]{"Not a fly, but tasty!"},
        [CompanionKind.Kitty] = new[]{"I expected this."},
        [CompanionKind.Dinosaur] = new[]{"Tiny snack. MIGHTY CHOMP."}
    };
    /// <summary>
    /// One line per kind after drinking, returned for "drink".
    /// </summary>
    static readonly Dictionary<CompanionKind, string[]> Drink = new()
    {
        [CompanionKind.Hedgehog] = new[]{"Fresh water, happy Hazel."},
        [CompanionKind.Owl] = new[]{"Proper hydration supports clear thought."},
        [CompanionKind.Axolotl] = new[]{"A lovely little drink... thank you."},
        [CompanionKind.Otter] = new[]{"Refreshing! Splash approved!"},
        [CompanionKind.Treefrog] = new[]{"A perfect sip! Ribbit."},
        [CompanionKind.Kitty] = new[]{"The water was acceptable. More later."},
        [CompanionKind.Dinosaur] = new[]{"MIGHTY SIP COMPLETE!"}
    };
    /// <summary>
    /// Word and definition pairs drawn uniformly by Word. "sonder" appears twice with different
    /// definitions, so it comes up at twice the rate of any other word.
    /// </summary>
    static readonly (string Word, string Meaning)[] Words =
    {
        ("assiduous","showing steady, careful effort"),("lucid","clear and easy to understand"),("sonder","awareness that every stranger has a vivid life"),("mellifluous","pleasantly smooth to hear"),
        ("tenacious","not giving up easily"),("ineffable","too great to express in words"),("sagacious","wise and perceptive"),("petrichor","the earthy scent after rain"),
        ("equanimity","calmness in a difficult moment"),("resilient","able to recover and continue"),("ephemeral","lasting for a short time"),("serendipity","a fortunate discovery by chance"),
        ("perspicacious","quick to understand subtle things"),("verdant","green with growing plants"),("confluence","a meeting or flowing together"),("nascent","just beginning to develop"),
        ("munificent","more generous than expected"),("aplomb","confident self-possession"),("sonder","the realization that other lives are as rich as yours"),("susurrus","a whispering or rustling sound"),
        ("halcyon","calm, peaceful, and happy"),("quixotic","idealistic in an impractical but charming way"),("ebullient","overflowing with enthusiasm"),("laconic","using very few words")
    };

    /// <summary>
    /// Moment matching is exact and case-sensitive, so "Pickup" or an empty string gets the ambient
    /// lines.
    /// </summary>
    public static string Pick(CompanionKind kind, string moment, Random random)
    {
        // The hedgehog's vocabulary lives in Dialogue. "water" and other unlisted moments go to
        // its Generic table, not to the water lines below.
        if (kind == CompanionKind.Hedgehog)
        {
            var table = moment switch { "pickup"=>Dialogue.Pickup,"play"=>Dialogue.Ball,"food"=>Dialogue.Snack,"drink"=>Dialogue.Drink,"nap"=>Dialogue.Nap,"emerge"=>Dialogue.Emerge,"window"=>Dialogue.Window,"pet"=>Dialogue.PetAgain,_=>Dialogue.Generic };
            return Dialogue.Pick(random, table);
        }
        // For pickup, play, food and drink the dictionary indexer needs the kind as a key, and a
        // missing key throws KeyNotFoundException. The other moments build a small array on each
        // call, with a final default line for kinds not named in the chain.
        string[] lines = moment switch
        {
            "pickup"=>Pickup[kind],"play"=>Play[kind],"food"=>Food[kind],"drink"=>Drink[kind],
            "nap"=>kind==CompanionKind.Owl?new[]{"Even a scholar closes their eyes."}:kind==CompanionKind.Otter?new[]{"Wake me if fun happens."}:kind==CompanionKind.Axolotl?new[]{"I will hide in a dream for a while."}:kind==CompanionKind.Treefrog?new[]{"Leaf nap!"}:kind==CompanionKind.Kitty?new[]{"This spot is mine for napping."}:kind==CompanionKind.Dinosaur?new[]{"Prehistoric power nap!"}:new[]{"Curling up for a cozy nap."},
            "water"=>kind==CompanionKind.Otter?new[]{"Cannonball!","Splash tunnel!","Catch me downstream!"}:new[]{"I will be under the water... if you need me.","A quiet little swim.","See you from somewhere safer."},
            "emerge"=>kind==CompanionKind.Otter?new[]{"Ta-da! Maximum splash!","Puddle delivery!"}:kind==CompanionKind.Axolotl?new[]{"Oh... hello again.","I found a quieter place."}:new[]{"Secret tunnel complete!","I found a shortcut."},
            "window"=>kind==CompanionKind.Owl?new[]{"A fine observation perch."}:kind==CompanionKind.Axolotl?new[]{"I can hide behind here."}:kind==CompanionKind.Otter?new[]{"Window slide!"}:kind==CompanionKind.Treefrog?new[]{"Sticky toes engaged!"}:kind==CompanionKind.Kitty?new[]{"A higher place to judge from."}:kind==CompanionKind.Dinosaur?new[]{"Crunchy corner detected."}:new[]{"A new ledge to explore!"},
            "pet"=>kind==CompanionKind.Kitty?new[]{"More. I am a cuddle professional.","Prrrrrrfect."}:kind==CompanionKind.Axolotl?new[]{"That was nice... can we do it again?"}:kind==CompanionKind.Otter?new[]{"Cuddle tackle!"}:kind==CompanionKind.Owl?new[]{"Kindness is wisdom in action."}:kind==CompanionKind.Treefrog?new[]{"Warm human!"}:kind==CompanionKind.Dinosaur?new[]{"The beast has been appeased."}:new[]{"That made my tiny heart happy."},
            _=>Ambient[kind]
        };
        // Next(n) returns 0 to n-1, so each line in the chosen array is equally likely. Every
        // array here is non-empty, so the index is always valid.
        return lines[random.Next(lines.Length)];
    }

    public static string Word(Random random)
    {
        // With 24 entries, Next returns an index from 0 to 23.
        var pick = Words[random.Next(Words.Length)];
        // Formats the result as "Word of the hour: lucid — clear and easy to understand." and adds
        // the full stop after the definition.
        return $"Word of the hour: {pick.Word} — {pick.Meaning}.";
    }
}
