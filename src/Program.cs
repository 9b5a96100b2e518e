/*
 * Starts the desktop-pet application or, when a test flag is on the command line, runs one
 * automated check and returns its exit code instead. Main checks flags in a fixed order and may
 * wait for an earlier process to exit. It then takes a named mutex so only one interactive
 * instance runs, installs crash handlers and opens the control panel as the main window. SaveData
 * holds persisted settings and, through Capture, takes the live game's room, pet and counters.
 * PrivateUiTests drives fresh games through nap scenarios and writes either the passed checks or
 * the failure text to a directory.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.IO;

namespace JaldeVik;

internal static class PrivateUiTests
{
    /// <summary>
    /// Returns 0 after writing checks.txt, or 1 after writing failure.txt with the first failed
    /// assertion or any other exception; the first failure skips every later check.
    /// </summary>
    internal static int Run(string directory)
    {
        var checks = new List<string>();
        // Throws instead of recording a failure, so checks ends up holding only passed
        // descriptions, in the order they ran.
        void Assert(bool pass, string text)
        {
            if (!pass) throw new Exception(text);
            checks.Add(text);
        }
        Directory.CreateDirectory(directory);
        try
        {
            // Installs the theme on a fresh Application before any test builds UI.
            UiTheme.Install(new Application());
            MonitorTravelTests.Run(Assert);
            TypingAndItemTests.Run(Assert, directory);
            // Runs the requested-nap scenario twice, once on bare floor and once with a house
            // placed at the pet's X position, so both resting spots are covered.
            foreach (bool hasBed in new[] { false, true })
            {
                var napGame = new Game(9371);
                napGame.Resize(1440, 900, 860);
                napGame.Companion();
                napGame.Room.Items.Clear();
                if (hasBed) napGame.Room.Spawn(ItemKind.House, napGame).X = napGame.PetPosition.X;
                // Energy is nearly full, so the checks below show that a requested nap lasts its
                // full time instead of ending when energy recovers.
                napGame.Pet.Memory.Energy = 99;
                napGame.Pet.Nap(napGame);
                // At most 100 steps of 0.05 gives the pet five simulated seconds to fall asleep.
                for (int i = 0; i < 100 && !napGame.Pet.Asleep; i++) napGame.Update(.05);
                Assert(napGame.Pet.Asleep,
                    $"Requested nap starts ({hasBed})");
                // 11900 steps of 0.05 is 595 seconds, just under ten minutes, so the nap must
                // still have time left.
                for (int i = 0; i < 11900; i++) napGame.Update(.05);
                Assert(napGame.Pet.Asleep && napGame.Pet.RequestedNapRemainingForTest > 0,
                    $"Nap remains asleep near ten minutes despite restored energy ({hasBed})");
                // 105 more steps add 5.25 seconds, carrying elapsed time past the 600-second mark,
                // where the pet is expected to be waking.
                for (int i = 0; i < 105; i++) napGame.Update(.05);
                Assert(napGame.Pet.Pose == PetPose.Wake,
                    $"Requested nap wakes at ten minutes ({hasBed})");
            }

            var clickGame = new Game(9372);
            clickGame.Resize(1440, 900, 860); clickGame.Companion();
            clickGame.Room.Items.Clear();
            // The bed reference is kept so later checks can compare identity with the bed the pet
            // rests in.
            var bed = clickGame.Room.Spawn(ItemKind.House, clickGame);
            bed.X = clickGame.PetPosition.X;
            clickGame.Pet.Nap(clickGame);
            for (int i = 0; i < 100 && !clickGame.Pet.Asleep; i++) clickGame.Update(.05);
            Assert(clickGame.Pet.Asleep && ReferenceEquals(clickGame.Pet.RestingBedForRender, bed),
                "Click test starts with Hazel in her house");
            // A single pet interaction is expected to wake the pet, drop the remaining nap time
            // below zero and leave it drawn in the same house.
            clickGame.Pet.Pet(clickGame);
            Assert(clickGame.Pet.Pose == PetPose.Wake &&
                   clickGame.Pet.RequestedNapRemainingForTest < 0 &&
                   ReferenceEquals(clickGame.Pet.RestingBedForRender, bed),
                "One click wakes Hazel in her house and cancels the requested nap");

            var ordinaryGame = new Game(9373);
            ordinaryGame.Resize(1440, 900, 860); ordinaryGame.Companion();
            ordinaryGame.Room.Items.Clear();
            // With openEnded false this is an ordinary nap; with Energy at 100, 25 steps (1.25
            // seconds) must be enough for the energy-based wake.
            ordinaryGame.Pet.Nap(ordinaryGame, openEnded: false);
            ordinaryGame.Pet.Memory.Energy = 100;
            for (int i = 0; i < 25; i++) ordinaryGame.Update(.05);
            Assert(ordinaryGame.Pet.Pose == PetPose.Wake,
                "Ordinary naps still use the existing energy-based wake behavior");

            // Nothing is returned from the preview check, so finishing it without an exception is
            // recorded as one summary line.
            new ControlPanel().VerifyPrivateUi(directory);
            checks.Add("Current moment is inside Care Check; friendship has four summary rows; private UI previews rendered");
            File.WriteAllLines(Path.Combine(directory, "checks.txt"), checks);
            return 0;
        }
        catch (Exception ex)
        {
            File.WriteAllText(Path.Combine(directory, "failure.txt"), ex.ToString());
            return 1;
        }
    }
}
internal static class AppIdentity
{
    /// <summary>
    /// ToString(3) keeps major.minor.build, for example 3.1.4; "unknown" is used when the assembly
    /// carries no version.
    /// </summary>
    internal static string InstalledVersion =>
        "Pixel Paws Pre-Alpha v" +
        (typeof(AppIdentity).Assembly.GetName().Version?.ToString(3) ?? "unknown");

    /// <summary>
    /// Returns null when the resource is absent or decoding throws. OnLoad reads all pixels up
    /// front so the stream can be disposed, and Freeze makes the image immutable and usable from
    /// any thread.
    /// </summary>
    static ImageSource? LoadIcon()
    {
        try
        {
            StreamResourceInfo? stream = Application.GetResourceStream(new
                Uri("pack://application:,,,/app.ico", UriKind.Absolute));
            if (stream == null) return null;
            using (stream.Stream)
            {
                BitmapFrame frame = BitmapFrame.Create(stream.Stream,
                    BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                frame.Freeze(); return frame;
            }
        }
        catch { return null; }
    }

    internal static ImageSource? Icon => icon;
    /// <summary>
    /// Counts as loaded only when an image exists and is at least 16 units on each side.
    /// </summary>
    internal static bool PawIconLoaded => icon is not null
        && icon.Width >= 16 && icon.Height >= 16;
    /// <summary>
    /// Loaded once when the class is first used, so every Icon read returns the same frozen image.
    /// </summary>
    static readonly ImageSource? icon = LoadIcon();
}
/// <summary>
/// Public settable properties with initializers let System.Text.Json round-trip the file; members
/// missing from saved JSON keep these defaults.
/// </summary>
public sealed class SaveData
{
    public string Companion { get; set; } = "hedgehog"; public bool FollowMouse { get; set; } = true;
    public bool RecognizeActivity { get; set; } = true; public bool Sound { get; set; } = true; public bool GentleQuestions { get; set; } = true; public double SpeechBubbleSeconds { get; set; } = 12;
    public int SoundVolume { get; set; } = 100; public double CabinetWindowWidth { get; set; } = 570; public double CabinetWindowHeight { get; set; } = 720;
    /// <summary>
    /// The frequency is stored as the enum member's name string rather than its number.
    /// </summary>
    public string BubbleFrequency { get; set; } = CompanionBubbleFrequency.Balanced.ToString(); public List<string> AllowedMonitorIds { get; set; } = new();
    public bool CareWindowTopmost { get; set; } = true;
    public double CareWindowOpacity { get; set; } = .92;
    public bool CareWindowShowCurrentMoment { get; set; } = true;
    public bool CabinetWindowTopmost { get; set; } = true;
    public double CabinetWindowOpacity { get; set; } = .94;
    public string? ResetUndoJson { get; set; }
    public double DesktopScale { get; set; } = 1.0;
    public List<HazelReminder> Reminders { get; set; } = new();
    public int CareModelVersion { get; set; }
    public CareDiary Care { get; set; } = new();
    public int Wins { get; set; } public List<PetItem> Items { get; set; } = new(); public int Skin { get; set; } public Dictionary<string, PetMemory> Memories { get; set; } = new();
    public int Gold { get; set; } public bool HideBehindMaximizedWindows { get; set; } public int InteractionLayerVersion { get; set; }
    public bool CloseToTaskbar { get; set; } public bool LimitCompanionMonitors { get; set; }
    public bool CareWindowOpen { get; set; } public bool CareWindowLocked { get; set; } public double? CareWindowLeft { get; set; }
    public double? CareWindowTop { get; set; } public bool CareWindowCompact { get; set; } public bool CabinetWindowOpen { get; set; }
    public bool CabinetWindowLocked { get; set; } public double? CabinetWindowLeft { get; set; } public double? CabinetWindowTop { get; set; }
    public bool CabinetWindowCompact { get; set; } public bool GoalsCollapsed { get; set; } public bool JournalCollapsed { get; set; }

    /// <summary>
    /// Memories ??= guards against a null dictionary from deserialized JSON. Memory is keyed by the
    /// pet kind's name, so each companion kind keeps its own entry and switching kinds does not
    /// overwrite the others.
    /// </summary>
    public void Capture(Game game)
    {
        Care = game.Room.Diary; Items = game.Room.Items;
        Memories ??= new(); Memories[game.Pet.Kind.ToString()] = game.Pet.Memory; Companion = game.Pet.Kind.ToString();
        FollowMouse = game.Pet.FollowMouse; RecognizeActivity = game.Pet.RecognizeActivity; Wins = game.Wins; Skin = game.Skin;
    }
}
public static class Program
{
    [STAThread]
    public static int Main(string[] args)
    {
        // Test flags are checked before the mutex, so these runs do not need the instance lock;
        // each takes its output location from the last argument.
        if (args.Contains("--front-wear-test"))
            return FrontWearTests.Run(args.Last());
        if (args.Contains("--leaf-sounds-test"))
            return LeafSoundTests.Run(args.Last());
        if (args.Contains("--eating-sounds-test"))
            return EatingSoundTests.Run(args.Last());
        if (args.Contains("--sound-settings-test"))
            return SoundSettingsTests.Run(args.Last());
        if (args.Contains("--sleep-sprite-test"))
            return SleepSpriteTests.Run(args.Last());
        if (args.Contains("--royal-wear-test"))
            return RoyalWearTests.Run(args.Last());
        if (args.Contains("--two-sided-toys-test"))
            return TwoSidedToyTests.Run(args.Last());
        if (args.Contains("--interaction-dialogue-test")) return InteractionDialogueTests.Run(args.Last());
        if (args.Contains("--interaction-reactions-test")) return InteractionReactionTests.Run(args.Last());
        if (args.Contains("--developer-controls-test")) return DeveloperControlsTests.Run(args.Last());
        if (args.Contains("--ball-boundary-test")) return BallBoundaryTests.Run(args.Last());
        if (args.Contains("--new-toys-test")) return NewToyTests.Run(args.Last());
        if (args.Contains("--ball-monitor-test")) return BallMonitorTests.Run(args.Last());
        if (args.Contains("--vacuum-roam-test")) return VacuumRoamTests.Run(args.Last());
        if (args.Contains("--personal-support-test")) return PersonalSupportTests.Run(args.Last());
        if (args.Contains("--ledge-room-test")) return LedgeRoomTests.Run(args.Last());
        if (args.Contains("--teddy-cup-test")) return TeddyCupTests.Run(args.Last());
        if (args.Contains("--private-ui-test")) return PrivateUiTests.Run(args.Last());
        if (args.Contains("--locked-cabinet-test")) return LockedCabinetTests.Run(args.Last());
        if (args.Contains("--render-memory-test")) return RenderMemoryTest.Run(args.Last());
        // --restart-after takes the old process id; the new process waits up to 15 seconds and
        // gives up with exit code 1 if it is still running. GetProcessById throws
        // ArgumentException when no such process exists, which lets startup continue.
        int restartIndex = Array.IndexOf(args, "--restart-after");
        if (restartIndex >= 0 && restartIndex + 1 < args.Length && int.TryParse(args[restartIndex + 1], out var oldProcessId))
        {
            try
            { using var old = System.Diagnostics.Process.GetProcessById(oldProcessId); if (!old.WaitForExit(15000)) return 1; }
            catch (ArgumentException) { }
        }
        // These modes run only after any restart wait has finished.
        if (args.Contains("--patch14-preview")) { ItemRenderTests.Preview(args.Last()); return 0; }
        if (args.Contains("--self-test")) return SelfTest.Run(args.Last());
        if (args.Contains("--pixel-v3-test")) return PixelV3SelfTest.Run(args.Last());
        if (args.Contains("--preview")) { SelfTest.Preview(args.Last()); return 0; }
        // Retired flags still succeed: they write a notice to the output path when one is given
        // and return 0.
        if (args.Contains("--blocked-stop-test") || args.Contains("--blocked-escape-test"))
        {
            if (args.Length>1)
                File.WriteAllText(args.Last(), "Obsolete: Pixel Paws no longer registers global exit or emergency-deactivation hotkeys.");
            return 0;
        }
        bool automated = args.Contains("--smoke") || args.Contains("--interaction-test");
        // Automated runs add a new GUID to the name so they never collide with a user's instance
        // or with each other; first is false when another process already owns the name.
        using var mutex = new Mutex(true, @"Local\PixelPaws.DesktopPet.v3" + (automated ? ".Test." + Guid.NewGuid() : ""), out bool first);
        try
        {
            if (!first) { MessageBox.Show("Pixel Paws Pre-Alpha v3 is already running. Use its taskbar icon to open the controls.", "Hazel v3 is already here"); return 0; }
            var app = new Application { ShutdownMode = ShutdownMode.OnMainWindowClose };
            UiTheme.Install(app);
            // Stays null until the panel exists, so an error during construction skips the save.
            ControlPanel? emergencyPanel = null;
            AppDomain.CurrentDomain.UnhandledException += (_, e) => { if (e.ExceptionObject is Exception ex) LogCrash(ex); };
            app.Exit += (_, _) => Audio.Dispose();
            // Logs, saves, reports the message, marks the exception handled to stop the default
            // crash, then shuts down with exit code 1.
            app.DispatcherUnhandledException += (_, e) =>
            {
                LogCrash(e.Exception); emergencyPanel?.SaveBeforeExit();
                MessageBox.Show("Pixel Paws stopped safely.\n\n" + e.Exception.Message, "Pixel Paws"); e.Handled = true; app.Shutdown(1);
            };
            var panel = new ControlPanel(); emergencyPanel = panel; app.MainWindow = panel;
            // BeginInvoke defers the interaction run until the Loaded event has finished; the
            // result or error is written as JSON to the last argument.
            if (args.Contains("--interaction-test")) panel.Loaded += (_, _) => panel.Dispatcher.BeginInvoke(new Action(() =>
            {
                try { File.WriteAllText(args.Last(), JsonSerializer.Serialize(new { ok = true, observations = panel.TestInteractions() }, new JsonSerializerOptions { WriteIndented = true })); panel.Quit(); }
                catch (Exception ex) { File.WriteAllText(args.Last(), JsonSerializer.Serialize(new { ok = false, error = ex.ToString() })); app.Shutdown(1); }
            }));
            if (args.Contains("--smoke"))
            {
                // Six steps run at 400 ms intervals, numbered 0 to 5; after the sixth the checks
                // are written and the app quits. On any exception the timer stops, the partial
                // checks go out with the error and the exit code is 1.
                int step = 0; var checks = new List<string>();
                var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(400) };
                timer.Tick += (_, _) => { try { checks.Add(panel.SmokeStep(step++)); if (step >= 6) { timer.Stop(); if (args.Length > 1) File.WriteAllText(args.Last(), JsonSerializer.Serialize(new { ok = true, checks }, new JsonSerializerOptions { WriteIndented = true })); panel.Quit(); } } catch (Exception ex) { timer.Stop(); if (args.Length > 1) File.WriteAllText(args.Last(), JsonSerializer.Serialize(new { ok = false, checks, error = ex.ToString() })); app.Shutdown(1); } };
                timer.Start();
            }
            // Blocks until the application shuts down; its exit code becomes the process result.
            return app.Run(panel);
        }
        finally { mutex.Dispose(); }
    }

    internal static void LogCrash(Exception ex)
    {
        // Appends a timestamp in round-trip format beside the executable; write failures are
        // swallowed so logging never throws from inside a crash handler.
        try { File.AppendAllText(Path.Combine(AppContext.BaseDirectory, "crash.log"), $"[{DateTimeOffset.Now:O}] Pixel Paws Main Patch 01\r\n{ex}\r\n\r\n"); } catch { }
    }
}
