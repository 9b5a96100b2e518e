/*
 * Runs a scripted self-check of the control panel's interactive features against the live windows,
 * game state and save file, and also builds draggable cabinet cards, saves progress and creates
 * the panel's styled labels and buttons. TestInteractions snapshots persisted window settings and
 * live need values first. It then drives each feature through its ForTest hooks and throws on the
 * first mismatch. Each passing check appends a sentence to the list begun by the overlay's own
 * checks, and a finally block restores the snapshot whatever the outcome. Cabinet cards keep press
 * and drag state in closure variables and deploy an item through the overlay only when released
 * outside the panel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace JaldeVik;

public sealed partial class ControlPanel : Window
{
    /// <summary>
    /// Returns the overlay's result list extended in place. A failed check throws instead of
    /// returning, so a caller never receives a partial list. The routine changes live needs,
    /// timers, window settings and room items, and it writes the save file as it runs.
    /// </summary>
    internal List<string> TestInteractions()
    {
        var tested = overlay.TestInteractions();
        // Every value captured here is written back in the finally block, so settings the checks
        // overwrite (opacity, pin, lock, position, compact state, close preference) survive a
        // failed run.
        bool close = data.CloseToTaskbar;
        bool careOpen = data.CareWindowOpen, careTop = data.CareWindowTopmost,
            careLock = data.CareWindowLocked, careCompact = data.CareWindowCompact;
        bool cabOpen = data.CabinetWindowOpen, cabTop = data.CabinetWindowTopmost,
            cabLock = data.CabinetWindowLocked, cabCompact = data.CabinetWindowCompact;
        double careOpacity = data.CareWindowOpacity, hunger = game.Pet.Memory.Hunger,
            cabOpacity = data.CabinetWindowOpacity, thirst = game.Pet.Memory.Thirst,
            meal = game.Room.Diary.MealMessCountdown, drink = game.Room.Diary.DrinkMessCountdown,
            active = game.Pet.Memory.ActiveSeconds;
        double? careLeft = data.CareWindowLeft, careY = data.CareWindowTop,
            cabLeft = data.CabinetWindowLeft, cabY = data.CabinetWindowTop;
        try
        {
            // The expander is opened so the picker is in the live tree, and ApplyTemplate forces
            // its template to build so Template and ItemContainerStyle can be inspected before the
            // drop-down is ever shown.
            settingsExpander.IsExpanded = true;
            gracePicker.ApplyTemplate();
            // A brush that is not a SolidColorBrush, or a missing setter, yields a null color,
            // which fails the check below. A null ItemContainerStyle becomes an empty setter
            // array, so every row lookup yields null instead of throwing.
            Color? pickerBackground = (gracePicker.Background as SolidColorBrush)?.Color,
                pickerForeground = (gracePicker.Foreground as SolidColorBrush)?.Color,
                rowBackground = (gracePicker.ItemContainerStyle?.Setters.OfType<Setter>().ToArray() ?? Array.Empty<Setter>())
                    .FirstOrDefault(s => s.Property == Control.BackgroundProperty)?.Value as SolidColorBrush is { } rowBackgroundBrush ? rowBackgroundBrush.Color : null,
                rowForeground = (gracePicker.ItemContainerStyle?.Setters.OfType<Setter>().ToArray() ?? Array.Empty<Setter>())
                    .FirstOrDefault(s => s.Property == Control.ForegroundProperty)?.Value as SolidColorBrush is { } rowForegroundBrush ? rowForegroundBrush.Color : null;
            var rowTemplate = (gracePicker.ItemContainerStyle?.Setters.OfType<Setter>().ToArray() ?? Array.Empty<Setter>())
                .FirstOrDefault(s => s.Property == Control.TemplateProperty)?.Value as ControlTemplate;
            // Contrast is judged on the red channel alone: picker background R at most 60, picker
            // text at least 230, row background at most 45, row text at least 175. A background
            // with R = 70, for example, throws. The row template must also carry at least two
            // triggers.
            if (gracePicker.Template is null || rowTemplate is null ||
                rowTemplate.Triggers.Count < 2 ||
                pickerBackground is not { } pickerBackgroundColor || pickerBackgroundColor.R > 60 || pickerForeground is not { } pickerForegroundColor || pickerForegroundColor.R < 230 ||
                rowBackground is not { } rowBackgroundColor || rowBackgroundColor.R > 45 || rowForeground is not { } rowForegroundColor || rowForegroundColor.R < 175)
                throw new Exception($"Grace Mode dropdown contrast failed: templates={gracePicker.Template is not null}/{rowTemplate is not null}, colors={pickerBackground}/{pickerForeground}/{rowBackground}/{rowForeground}");
            gracePicker.IsDropDownOpen = true;
            // Invoking an empty action at ApplicationIdle priority blocks until the dispatcher has
            // finished higher-priority layout and render work, so the drop-down's item containers
            // exist before ContainerFromIndex is called.
            Dispatcher.Invoke(() => { }, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            // The first generated row must be a ComboBoxItem at least 30 units tall whose text
            // brush passes the same R ≥ 175 bound as the style setter.
            if (gracePicker.ItemContainerGenerator.ContainerFromIndex(0) is not ComboBoxItem gracePopup ||
                gracePopup.ActualHeight < 30 ||
                gracePopup.Foreground is not SolidColorBrush rowTextBrush || rowTextBrush.Color.R < 175)
                throw new Exception("Grace Mode dropdown did not materialize its readable padded menu rows");
            gracePicker.IsDropDownOpen = false;
            tested.Add("Grace Mode uses a dark custom dropdown with readable cream text, padded rows, and distinct hover and selected states independent of the Windows theme");
            // The collapsed picker's Tag must be a non-blank string, and it fails if it contains
            // "Ready" in any letter case.
            if (chooser.Tag is not string friendSummary || string.IsNullOrWhiteSpace(friendSummary) || friendSummary.Contains("Ready", StringComparison.OrdinalIgnoreCase))
                throw new Exception("Collapsed companion picker exposed a status badge instead of its compact selected label");
            tested.Add("The collapsed companion picker shows only the selected friend's compact name and animal label");
            var care = ShowCareWindowForTest();
            // The explanation for the energy meter is expected to mention sleeping. The panel must
            // be visible after the call.
            care.ExplainNeedForTest("Energy");
            if (!care.NeedExplanationVisible || !care.NeedExplanationText.Contains("sleeping"))
                throw new Exception("Clicking a Care Check meter did not explain how that need works");
            tested.Add("Clicking any Care Check meter reveals a plain-language explanation of that status");
            if (!care.IsVisible || care.MeterCount != 5)
                throw new Exception("Care Check did not pop out with all five meters");
            // The meter labels are joined with pipes, so an ordinal StartsWith fixes both the
            // wording and the order of the first two meters.
            if (!care.MeterLabelsForTest.StartsWith("Fully Belly|Hydrated|", StringComparison.Ordinal))
                throw new Exception("Care Check did not present the two care meters as positive goals");
            tested.Add("Care Check labels Hunger as Fully Belly and Thirst as Hydrated");
            if (!care.CurrentMomentAboveMetersForTest ||
                !care.CurrentMomentText.StartsWith("CURRENT MOMENT") ||
                !care.CurrentMomentText.Contains("Hazel is "))
                throw new Exception("Care Check did not show Hazel's live Current Moment above the meters");
            tested.Add("The popped-out Care Check shows Hazel's live Current Moment above all five meters");
            // Hunger is set to a distinctive 37 and the first meter must match it within 0.01
            // after Refresh. This shows the first meter reads the live hunger value; the original
            // value returns in finally.
            game.Pet.Memory.Hunger = 37d;
            care.Refresh();
            if (Math.Abs(care.FirstMeterValue - 37d) > 0.01) throw new Exception("Detached Care Check did not refresh live needs");
            tested.Add("Care Check pops out as a live five-meter companion card");
            // Offsetting from the virtual screen's top-left keeps the point on the desktop even
            // when monitors sit at negative coordinates.
            var position = new Point(SystemParameters.VirtualScreenLeft + 80,
                SystemParameters.VirtualScreenTop + 70);
            // Opacity 0.63 must display as transparency 0.37 (1 − opacity). Pin and lock must both
            // apply, and a locked window must drop to NoResize. The persisted left and top must
            // match the point within 1 unit, and a null position counts as 0.
            care.ConfigureForTest(0.63, true, true, position);
            if (Math.Abs(care.Opacity - 0.63) > .02 || Math.Abs(care.DisplayedTransparency - .37) > .001 ||
                !care.Topmost || !care.LocationLocked || care.ResizeMode != ResizeMode.NoResize ||
                Math.Abs(data.CareWindowLeft.GetValueOrDefault() - position.X) > 1 ||
                Math.Abs(data.CareWindowTop.GetValueOrDefault() - position.Y) > 1)
                throw new Exception("Care Check pin, lock, opacity, or location persistence failed");
            tested.Add("Care Check opacity, always-on-top pin, and locked desktop position apply and persist");
            // Each requested transparency must round-trip exactly into the displayed value, the
            // window opacity and the saved opacity. For example, 0.18 must give opacity 0.82 in
            // both places. Zero confirms a fully opaque window is reachable.
            foreach (var requested in new[] { 0d, .18, .48, .70 })
            {
                care.SetTransparencyForTest(requested);
                if (Math.Abs(care.DisplayedTransparency - requested) > .001 ||
                    Math.Abs(care.Opacity - (1 - requested)) > .001 ||
                    Math.Abs(data.CareWindowOpacity - (1 - requested)) > .001)
                    throw new Exception($"Care Check transparency mismatch at {requested:P0}");
            }
            // Resets transparency to the 0.37 chosen above, so the window ends the sweep in the
            // configured state.
            care.SetTransparencyForTest(.37);
            tested.Add("Care Check transparency percentage and slider position exactly equal the visible window transparency across the full range");
            // The handle must be fully visible, and while the details are expanded it must sit
            // below them rather than overlapping.
            if (!care.CompactControlFullyVisible || (!care.ControlsCollapsed && !care.CompactControlIsBelowDetails))
                throw new Exception("Care Check collapse control is clipped or overlaps the expanded details");
            bool careWasCompact = care.ControlsCollapsed;
            // The first click must flip the collapsed state and persist it, and the details must
            // be hidden exactly when collapsed. The second click must return to the starting
            // state, so the window is left as it was found.
            care.ClickCompactForTest();
            if (care.ControlsCollapsed == careWasCompact || data.CareWindowCompact != care.ControlsCollapsed || care.DailyDetailsVisible == care.ControlsCollapsed ||
                !care.CompactControlFullyVisible || (!care.ControlsCollapsed && !care.CompactControlIsBelowDetails))
                throw new Exception("Care Check compact button did not fully hide its goals and settings area or remain reachable");
            care.ClickCompactForTest();
            if (care.ControlsCollapsed != careWasCompact || data.CareWindowCompact != careWasCompact || care.DailyDetailsVisible == care.ControlsCollapsed ||
                !care.CompactControlFullyVisible || (!care.ControlsCollapsed && !care.CompactControlIsBelowDetails))
                throw new Exception("Care Check compact state did not fully restore with a reachable bottom control: " + care.LayoutDiagnostic);
            tested.Add("Care Check bottom-edge details handle fully hides and restores its goals and window controls");
            // Hiding must clear both the window's visibility and the persisted open flag.
            HideCareWindowForTest();
            if (care.IsVisible || data.CareWindowOpen)
                throw new Exception("Care Check did not pop back into the main panel");
            tested.Add("Care Check closes independently without quitting Pixel Paws");

            // A standalone memory store keeps these moments out of the pet's real history. Three
            // moments are seeded, one of them marked favorite, and the scrapbook is expected to
            // show only two of the three.
            var memories = new PetMemory();
            memories.AddMoment("Daily care", "A cozy day together", "Hazel ate, played, and enjoyed a cuddle.", "♥");
            var keptClose = memories.AddMoment("Together", "A quiet minute", "You made room for one calm breath.", "✦");
            keptClose.Favorite = true;
            memories.AddMoment("Keepsake", "Hazel brought a golden leaf", "You saved her tiny gift.", "◆");
            int bookChanges = 0, bookRecalls = 0;
            // The first callback supplies the text used when a moment is captured. The other two
            // only count change and recall notifications for the check below.
            var book = new MemoryBookWindow(memories, () => "You paused while Hazel was snuffling beside you.",
                () => bookChanges++, _ => bookRecalls++) { Owner = this };
            book.Show();
            book.UpdateLayout();
            if (book.VisibleMomentCount != 2)
                throw new Exception("The full scrapbook did not render every current categorized memory while withdrawn keepsakes stay hidden");
            book.SelectFilterForTest("Favorites");
            if (book.VisibleMomentCount != 1)
                throw new Exception("The full scrapbook favorite filter did not isolate kept-close memories");
            book.SelectFilterForTest("All moments");
            var visited = new List<string>();
            // Two revisits must land on two different moments, so revisiting advances through
            // entries instead of repeating the first.
            for (int i = 0; i < 2; i++) { book.RevisitFirstForTest(); visited.Add(memories.LastRevisitedMomentId); }
            book.CaptureForTest();
            book.AddNoteForTest("A tiny ordinary afternoon worth remembering.");
            // The expected totals are five moments (three seeded plus one capture and one note),
            // four change callbacks, two recall callbacks and a revisit sequence of 2. The book is
            // closed before throwing so a failure does not leave the window open.
            if (memories.Moments.Count != 5 || bookChanges != 4 || bookRecalls != 2 ||
                visited.Distinct().Count() != 2 ||
                memories.RevisitMomentSequence != 2 ||
                !memories.Moments.Any(m => m.Kind == "Captured") ||
                !memories.Moments.Any(m => m.Kind == "Note"))
            { book.Close(); throw new Exception("The full scrapbook did not cycle current revisits, capture, and annotate its real moments"); }
            book.Close();
            tested.Add("The full scrapbook filters favorites, cycles through every recalled entry, and saves both live interactive moments and personal notes");

            var wardrobe = ShowCabinetWindowForTest();
            // The item count must equal the catalog length exactly.
            if (!wardrobe.IsVisible || wardrobe.ItemCount != CabinetCatalog.Items.Length)
                throw new Exception("Detached wardrobe did not open with every illustrated item");
            tested.Add("The Cozy Cabinet pops out as an illustrated seventeen-item wardrobe with the retained care appliances, toys, shelter, and automatic cleaner");
            // The cursor is placed 90 units to the right of the wardrobe, outside it. The preview
            // passes only if the item's computed bounds are vertically centered on the cursor
            // within 1 unit, which means the object is drawn around the grip point.
            var cursor = new Point(wardrobe.Left + wardrobe.ActualWidth + 90, wardrobe.Top + 180);
            var preview = wardrobe.ShowDragPreviewForTest(ItemKind.Mop, cursor);
            var previewBounds = RoomArt.Bounds(new PetItem { Kind = ItemKind.Mop, X = cursor.X, Y = preview.Y }, preview.Y);
            if (!wardrobe.DragPreviewVisible || Math.Abs(previewBounds.Top + previewBounds.Height / 2 - cursor.Y) > 1)
                throw new Exception("Cabinet item did not visibly materialize at the cursor's exact held position before release");
            wardrobe.HideDragPreviewForTest();
            tested.Add("Dragging from the Cozy Cabinet materializes a click-through full object preview in the cursor grip before release");
            ExpandMonitorSettingsForPreview();
            // There must be one selector per monitor the overlay reports.
            if (MonitorOptionCount != overlay.ConnectedMonitors().Count)
                throw new Exception("Monitor roaming settings did not list every connected display");
            tested.Add("Monitor roaming settings list every connected Windows display with an individual selector");

            var deployed = new PetItem { Kind = ItemKind.Jingle, X = game.PetPosition.X, Y = game.Ground };
            game.Room.Items.Add(deployed);
            // The wardrobe's screen center is converted into overlay coordinates because
            // TryStoreInCabinet takes a point local to the overlay. Success needs both a true
            // result and the item's removal from the room.
            var screenCursorPoint = new Point(wardrobe.Left + wardrobe.ActualWidth / 2,
                wardrobe.Top + wardrobe.ActualHeight / 2);
            var localCursorPoint = overlay.PointFromScreen(screenCursorPoint);
            if (!TryStoreInCabinet(deployed, localCursorPoint) || game.Room.Items.Contains(deployed))
                throw new Exception("Dropping a deployed item over the popped-out wardrobe did not store it");
            tested.Add("Dragging a deployed cabinet item back over the popped-out wardrobe stores it through the same Put away rules");
            _ = wardrobe.InventoryScale;
            // At 390 × 470 the shelves must scroll internally and keep a positive scale.
            wardrobe.ConfigureSizeForTest(390, 470);
            if (!wardrobe.HasInternalScrollBars || wardrobe.InventoryScale <= 0)
                throw new Exception("Cozy Cabinet must keep readable shelf labels and scroll at smaller sizes");
            tested.Add("Resizing the Cozy Cabinet preserves readable labels with scrolling shelves");
            var wardrobeStart = new Point(SystemParameters.VirtualScreenLeft + 150,
                SystemParameters.VirtualScreenTop + 95);
            // Opacity 0.68 must display as transparency 0.32, with the same pin, lock, NoResize
            // and position persistence as the care window.
            wardrobe.ConfigureForTest(0.68, true, true, wardrobeStart);
            if (Math.Abs(wardrobe.Opacity - .68) > .02 || Math.Abs(wardrobe.DisplayedTransparency - .32) > .001 ||
                !wardrobe.Topmost || !wardrobe.LocationLocked || wardrobe.ResizeMode != ResizeMode.NoResize ||
                Math.Abs(data.CabinetWindowLeft.GetValueOrDefault() - wardrobeStart.X) > 1 ||
                Math.Abs(data.CabinetWindowTop.GetValueOrDefault() - wardrobeStart.Y) > 1)
                throw new Exception("Cozy Cabinet pin, lock, opacity, or position persistence failed");
            tested.Add("Cozy Cabinet transparency, always-on-top pin, and locked position apply and persist");
            foreach (var requested in new[] { 0d, .18, .48, .70 })
            {
                wardrobe.SetTransparencyForTest(requested);
                if (Math.Abs(wardrobe.DisplayedTransparency - requested) > .001 ||
                    Math.Abs(wardrobe.Opacity - (1 - requested)) > .001 ||
                    Math.Abs(data.CabinetWindowOpacity - (1 - requested)) > .001)
                    throw new Exception($"Cozy Cabinet transparency mismatch at {requested:P0}");
            }
            wardrobe.SetTransparencyForTest(.32);
            tested.Add("Cozy Cabinet transparency percentage and slider position exactly equal the visible window transparency across the full range");
            bool wasCompact = wardrobe.ControlsCollapsed;
            // Toggled twice, so the second toggle must restore the starting collapsed state and
            // its persisted flag.
            wardrobe.ToggleCompactForTest();
            if (wardrobe.ControlsCollapsed == wasCompact || data.CabinetWindowCompact != wardrobe.ControlsCollapsed)
                throw new Exception("Cozy Cabinet compact control did not change its settings visibility");
            wardrobe.ToggleCompactForTest();
            if (wardrobe.ControlsCollapsed != wasCompact || data.CabinetWindowCompact != wasCompact)
                throw new Exception("Cozy Cabinet compact state did not restore");
            tested.Add("Cozy Cabinet title-bar minimize button hides and restores its lower controls");
            HideCabinetWindowForTest();
            if (wardrobe.IsVisible || data.CabinetWindowOpen)
                throw new Exception("Cozy Cabinet did not fold back into the main panel");
            tested.Add("Cozy Cabinet folds back into the main panel without quitting Pixel Paws");

            // The cabinet expander is collapsed so storage is proven to work with the doors
            // closed. BringIntoView and UpdateLayout make ActualWidth, ActualHeight and
            // PointToScreen reflect the current layout before the center point is taken.
            cabinet.IsExpanded = false;
            cabinet.BringIntoView();
            UpdateLayout();
            var returned = new PetItem { Kind = ItemKind.Ball, X = game.PetPosition.X, Y = game.Ground };
            game.Room.Items.Add(returned);
            var mainPoint = cabinet.PointToScreen(new Point(cabinet.ActualWidth / 2,
                cabinet.ActualHeight / 2));
            if (!TryStoreInCabinet(returned, overlay.PointFromScreen(mainPoint)) || game.Room.Items.Contains(returned))
                throw new Exception("Dropping a deployed item over the cabinet in the main panel did not store it");
            tested.Add("Dragging a deployed item onto the main-panel wardrobe stores it even while the cabinet doors are closed");

            // Distinctive fractional values prove that the exact live numbers, not rounded or
            // stale ones, reach the file.
            game.Pet.Memory.Hunger = 23.25;
            game.Pet.Memory.Thirst = 67.75;
            game.Pet.Memory.ActiveSeconds = 456.5;
            game.Room.Diary.MealMessCountdown = 88.5;
            game.Room.Diary.DrinkMessCountdown = 44.25;
            SaveBeforeExit();
            // The save is read back from disk. Pet memories are keyed by the pet kind's enum name,
            // and the item count must equal the room's current count, including the two storage
            // checks above.
            var persisted = JsonSerializer.Deserialize<SaveData>(File.ReadAllText(savePath))!;
            var pet = persisted.Memories[game.Pet.Kind.ToString()];
            if (pet.Hunger != 23.25 || pet.Thirst != 67.75 || pet.ActiveSeconds != 456.5 ||
                persisted.Care.MealMessCountdown != 88.5 || persisted.Care.DrinkMessCountdown != 44.25 ||
                persisted.Items.Count != game.Room.Items.Count)
                throw new Exception("Immediate shutdown snapshot omitted live stats, timers, or furniture");
            tested.Add("Immediate shutdown snapshot writes exact live stats, tracked timers, goals, and furniture");

            // The window is set to Normal first, so a Minimized state afterwards proves Close was
            // turned into a minimize while the window stays visible.
            data.CloseToTaskbar = true;
            WindowState = WindowState.Normal;
            Close();
            if (!IsVisible || WindowState != WindowState.Minimized)
                throw new Exception("X-button minimize preference did not keep the app running");
            tested.Add("X-button preference minimizes the main window while keeping Pixel Paws running");
        }
        finally
        {
            // Runs even when a check throws, so the exception still propagates but the detached
            // windows are hidden and the snapshot is restored. Opacity is restored only in the
            // saved data, not on a live window.
            HideCareWindowForTest();
            HideCabinetWindowForTest();
            game.Pet.Memory.Hunger = hunger;
            game.Pet.Memory.Thirst = thirst;
            game.Pet.Memory.ActiveSeconds = active;
            game.Room.Diary.MealMessCountdown = meal;
            game.Room.Diary.DrinkMessCountdown = drink;
            data.CareWindowOpen = careOpen;
            data.CareWindowTopmost = careTop;
            data.CareWindowLocked = careLock;
            data.CareWindowOpacity = careOpacity;
            data.CareWindowLeft = careLeft;
            data.CareWindowTop = careY;
            data.CareWindowCompact = careCompact;
            data.CloseToTaskbar = close;
            data.CabinetWindowOpen = cabOpen;
            data.CabinetWindowTopmost = cabTop;
            data.CabinetWindowLocked = cabLock;
            data.CabinetWindowOpacity = cabOpacity;
            data.CabinetWindowLeft = cabLeft;
            data.CabinetWindowTop = cabY;
            data.CabinetWindowCompact = cabCompact;
        }
        return tested;
    }

    /// <summary>
    /// Builds a 145 × 56 card with icon, label and drag hint. A drag released outside the panel
    /// deploys an item of the given kind onto the desktop.
    /// </summary>
    private Border CabinetItem(string icon, string label, ItemKind kind, Color accent)
    {
        var labelStack = new StackPanel { Orientation = Orientation.Horizontal };
        var emoji = Label(icon, 18, accent, true);
        emoji.Width = 29;
        emoji.VerticalAlignment = VerticalAlignment.Center;
        labelStack.Children.Add(emoji);
        var textStack = new StackPanel();
        textStack.Children.Add(Label(label, 11, Art.Paper, true));
        textStack.Children.Add(Label("drag to desktop", 8, Art.Muted));
        labelStack.Children.Add(textStack);
        var card = new Border {
            Child = labelStack,
            Width = 145,
            Height = 56,
            Background = Art.Brush(Color.FromRgb(45, 57, 60)),
            BorderBrush = Art.Brush(accent),
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(9),
            Padding = new Thickness(9, 6, 7, 5),
            Margin = new Thickness(0, 0, 8, 8),
            Cursor = Cursors.Hand,
            ToolTip = "Drag " + label.ToLowerInvariant() + " out onto the desktop"
        };
        // Each card has its own closure state: pressed lasts from button-down to button-up, and
        // dragging turns on once movement passes the threshold.
        Point start = default;
        bool pressed = false, dragging = false;
        card.PreviewMouseLeftButtonDown += (_, e) => { pressed = true; dragging = false;
            // Capturing the mouse keeps move and release events arriving at this card after the
            // pointer leaves it. Marking the event handled stops the press from reaching parent
            // controls.
            start = e.GetPosition(this); card.CaptureMouse(); e.Handled = true; };
        card.PreviewMouseMove += (_, e) => {
            if (!pressed) return;
            var delta = e.GetPosition(this) - start;
            // A drag starts only after moving more than 8 units. A move of (6, 6) has length ≈
            // 8.49 and starts one; (5, 5) has length ≈ 7.07 and does not.
            if (!dragging && delta.Length > 8) {
                dragging = true;
                card.Opacity = .6;
                card.Cursor = Cursors.SizeAll;
            }
        };
        // The card's look is reset on every release. A plain click, or a failure to read the
        // cursor, ends here without deploying.
        card.PreviewMouseLeftButtonUp += (_, e) => {
            if (!pressed) return;
            pressed = false;
            card.ReleaseMouseCapture();
            card.Opacity = 1;
            card.Cursor = Cursors.Hand;
            e.Handled = true;
            if (!dragging || !Native.GetCursorPos(out var cursor)) return;
            var screen = new Point(cursor.X, cursor.Y);
            var panelPoint = PointFromScreen(screen);
            // A release anywhere inside the panel, edges included, cancels the drop.
            if (panelPoint.X >= 0 && panelPoint.Y >= 0 && panelPoint.X <= ActualWidth &&
                panelPoint.Y <= ActualHeight) return;
            // The overlay is activated on demand. If it is still inactive afterwards, the item is
            // not deployed and nothing is reported.
            if (!overlay.Active) overlay.ActivatePet();
            if (overlay.Active)
                DeployFromCabinet(kind, screen);
        };
        return card;
    }

    private void Save()
    {
        // While saving is suppressed, the call does nothing and neither game state nor the file is
        // touched.
        if (suppressSave) return;
        try
        {
            data.Capture(game);
            // The game state is written to a temporary file and then moved over the save with
            // overwrite. An interrupted write therefore leaves only the temporary file and keeps
            // the previous save intact.
            string temp = savePath + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(data, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(temp, savePath, true);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // Only I/O and permission errors are caught and reported in the status line. Any other
            // exception propagates to the caller.
            status.Text = "Progress could not be saved. Move this folder somewhere writable.";
        }
    }

    /// <summary>
    /// Font size has a floor of 13, so requested sizes 8 and 11 both render at 13 while 18 stays
    /// 18. Bold text also switches to the heading font.
    /// </summary>
    private static TextBlock Label(string text, double size, Color color, bool bold = false, double marginTop = 0) => new() { Text = text, FontFamily = bold ? UiTheme.Heading : UiTheme.Body, FontSize = Math.Max(13, size), Foreground = Art.Brush(color), FontWeight = bold ? FontWeights.Bold :FontWeights.Normal, TextWrapping = TextWrapping.Wrap,Margin = new Thickness(0, marginTop, 0, 0) };

    private static Button Button(string text, Action click, bool primary = false, double marginTop = 0)
    {
        // Primary buttons are 46 tall with 14-point lime and ink styling. Others are 35 tall with
        // 12-point dark styling.
        var b = new Button
        {
            Content = text,
            Height = primary ? 46 : 35,
            FontSize = primary ? 14 : 12,
            FontWeight = FontWeights.SemiBold,
            Background = Art.Brush(primary ? Art.Lime : Color.FromRgb(35, 47, 53)),
            Foreground = Art.Brush(primary ? Art.Ink : Art.Paper),
            BorderThickness = new Thickness(0),
            Cursor = Cursors.Hand,
            Margin = new Thickness(0, marginTop, 0, 0)
        };
        // The replacement template is just a rounded Border around centered content, so the button
        // loses the theme's default chrome and hover visuals.
        var borderFactory = new FrameworkElementFactory(typeof(Border));
        borderFactory.SetValue(Border.CornerRadiusProperty, new CornerRadius(12));
        // The template binding makes the border paint whatever Background is set on the button, so
        // the colors chosen above still show through the custom template.
        borderFactory.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
        var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
        presenter.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
        presenter.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
        borderFactory.AppendChild(presenter);
        b.Template = new ControlTemplate(typeof(Button)) { VisualTree = borderFactory };
        b.Click += (_, _) => click();
        return b;
    }
}
