using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Media.Imaging;

namespace JaldeVik;

/// <summary>
/// Renders the game view over and over, through every pose and many animation frames, bare and in
/// each outfit, and checks that the bounded render caches never pass their bounds. Returns 0 and
/// writes checks.txt, or 1 with the first failing check in failure.txt.
/// </summary>
internal static class RenderMemoryTest
{
    const int Bound = 512;

    internal static int Run(string directory)
    {
        Directory.CreateDirectory(directory);
        _ = new Application();
        var checks = new List<string>();
        try
        {
            var g = new Game(5120);
            g.Resize(480, 320, 300);
            g.Companion();
            g.Room.Items.Clear();
            g.Pet.Memory.BondPoints = PetMemory.Threshold(Friendship.RequiredLevel(ItemKind.PrincessCrown)); g.Pet.Memory.FriendshipVersion = 1;
            var dress = new PetItem { Kind = ItemKind.PrincessDress };
            var crown = new PetItem { Kind = ItemKind.PrincessCrown };
            g.Room.Items.Add(dress);
            g.Room.Items.Add(crown);
            // The brush palette is private to Art; it holds at most one frozen brush per colour.
            var palette = (ICollection)typeof(Art).GetField("palette", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!;
            var view = new GameView(g) { Width = 480, Height = 320 };
            var bitmap = new RenderTargetBitmap(480, 320, 96, 96, PixelFormats.Pbgra32);
            int renders = 0, wearPeak = 0, framePeak = 0, brushPeak = 0;
            foreach (var (wearDress, wearCrown) in new[] { (false, false), (true, false), (false, true), (true, true) })
            {
                dress.Worn = wearDress; crown.Worn = wearCrown;
                foreach (var pose in Enum.GetValues<PetPose>())
                    for (int frame = 0; frame < 24; frame++)
                    {
                        // Pose and clock are set directly, without updates, so the brain cannot
                        // steer away from the pose under test. Dress and crown sit on the floor
                        // line, as Sync keeps them.
                        g.Pet.Pose = pose; g.Pet.PoseTime = frame * .125; g.Time = 40 + frame * .125; g.FacingRight = frame % 2 == 0;
                        g.PetPosition = new Point(240, 268);
                        dress.X = crown.X = 240; dress.Y = crown.Y = 300;
                        view.InvalidateVisual();
                        view.Measure(new Size(480, 320)); view.Arrange(new Rect(0, 0, 480, 320)); view.UpdateLayout();
                        bitmap.Clear(); bitmap.Render(view);
                        renders++;
                        wearPeak = Math.Max(wearPeak, RoyalWearArt.CachedFrames);
                        framePeak = Math.Max(framePeak, PixelAssets.CachedFrames);
                        brushPeak = Math.Max(brushPeak, palette.Count);
                    }
            }
            Check(wearPeak > 0, "Worn outfits are drawn through the outfit frame cache", checks);
            Check(wearPeak <= Bound, $"The outfit frame cache stays within {Bound} after {renders} renders (peak {wearPeak})", checks);
            Check(framePeak <= Bound, $"The Hazel frame cache stays within {Bound} (peak {framePeak})", checks);
            Check(brushPeak <= Bound, $"The brush palette stays within {Bound} colours (peak {brushPeak})", checks);
            File.WriteAllLines(Path.Combine(directory, "checks.txt"), checks);
            return 0;
        }
        catch (Exception exception)
        {
            File.WriteAllText(Path.Combine(directory, "failure.txt"), exception.ToString());
            return 1;
        }
    }

    private static void Check(bool value, string message, List<string> checks)
    {
        if (!value) throw new(message);
        checks.Add(message);
    }
}
