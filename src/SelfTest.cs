/*
 * Renders the game, its windows and its art study sheets offscreen to PNG files in one directory,
 * and packs several icon sizes into a multi-image .ico file. Preview first creates a WPF
 * Application and installs the theme, because every view is built after that point. It then steps
 * several Game instances through fixed-length update loops to reach particular scenes before each
 * export. Export lays out and renders any FrameworkElement into a 96 DPI Pbgra32 bitmap and writes
 * it as PNG. HazelAlphaSample draws a single animated hedgehog frame on its own and returns two
 * counts of pixels by alpha.
 */
using System;
using System.Collections.Generic;
using System.Buffers.Binary;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Text.Json;

namespace JaldeVik;

internal static partial class SelfTest
{
    /// <summary>
    /// Draws one animated frame into a 190×140 bitmap and counts pixels by alpha. The first value
    /// counts alpha above 8 and the second counts alpha of 250 or more, so a pixel with alpha 250
    /// or more is counted in both.
    /// </summary>
    private static (int Opaque, int Edge) HazelAlphaSample(PetPose pose, PetPose previous, double progress)
    {
        var drawing = new DrawingVisual();
        using (var context = drawing.RenderOpen())
            HedgehogArt.DrawAnimated(context, new Point(95, 103), 0.82, pose, previous, progress, 2.25, 1.1, true, 48,
                PetEmote.Happy, 0.55);
        // 190×140 pixels at 4 bytes each gives 106400 bytes, which is the buffer size below. The
        // stride is 190×4 = 760 bytes per row.
        var bitmap = new RenderTargetBitmap(190, 140, 96, 96, PixelFormats.Pbgra32);
        bitmap.Render(drawing);
        var pixels = new byte[106400];
        bitmap.CopyPixels(pixels, 760, 0);
        var soft = 0;
        var edge = 0;
        // In Pbgra32 each pixel is stored as B, G, R, A, so starting at index 3 and stepping by 4
        // visits only the alpha bytes.
        for (var alpha = 3; alpha < pixels.Length; alpha += 4)
        {
            if (pixels[alpha] > 8)
                soft++;
            if (pixels[alpha] >= 250)
                edge++;
        }
        return (soft, edge);
    }

    /// <summary>
    /// Scene order matters here, because several exports reuse the same Game, ControlPanel or
    /// window after changing its state. Each of those images shows every change made to that object
    /// before it.
    /// </summary>
    internal static void Preview(string directory)
    {
        Directory.CreateDirectory(directory);
        // The Application must exist before UiTheme.Install and before any view is created. It is
        // shut down once the last file has been written.
        var app = new System.Windows.Application();
        UiTheme.Install(app);
        var sim = new Game(42);
        sim.Resize(1440, 900, 860);
        sim.StartBattle();
        sim.Invulnerable = 30;
        // Invulnerable is set back to 30 before each of the 640 steps, which is about 10.7 seconds
        // at 1/60 s per step. That way Update sees the same value on every step, whatever it does
        // to the property.
        for (var i = 0; i < 640; i++)
        {
            sim.Invulnerable = 30;
            sim.Update(1.0 / 60.0, new Point(880, 680));
        }

        // 25 more steps with Firing set, about 0.42 s, so the battle image is captured shortly
        // after firing starts.
        sim.Firing = true;
        for (var i = 0; i < 25; i++)
            sim.Update(1.0 / 60.0, new Point(880, 680));

        sim.Say("Your cursor has terrible posture.", 10);
        var view = new GameView(sim) { PreviewBackground = true };
        Export(view, 1440, 900, Path.Combine(directory, "battle.png"));
        // The victory image reuses the battle Game. Shots and sparks are cleared so the battle's
        // projectiles don't show in it.
        sim.Mode = Mode.Victory;
        sim.Wins = 1;
        sim.Message = "Fine. You may keep the desktop.";
        sim.Shots.Clear();
        sim.Sparks.Clear();
        Export(view, 1440, 900, Path.Combine(directory, "victory.png"));
        // The companion image also reuses the same Game and view, after switching it with
        // Companion() and placing the pet 32 units above Ground.
        sim.Companion();
        sim.PetPosition = new Point(720, sim.Ground - 32);
        Export(view, 1440, 900, Path.Combine(directory, "companion.png"));
        // Each small scene below uses its own Game with the same Resize arguments and pet position
        // (320, 188). Only the state that is changed and the number of steps differ.
        var floorNapWindow = new Game(2701);
        floorNapWindow.Resize(640, 260, 220);
        floorNapWindow.Companion();
        floorNapWindow.PetPosition = new Point(320, 188);
        floorNapWindow.Pet.Memory.Energy = 20;
        floorNapWindow.Pet.Nap(floorNapWindow, false);
        // 32 steps of 0.05 s advance the nap by 1.6 s, passing the default point as the second
        // argument.
        for (var i = 0; i < 32; i++)
            floorNapWindow.Update(0.05, default);
        Export(new GameView(floorNapWindow) { PreviewBackground = true }, 640, 260, Path.Combine(directory, "selected-hazel-floor-sleep-v7.png"));

        var heldCupWindow = new Game(2702);
        heldCupWindow.Resize(640, 260, 220);
        heldCupWindow.Companion();
        heldCupWindow.PetPosition = new Point(320, 188);
        // The coffee item is placed at (320, 220), marked Filled and then used, followed by 30
        // steps (1.5 s) before export.
        var cup = heldCupWindow.Room.Spawn(ItemKind.Coffee, heldCupWindow);
        cup.X = 320;
        cup.Y = 220;
        cup.Filled = true;
        heldCupWindow.Room.Use(cup, heldCupWindow);
        for (var i = 0; i < 30; i++)
            heldCupWindow.Update(0.05, default);
        Export(new GameView(heldCupWindow) { PreviewBackground = true }, 640, 260, Path.Combine(directory, "selected-hazel-held-cup-v7.png"));
        var houseSleepWindow = new Game(2703);
        houseSleepWindow.Resize(640, 260, 220);
        houseSleepWindow.Companion();
        houseSleepWindow.PetPosition = new Point(320, 188);
        houseSleepWindow.Pet.Memory.Energy = 82;
        // The house is placed at the same (320, 220) as the cup, and Energy is set to 82 here
        // instead of 20. It is used and then advanced 22 steps (1.1 s).
        var house = houseSleepWindow.Room.Spawn(ItemKind.House, houseSleepWindow);
        house.X = 320;
        house.Y = 220;
        houseSleepWindow.Room.Use(house, houseSleepWindow);
        for (var i = 0; i < 22; i++)
            houseSleepWindow.Update(0.05, default);
        Export(new GameView(houseSleepWindow) { PreviewBackground = true }, 640, 260, Path.Combine(directory, "selected-hazel-house-sleep-v7.png"));
        Export(new MascotView(), 348, 176, Path.Combine(directory, "mascot.png"));
        var controls = new ControlPanel();
        // The same ControlPanel content is exported at several sizes. The explanation is cleared
        // before the full and narrow shots. The cabinet and monitor settings are expanded one
        // after the other with no collapse in between, so the monitor-settings image is taken with
        // the cabinet still expanded.
        Export(controls.Content as FrameworkElement, 540, 860, Path.Combine(directory, "controls.png"));
        controls.ExplainNeedForPreview("Cozy");
        Export(controls.Content as FrameworkElement, 540, 920, Path.Combine(directory, "care-status-explanation.png"));
        controls.ClearNeedExplanationForPreview();
        Export(controls.Content as FrameworkElement, 540, 1600, Path.Combine(directory, "controls-full.png"));
        Export(controls.Content as FrameworkElement, 470, 1000, Path.Combine(directory, "controls-narrow.png"));
        controls.ExpandCabinetForPreview();
        Export(controls.Content as FrameworkElement, 540, 1850, Path.Combine(directory, "cabinet.png"));
        controls.ExpandMonitorSettingsForPreview();
        Export(controls.Content as FrameworkElement, 540, 2200, Path.Combine(directory, "monitor-settings.png"));
        var detachedCabinet = new CabinetWindow(new SaveData(), () => { }, () => { }, (_, _) => { });
        Export(detachedCabinet.Content as FrameworkElement, 570, 720,
            Path.Combine(directory, "cabinet-detached.png"));
        // The detached cabinet is exported once at 720 high, then toggled compact and exported
        // again at only 72 high.
        detachedCabinet.ToggleCompactForTest();
        Export(detachedCabinet.Content as FrameworkElement, 570, 72,
            Path.Combine(directory, "cabinet-detached-closed.png"));
        var resetPrompt = ProgressReset.ConfirmationWindow(null);
        Export(resetPrompt.Content as FrameworkElement, 440, 440,
            Path.Combine(directory, "reset-confirmation.png"));
        // The window's Content is detached before the window is closed. The same is done for the
        // friendship window further down.
        resetPrompt.Content = null;
        resetPrompt.Close();
        Export(new WardrobeView(false), 440, 260, Path.Combine(directory, "cloud-cabinet-closed.png"));
        Export(new CabinetWindow(new SaveData(), () => { }, () => { }, (_, _) => { }).Content as FrameworkElement,
            360, 420, Path.Combine(directory, "cabinet-small.png"));
        var care = new CareCheckWindow(sim, new SaveData(), () => { }, () => { });
        care.ExplainNeedForTest("Cozy");
        Export(care.Content as FrameworkElement, 350, 520, Path.Combine(directory, "care-expanded.png"));
        care.ToggleCompactForTest();
        Export(care.Content as FrameworkElement, 350, 380, Path.Combine(directory, "care-compact.png"));
        var togetherGame = new Game(204);
        togetherGame.Companion();
        togetherGame.Pet.Memory.LastCheckInMood = "anxious";
        // The together activity is recorded one day before CareDiary.Today.
        togetherGame.Pet.Memory.CompleteTogether(
            CareDiary.Today.AddDays(-1), "Quiet minute", true);
        Export(new TogetherWindow(togetherGame, () => { }, null).Content as FrameworkElement,
            448, 900, Path.Combine(directory, "take-care-together.png"));
        var memory = new PetMemory();
        memory.AddMoment("Daily care", "A cozy day together",
            "Hazel had a treat, a cuddle, and a very enthusiastic round of play.", "♥");
        memory.AddMoment("Together", "A quiet minute",
            "You made room for one small breath together, and Hazel remembered that it helped.", "✦")
            .Favorite = true;
        memory.AddMoment("Keepsake",
            "Hazel brought a golden leaf",
            "You opened her tagged parcel and saved the tiny gift.", "◆");
        memory.AddMoment("Check-in",
            "You trusted Hazel with how you felt",
            "Hazel stayed close and answered with care.", "♡");
        Export(new MemoryBookWindow(
            memory,
            () => "You paused while Hazel was snuffling beside you.",
            () => { },
            _ => { }).Content as FrameworkElement, 576, 756,
            Path.Combine(directory, "scrapbook.png"));
        Export(new IconView(), 64, 64, Path.Combine(directory, "icon.png"));
        Export(new HedgehogSheet(), 1100, 610, Path.Combine(directory, "hedgehog.png"));
        Export(new HabitatSheet(), 1100, 540, Path.Combine(directory, "habitat.png"));
        Export(new BurrowSheet(), 1100, 350, Path.Combine(directory, "burrow.png"));
        Export(new CompanionRosterSheet(), 1100, 650, Path.Combine(directory, "companions.png"));
        Export(new MotionStudySheet(), 1100, 390, Path.Combine(directory, "motion.png"));
        Export(new IdleAnimationSheet(), 1100, 650, Path.Combine(directory, "idle-animation.png"));
        Export(new FoodStudySheet(), 1100, 470, Path.Combine(directory, "food-and-drinks.png"));
        Export(new FountainStudySheet(), 1100, 250, Path.Combine(directory, "fountain-clean.png"));
        Export(new ObjectStudySheet(), 1100, 760, Path.Combine(directory, "spawnable-objects.png"));
        Export(new CozyObjectStudySheet(), 1100, 430, Path.Combine(directory, "cozy-objects.png"));
        Export(new CleanerOrientationStudySheet(), 900, 380,
            Path.Combine(directory, "cleaner-orientation.png"));
        Export(new CleanerAnimationSheet(), 1100, 610, Path.Combine(directory, "cleaner-animation.png"));
        var questionSim = new Game(2026);
        questionSim.Pet.Memory.HumanName = "Alex";
        questionSim.Pet.Memory.PendingQuestion = CompanionQuestionKind.Mood.ToString();
        // A pending Mood question is set up before the question window is built. Fact and
        // bestfriend are assigned later on the same memory, just before the second preview is
        // taken.
        questionSim.Pet.Memory.PendingQuestionUntil = 60;
        var questions = new CompanionQuestionWindow(
            new Overlay(questionSim, (_, _) => false, _ => true, () => true, () => { }),
            questionSim, () => { });
        Export(questions.TakePreview(CompanionQuestionKind.Mood), 390, 290,
            Path.Combine(directory, "gentle-question.png"));
        questionSim.Pet.Memory.PendingQuestion = "Fact";
        questionSim.Pet.Memory.PendingFact = "bestfriend";
        Export(questions.TakePreview(CompanionQuestionKind.Fact), 390, 310,
            Path.Combine(directory, "friendship-question.png"));
        var friendships = Friendship.OpenMemories(
            questionSim.Pet.Memory, () => { }, false);
        Export(friendships.Content as FrameworkElement, 500, 580,
            Path.Combine(directory, "friendship-memories.png"));
        friendships.Content = null;
        friendships.Close();
        Export(new SpeechBubbleSheet(), 1100, 430, Path.Combine(directory, "speech-bubbles.png"));
        Export(new DreamStudySheet(), 1100, 590, Path.Combine(directory, "dream-vignettes.png"));
        Export(new BallPlaySheet(), 1100, 360, Path.Combine(directory, "ball-play.png"));
        Export(new TransitionStudySheet(), 1100, 490, Path.Combine(directory, "pose-transitions.png"));
        Export(new AssetBehaviorStudySheet(), 1100, 470, Path.Combine(directory, "asset-behaviors.png"));
        Export(new DrawnStateStudySheet(), 1100, 660, Path.Combine(directory, "drawn-state-continuity.png"));
        Export(new MotionRigStudySheet(), 1100, 640, Path.Combine(directory, "hazel-motion-v3.png"));
        Export(new DenseLocomotionSheet(), 1100, 510, Path.Combine(directory, "dense-locomotion.png"));
        Export(new CuddleStudySheet(), 1100, 470, Path.Combine(directory, "petting-reaction.png"));
        Export(new BackpackStudySheet(), 1100, 650, Path.Combine(directory, "backpack-animation.png"));
        Export(new HazelPoseAuditSheet(), 1600, 1060, Path.Combine(directory, "hazel-complete-pose-audit.png"));
        // One PNG is written per HazelAnimationCardSpec.All entry, named by its Slug, into a
        // subfolder. The gallery is written into that same folder afterwards.
        var cardDirectory = Path.Combine(directory, "Hazel animation cards");
        Directory.CreateDirectory(cardDirectory);
        foreach (var spec in HazelAnimationCardSpec.All)
        {
            var card = new HazelAnimationCard(spec);
            Export(card, HazelAnimationCard.CardWidth, card.CardHeight, Path.Combine(cardDirectory, spec.Slug + ".png"));
        }
        HazelAnimationCardSpec.WriteGallery(cardDirectory);
        var sizes = new[] { 16, 24, 32, 48, 64, 128, 256 };
        var pngs = new List<byte[]>();
        // Each icon size is rendered to a temporary PNG, read back into memory and deleted. Only
        // the bytes are kept, in the same order as sizes.
        foreach (var size in sizes)
        {
            var path = Path.Combine(directory, $"icon-{size}.png");
            Export(new IconView(), size, size, path);
            pngs.Add(File.ReadAllBytes(path));
            File.Delete(path);
        }

        using (var ico = new BinaryWriter(File.Create(Path.Combine(directory, "app.ico"))))
        {
            // This is the ICO header: a reserved 0, a type of 1 for icon, and the image count (7
            // here).
            ico.Write((short)0);
            ico.Write((short)1);
            ico.Write((short)sizes.Length);
            // The header takes 6 bytes and each directory entry takes 16. With 7 sizes the first
            // image therefore starts at 6 + 7×16 = 118, and each later offset adds the previous
            // PNG's length.
            var offset = 6 + sizes.Length * 16;
            for (var i = 0; i < sizes.Length; i++)
            {
                // Width and height are single bytes in an ICO entry, where 0 stands for 256. That
                // is why 256 is written as 0 and every other size is written as itself.
                ico.Write((byte)(sizes[i] == 256 ? 0 : sizes[i]));
                ico.Write((byte)(sizes[i] == 256 ? 0 : sizes[i]));
                // Then come a palette count of 0, a reserved 0, 1 plane and 32 bits per pixel,
                // followed by the PNG byte length and its file offset.
                ico.Write((byte)0);
                ico.Write((byte)0);
                ico.Write((short)1);
                ico.Write((short)32);
                ico.Write(pngs[i].Length);
                ico.Write(offset);
                offset += pngs[i].Length;
            }
            // The images are appended in the same order as the directory entries, so each written
            // offset points at its own PNG.
            foreach (var png in pngs)
                ico.Write(png);
        }

        app.Shutdown();
    }

    /// <summary>
    /// Renders an element that is not in a shown window. The Measure, Arrange and UpdateLayout
    /// calls are what give it a laid-out size before rendering.
    /// </summary>
    private static void Export(FrameworkElement view, double width, double height, string path)
    {
        RenderOptions.SetEdgeMode(view, EdgeMode.Unspecified);
        RenderOptions.SetBitmapScalingMode(view, BitmapScalingMode.NearestNeighbor);
        // Margins are subtracted so that the element plus its margins fills the target. For
        // example, a width of 540 with 20 on each side gives 500. Math.Max keeps the size at least
        // 1 when the margins are larger than the target.
        view.Width = Math.Max(1, width - view.Margin.Left - view.Margin.Right);
        view.Height = Math.Max(1, height - view.Margin.Top - view.Margin.Bottom);
        view.Measure(new Size(width, height));
        view.Arrange(new Rect(0, 0, width, height));
        view.InvalidateVisual();
        view.UpdateLayout();
        // The fractional part of width and height is dropped when the bitmap size is set. The
        // element was arranged in the full (width, height) rectangle.
        var bitmap = new RenderTargetBitmap(
            (int)width,
            (int)height,
            96,
            96,
            PixelFormats.Pbgra32);
        bitmap.Render(view);
        var encoder = new PngBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(bitmap));
        using var stream = File.Create(path);
        encoder.Save(stream);
    }
}
