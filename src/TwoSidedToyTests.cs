/*
 * Drives the pet across three toys it walks through (leaf pile, walking pad, hide log) from both
 * sides and at three scales, and asserts that it enters, passes the centre, faces its travel
 * direction, exits on the far side without jumping, and leaves the item in place. CreateGame
 * builds each isolated scene and sets the global PixelAssets.UserScale, which Run resets in its
 * finally block. Check throws on the first failed assertion, so Run writes failure.txt and returns
 * 1. Otherwise Run writes every passed message to checks.txt and returns 0. At scale 1, Save
 * renders cropped snapshots along the way.
 */
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace JaldeVik;

internal static class TwoSidedToyTests
{
    internal static int Run(string directory)
    {
        Directory.CreateDirectory(directory);
        // Constructing a WPF Application makes Application.Current available for the GameView
        // rendering done in Save; the instance itself is discarded.
        _ = new Application();
        var checks = new List<string>();
        try
        {
            foreach (var kind in new[] { ItemKind.LeafPile, ItemKind.WalkingPad, ItemKind.HideLog })
                foreach (var scale in new[] { .75, 1, 1.75 })
                    foreach (var fromRight in new[] { false, true })
                    {
                        var g = CreateGame(kind, fromRight, scale, out var item);
                        g.Room.Use(item, g);
                        // relative starts true and is only ever cleared, while centered starts
                        // false and only needs to become true once.
                        var entered = false; var completed = false; var centered = false; var relative = true; var maxJump = 0.0; var previousCenter = g.PetPosition.X; var saved = 0;
                        for (var i = 0; i < 1000; i++)
                        {
                            // Each tick advances 0.05 simulated seconds, so 1000 ticks allow 50
                            // seconds for the whole crossing.
                            g.Update(.05, default);
                            maxJump = Math.Max(maxJump, Math.Abs(g.PetPosition.X - previousCenter));
                            previousCenter = g.PetPosition.X;
                            if (g.Pet.ToyActive || g.Pet.CrossingHideLogForTest)
                            {
                                entered = true;
                                // Starting on the right means travelling left, so FacingRight must
                                // be the opposite of fromRight on every tick the pet is inside the
                                // toy.
                                relative &= g.FacingRight != fromRight;
                                // The hide log only counts while the pet is drawn occluded, within
                                // 20 px times scale of the item; the other toys need 10 px times
                                // scale, e.g. 17.5 px at scale 1.75.
                                centered |= kind == ItemKind.HideLog ? g.Pet.HideLogOccludedForRender && Math.Abs(g.PetPosition.X - item.X) < 20 * scale
                                    : Math.Abs(g.PetPosition.X - item.X) < 10 * scale;
                                // Every tenth tick in the toy gives a numbered snapshot, e.g.
                                // "HideLog-left-00", then "-01".
                                if (scale == 1 && i % 10 == 0) Save(g, $"{kind}-{(fromRight ? "right" : "left")}-{saved++:00}", directory);
                            }
                            // The crossing is treated as finished once the pet has entered and its
                            // target is no longer this item.
                            if (entered && g.Pet.TargetItem != item) { completed = true; break; }
                        }
                        var label = $"{kind} from {(fromRight ? "right" : "left")} scale {scale}";
                        Check(entered && centered && completed, $"Enters, crosses and completes: {label}", checks);
                        Check(relative, $"Faces travel direction throughout: {label}", checks);
                        // The sign flip makes "past the item" positive from either side: from the
                        // left the pet must end right of 680 at scale 1, from the right left of
                        // 520.
                        Check((g.PetPosition.X - item.X) * (fromRight ? -1 : 1) > 80 * scale, $"Exits on the opposite side: {label}", checks);
                        // The jump limit is 10 px per tick at every scale, and the item must still
                        // sit at its starting 600, 760.
                        Check(maxJump < 10 && item.X == 600 && item.Y == 760, $"No teleport or item movement: {label}", checks);
                        // Belt direction is +1 for a left-to-right crossing and -1 for
                        // right-to-left.
                        if (kind == ItemKind.WalkingPad) Check(item.ToyDirection == (fromRight ? -1 : 1), $"Belt follows travel direction: {label}", checks);
                    }
            foreach (var fromRight in new[] { false, true })
            {
                var g = CreateGame(ItemKind.LeafPile, fromRight, 1, out var nest);
                // The nest is used three times in a row from the same side, and the pet is
                // expected to be asleep in it on the third use.
                for (var path = 0; path < 3; path++)
                {
                    g.PetPosition = new(fromRight ? 860 : 340, 728);
                    g.Room.Use(nest, g);
                    for (var step = 0; step < 1000 && g.Pet.TargetItem == nest; step++)
                    {
                        g.Update(.05, default);
                        // On the third use the loop stops as soon as the pet sleeps, so the pet is
                        // still inside the nest for the wake-up check below.
                        if (path == 2 && g.Pet.Pose == PetPose.Sleep) break;
                    }
                }
                Check(g.Pet.Pose == PetPose.Sleep, $"Leaf nest entered from {fromRight}", checks);
                g.Pet.Pet(g);
                // After petting, 150 ticks (7.5 seconds) are allowed for the pet to leave the nest
                // on the far side.
                for (var i = 0; i < 150 && g.Pet.TargetItem == nest; i++) g.Update(.05, default);
                Check((g.PetPosition.X - nest.X) * (fromRight ? -1 : 1) > 80, $"Woken leaf nest exits opposite side {fromRight}", checks);

                var belt = CreateGame(ItemKind.WalkingPad, fromRight, 1, out var pad);
                belt.Room.Use(pad, belt);
                // Waits until the pad has been in use for 5 toy seconds, at most 500 ticks.
                for (var i = 0; i < 500 && belt.Pet.ToyAge < 5; i++) belt.Update(.05, default);
                // A second Use while the pad runs is expected to stop it; the check then requires
                // ToyActive off and a far-side exit.
                belt.Room.Use(pad, belt);
                for (var i = 0; i < 150 && belt.Pet.TargetItem == pad; i++) belt.Update(.05, default);
                Check((belt.PetPosition.X - pad.X) * (fromRight ? -1 : 1) > 80 && !belt.Pet.ToyActive, $"Stopped walking pad exits opposite side {fromRight}", checks);
            }
            File.WriteAllLines(Path.Combine(directory, "checks.txt"), checks);
            return 0;
        }
        catch (Exception exception)
        {
            File.WriteAllText(Path.Combine(directory, "failure.txt"), exception.ToString());
            return 1;
        }
        finally { PixelAssets.UserScale = 1; }
    }

    private static void Check(bool value, string message, List<string> checks)
    {
        if (!value) throw new(message);
        checks.Add(message);
    }

    /// <summary>
    /// The fixed seed 317 and the cleared room make each scene repeatable. Full needs and a high
    /// bond level keep other behaviour from interrupting the crossing. The item stands at x 600,
    /// level with the 760 ground passed to Resize, 260 px from either start point.
    /// </summary>
    internal static Game CreateGame(ItemKind kind, bool fromRight, double scale, out PetItem item)
    {
        PixelAssets.UserScale = scale;
        var g = new Game(317);
        g.Resize(1200, 800, 760);
        g.Companion();
        g.Room.Items.Clear();
        g.Pet.Memory.BondPoints = PetMemory.Threshold(40); g.Pet.Memory.FriendshipVersion = 1;
        g.Pet.Memory.Thirst = g.Pet.Memory.Energy = g.Pet.Memory.Hunger = 100;
        g.PetPosition = new(fromRight ? 860 : 340, 728);
        item = new PetItem { Kind = kind, X = 600, Y = 760 };
        g.Room.Items.Add(item);
        return g;
    }

    private static void Save(Game g, string name, string directory)
    {
        // Zeroing MessageUntil ends any speech bubble so it does not appear in the snapshot.
        g.MessageUntil = 0;
        var view = new GameView(g) { Width = 1200, Height = 800, PreviewBackground = true };
        view.Measure(new Size(1200, 800)); view.Arrange(new Rect(0, 0, 1200, 800)); view.UpdateLayout();
        var bitmap = new RenderTargetBitmap(1200, 800, 96, 96, System.Windows.Media.PixelFormats.Pbgra32); bitmap.Render(view);
        // The crop keeps x 420 to 790 and y 600 to 785, a box around the item at 600, 760.
        var crop = new CroppedBitmap(bitmap, new Int32Rect(420, 600, 370, 185));
        var encoder = new PngBitmapEncoder(); encoder.Frames.Add(BitmapFrame.Create(crop));
        using var stream = File.Create(Path.Combine(directory, name + ".png"));
        encoder.Save(stream);
    }
}
