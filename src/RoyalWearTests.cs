/*
 * Runs each outfit kind through one scenario on a fresh game from CreateGame: locked and unlocked
 * deploys, wearing, riding, a reset, a redeploy, then removal by TakeOff, by a click and by a
 * drag, and finally both pieces worn through a tidy. Wear, Settle and Check are the shared steps,
 * and they drive the game only through Update, so every result comes from the normal per-frame
 * path. Check throws on the first false condition, which ends the whole run at the catch.
 */
using System.IO;
using System.Linq;
using System.Windows;

namespace JaldeVik;

/// <summary>
/// Puts the dress and crown on through the real cabinet deploy, click and dress-up step, then takes
/// them off by the outfit menu, a click and a drag. Returns 0 and writes checks.txt when every check
/// passes; otherwise returns 1 and writes the first failing check to failure.txt.
/// </summary>
internal static class RoyalWearTests
{
    internal static int Run(string directory)
    {
        Directory.CreateDirectory(directory);
        _ = new Application();
        var checks = new List<string>();
        try
        {
            foreach (var kind in new[] { ItemKind.PrincessDress, ItemKind.PrincessCrown })
            {
                int level = Friendship.RequiredLevel(kind);
                // One point under the threshold is the last count still below the level, since
                // PetMemory.LevelFor(Threshold(level) - 1) is level - 1.
                var locked = CreateGame(PetMemory.Threshold(level) - 1);
                Check(locked.Room.DeployAt(kind, locked, new Point(700, 760)) == null, $"{kind} stays in the cabinet below level {level}", checks);

                var g = CreateGame(PetMemory.Threshold(level));
                var deployed = g.Room.DeployAt(kind, g, new Point(700, 760));
                Check(deployed != null && !RoyalWear.Worn(deployed) && !RoyalWear.Has(g, kind), $"{kind} deploys unworn at level {level}", checks);
                var item = deployed!;
                // The 1e-6 allowance absorbs the drift from summing many 0.05 s steps, which can
                // land a hair under the exact dress-up time.
                double seconds = Wear(g, item);
                Check(RoyalWear.Worn(item) && RoyalWear.Has(g, kind) && item.InUse && seconds >= HedgehogBrain.DressUpSeconds - 1e-6,
                    $"{kind} goes on through the {HedgehogBrain.DressUpSeconds} s dress-up step", checks);

                // Sync runs at the start of each update, before she takes her next step.
                g.PetPosition = new Point(400, 728);
                g.Update(.05);
                // With her feet at Y 728 the worn item sits at 728 + 32 = 760, the ground; the 12
                // px window on X leaves room for the step she may take after Sync.
                Check(Math.Abs(item.X - g.PetPosition.X) < 12 && Math.Abs(item.Floor(g.Ground) - 760) < .5 && !item.Falling, $"Worn {kind} rides with Hazel", checks);
                // Companion is the reset this check names; a reset clears InUse, so the update
                // after it must restore it.
                g.Companion();
                g.Update(.05);
                Check(RoyalWear.Worn(item) && item.InUse, $"Worn {kind} stays on through a reset", checks);

                // Every kind is one per room, so deploying it again reuses the worn one.
                var second = g.Room.DeployAt(kind, g, new Point(900, 760));
                Check(ReferenceEquals(second, item) && g.Room.Items.Count(i => i.Kind == kind) == 1 && !RoyalWear.Has(g, kind) && item.X == 900,
                    $"A second {kind} from the cabinet takes the first off: one per kind", checks);
                // Puts it back on so the menu removal below has a worn item to take off.
                Wear(g, item);

                // Comparing the expiry as well as the text catches a new remark even when the same
                // line is picked twice.
                var said = (g.Message, g.MessageUntil);
                RoyalWear.TakeOff(g, item, true);
                // X must match exactly because TakeOff copies the pet's X directly.
                Check(!RoyalWear.Worn(item) && !item.InUse && item.X == g.PetPosition.X && (g.Message, g.MessageUntil) != said, $"Outfit menu takes the {kind} off at her feet and she says so", checks);
                // Twenty 0.05 s updates give gravity one simulated second to land the item at her
                // feet.
                Settle(g);
                Check(!RoyalWear.Has(g, kind) && Math.Abs(item.Floor(g.Ground) - 760) < .5 && g.Pet.TargetItem != item, $"{kind} taken off from the menu rests on the floor", checks);

                Wear(g, item);
                said = (g.Message, g.MessageUntil);
                g.Room.Use(item, g);
                Check(!RoyalWear.Worn(item) && (g.Message, g.MessageUntil) != said, $"Clicking the worn {kind} takes it off with a word", checks);
                Settle(g);
                Check(!RoyalWear.Has(g, kind) && g.Pet.TargetItem != item, $"A click that took the {kind} off does not send her to put it back on", checks);

                Wear(g, item);
                said = (g.Message, g.MessageUntil);
                g.Room.BeginDrag(item, g, new Point(item.X, 740));
                Check(!RoyalWear.Worn(item) && (g.Message, g.MessageUntil) == said, $"Dragging the {kind} takes it off quietly", checks);
                // The drop point is above the ground, so the floor check below also shows that
                // gravity brought it down from 700 to 760.
                g.Room.MoveDragged(item, 1000, 700);
                g.Room.Drop(item, g);
                Settle(g);
                Check(!RoyalWear.Has(g, kind) && item.X == 1000 && Math.Abs(item.Floor(g.Ground) - 760) < .5, $"The dragged {kind} stays where it was dropped", checks);
            }

            // Bond points are set at the crown's threshold; if either deploy below returned null,
            // Wear would throw and the run would report failure.
            var both = CreateGame(PetMemory.Threshold(Friendship.RequiredLevel(ItemKind.PrincessCrown)));
            var dress = both.Room.DeployAt(ItemKind.PrincessDress, both, new Point(650, 760))!;
            var crown = both.Room.DeployAt(ItemKind.PrincessCrown, both, new Point(350, 760))!;
            Wear(both, dress);
            Wear(both, crown);
            Check(RoyalWear.Has(both, ItemKind.PrincessDress) && RoyalWear.Has(both, ItemKind.PrincessCrown), "Dress and crown are worn together", checks);
            // A water cup at X 900 gives the tidy something to put away.
            var cup = new PetItem { Kind = ItemKind.Water, X = 900, Y = 760 };
            both.Room.Items.Add(cup);
            Check(both.Pet.BeginTogether("Tidy together", both), "Tidy together starts with the outfit on", checks);
            // At most 1000 steps, 50 simulated seconds, and the loop ends as soon as the tidy
            // finishes.
            for (int i = 0; i < 1000 && both.Pet.TogetherActive; i++) both.Update(.05);
            Check(!both.Room.Items.Contains(cup) && both.Room.Items.Contains(dress) && both.Room.Items.Contains(crown) && RoyalWear.Worn(dress) && RoyalWear.Worn(crown),
                "Tidying puts the cup away but leaves the worn dress and crown on", checks);

            File.WriteAllLines(Path.Combine(directory, "checks.txt"), checks);
            return 0;
        }
        catch (Exception exception)
        {
            // Check's exception message is the failed check text, so the first failure heads this
            // file.
            File.WriteAllText(Path.Combine(directory, "failure.txt"), exception.ToString());
            return 1;
        }
    }

    /// <summary>
    /// Clicks the item and updates until it is worn, capped at 30 s. Returns the seconds from the
    /// first dress-up frame to the worn one.
    /// </summary>
    private static double Wear(Game g, PetItem item)
    {
        g.Room.Use(item, g);
        double? started = null;
        // The cap is 600 × 0.05 s = 30 s.
        for (int i = 0; i < 600 && !item.Worn; i++)
        {
            g.Update(.05);
            // Timing starts at the first frame where she is dressing this item, not at the click,
            // so any walk to the item is not counted.
            if (started == null && g.Pet.DressingItem == item) started = g.Time;
        }
        // Both conditions matter: an item worn without ever passing through the dress-up step also
        // fails.
        if (!item.Worn || started == null) throw new($"{item.Kind} was never put on");
        return g.Time - started.Value;
    }

    private static void Settle(Game g)
    {
        for (int i = 0; i < 20; i++) g.Update(.05);
    }

    private static void Check(bool value, string message, List<string> checks)
    {
        if (!value) throw new(message);
        checks.Add(message);
    }

    /// <summary>
    /// A 1200x800 room with ground at 760, no items, and needs full so nothing pulls her away.
    /// </summary>
    private static Game CreateGame(int bondPoints)
    {
        // The room is cleared after Companion, so each scenario starts with no items whatever the
        // reset leaves behind.
        var g = new Game(4550);
        g.Resize(1200, 800, 760);
        g.Companion();
        g.Room.Items.Clear();
        // As PetMemoryTests shows, FriendshipVersion 1 keeps BondPoints as given, where an
        // unversioned count is rewritten by EnsureNeeds.
        g.Pet.Memory.BondPoints = bondPoints; g.Pet.Memory.FriendshipVersion = 1;
        g.Pet.Memory.Hunger = g.Pet.Memory.Thirst = g.Pet.Memory.Energy = 100;
        // Y 728 puts her feet at 728 + 32 = 760, the ground set by Resize.
        g.PetPosition = new(500, 728);
        return g;
    }
}
