using System.IO;
using System.Linq;
using System.Text.Json;

namespace JaldeVik;

internal static partial class SelfTest
{
    /// <summary>
    /// The --self-test run: the check suites that have no switch of their own, Hazel's turn blend,
    /// and the sprite and identity hooks nothing else reads. Writes {pass, checks[, error]} to the
    /// report and returns 0, or 1 at the first failed check.
    /// </summary>
    internal static int Run(string reportPath)
    {
        List<string> checks = [];
        void Check(bool pass, string text) { if (!pass) throw new InvalidOperationException(text); checks.Add(text); }
        try
        {
            _ = new Application();
            FriendshipTests.Run(Check);
            TeddyPlayTests.Run(Check);
            ProgressReset.Test(Check);
            // Halfway through the paper turn, the one pose change that blends, Hazel covers about as
            // much as either end pose: she neither vanishes nor shows both poses at once.
            var start = HazelAlphaSample(PetPose.ProfileBig, PetPose.ProfileBig, 1); var end = HazelAlphaSample(PetPose.Front, PetPose.Front, 1); var middle = HazelAlphaSample(PetPose.Front, PetPose.ProfileBig, .5);
            Check(middle.Opaque >= Math.Min(start.Opaque, end.Opaque) * .6 && middle.Opaque <= Math.Max(start.Opaque, end.Opaque) * 1.4,
                "The ProfileBig to Front turn keeps one solid Hazel halfway through");
            Check(SpriteAssets.MotionAtlasesReady && SpriteAssets.ModernFallbackReady && SpriteAssets.RigPartsReady, "The crawl, run, idle, dig, cuddle and backpack atlases and all eight rig parts load");
            Check(SpriteAssets.MascotPortraitReady && SpriteAssets.ExpressionAtlasReady && SpriteAssets.GeneratedActionAtlasesReady, "The portrait turn frame, the face sheet and the six action atlases load");
            Check(SpriteAssets.DreamSceneImagesReady && GameView.DreamFallbackReadyForTest, "Every dream has its scene image, and every dream item has an item to draw");
            Check(SpriteAssets.CleanerRasterAnimationReady, "All eight cleaner motion frames and four dock frames load");
            Check(SpriteAssets.RoundedDirectionalTurnsReady && SpriteAssets.RunQuillCapsReady, "Turns are rounded and no run frame's top row of quills is wider than 35 px");
            Check(SpriteAssets.HouseGroundContactReady, "The house sprite is wider than 0.94 of its height, so it stands on the ground");
            Check(SpriteAssets.TransparencyAperturesReady, "The bell, the plush and the interaction sheet keep their see-through gaps");
            Check(SpriteAssets.MotionAnchorCorrectionMaxForTest < 4, "Walk and run frames need less than 4 px of anchor correction");
            var feet = Enumerable.Range(0, 51).Select(i => (Phase: i / 50.0, Foot: SpriteAssets.RigFootForTest(i / 50.0, 0))).ToArray();
            Check(feet.All(f => Math.Abs(f.Foot.X) <= 8 && f.Foot.Lift is >= -7 and <= 0 && (f.Phase >= .64 || f.Foot.Lift == 0)) && feet.Min(f => f.Foot.Lift) < -6.9
                && SpriteAssets.RigFootForTest(.25, .5) == SpriteAssets.RigFootForTest(.75, 0),
                "Rig feet stay planted through the stance, lift at most 7 px in the swing, and opposite feet are half a cycle apart");
            Check(SpriteAssets.DigEntryForTest(0).FrontGrowLift < .5 && SpriteAssets.DigEntryForTest(1).FrontGrowLift > 23.5, "The dig entry starts level on the ground and has sunk 24 px by its end");
            var bounced = new PetItem { Kind = ItemKind.Ball, LastBounceAt = 10, BallImpactSpeed = 505 };
            Check(Enumerable.Range(0, 6).Select(i => SpriteAssets.BallVisualFrameForTest(bounced, 10.025 + i * .05)).SequenceEqual([7, 7, 6, 6, 5, 4])
                && SpriteAssets.BallVisualFrameForTest(new PetItem { Kind = ItemKind.Ball }, 10) == 0
                && SpriteAssets.BallVisualFrameForTest(new PetItem { Kind = ItemKind.Ball, Falling = true, FallVelocity = 800 }, 10) == 5,
                "The ball squashes on impact and eases back, stretches when falling fast and is round at rest");
            Check(GameView.CompanionBubblesUseSingleDrawBranchForTest, "Speech, thought, dream and emote bubbles share one draw branch, so only one shows");
            Check(AppIdentity.PawIconLoaded, "The paw icon loads from the app.ico resource at 16 px or larger");
            // After the other checks, because these read the pixels of the drawn cup, bell and puddle.
            ItemRenderTests.Run(Check);
            // Last: its drink-first check disagrees with the 0.32 s landing (README), so every other
            // suite reports before it stops the run.
            AutoCareTests.Run(Check);
            File.WriteAllText(reportPath, JsonSerializer.Serialize(new { pass = true, checks }, new JsonSerializerOptions { WriteIndented = true }));
            return 0;
        }
        catch (Exception ex)
        {
            File.WriteAllText(reportPath, JsonSerializer.Serialize(new { pass = false, checks, error = ex.ToString() }, new JsonSerializerOptions { WriteIndented = true }));
            return 1;
        }
    }
}
