/*
 * Connects the control window's controls to shared state. Most handlers write a setting into both
 * the live game or pet object and the persisted `data` object, then call Save. Some also push the
 * change to the overlay, such as maximized-window visibility, monitor choices and scale. A
 * dispatcher timer drives Tick, which checks reminders, refreshes status and care, and saves
 * periodically. Loading shows the overlay and starts that timer; closing stops it, saves, then
 * tears down the child windows, overlay and audio before shutting the application down.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace JaldeVik;

/// <summary>A deliberately small main window; the character remains the product.</summary>
public sealed partial class ControlPanel : Window
{
    ComboBox chooser = null!;
    WardrobeView wardrobeHeader = null!;
    Slider durationSlider = null!;
    TextBlock durationLabel = null!;
    ComboBox bubbleFrequencyPicker = null!;
    Slider scaleSlider = null!;
    TextBlock scaleValue = null!;
    /// <summary>
    /// Counts Tick calls so that Save runs only on every fifth tick instead of every tick.
    /// </summary>
    int careTicks;
    DispatcherTimer careTimer = null!;

    void ToggleCompanion()
    {
        // ActivatePet may change Active, so the second check reads it again and Nap runs only if
        // the overlay really ended up active.
        if (!overlay.Active) overlay.ActivatePet();
        if (overlay.Active) game.Pet.Nap(game, false, true);
    }

    void CompanionFollowingOn(object? sender, RoutedEventArgs e) { game.Pet.RecognizeActivity = data.RecognizeActivity = true; Save(); }
    void CompanionFollowingOff(object? sender, RoutedEventArgs e)
    {
        // Turning recognition off also empties the pet's Context, so the last recognized value is
        // not kept.
        game.Pet.RecognizeActivity = data.RecognizeActivity = false; game.Pet.Context = "";
        Save();
    }
    void QuestionsOn(object? sender, RoutedEventArgs e) { data.GentleQuestions = game.Conversation.Enabled = true; Save(); }
    /// <summary>
    /// Disabling questions also drops any question the pet was waiting to have answered.
    /// </summary>
    void QuestionsOff(object? sender, RoutedEventArgs e) { data.GentleQuestions = game.Conversation.Enabled = false; game.Pet.Memory.PendingQuestion = ""; Save(); }
    void AskNow()
    {
        if (!overlay.Active) overlay.ActivatePet();
        game.Conversation.AskNow(game);
        Save();
    }
    void FollowMouseOn(object? sender, RoutedEventArgs e) { game.Pet.FollowMouse = data.FollowMouse = true; Save(); }
    void FollowMouseOff(object? sender, RoutedEventArgs e) { game.Pet.FollowMouse = data.FollowMouse = false; Save(); }
    void HideBehindMaximizedOn(object? sender, RoutedEventArgs e)
    {
        data.HideBehindMaximizedWindows = true;
        overlay.ApplyMaximizedWindowVisibility();
        Save();
    }
    void HideBehindMaximizedOff(object? sender, RoutedEventArgs e)
    {
        data.HideBehindMaximizedWindows = false;
        overlay.ApplyMaximizedWindowVisibility();
        Save();
    }
    void LimitMonitorsOn(object? sender, RoutedEventArgs e)
    {
        data.LimitCompanionMonitors = true;
        // An empty allow-list is seeded with every connected monitor's id, so switching the limit
        // on starts with all monitors allowed rather than none.
        if (data.AllowedMonitorIds.Count == 0) data.AllowedMonitorIds = overlay.ConnectedMonitors().Select(m => m.Id).ToList();
        RefreshMonitorChoices();
        ApplyMonitorChoices();
    }
    void LimitMonitorsOff(object? sender, RoutedEventArgs e)
    {
        data.LimitCompanionMonitors = false;
        RefreshMonitorChoices();
        ApplyMonitorChoices();
    }
    void RefreshMonitorsClicked(object? sender, RoutedEventArgs e) => RefreshMonitorChoices();
    void GraceChanged(object? sender, SelectionChangedEventArgs e)
    {
        // Index 1 maps to OneDay and 2 to UntilOff; any other index, including -1 for no
        // selection, falls back to Off.
        string mode = gracePicker.SelectedIndex switch { 1 => "OneDay", 2 => "UntilOff", _ => "Off" };
        game.Pet.Memory.SetGrace(mode);
        // The diary is marked only when SetGrace left grace active, so choosing Off records
        // nothing.
        if (game.Pet.Memory.GraceActive) data.Care.MarkGrace(CareDiary.Today);
        game.Say(mode == "Off" ? "Grace Mode is off. I’m ready for our usual little routine." : "Grace Mode is on. Cleanup and care decay are paused, and our streak is safe.", 7);
        Save();
        Refresh();
    }

    void OpenReminders()
    {
        new ReminderManagerWindow(data.Reminders, Save) { Owner = this }.ShowDialog();
    }

    void OpenMemories() => Friendship.OpenMemories(game.Pet.Memory, Save, true);

    void ForgetPrivateDetails()
    {
        game.Pet.Memory.ForgetHumanDetails();
        Save();
        Refresh();
        game.Say("All cleared. We can begin again whenever you want.", 5);
    }

    void TaskbarCloseOn(object? sender, RoutedEventArgs e) { data.CloseToTaskbar = true; Save(); }
    void TaskbarCloseOff(object? sender, RoutedEventArgs e) { data.CloseToTaskbar = false; Save(); }

    void ReplayTutorials()
    {
        game.Pet.Memory.ItemTutorials.Clear();
        Save();
        Friendship.Show("Tutorials reset", "Each item explanation will appear once on its next use.");
    }

    void ResetProgressClicked()
    {
        if (ProgressReset.Confirm(this)) ReplaceProgress(false);
    }

    void UndoResetClicked()
    {
        // MessageBoxResult.No is the default button, so pressing Enter does not use the one-time
        // undo by accident.
        if (MessageBox.Show(this, "Restore your progress from before the last reset?\n\nThis replaces progress made since resetting and uses your one-time undo.",
            "Undo last reset", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            ReplaceProgress(true);
    }

    void SaveAndRefreshCare()
    {
        Save();
        RefreshCare();
    }

    /// <summary>Eating audio advances its capped meal sequence and survives relaunch.</summary>
    void CareSound(string cue)
    {
        // Eating cues are saved even when sound is disabled; only playback depends on data.Sound.
        if (EatingSounds.IsCue(cue)) Save();
        if (data.Sound) Audio.Play(cue);
    }

    void GrantDebug()
    {
        // Copies the game's win count into the saved data and adds 100 gold before saving.
        data.Wins = game.Wins;
        data.Gold += 100;
        Save();
        Refresh();
    }

    void WindowClosing(object? sender, System.ComponentModel.CancelEventArgs e)
    {
        Save();
        // Save runs before this decision, so progress is stored whether the window really closes
        // or only minimizes. Closing proceeds on a forced quit or when close-to-taskbar is off;
        // otherwise the close is cancelled and the window minimizes.
        if (forceQuit || !data.CloseToTaskbar) return;
        e.Cancel = true;
        WindowState = WindowState.Minimized;
    }

    void SessionEnding(object? sender, SessionEndingCancelEventArgs e) => SaveBeforeExit();

    static void SnapshotToPng(FrameworkElement element, string name, string directory)
    {
        // Width is fixed at 520 and height is unbounded, so the element sizes itself vertically.
        // Measure, Arrange and UpdateLayout must run in this order so that ActualHeight is valid
        // before rendering.
        element.Measure(new Size(520, double.PositiveInfinity));
        element.Arrange(new Rect(0, 0, 520, element.DesiredSize.Height));
        element.UpdateLayout();
        // At 96 DPI one device-independent unit is one pixel; a height of 300.4 is rounded up to a
        // 301-pixel bitmap, so nothing is cut off.
        var bitmap = new RenderTargetBitmap(520, (int)Math.Ceiling(element.ActualHeight), 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
        bitmap.Render(element);
        var encoder = new PngBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(bitmap));
        using var stream = File.Create(Path.Combine(directory, name));
        encoder.Save(stream);
    }

    Border Habit(string icon, string name, CareAction action, System.Windows.Media.Color accent, DateOnly today)
    {
        // The label is singular only for exactly 1: a streak of 1 shows "1 day", while 0 and 2
        // show "0 days" and "2 days".
        int streak = data.Care.Streak(action, today);
        var row = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
        row.Children.Add(Label(icon, 12, accent));
        var text = new StackPanel { Margin = new Thickness(6, 0, 0, 0) };
        text.Children.Add(Label($"{streak} day{(streak == 1 ? "" : "s")}", 10, System.Windows.Media.Color.FromRgb(255, 234, 213)));
        text.Children.Add(Label(name, 7, System.Windows.Media.Color.FromRgb(168, 155, 170)));
        row.Children.Add(text);
        return new Border
        {
            Child = row,
            Background = Art.Brush(System.Windows.Media.Color.FromRgb(43, 42, 49)),
            CornerRadius = new CornerRadius(8),
            Padding = new Thickness(4, 6, 4, 6),
            Margin = new Thickness(3, 0, 3, 0)
        };
    }

    void CompanionChanged(object? sender, SelectionChangedEventArgs e)
    {
        // SelectedIndex is -1 when nothing is selected. Otherwise it indexes Companions.All
        // directly, so the chooser's items must be in the same order as that list.
        if (chooser.SelectedIndex < 0) return;
        var profile = Companions.All[chooser.SelectedIndex];
        chooser.Tag = $"{profile.Name}  ·  {profile.Animal}";
        data.Companion = profile.Kind.ToString();
        mascot.Kind = profile.Kind;
        mascot.InvalidateVisual();
        // The pet's memory is swapped to the chosen kind's entry before SetKind runs, so the new
        // kind starts with its own memory.
        game.Pet.Memory = data.Memories[profile.Kind.ToString()];
        game.Pet.SetKind(profile.Kind, game);
        Title = $"Pixel Paws Pre-Alpha v3 — {profile.Name}'s home";
        Save();
        Refresh();
        if (overlay.Active) overlay.ReturnToCompanion();
    }

    void OpenWardrobe(object? sender, RoutedEventArgs e)
    {
        wardrobeHeader.SetOpen(true);
    }

    void CloseWardrobe(object? sender, RoutedEventArgs e)
    {
        wardrobeHeader.SetOpen(false);
    }

    void DurationChanged(object? sender, RoutedPropertyChangedEventArgs<double> e)
    {
        data.SpeechBubbleSeconds = game.SpeechBubbleSeconds = durationSlider.Value;
        durationLabel.Text = $"Speech bubble duration: {durationSlider.Value:0} seconds";
        Save();
    }

    void BubbleFrequencyChanged(object? sender, SelectionChangedEventArgs e)
    {
        // Index 0 maps to Frequent and 2 to Quiet; anything else becomes Balanced. The enum name
        // is stored as a string for persistence.
        game.BubbleFrequency = bubbleFrequencyPicker.SelectedIndex switch { 0 => CompanionBubbleFrequency.Frequent, 2 => CompanionBubbleFrequency.Quiet, _ => CompanionBubbleFrequency.Balanced };
        data.BubbleFrequency = game.BubbleFrequency.ToString();
        Save();
    }

    void ScaleChanged(object? sender, RoutedPropertyChangedEventArgs<double> e)
    {
        // The slider value is clamped to 0.75–1.75 before it is stored. For example, 2.0 becomes
        // 1.75 and the label shows "175%".
        data.DesktopScale = PixelAssets.UserScale = Math.Clamp(scaleSlider.Value, 0.75, 1.75);
        scaleValue.Text = $"{data.DesktopScale * 100:0}%";
        overlay.InvalidateVisual();
        Save();
    }

    void Tick(object? sender, EventArgs e)
    {
        CheckReminders();
        RefreshStatus();
        RefreshCare();
        // careTicks starts at 0, so saves happen on the 5th, 10th, 15th and later ticks.
        if (++careTicks % 5 == 0) Save();
    }

    void WindowLoaded(object? sender, RoutedEventArgs e)
    {
        overlay.Show();
        overlay.ActivatePet();
        Refresh();
        careTimer.Start();
        // The care and cabinet windows are reopened if the saved flags say they were open.
        if (data.CareWindowOpen) ShowCareWindow();
        if (data.CabinetWindowOpen) ShowCabinetWindow();
    }

    void WindowClosed(object? sender, EventArgs e)
    {
        careTimer.Stop();
        // The finally block ensures child windows, overlay and audio are closed and the
        // application shuts down even if Save throws.
        try { Save(); }
        finally
        {
            careWindow?.CloseCompletely(); careWindow = null;
            cabinetWindow?.CloseCompletely(); cabinetWindow = null;
            overlay.CloseCompletely(); Audio.Dispose();
            Application.Current.Shutdown();
        }
    }

    /// <summary>
    /// Binds one monitor checkbox to the allowed-monitor list and keeps at least one listed monitor
    /// allowed.
    /// </summary>
    sealed class MonitorRow
    {
        readonly ControlPanel panel;
        readonly MonitorDescriptor monitor;
        readonly IReadOnlyList<MonitorDescriptor> monitors;
        readonly CheckBox row;
        /// <summary>
        /// Set while Unchecked forces the box back on. Setting IsChecked raises Checked, and this
        /// flag makes that handler return early instead of adding the id and reapplying.
        /// </summary>
        bool changing;

        public MonitorRow(ControlPanel panel, MonitorDescriptor monitor, IReadOnlyList<MonitorDescriptor> monitors, CheckBox row)
        {
            this.panel = panel;
            this.monitor = monitor;
            this.monitors = monitors;
            this.row = row;
        }

        public void Checked(object? sender, RoutedEventArgs e)
        {
            if (changing) return;
            // Ids are compared case-insensitively, so re-checking a monitor never adds a second
            // copy of its id.
            if (!panel.data.AllowedMonitorIds.Contains(monitor.Id, StringComparer.OrdinalIgnoreCase)) panel.data.AllowedMonitorIds.Add(monitor.Id);
            panel.ApplyMonitorChoices();
        }

        public void Unchecked(object? sender, RoutedEventArgs e)
        {
            if (changing) return;
            // Only allowed ids that match a listed monitor are counted. Example: allowed {A, B, X}
            // with monitors {A, B} counts 2, so unchecking A is allowed. If only A matches, the
            // count is 1, the box is re-checked and the pet explains why.
            if (panel.data.AllowedMonitorIds.Count(id => monitors.Any(m => string.Equals(m.Id, id, StringComparison.OrdinalIgnoreCase))) <= 1)
            {
                changing = true;
                row.IsChecked = true;
                changing = false;
                panel.game.Say("I need at least one monitor to call home.", 4);
                return;
            }
            // Removes every case-insensitive match, so differently cased duplicates go too.
            panel.data.AllowedMonitorIds.RemoveAll(id => string.Equals(id, monitor.Id, StringComparison.OrdinalIgnoreCase));
            panel.ApplyMonitorChoices();
        }
    }
}
