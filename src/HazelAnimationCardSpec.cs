/*
 * Defines the fixed catalog of animation review cards, built once into the static All list. Build
 * walks every PetPose value in enum order and skips two of them. It makes one Pose card for each
 * remaining value, with a numbered slug, a spaced uppercase title, and a description taken from a
 * note table or generated as a fallback. It then appends three special cards that reuse the Walk
 * or Sleep pose under other kinds. Slugify and Words both split PascalCase enum names at their
 * capital letters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaldeVik;

internal sealed partial record HazelAnimationCardSpec(
    string Slug,
    string Title,
    string Description,
    HazelCardKind Kind,
    PetPose Pose,
    int Samples)
{
    /// <summary>
    /// Computed once by the static initializer, so every caller shares the same list and order.
    /// </summary>
    internal static IReadOnlyList<HazelAnimationCardSpec> All { get; } = Build();

    private static IReadOnlyList<HazelAnimationCardSpec> Build()
    {
        // Descriptions keyed by pose; any pose without an entry falls back to a generated
        // sentence.
        var notes = new Dictionary<PetPose, string>
        {
            [PetPose.Sniff] = "Selected Hazel B pixel idle, sniff, and blink loop",
            [PetPose.Walk] = "Ordinary-speed movement on all four paws",
            [PetPose.Follow] = "Cursor-follow movement at ordinary speed",
            [PetPose.Type] = "Turn, sit, and clammer on the tiny keyboard",
            [PetPose.Dig] = "Full digging action from first paw scrape to burrow",
            [PetPose.HoleWave] = "Front-facing wave from inside the burrow",
            [PetPose.Curl] = "Curling down in preparation for sleep",
            [PetPose.Sleep] = "Uncovered floor nap loop",
            [PetPose.Rest] = "Flat, awake, footless rest with a small blink",
            [PetPose.Wake] = "Wake, stretch, and return to her feet",
            [PetPose.Held] = "Slowly carried while remaining awake",
            [PetPose.Fall] = "Airborne fall after losing her grip",
            [PetPose.Eat] = "Food and treat interaction",
            [PetPose.Play] = "General toy play loop",
            [PetPose.BallPlay] = "Ball chase and play sequence",
            [PetPose.BellPlay] = "Pick up the bell by its loop, carry it on all fours, and release it",
            [PetPose.Cuddle] = "Petting and affectionate reaction",
            [PetPose.Potty] = "Potty interaction loop",
            [PetPose.Underground] = "Hidden underground travel marker",
            [PetPose.BreakingOut] = "Breaking through the destination surface",
            [PetPose.Emerging] = "Crawling out of a completed tunnel",
            [PetPose.EmergeSettle] = "Landing and shaking off tunnel dirt",
            [PetPose.Hide] = "Shy hiding pose",
            [PetPose.Jump] = "Upward jump arc",
            [PetPose.Land] = "Squash and recovery on landing",
            [PetPose.Hunt] = "Focused toy-hunting loop",
            [PetPose.Swat] = "Paw swat action",
            [PetPose.Chew] = "Toy chewing loop",
            [PetPose.Stretch] = "Full-body stretch",
            [PetPose.Groom] = "Face and quill grooming loop",
            [PetPose.Yawn] = "Sleepy yawn loop",
            [PetPose.Emote] = "Mood expressions used by Hazel's reactions",
            [PetPose.Drink] = "Water bowl drinking sequence",
            [PetPose.Coffee] = "Coffee drinking sequence before zoomies",
            [PetPose.Peer] = "Careful window-ledge peer",
            [PetPose.BlanketDrag] = "Retired blanket-carry state retained only for save compatibility",
            [PetPose.FernNibble] = "Fern nibble interaction",
            [PetPose.HouseRest] = "Awake pose while visiting the little house",
            [PetPose.CushionSit] = "Front-facing cushion sit",
            [PetPose.PlushPlay] = "Teddy plush play loop",
            [PetPose.PlushCarry] = "Sixty-four-sample backpack put-on followed by fitted crawl",
            [PetPose.FountainDrink] = "Animated fountain drinking loop",
            [PetPose.StrawberryEat] = "Dedicated strawberry nibble with a shrinking berry",
            [PetPose.AppleEat] = "Dedicated apple-slice nibble with a shrinking wedge",
            [PetPose.FeederEat] = "Dedicated reach, lower, and nibble sequence beside the fixed timed feeder",
            [PetPose.ItemInteract] = "Fixed-grid contact sequence for each cabinet prop"
        };

        var cards = new List<HazelAnimationCardSpec>();
        // The pose loop and the three trailing cards share this running number, so their slug
        // prefixes form one sequence; for example, if the loop makes 40 cards, the special cards
        // get 41, 42 and 43.
        var number = 1;
        foreach (var pose in Enum.GetValues<PetPose>())
        {
            // Climb and BlanketDrag get no card and use up no number.
            if (pose is PetPose.Climb or PetPose.BlanketDrag) continue;
            var frames = PetAnimation.FrameCount(pose);
            // The sample count is at least 64 and rises to one eighth of the frame count for long
            // sequences (integer division): 400 frames give 64, 800 give 100, and 1000 give 125.
            var samples = Math.Max(64, frames / 8);
            // Only Walk gets a custom title; for any other pose, Words turns BallPlay into "BALL
            // PLAY".
            var title = pose switch
            {
                PetPose.Walk => "WALK · FOUR-PAW CRAWL",
                _ => Words(pose.ToString())
            };
            // With no note, the name is split and lowercased, so HoleWave would become "Current
            // fixed-grid hole wave sequence".
            var description = notes.GetValueOrDefault(pose, $"Current fixed-grid {Words(pose.ToString()).ToLowerInvariant()} sequence");
            // number++ formats the current value and then increments it, and :00 pads it to two
            // digits. Walk as card 7 would give "07-walk-crawl", because Slugify leaves that
            // all-lowercase string unchanged. Numbers of 100 or more print with three digits.
            cards.Add(new HazelAnimationCardSpec($"{number++:00}-{Slugify(pose == PetPose.Walk ? "walk-crawl" : pose.ToString())}",
                title, description, HazelCardKind.Pose, pose, samples));
        }
        // The trailing cards reuse existing poses with a distinct Kind and a fixed 64 samples, and
        // they continue the numbering.
        cards.Add(new(
            $"{number++:00}-sprint-run",
            "SPRINT · BALL / COFFEE RUN",
            "Faster four-paw hedgehog gait using the same low body and attached legs",
            HazelCardKind.Sprint,
            PetPose.Walk,
            64));
        cards.Add(new(
            $"{number++:00}-bed-tuck-and-sleep",
            "BED · SETTLE AND SLEEP",
            "The bed stays fixed while current Hazel settles in",
            HazelCardKind.BedRest,
            PetPose.Sleep,
            64));
        // There is no increment here, because this is the last card.
        cards.Add(new(
            $"{number:00}-house-sleep",
            "HOUSE · ENTER AND SLEEP",
            "The house stays fixed while current Hazel enters through its doorway",
            HazelCardKind.HouseSleep,
            PetPose.Sleep,
            64));
        return cards;
    }

    /// <summary>
    /// Puts a hyphen before each capital after the first character and lowercases everything, so
    /// BallPlay becomes "ball-play". Consecutive capitals each get their own hyphen.
    /// </summary>
    private static string Slugify(string value) => string.Concat(value.Select((c, i) => i > 0 && char.IsUpper(c) ? $"-{char.ToLowerInvariant(c)}" : char.ToLowerInvariant(c).ToString()));
    /// <summary>
    /// Uses the same split as Slugify but inserts spaces and uppercases the result, so EmergeSettle
    /// becomes "EMERGE SETTLE".
    /// </summary>
    private static string Words(string value) => string.Concat(value.Select((c, i) => i > 0 && char.IsUpper(c) ? $" {c}" : c.ToString())).ToUpperInvariant();
}
