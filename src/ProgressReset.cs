/*
 * Clears a player's save while keeping one snapshot that can be restored later, asks for typed
 * confirmation before doing it, and checks that behaviour with a self-test. Reset and Undo are
 * pure string-to-string transforms over JSON save text, and Write is the separate step that puts
 * the result on disk. The snapshot lives inside the save itself in ResetUndoJson, so it survives
 * saving and restarting without a second file. ConfirmationWindow builds the guard dialog, Confirm
 * shows it modally, and Test drives all of these against real serialization, controls and a
 * temporary folder.
 */
namespace JaldeVik {
    internal static class ProgressReset {
        /// <summary>
        /// Throws InvalidDataException if the text deserializes to null; malformed JSON fails
        /// inside the serializer before the check.
        /// </summary>
        internal static string Reset(string current) {
            var save = System.Text.Json.JsonSerializer.Deserialize<SaveData>(current) ??
                throw new System.IO.InvalidDataException("The current save could not be read.");
            // Dropping the old snapshot before capturing this one keeps only one level of undo;
            // otherwise each reset would nest the previous save inside the next.
            save.ResetUndoJson = null;
            var undo = System.Text.Json.JsonSerializer.Serialize(save);
            // Only ResetUndoJson is set, so every other field takes whatever SaveData's
            // initializers give a fresh object.
            return System.Text.Json.JsonSerializer.Serialize(new SaveData { ResetUndoJson = undo });
        }

        /// <summary>
        /// Anything earned since the reset is thrown away, because the result is built only from
        /// the snapshot.
        /// </summary>
        internal static string Undo(string current) {
            var save = System.Text.Json.JsonSerializer.Deserialize<SaveData>(current) ??
                throw new System.IO.InvalidDataException("The current save could not be read.");
            if (string.IsNullOrEmpty(save.ResetUndoJson))
                throw new System.IO.InvalidDataException("There is no reset left to undo.");
            var restored = System.Text.Json.JsonSerializer.Deserialize<SaveData>(save.ResetUndoJson) ??
                throw new System.IO.InvalidDataException("The saved undo snapshot could not be read.");
            // Clearing the snapshot's own field means the returned save has nothing left to undo,
            // so a second Undo on it throws.
            restored.ResetUndoJson = null;
            return System.Text.Json.JsonSerializer.Serialize(restored);
        }

        /// <summary>
        /// The data goes to a sibling file first and is then moved over the target with overwrite,
        /// so a failed write never touches the existing save.
        /// </summary>
        internal static void Write(string path, string json) {
            var temp = path + ".reset.tmp"; System.IO.File.WriteAllText(temp, json);
            System.IO.File.Move(temp, path, true);
        }

        /// <summary>
        /// An exact, case-sensitive comparison, so "reset", " RESET" and an empty string are all
        /// rejected.
        /// </summary>
        internal static bool IsConfirmation(string text) => text == "RESET";
        /// <summary>
        /// ShowDialog returns a nullable bool, and only an explicit true counts; Escape, the keep
        /// button or closing the window all read as no.
        /// </summary>
        internal static bool Confirm(System.Windows.Window owner) => ConfirmationWindow(owner).ShowDialog() == true;

        // The destructive action defaults to a safe cancel and is enabled only
        // while the exact RESET text is entered.
        internal static System.Windows.Window ConfirmationWindow(System.Windows.Window owner = null) {
            System.Windows.Window dialog = new() { Owner = owner, Title = "Reset all progress?", Width = 440,
                SizeToContent = System.Windows.SizeToContent.Height, ResizeMode = System.Windows.ResizeMode.NoResize,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
                Background = Art.Brush(Art.Ink), Foreground = Art.Brush(Art.Paper), FontFamily = UiTheme.Body
            };
            System.Windows.Controls.StackPanel panel = new() { Margin = new System.Windows.Thickness(22) };
            panel.Children.Add(new System.Windows.Controls.TextBlock { Text = "Begin again with Hazel?", FontFamily = UiTheme.Heading, FontSize = 22, FontWeight = System.Windows.FontWeights.Bold, TextWrapping = System.Windows.TextWrapping.Wrap });
            panel.Children.Add(new System.Windows.Controls.TextBlock {
                Text = "This resets your bond, goals, streaks, memories, placed items, tutorials, achievements and settings. Pixel Paws will restart as a new game.\n\nOne local snapshot is kept so you can choose Undo last reset in Settings & Privacy—even after closing the game. Undo replaces any progress made since this reset. A later reset replaces that snapshot.",
                FontSize = 14, TextWrapping = System.Windows.TextWrapping.Wrap, Margin = new System.Windows.Thickness(0,12,0,16) });
            panel.Children.Add(new System.Windows.Controls.TextBlock { Text = "Type RESET to enable the reset button.", FontSize = 14 });
            // MaxLength 5 is the length of RESET, so padded or longer text cannot be entered.
            System.Windows.Controls.TextBox input = new() { FontSize = 16, Padding = new System.Windows.Thickness(8), Margin = new System.Windows.Thickness(0,8,0,14), MaxLength = 5 };
            panel.Children.Add(input);
            System.Windows.Controls.Grid actions = new(); actions.ColumnDefinitions.Add(new()); actions.ColumnDefinitions.Add(new());
            // Being both IsDefault and IsCancel sends Enter and Escape to the non-destructive
            // choice.
            System.Windows.Controls.Button keep = new() { Content = "Keep my progress", Height = 42, IsCancel = true, IsDefault = true, Margin = new System.Windows.Thickness(0,0,5,0) };
            actions.Children.Add(keep);
            System.Windows.Controls.Button reset = new() { Content = "Reset & restart", Height = 42, IsEnabled = false,
                Background = Art.Brush(System.Windows.Media.Color.FromRgb(111,59,78)), Foreground = Art.Brush(Art.Paper), Margin = new System.Windows.Thickness(5,0,0,0) };
            System.Windows.Controls.Grid.SetColumn(reset, 1); actions.Children.Add(reset);
            // The button state is recomputed on every edit, so deleting even one letter disables
            // it again.
            input.TextChanged += (_, _) => reset.IsEnabled = IsConfirmation(input.Text);
            // The text is checked again on click, and setting DialogResult to true closes the
            // modal dialog with a positive answer.
            reset.Click += (_, _) => { if (IsConfirmation(input.Text)) dialog.DialogResult = true; };
            panel.Children.Add(actions); dialog.Content = panel; return dialog;
        }

        // Exercises the real save encoder, destructive transform and file replacement.
        internal static void Test(System.Action<bool, string> check) {
            // The source save is populated with non-default values in several areas, so a reset
            // that missed any of them would fail the first check.
            var current = System.Text.Json.JsonSerializer.Serialize(new SaveData {
                Gold = 37, Wins = 8, Sound = false, DesktopScale = 1.5,
                Items = new System.Collections.Generic.List<PetItem> { new PetItem { Kind = ItemKind.Ball } },
                Memories = new System.Collections.Generic.Dictionary<string, PetMemory> {
                    ["Hedgehog"] = new PetMemory { BondPoints = 700, HumanName = "Test friend",
                        ItemTutorials = new System.Collections.Generic.HashSet<string> { "Water" } } } });
            var reset = Reset(current); var restored = System.Text.Json.JsonSerializer.Deserialize<SaveData>(reset)!;
            check(restored.Gold == 0 && restored.Wins == 0 && restored.Sound &&
                restored.DesktopScale == 1 && restored.Items.Count == 0 && restored.Memories.Count == 0,
                "Reset clears progression, objects, memories and settings to first-launch defaults");
            // Serializing and reading the save back again stands in for the game saving and
            // relaunching after a reset.
            var afterRestart = System.Text.Json.JsonSerializer.Deserialize<SaveData>(
                System.Text.Json.JsonSerializer.Serialize(restored))!;
            check(!string.IsNullOrEmpty(afterRestart.ResetUndoJson), "One reset undo snapshot survives saving and restarting");
            // Progress made after the reset; the next check expects Undo to discard it and return
            // exactly the original text.
            afterRestart.Gold = 9;
            var undone = Undo(System.Text.Json.JsonSerializer.Serialize(afterRestart));
            check(undone == current, "Undo restores the complete previous save and consumes its snapshot");
            var undoneAgain = false; try { Undo(undone); } catch (System.IO.InvalidDataException) { undoneAgain = true; }
            check(undoneAgain, "The same reset cannot be undone twice");
            // Resetting a save that already holds a snapshot; that snapshot must itself carry no
            // snapshot, which shows there is no history chain.
            var newestReset = System.Text.Json.JsonSerializer.Deserialize<SaveData>(Reset(reset))!;
            check(System.Text.Json.JsonSerializer.Deserialize<SaveData>(newestReset.ResetUndoJson!)!.ResetUndoJson == null,
                "A later reset replaces the previous undo rather than retaining a history chain");
            check(IsConfirmation("RESET") && !IsConfirmation("") && !IsConfirmation("reset") && !IsConfirmation(" RESET"),
                "Only deliberate exact RESET confirmation enables the destructive action");
            var confirmation = ConfirmationWindow();
            // The controls are found by the order ConfirmationWindow adds them: the actions grid
            // is the last panel child, with keep at index 0 and reset at index 1. Changing that
            // order breaks these casts.
            var confirmationPanel = (System.Windows.Controls.StackPanel)confirmation.Content;
            var field = System.Linq.Enumerable.Single(System.Linq.Enumerable.OfType<System.Windows.Controls.TextBox>(confirmationPanel.Children));
            var confirmationActions = (System.Windows.Controls.Grid)confirmationPanel.Children[confirmationPanel.Children.Count - 1];
            var keep = (System.Windows.Controls.Button)confirmationActions.Children[0];
            var resetButton = (System.Windows.Controls.Button)confirmationActions.Children[1];
            check(!resetButton.IsEnabled && keep.IsDefault && keep.IsCancel,
                "The real reset dialog starts disabled and Enter or Escape defaults to keeping progress");
            // Assigning Text raises TextChanged right away, so the button state can be read on the
            // next statement.
            field.Text = "RESET"; bool enabledWithText = resetButton.IsEnabled; field.Clear();
            check(enabledWithText && !resetButton.IsEnabled,
                "The real confirmation field enables reset only while RESET remains entered");
            confirmation.Close();
            // A GUID folder keeps parallel or leftover runs from colliding with each other or with
            // a real save.
            string root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "pixel-paws-reset-test-" + System.Guid.NewGuid());
            System.IO.Directory.CreateDirectory(root);
            string path = System.IO.Path.Combine(root, "progress.json");
            // The non-recursive Directory.Delete in the cleanup works because Write's move leaves
            // no temporary file behind.
            try {
                Write(path, current); Write(path, reset);
                check(Undo(System.IO.File.ReadAllText(path)) == current,
                    "Reset and undo round-trip an isolated save through atomic disk replacement");
            } finally { System.IO.File.Delete(path); System.IO.Directory.Delete(root); }
        }
    }
}
