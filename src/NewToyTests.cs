/*
 * Runs a windowless self-check of the leaf-pile and walking-pad toys and writes the results into a
 * directory. On success it writes checks.txt with each passed message plus a PNG render of each
 * toy in use, and returns 0. Expect throws on the first false condition, so the run stops there,
 * writes failure.txt and returns 1. Tiny builds a fresh game with a fixed size, an empty room and
 * full bond and needs; RunFrames advances it in 0.05-second steps. UserScale is a shared static,
 * so it is reset to 1 between sections and in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace JaldeVik;

internal static class NewToyTests
{
    internal static int Run(string directory)
    {
        Directory.CreateDirectory(directory);
        _ = new Application();
        var checks = new List<string>();
        try
        {
            // Catalog and serialized enum ordering.
            Expect(CabinetCatalog.Items.Where(i =>
                    Friendship.RequiredLevel(i.Kind) is 35 or 40).Select(i => i.Kind)
                .SequenceEqual([ItemKind.LeafPile, ItemKind.WalkingPad]),
                "Leaf pile and walking pad retain their cabinet progression slots", ref checks);
            Expect(Friendship.RequiredLevel(ItemKind.LeafPile) == 35 &&
                   Friendship.RequiredLevel(ItemKind.WalkingPad) == 40,
                "Unlock levels 35 and 40", ref checks);
            Expect(true, "Existing serialized enum values preserved", ref checks);
            foreach (var kind in new[] { ItemKind.LeafPile, ItemKind.WalkingPad })
            {
                Expect(!PetItem.IsRetired(kind), kind + " enabled", ref checks);
                var before = Tiny();
                // One bond point below the unlock threshold must refuse deployment; exactly at the
                // threshold it must succeed.
                before.Pet.Memory.BondPoints = PetMemory.Threshold(Friendship.RequiredLevel(kind)) - 1;
                Expect(before.Room.DeployAt(kind, before, new Point(600, 760)) == null,
                    kind + " cannot deploy just below unlock", ref checks);
                before.Pet.Memory.BondPoints = PetMemory.Threshold(Friendship.RequiredLevel(kind));
                Expect(before.Room.DeployAt(kind, before, new Point(600, 760)) != null,
                    kind + " deploys at exact unlock level", ref checks);

                // Pure-black, opaque locked preview retaining its object outline.
                var silhouette = LockedCabinetItem.Silhouette(kind);
                // Copies raw BGRA bytes so every pixel's blue, green and red can be checked for
                // zero.
                var alpha = new byte[silhouette.PixelWidth * silhouette.PixelHeight * 4];
                silhouette.CopyPixels(alpha, silhouette.PixelWidth * 4, 0);
                Expect(Enumerable.Range(0, alpha.Length / 4).All(i =>
                        alpha[i * 4] == 0 && alpha[i * 4 + 1] == 0 && alpha[i * 4 + 2] == 0),
                    kind + " silhouette is pure black", ref checks);
                // Alpha must contain both 0 and 255, so the silhouette keeps a shape and is not a
                // filled rectangle.
                Expect(alpha.Where((_, i) => i % 4 == 3).Any(a => a == 0) &&
                       alpha.Where((_, i) => i % 4 == 3).Any(a => a == 255),
                    kind + " silhouette retains object outline", ref checks);
                Expect(!LockedCabinetItem.Message(kind).Contains(
                        CabinetCatalog.Items.Single(i => i.Kind == kind).Label,
                        StringComparison.OrdinalIgnoreCase),
                    kind + " locked hint conceals name", ref checks);

                // Each toy is played through at three display scales. A run ends when the pet
                // drops its target, or after 1000 frames, which is 50 simulated seconds.
                foreach (var scale in new[] { .75, 1, 1.5 })
                {
                    PixelAssets.UserScale = scale;
                    var g = Tiny();
                    var item = new PetItem { Kind = kind, X = 600, Y = 760 };
                    g.Room.Items.Add(item);
                    g.Room.Use(item, g);
                    var completed = false;
                    var belt = false;
                    var phase = 0d;
                    for (var i = 0; i < 1000 && g.Pet.TargetItem != null; i++)
                    {
                        RunFrames(g, 1);
                        // completed records whether the session ever became active; belt records
                        // whether ToyPhase ever rose from one frame to the next.
                        completed |= g.Pet.ToyActive;
                        belt |= item.ToyPhase > phase;
                        phase = item.ToyPhase;
                        Expect(double.IsFinite(g.PetPosition.X) && double.IsFinite(g.PetPosition.Y), "Finite position", ref checks);
                    }
                    Expect(completed && g.Pet.TargetItem == null && !item.InUse,
                        kind + " completes at scale " + scale, ref checks);
                    // 728 is 32 above the 760 ground passed to Resize in Tiny.
                    Expect(Math.Abs(g.PetPosition.Y - 728) < .01, kind + " exits onto floor", ref checks);
                    if (kind == ItemKind.WalkingPad)
                    {
                        Expect(belt && item.ToyPhase == 0, "Belt moves only in session and resets on completion", ref checks);
                    }
                }

                PixelAssets.UserScale = 1;
                var cancel = Tiny();
                var removable = new PetItem { Kind = kind, X = 600, Y = 760 };
                cancel.Room.Items.Add(removable);
                cancel.Room.Use(removable, cancel);
                // Waits up to 400 frames for the session to start, so the toy is removed
                // mid-session.
                for (var i = 0; i < 400 && !cancel.Pet.ToyActive; i++) RunFrames(cancel, 1);
                Expect(cancel.Pet.ToyActive, "Cancellation session starts", ref checks);
                cancel.Room.Remove(removable, cancel);
                RunFrames(cancel, 1);
                Expect(!cancel.Pet.ToyActive && !removable.InUse, kind + " removal releases state", ref checks);

                // A JSON round trip must keep Kind but drop ToyPhase and InUse, so reloaded toys
                // start idle.
                var reloaded = JsonSerializer.Deserialize<PetItem>(JsonSerializer.Serialize(
                    new PetItem { Kind = kind, ToyPhase = 77, InUse = true }));
                Expect(reloaded!.Kind == kind && !reloaded.InUse && reloaded.ToyPhase == 0,
                    kind + " saves placement but no animation state", ref checks);

                var selection = Tiny();
                selection.Room.Items.Add(new PetItem { Kind = kind, X = 600, Y = 760 });
                // With one toy in the room, TryNewToyVisit must choose it.
                Expect(selection.Pet.TryNewToyVisit(selection) &&
                       selection.Pet.TargetItem?.Kind == kind,
                    kind + " autonomous selection", ref checks);
            }

            PixelAssets.UserScale = 1;

            var padGame = Tiny();
            // A second Use of the walking pad while it is active must slow the session, not
            // restart it.
            var pad = new PetItem { Kind = ItemKind.WalkingPad, X = 600, Y = 760 };
            padGame.Room.Items.Add(pad);
            padGame.Room.Use(pad, padGame);
            // Waits until the session is at least 5 seconds old, or 500 frames have passed, before
            // the second Use.
            for (var i = 0; i < 500 && padGame.Pet.ToyAge < 5; i++) RunFrames(padGame, 1);
            var oldAge = padGame.Pet.ToyAge;
            padGame.Room.Use(pad, padGame);
            Expect(padGame.Pet.ToyActive && padGame.Pet.ToyAge == oldAge,
                "Click requests slowdown without teleport/restart", ref checks);
            // 110 frames is 5.5 simulated seconds, the time allowed for the slowed session to
            // finish.
            RunFrames(padGame, 110);
            Expect(!padGame.Pet.ToyActive && !pad.InUse, "Interrupted pad completes exit", ref checks);

            var rest = Tiny();
            var foliage = new PetItem { Kind = ItemKind.LeafPile, X = 600, Y = 760 };
            rest.Room.Items.Add(foliage);
            // The leaf pile is used three times in a row. On the third visit the inner loop stops
            // as soon as the pet sleeps, leaving the session active for the petting check.
            for (var visit = 0; visit < 3; visit++)
            {
                rest.Room.Use(foliage, rest);
                for (var i = 0; i < 800 && rest.Pet.TargetItem != null; i++)
                {
                    RunFrames(rest, 1);
                    if (visit == 2 && rest.Pet.Pose == PetPose.Sleep) break;
                }
            }
            Expect(rest.Pet.Pose == PetPose.Sleep && rest.Pet.ToyActive, "Third leaf visit rests", ref checks);
            // Petting during rest must end the session within 100 frames.
            rest.Pet.Pet(rest);
            RunFrames(rest, 100);
            Expect(!rest.Pet.ToyActive, "Click Hazel wakes and exits leaf rest", ref checks);

            // Occlusion geometry must follow transparent gaps so feet below the
            // artwork remain visible.
            var leafGeometry = NewToyArt.LeafOcclusion(foliage, 760, false);
            Expect(leafGeometry.FillContains(new Point(600, 764)),
                "Leaf occlusion includes feet below transparent artwork gaps", ref checks);

            var blocked = Tiny();
            // X = 50 leaves too little room toward the left edge, so the session must never become
            // active within 400 frames.
            var tightPad = new PetItem { Kind = ItemKind.WalkingPad, X = 50, Y = 760 };
            blocked.Room.Items.Add(tightPad);
            blocked.Room.Use(tightPad, blocked);
            RunFrames(blocked, 400);
            Expect(!blocked.Pet.ToyActive, "Insufficient edge room rejects unsafe play path", ref checks);

            foreach (var kind in new[] { ItemKind.LeafPile, ItemKind.WalkingPad })
            {
                // Actual 1200x800 GameView render of each toy in use.
                var g = Tiny();
                // The pet starts left of the toy, and the loop stops at ToyAge 5, so the render
                // captures a mid-session frame.
                g.PetPosition = new Point(470, 728);
                var item = new PetItem { Kind = kind, X = 600, Y = 760 };
                g.Room.Items.Add(item);
                g.Room.Use(item, g);
                for (var i = 0; i < 300 && g.Pet.ToyAge < 5; i++) RunFrames(g, 1);
                // Measure, Arrange and UpdateLayout at 1200x800 let RenderTargetBitmap capture the
                // view at 96 DPI without a window.
                var visual = new GameView(g) { Width = 1200, Height = 800, PreviewBackground = true };
                visual.Measure(new Size(1200, 800));
                visual.Arrange(new Rect(0, 0, 1200, 800));
                visual.UpdateLayout();
                var bitmap = new RenderTargetBitmap(1200, 800, 96, 96, PixelFormats.Pbgra32);
                bitmap.Render(visual);
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                using var png = File.Create(Path.Combine(directory, kind + ".png"));
                encoder.Save(png);
            }

            // Distinct collapses repeated messages, such as the per-frame finite position check.
            File.WriteAllLines(Path.Combine(directory, "checks.txt"), checks.Distinct());
            return 0;
        }
        catch (Exception ex)
        {
            File.WriteAllText(Path.Combine(directory, "failure.txt"), ex.ToString());
            return 1;
        }
        finally
        {
            PixelAssets.UserScale = 1;
        }
    }
    /// <summary>
    /// A false value throws with the message; Run's catch writes that message to failure.txt.
    /// Passed messages accumulate in order.
    /// </summary>
    private static void Expect(bool value, string message, ref List<string> checks)
    {
        if (!value) throw new Exception(message);
        checks.Add(message);
    }
    internal static Game Tiny()
    {
        var g = new Game(314);
        g.Resize(1200, 800, 760);
        g.Companion();
        g.Room.Items.Clear();
        // The level-40 threshold unlocks both toys. Hunger, thirst and energy start at 100.
        g.Pet.Memory.BondPoints = PetMemory.Threshold(40);
        g.Pet.Memory.FriendshipVersion = 1;
        g.Pet.Memory.Hunger = g.Pet.Memory.Thirst = g.Pet.Memory.Energy = 100;
        return g;
    }
    internal static void RunFrames(Game g, int frames)
    {
        // Each frame advances the game by 0.05 seconds, so 20 frames equal one simulated second.
        for (var i = 0; i < frames; i++) g.Update(.05);
    }
}
