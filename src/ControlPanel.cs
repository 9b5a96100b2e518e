/*
 * Builds the control panel's live view of the pet and drives progress changes. Refresh updates the
 * status line first and then rebuilds the care meters, goals and journal from the pet's memory;
 * the care rebuild also announces each new bond level once and saves. Developer level changes and
 * reset/undo each capture the game state, serialize it and write it, and they roll back memory or
 * the save file if a step fails. Reset/undo then launch a new process and close this one with
 * forceQuit set. A group of small internal methods exposes UI state so snapshots and checks can
 * drive the window.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace JaldeVik;

public sealed partial class ControlPanel : Window {
    /// <summary>
    /// The save happens before forceQuit is set and the window closes; ReplaceProgress uses the
    /// same forceQuit-then-Close order when it ends the session.
    /// </summary>
    internal void Quit() { SaveBeforeExit(); forceQuit = true; Close(); }

    /// <summary>
    /// Throws if the layout rules below are broken, then collapses the journal and goals sections
    /// and writes two PNGs into directory: the main UI with settings collapsed, then the settings
    /// content with settings expanded.
    /// </summary>
    internal void VerifyPrivateUi(string directory) {
        var statusContainer = statusRow.Parent as StackPanel;
        // statusRow's parent must be a StackPanel that holds needsPanel and has statusRow as its
        // first child; a parent of any other type fails the check as well.
        if (statusContainer is null || !statusContainer.Children.Contains(needsPanel) || !ReferenceEquals(statusContainer.Children[0], statusRow)) {
            throw new Exception("Current moment must be inside Care Check above its meters");
        }
        // The journal must hold exactly four children, no more and no fewer.
        if (journalPanel.Children.Count != 4) {
            throw new Exception("Friendship summary contains removed content");
        }
        ApplySectionState(journalCard, journalCollapseButton, false);
        ApplySectionState(goalsCard, goalsCollapseButton, false);
        // Content must be a ScrollViewer that wraps a StackPanel, or the casts throw. Settings are
        // collapsed for the main shot and expanded for the settings shot, and they stay expanded
        // afterwards.
        var main=(StackPanel)((ScrollViewer)Content).Content; settingsExpander.IsExpanded=false; SnapshotToPng(main,"main-ui.png",directory); settingsExpander.IsExpanded=true; SnapshotToPng((FrameworkElement)settingsExpander.Content,"settings.png",directory);
    }

    private void OpenDeveloperPanel() {
        // Only one developer panel exists at a time; a second request just brings the open one to
        // the front.
        if (developerPanel is not null) {
            developerPanel.Activate();
            return;
        }
        // This callback sets the bond level. It writes a backup of the current state first, and
        // only then changes memory and replaces the save.
        developerPanel = new DeveloperPanel(game, level => {
            data.Capture(game);
            var backup = JsonSerializer.Serialize(data);
            // The UTC timestamp goes down to seven fractional-second digits, so backups made in
            // quick succession still get distinct file names.
            File.WriteAllText(savePath + ".playtest-" + DateTime.UtcNow.ToString("yyyyMMdd-HHmmss-fffffff") + ".bak", backup);
            // These four bond fields are saved so that the catch below can undo a failed SetLevel
            // or a failed write before rethrowing.
            var memory = game.Pet.Memory;
            var oldBondPoints = memory.BondPoints;
            var oldAnnouncedLevel = memory.AnnouncedLevel;
            var oldFriendshipVersion = memory.FriendshipVersion;
            var oldBondRemainder = memory.BondRemainder;
            try {
                DeveloperControls.SetLevel(memory, level);
                data.Capture(game);
                File.WriteAllText(savePath + ".tmp", JsonSerializer.Serialize(data));
                // The save is replaced only after the temporary file has been fully written; the
                // overwrite flag lets Move replace the existing save.
                File.Move(savePath + ".tmp", savePath, true);
            } catch {
                memory.BondPoints = oldBondPoints;
                memory.AnnouncedLevel = oldAnnouncedLevel;
                memory.FriendshipVersion = oldFriendshipVersion;
                memory.BondRemainder = oldBondRemainder;
                throw;
            }
            // Dependent views are redrawn only when the level change and the save both succeeded.
            Refresh(); cabinetInventory?.InvalidateVisual(); cabinetWindow?.RefreshUnlocks(); overlay.InvalidateVisual();
        }) { Owner = this };
        // Clearing the field lets the next OpenDeveloperPanel call create a fresh window.
        developerPanel.Closed += (_, _) => developerPanel = null;
        developerPanel.Show();
    }
    internal void SaveBeforeExit() { Save(); }
    /// <summary>
    /// undo chooses ProgressReset.Undo and false chooses ProgressReset.Reset; both are applied to
    /// the serialized current state.
    /// </summary>
    private void ReplaceProgress(bool undo) {
        try {
            data.Capture(game);
            var current = JsonSerializer.Serialize(data);
            var replacement = undo ? ProgressReset.Undo(current) : ProgressReset.Reset(current);
            // The replacement goes to disk before the restart, and current stays in memory so the
            // save can be written back if the launch fails.
            ProgressReset.Write(savePath, replacement);
            suppressSave = true;
            try {
                // The new process gets this process's id after "--restart-after". It runs from the
                // app's base directory without the shell and without a console window.
                var startInfo = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "PixelPawsV3.exe")) { WorkingDirectory=AppContext.BaseDirectory, UseShellExecute=false, CreateNoWindow=true }; startInfo.ArgumentList.Add("--restart-after"); startInfo.ArgumentList.Add(Environment.ProcessId.ToString());
                // A null result from Process.Start counts as a failed launch.
                if(Process.Start(startInfo) is null) throw new IOException("Pixel Paws could not restart.");
            } catch { ProgressReset.Write(savePath, current); suppressSave = false; throw; }
            forceQuit = true; Close();
        } catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or System.Text.Json.JsonException or System.ComponentModel.Win32Exception) {
            MessageBox.Show(this, "The reset or restore could not be completed. Your previous session is still available.\n\n" + ex.Message, "Progress change failed");
        }
    }
    internal void ExpandCabinetForPreview() { cabinet.IsExpanded = true; }
    internal void ExplainNeedForPreview(string label) { ShowNeedExplanation(label); }
    internal void ClearNeedExplanationForPreview() => needsExplanation.Visibility = Visibility.Collapsed;
    internal void ExpandMonitorSettingsForPreview() { settingsExpander.IsExpanded = true; monitorExpander.IsExpanded = true; RefreshMonitorChoices(); }
    internal int MonitorOptionCount => monitorChoicePanel.Children.Count;

    private void Refresh() {
        // When there is no hotkey problem, the tooltip falls back to the F6 hint; otherwise it
        // repeats the problem text.
        RefreshStatus(); hotkeyStatus.Text = overlay.HotkeyProblem; friendToggleButton.ToolTip = string.IsNullOrWhiteSpace(overlay.HotkeyProblem) ? "Press F6 anywhere to show or hide Hazel." : overlay.HotkeyProblem; RefreshCare();
    }
    /// <summary>
    /// Hiding the friend does not save. Showing it saves, and it first asks a conversation question
    /// when conversations are enabled.
    /// </summary>
    private void ToggleFriend() { if (overlay.Active) { overlay.DeactivatePet(); } else { overlay.ActivatePet(); if (game.Conversation.Enabled) game.Conversation.AskNow(game); Save(); } }
    private void RefreshStatus() {
        var name = game.Pet.Profile.Name;
        var hidden = !overlay.Active;
        var paused = game.Mode == Mode.Paused;
        var waiting = game.Conversation.Waiting(game.Pet.Memory);
        var grace = game.Pet.Memory.GraceActive;
        // Priority runs hidden, then paused, then grace, then waiting, then pose. For example, a
        // pet that is both paused and waiting gets the paused colour.
        var accent = hidden ? Art.Muted : paused ? Color.FromRgb(166, 176, 239) : grace ? Color.FromRgb(188, 228, 139) : waiting ? Color.FromRgb(245, 169, 190) : game.Pet.Pose switch {
            PetPose.Curl or PetPose.Sleep or PetPose.Yawn => Color.FromRgb(166, 176, 239),
            PetPose.Eat or PetPose.Drink or PetPose.Coffee or PetPose.FernNibble or PetPose.FountainDrink => Art.Gold,
            PetPose.Play or PetPose.BallPlay or PetPose.BellPlay or PetPose.Jump => Art.Coral,
            PetPose.Dig or PetPose.HoleWave or PetPose.Underground or PetPose.BreakingOut or PetPose.Emerging or PetPose.EmergeSettle => Color.FromRgb(197, 139, 95),
            PetPose.Type => Art.Cyan,
            PetPose.Cuddle or PetPose.Emote => Color.FromRgb(237, 145, 175),
            _ => Art.Lime,
        };
        // The text follows the same priority order as the accent colour, so the line and its
        // colour always describe the same state.
        status.Text = hidden ? $"{name} is tucked away · press F6 to bring her back" : paused ? $"{name} is taking a little break" : grace ? $"Grace Mode · {game.Pet.Memory.GraceLabel} · {name} is safe and quietly keeping you company" : waiting ? $"{name} is waiting gently for your answer" : $"{name} is {game.Pet.Status}";
        // The icon uses the same chain again; Jump shares the "↑" icon with the emerging poses.
        statusIcon.Text = hidden ? "○" : paused ? "Ⅱ" : grace ? "♡" : waiting ? "?" : game.Pet.Pose switch { PetPose.Curl or PetPose.Sleep => "☾", PetPose.Rest => "—", PetPose.Type => "⌨", PetPose.Eat or PetPose.Drink or PetPose.Coffee or PetPose.FernNibble or PetPose.FountainDrink => "♥", PetPose.Dig or PetPose.Underground => "⌄", PetPose.BreakingOut or PetPose.Emerging or PetPose.EmergeSettle => "↑", PetPose.Play or PetPose.BallPlay or PetPose.BellPlay => "✦", PetPose.Jump => "↑", PetPose.Fall => "↓", _ => "•" };
        status.Foreground = Art.Brush(accent);
        statusIcon.Foreground = Art.Brush(accent);
        statusRow.BorderBrush = Art.Brush(accent);
        // The medallion uses the accent colour at alpha 52 of 255, about 20% opacity, so it stays
        // a faint tint of the text colour.
        statusMedallion.Background = Art.Brush(Color.FromArgb(52, accent.R, accent.G, accent.B));
        friendToggleButton.Content = hidden ? "Show friend  ·  F6" : "Hide friend  ·  F6";
        // The mascot's mood label reads the pet as it is now, so it is redrawn with the status.
        mascot.InvalidateVisual();
    }
    /// <summary>
    /// Builds a row with three columns: a 40-pixel avatar column, a star-sized text column and an
    /// auto-sized badge column. available switches every colour and sets the badge to "Ready" or
    /// "Soon".
    /// </summary>
    internal static Border CompanionChoiceCard(CompanionProfile profile, bool available) {
        var grid = new Grid { MinHeight = 46, ClipToBounds = false };
        grid.ColumnDefinitions.Add(new() { Width = new GridLength(40) });
        // MinWidth 0 lets the text column shrink, so long titles trim with an ellipsis instead of
        // pushing the badge out of view.
        grid.ColumnDefinitions.Add(new() { Width = new GridLength(1, GridUnitType.Star), MinWidth = 0 });
        grid.ColumnDefinitions.Add(new() { Width = GridLength.Auto });
        // The avatar shows the first character of profile.Name, so the name must be non-empty or
        // the range throws.
        var avatar = new Border {
            Width = 34, Height = 34, CornerRadius = new CornerRadius(17),
            Background = Art.Brush(available ? Color.FromRgb(91, 66, 87) : Color.FromRgb(51, 61, 64)),
            BorderBrush = Art.Brush(available ? Color.FromRgb(226, 143, 168) : Color.FromRgb(81, 91, 93)),
            BorderThickness = new Thickness(1), VerticalAlignment = VerticalAlignment.Center,
            Child = new TextBlock { FontFamily = UiTheme.Body, Text = profile.Name[..1], Foreground = Art.Brush(available ? Art.Paper : Art.Muted), FontSize = 15, FontWeight = FontWeights.Bold, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center }
        };
        grid.Children.Add(avatar);
        var title = new TextBlock { FontFamily = UiTheme.Body, Text = $"{profile.Name}  ·  {profile.Animal}", Foreground = Art.Brush(Color.FromRgb(255, 239, 216)), FontSize = 13.5, FontWeight = FontWeights.Bold, TextTrimming = TextTrimming.CharacterEllipsis, TextWrapping = TextWrapping.NoWrap };
        var subtitle = new TextBlock { FontFamily = UiTheme.Body, Text = profile.Personality, Foreground = Art.Brush(Color.FromRgb(157, 199, 201)), FontSize = 12, Margin = new Thickness(0, 2, 0, 0), TextTrimming = TextTrimming.CharacterEllipsis, TextWrapping = TextWrapping.NoWrap };
        var text = new Grid { VerticalAlignment = VerticalAlignment.Center, MinWidth = 0, ClipToBounds = false };
        text.RowDefinitions.Add(new() { Height = GridLength.Auto });
        text.RowDefinitions.Add(new() { Height = GridLength.Auto });
        text.Children.Add(title);
        Grid.SetRow(subtitle, 1);
        text.Children.Add(subtitle);
        Grid.SetColumn(text, 1);
        grid.Children.Add(text);
        var badge = new Border { CornerRadius = new CornerRadius(8), Padding = new Thickness(5, 3, 5, 3), Margin = new Thickness(4, 0, 2, 0), HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center, Background = Art.Brush(available ? Color.FromRgb(48, 91, 67) : Color.FromRgb(72, 54, 70)), Child = new TextBlock { FontFamily = UiTheme.Body, Text = available ? "Ready" : "Soon", Foreground = Art.Brush(available ? Color.FromRgb(193, 244, 112) : Color.FromRgb(238, 181, 221)), FontSize = 12, FontWeight = FontWeights.Bold, TextAlignment = TextAlignment.Center } };
        Grid.SetColumn(badge, 2);
        grid.Children.Add(badge);
        return new Border { Child = grid, Background = Brushes.Transparent, BorderThickness = new Thickness(0), Padding = new Thickness(7, 2, 7, 2), Margin = new Thickness(0), CornerRadius = new CornerRadius(22), ClipToBounds = false };
    }

    private void RefreshCare() {
        var today = CareDiary.Today;
        var memory = game.Pet.Memory;
	// The needs are ensured before any meter reads them.
	memory.EnsureNeeds();
        // These static hooks are reassigned on every refresh so that later Friendship calls act on
        // this memory and save through this window.
        Friendship.CurrentMemory = memory; Friendship.SaveCurrent = Save;
        var cozy = game.Room.Cozy(game);
        needsHeadline.Text = game.Pet.Asleep ? "☾  Sleeping peacefully" : memory.Sleepy ? "☾  Ready for a cozy nap" : "☀  Awake and " + memory.NeedMood;
        // The meters are rebuilt from scratch each time: five rows in a fixed order, the last one
        // taken from the room's cozy score.
        needsPanel.Children.Clear();
        needsPanel.Children.Add(NeedRow("●", "Fully Belly", memory.Hunger, Art.Gold));
        needsPanel.Children.Add(NeedRow("≈", "Hydrated", memory.Thirst, Art.Cyan));
        needsPanel.Children.Add(NeedRow("☾", "Energy", memory.Energy, Color.FromRgb(166, 176, 239)));
        needsPanel.Children.Add(NeedRow("♥", "Joy", memory.Joy, Art.Coral));
        needsPanel.Children.Add(NeedRow("✦", "Cozy", cozy.Score, Art.Lime));

        BuildGoals(today);

        var nextLevel = PetMemory.Threshold(memory.Level + 1);
        var progress = memory.BondProgress;
        // A milestone is recorded only when Level is above AnnouncedLevel. A jump from level 3 to
        // level 5 adds a single moment, for level 5, and then saves.
        if (memory.Level > memory.AnnouncedLevel) {
            var previousLevel=memory.AnnouncedLevel;
            memory.AnnouncedLevel = memory.Level;
            memory.AddMoment("Milestone", $"Bond Level {memory.Level}", "Your care helped this friendship grow.", "❀", false, true);
            cabinetInventory?.InvalidateVisual(); cabinetWindow?.RefreshUnlocks();
            // ShouldCelebrateAutomation receives both the previous and the new level, so the check
            // covers level changes that skip steps.
            if (Friendship.ShouldCelebrateAutomation(previousLevel,memory.Level)) Friendship.Show("Congratulations — Bond Level 10!",
                "You and Hazel reached Bond Level 10! Your Automation Pack is unlocked.\n\nWater fountain • Robot vacuum • Food dispenser\n\nAll three are ready to use in your cabinet.\n\nThank you for playing my game, please don't stress, use these to help care for Hazel. - Love Robin.", workArea: HazelScreenWorkArea(), nonActivating: false);
            Save();
        }
        // TryMarkLevel50ThankYou both checks and marks the thank-you as shown; the save runs
        // before the popup so the mark is kept.
        if (Friendship.TryMarkLevel50ThankYou(memory)) { Save(); Friendship.Show("A little thank-you from Robin",
            "You made it all the way to level 50.\n\nWhen I started making Pixel Paws, I hoped this little hedgehog might make someone's day a little softer. You gave her a place on your screen, cared for her, and kept coming back. That means more to me than I can fit into a little popup.\n\nThank you for spending your time with something I made, and for sticking with Hazel and me through this chapter. I hope she's brought you a smile, a moment of calm, or some company when you needed it.\n\nYou've reached the last unlock, but you haven't reached goodbye. Hazel is still here, and this little corner is still yours.\n\nFrom the bottom of my heart, thank you for playing my game.\n\nLove,\nRobin", workArea: HazelScreenWorkArea(), nonActivating: false); }

        // Values of 3600 seconds or more show as hours with one decimal, so 7200 becomes "2.0
        // hours"; below that they show whole minutes, so 3599 becomes "59 minutes".
        var hours = memory.ActiveSeconds >= 3600 ? $"{memory.ActiveSeconds / 3600:0.0} hours" : $"{Math.Floor(memory.ActiveSeconds / 60):0} minutes";
        BuildJournal(memory, hours, progress);
        // The care window, if one is open, is refreshed last so it sees the updated memory.
        careWindow?.Refresh();
    }
}
