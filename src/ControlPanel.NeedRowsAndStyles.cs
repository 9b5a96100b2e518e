/*
 * Builds parts of the control panel window in code: replacement templates for combo boxes and
 * expanders, clickable need-meter rows, and icon tile buttons. It also shows due reminders near
 * the pet and opens the together dialog. Clicking a need row shows that meter's help text in
 * needsExplanation. The instance members share the game, data and overlay fields, and persist
 * changes through Save. The style helpers set Template directly, so each call discards whatever
 * template the control had before.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace JaldeVik;

public sealed partial class ControlPanel : Window
{
    /// <summary>
    /// Replaces the combo box's whole look with a template built in code: a full-width toggle as
    /// the clickable face, a read-only presenter for the chosen item, a chevron block on the right,
    /// and a popup list. OverridesDefaultStyle stops the theme style from supplying its own
    /// template or setters, so every visual must come from here.
    /// </summary>
    private static void StyleCozyComboBox(ComboBox combo)
    {
        var cabinet = Art.Brush(Color.FromRgb(25, 37, 40));
        var slot = Art.Brush(Color.FromRgb(35, 49, 52));
        var ivory = Art.Brush(Color.FromRgb(255, 239, 216));
        var mint = Art.Brush(Color.FromRgb(195, 218, 213));
        var sand = Art.Brush(Color.FromRgb(205, 116, 151));
        var hover = Art.Brush(Color.FromRgb(52, 72, 72));
        var selected = Art.Brush(Color.FromRgb(91, 64, 87));

        combo.OverridesDefaultStyle = true;
        combo.Background = slot;
        combo.Foreground = ivory;
        combo.BorderBrush = sand;
        combo.BorderThickness = new Thickness(1);
        // The right padding of 38 leaves room for the 34-wide chevron block drawn over the right
        // edge.
        combo.Padding = new Thickness(12, 0, 38, 0);
        combo.FontSize = 12;
        combo.FontWeight = FontWeights.SemiBold;
        combo.Cursor = Cursors.Hand;
        combo.MaxDropDownHeight = 235;

        // Item containers get their own template: a rounded border whose background is
        // template-bound to the item's Background, so the triggers below recolor it by target
        // name.
        var itemStyle = new Style(typeof(ComboBoxItem));
        itemStyle.Setters.Add(new Setter(FrameworkElement.OverridesDefaultStyleProperty, true));
        itemStyle.Setters.Add(new Setter(Control.BackgroundProperty, cabinet));
        itemStyle.Setters.Add(new Setter(Control.ForegroundProperty, mint));
        itemStyle.Setters.Add(new Setter(Control.PaddingProperty, new Thickness(12, 9, 12, 9)));
        itemStyle.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch));
        itemStyle.Setters.Add(new Setter(Control.FontSizeProperty, 11.5));
        var itemTemplate = new FrameworkElementFactory(typeof(Border));
        itemTemplate.Name = "ItemBorder";
        itemTemplate.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(Control.BackgroundProperty));
        itemTemplate.SetValue(Border.CornerRadiusProperty, new CornerRadius(6));
        itemTemplate.SetValue(FrameworkElement.MarginProperty, new Thickness(4, 2, 4, 2));
        var itemPresenter = new FrameworkElementFactory(typeof(ContentPresenter));
        itemPresenter.SetValue(FrameworkElement.MarginProperty, new TemplateBindingExtension(Control.PaddingProperty));
        itemPresenter.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
        itemPresenter.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
        itemTemplate.AppendChild(itemPresenter);
        var itemControlTemplate = new ControlTemplate(typeof(ComboBoxItem)) { VisualTree = itemTemplate };
        // WPF applies later triggers over earlier ones. An item that is both highlighted and
        // selected therefore shows the selected colour, not the hover colour.
        itemControlTemplate.Triggers.Add(new Trigger { Property = ComboBoxItem.IsHighlightedProperty, Value = true, Setters = { new Setter(Border.BackgroundProperty, hover, "ItemBorder"), new Setter(Control.ForegroundProperty, ivory) } });
        itemControlTemplate.Triggers.Add(new Trigger { Property = ComboBoxItem.IsSelectedProperty, Value = true, Setters = { new Setter(Border.BackgroundProperty, selected, "ItemBorder"), new Setter(Control.ForegroundProperty, ivory) } });
        itemStyle.Setters.Add(new Setter(Control.TemplateProperty, itemControlTemplate));
        combo.ItemContainerStyle = itemStyle;

        var root = new FrameworkElementFactory(typeof(Grid));
        // The toggle fills the grid and is two-way bound to IsDropDownOpen, so clicking anywhere
        // on the face opens or closes the list. It is not focusable, so keyboard focus stays on
        // the combo box itself.
        var toggle = new FrameworkElementFactory(typeof(ToggleButton));
        toggle.Name = "DropDownToggle";
        toggle.SetValue(UIElement.FocusableProperty, false);
        toggle.SetValue(FrameworkElement.CursorProperty, Cursors.Hand);
        toggle.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(ComboBox.IsDropDownOpen)) { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent), Mode = BindingMode.TwoWay });
        var toggleBorder = new FrameworkElementFactory(typeof(Border));
        toggleBorder.Name = "ToggleBorder";
        toggleBorder.SetValue(Border.BackgroundProperty, slot);
        toggleBorder.SetValue(Border.BorderBrushProperty, sand);
        toggleBorder.SetValue(Border.BorderThicknessProperty, new Thickness(1));
        toggleBorder.SetValue(Border.CornerRadiusProperty, new CornerRadius(8));
        var toggleTemplate = new ControlTemplate(typeof(ToggleButton)) { VisualTree = toggleBorder };
        toggleTemplate.Triggers.Add(new Trigger { Property = UIElement.IsMouseOverProperty, Value = true, Setters = { new Setter(Border.BackgroundProperty, hover, "ToggleBorder") } });
        toggle.SetValue(Control.TemplateProperty, toggleTemplate);
        root.AppendChild(toggle);

        var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
        // Shows SelectionBoxItem, the combo box's copy of the current selection. Hit testing is
        // off so clicks pass through to the toggle underneath.
        presenter.SetValue(ContentPresenter.ContentProperty, new Binding(nameof(ComboBox.SelectionBoxItem)) { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) });
        // The right margin of 42 keeps long item text clear of the 34-wide chevron block.
        presenter.SetValue(FrameworkElement.MarginProperty, new Thickness(13, 0, 42, 0));
        presenter.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
        presenter.SetValue(UIElement.IsHitTestVisibleProperty, false);
        presenter.SetValue(TextElement.ForegroundProperty, ivory);
        root.AppendChild(presenter);

        var buttonFace = new FrameworkElementFactory(typeof(Border));
        buttonFace.SetValue(FrameworkElement.WidthProperty, 34.0);
        buttonFace.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Right);
        buttonFace.SetValue(Border.BackgroundProperty, selected);
        // Only the right corners are rounded (7 against the face's 8) so the block sits inside the
        // face's outline.
        buttonFace.SetValue(Border.CornerRadiusProperty, new CornerRadius(0, 7, 7, 0));
        buttonFace.SetValue(UIElement.IsHitTestVisibleProperty, false);
        var chevron = new FrameworkElementFactory(typeof(TextBlock));
        chevron.SetValue(TextBlock.TextProperty, "⌄");
        chevron.SetValue(TextBlock.ForegroundProperty, ivory);
        chevron.SetValue(TextBlock.FontSizeProperty, 17.0);
        chevron.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
        chevron.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
        chevron.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
        buttonFace.AppendChild(chevron);
        root.AppendChild(buttonFace);

        var popup = new FrameworkElementFactory(typeof(Popup));
        // The ComboBox control looks up a template part by this exact name to manage its
        // drop-down, so the name must not change.
        popup.Name = "PART_Popup";
        popup.SetValue(Popup.PlacementProperty, PlacementMode.Bottom);
        popup.SetValue(Popup.AllowsTransparencyProperty, true);
        // With StaysOpen false, a click outside closes the popup. Popup.IsOpen binds two-way by
        // default, so that close also clears IsDropDownOpen and unchecks the toggle.
        popup.SetValue(Popup.StaysOpenProperty, false);
        popup.SetBinding(Popup.IsOpenProperty, new Binding(nameof(ComboBox.IsDropDownOpen)) { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) });
        var popupBorder = new FrameworkElementFactory(typeof(Border));
        popupBorder.SetValue(Border.BackgroundProperty, cabinet);
        popupBorder.SetValue(Border.BorderBrushProperty, sand);
        popupBorder.SetValue(Border.BorderThicknessProperty, new Thickness(1));
        popupBorder.SetValue(Border.CornerRadiusProperty, new CornerRadius(8));
        popupBorder.SetValue(Border.PaddingProperty, new Thickness(2));
        popupBorder.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 3, 0, 0));
        // Binding MinWidth to the combo box's ActualWidth keeps the list at least as wide as the
        // closed control, while longer items can still widen it.
        popupBorder.SetBinding(FrameworkElement.MinWidthProperty, new Binding(nameof(FrameworkElement.ActualWidth)) { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) });
        var scrollViewer = new FrameworkElementFactory(typeof(ScrollViewer));
        scrollViewer.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
        scrollViewer.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
        // The template never reads MaxDropDownHeight, so this cap repeats the 235 set above.
        // Changing one height requires changing the other to match.
        scrollViewer.SetValue(FrameworkElement.MaxHeightProperty, 235.0);
        // ItemsPresenter is where the combo box places its generated item containers.
        scrollViewer.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
        popupBorder.AppendChild(scrollViewer);
        popup.AppendChild(popupBorder);
        root.AppendChild(popup);

        combo.Template = new ControlTemplate(typeof(ComboBox)) { VisualTree = root };
    }

    /// <summary>
    /// Maps a meter label to its help text. "Hunger" and "Fully Belly" share one answer, as do
    /// "Thirst" and "Hydrated". Any other label, including null, matches no constant and falls to
    /// the generic line.
    /// </summary>
    internal static string NeedExplanation(string label) => label switch
    {
        "Hunger" or "Fully Belly" => "Fully Belly rises when Hazel eats. Fill her food bowl, use the timed feeder, or offer a strawberry, apple slice, or fern leaf.",
        "Thirst" or "Hydrated" => "Hydrated rises when Hazel drinks. Offer a filled water glass, coffee, or her endlessly circulating water fountain.",
        "Energy" => "Energy is spent while Hazel explores and plays. She restores it by sleeping, with her little house giving the best rest.",
        "Joy" => "Joy grows through gentle petting and play with her ball, bell, or plush friend.",
        "Cozy" => "Cozy measures the nook itself: shelter, a soft resting place, a toy, and a clean floor raise it. Messes lower it.",
        _ => "This meter reflects Hazel's current care state."
    };

    /// <summary>
    /// Converts the pet's area, which is relative to the overlay, into screen coordinates by adding
    /// the overlay's position. For example, an overlay at (100, 50) and a pet area at (20, 30)
    /// sized 800×600 gives a screen rectangle at (120, 80) sized 800×600.
    /// </summary>
    private Rect HazelScreenWorkArea()
    {
        var petArea = game.PetAreaAt(game.PetPosition);
        return new Rect(overlay.Left + petArea.Left, overlay.Top + petArea.Top, petArea.Width, petArea.Height);
    }

    /// <summary>
    /// TakeDue compares the reminders against local time, and null means nothing is due. Save runs
    /// only after a reminder was taken and before the notice appears. The notice is placed using
    /// the screen area around the pet.
    /// </summary>
    private void CheckReminders()
    {
        var due = ReminderSchedule.TakeDue(data.Reminders, DateTime.Now);
        if (due is null) return;
        Save();
        Friendship.Show("A reminder from Hazel", due.Text, null, HazelScreenWorkArea(), true);
    }

    /// <summary>
    /// Both steps are needed, because the explanation block gets text here and is then made
    /// visible.
    /// </summary>
    private void ShowNeedExplanation(string label)
    {
        needsExplanation.Text = NeedExplanation(label);
        needsExplanation.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Builds one meter row with four columns: a 24-wide icon, a 64-wide label, a bar that takes
    /// the remaining width, and a 42-wide percentage. The value is treated as 0–100.
    /// </summary>
    private FrameworkElement NeedRow(string icon, string label, double value, Color color)
    {
        // The transparent background makes the whole row hit-testable. Without it, clicks in the
        // gaps between children would not reach the row's handler.
        var g = new Grid { Height = 27, Margin = new Thickness(0, 1, 0, 1), Background = Brushes.Transparent, Cursor = Cursors.Hand, ToolTip = "Click to learn how " + label.ToLowerInvariant() + " works" };
        g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(24) });
        g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(64) });
        g.ColumnDefinitions.Add(new ColumnDefinition());
        g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(42) });
        var iconLabel = Label(icon, 14, color, true);
        iconLabel.VerticalAlignment = VerticalAlignment.Center;
        g.Children.Add(iconLabel);
        var labelBlock = Label(label, 11, Art.Paper, true);
        labelBlock.VerticalAlignment = VerticalAlignment.Center;
        Grid.SetColumn(labelBlock, 1); g.Children.Add(labelBlock);
        // Values below 25 switch the bar to coral as a low-meter warning. Otherwise the row's own
        // colour is used.
        var bar = new ProgressBar { Minimum = 0, Maximum = 100, Value = value, Height = 9, Foreground = Art.Brush(value < 25 ? Art.Coral : color), Background = Art.Brush(Color.FromRgb(47, 58, 62)), BorderThickness = new Thickness(0), VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 8, 0) };
        Grid.SetColumn(bar, 2); g.Children.Add(bar);
        // The format rounds, but the colour check uses the raw value. So 24.6 shows "25%" yet is
        // still coral, while 25.0 shows "25%" in the muted colour.
        var valueBlock = Label($"{value:0}%", 10, value < 25 ? Art.Coral : Art.Muted, true);
        valueBlock.TextAlignment = TextAlignment.Right;
        valueBlock.VerticalAlignment = VerticalAlignment.Center;
        Grid.SetColumn(valueBlock, 3); g.Children.Add(valueBlock);
        // Marking the click handled keeps it from bubbling to parent elements that also react to
        // mouse-up.
        g.MouseLeftButtonUp += (_, e) => { ShowNeedExplanation(label); e.Handled = true; };
        return g;
    }

    /// <summary>
    /// Replaces the expander's template with a header toggle stacked above a body border. The
    /// toggle is two-way bound to IsExpanded, and one trigger on IsExpanded is the only thing that
    /// shows the body.
    /// </summary>
    private static void StyleCabinetExpander(Expander expander)
    {
        var root = new FrameworkElementFactory(typeof(StackPanel));
        var header = new FrameworkElementFactory(typeof(ToggleButton));
        header.Name = "HeaderToggle";
        header.SetValue(Control.BackgroundProperty, Brushes.Transparent);
        header.SetValue(Control.BorderThicknessProperty, new Thickness(0));
        header.SetValue(Control.PaddingProperty, new Thickness(0));
        header.SetValue(FrameworkElement.CursorProperty, Cursors.Hand);
        header.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(Expander.IsExpanded)) { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent), Mode = BindingMode.TwoWay });
        // The toggle's content comes from the expander's Header. Its minimal template, a
        // transparent border around a presenter, shows that header with no button chrome.
        header.SetBinding(ContentControl.ContentProperty, new Binding(nameof(Expander.Header)) { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) });
        var headerBackground = new FrameworkElementFactory(typeof(Border));
        headerBackground.SetValue(Border.BackgroundProperty, Brushes.Transparent);
        var headerPresenter = new FrameworkElementFactory(typeof(ContentPresenter));
        headerPresenter.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
        headerBackground.AppendChild(headerPresenter);
        var toggleTemplate = new ControlTemplate(typeof(ToggleButton)) { VisualTree = headerBackground };
        header.SetValue(Control.TemplateProperty, toggleTemplate);
        root.AppendChild(header);
        var body = new FrameworkElementFactory(typeof(Border));
        body.Name = "CabinetBody";
        // The body starts collapsed. The trigger below sets it visible by name while IsExpanded is
        // true and reverts when false.
        body.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
        body.SetValue(Border.BackgroundProperty, Art.Brush(Color.FromRgb(39, 49, 52)));
        body.SetValue(Border.BorderBrushProperty, Art.Brush(Color.FromRgb(152, 96, 78)));
        // There is no top border and only the bottom corners are rounded, so the body reads as a
        // continuation of the header.
        body.SetValue(Border.BorderThicknessProperty, new Thickness(2, 0, 2, 2));
        body.SetValue(Border.CornerRadiusProperty, new CornerRadius(0, 0, 12, 12));
        body.SetValue(Border.PaddingProperty, new Thickness(12, 9, 12, 9));
        var bodyPresenter = new FrameworkElementFactory(typeof(ContentPresenter));
        // The body presenter binds Content explicitly because the template's root is a StackPanel
        // holding two presenters. Only this one should show the expander's content.
        bodyPresenter.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(Expander.Content)) { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) });
        body.AppendChild(bodyPresenter);
        root.AppendChild(body);
        var template = new ControlTemplate(typeof(Expander)) { VisualTree = root };
        template.Triggers.Add(new Trigger { Property = Expander.IsExpandedProperty, Value = true, Setters = { new Setter(UIElement.VisibilityProperty, Visibility.Visible, "CabinetBody") } });
        expander.Template = template;
    }

    /// <summary>
    /// Makes a left-aligned button with a coloured icon and wrapping text. Its custom template
    /// draws a rounded border from the button's own Background, BorderBrush and BorderThickness,
    /// and uses Padding as the content margin.
    /// </summary>
    private static Button TileButton(string icon, string text, Action click, Color accent)
    {
        var content = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Left };
        content.Children.Add(new TextBlock { FontFamily = UiTheme.Body, Text = icon, FontSize = 21, FontWeight = FontWeights.Bold, Foreground = Art.Brush(accent), Width = 34, VerticalAlignment = VerticalAlignment.Center, TextAlignment = TextAlignment.Center });
        content.Children.Add(new TextBlock { FontFamily = UiTheme.Body, Text = text, FontSize = 12, FontWeight = FontWeights.SemiBold, Foreground = Art.Brush(Art.Paper), VerticalAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.Wrap });
        // The border reuses the accent's RGB at alpha 135 of 255, about 53% opacity, so it is a
        // softer tint of the icon colour.
        var b = new Button { Content = content, Background = Art.Brush(Color.FromRgb(34, 48, 53)), BorderBrush = Art.Brush(Color.FromArgb(135, accent.R, accent.G, accent.B)), BorderThickness = new Thickness(1), Padding = new Thickness(9, 5, 8, 5), Cursor = Cursors.Hand, HorizontalContentAlignment = HorizontalAlignment.Left };
        var border = new FrameworkElementFactory(typeof(Border));
        border.SetValue(Border.CornerRadiusProperty, new CornerRadius(8));
        border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(Control.BackgroundProperty));
        border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(Control.BorderBrushProperty));
        border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(Control.BorderThicknessProperty));
        var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
        presenter.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
        presenter.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
        presenter.SetValue(FrameworkElement.MarginProperty, new TemplateBindingExtension(Control.PaddingProperty));
        border.AppendChild(presenter);
        b.Template = new ControlTemplate(typeof(Button)) { VisualTree = border };
        // The handler ignores sender and arguments and only runs the supplied action.
        b.Click += (_, _) => click();
        return b;
    }

    /// <summary>
    /// These short members forward to game state, settings or panel methods under the names used to
    /// call them.
    /// </summary>
    private string? mood() => game.Pet.Memory.Mood(game);
    private PetEmote emote() => game.Pet.Emote;
    private bool hideBehindApps() => data.HideBehindMaximizedWindows;
    private void openCareWindow(object sender, RoutedEventArgs e) => ToggleCareWindow();
    private void openCabinetWindow(object sender, RoutedEventArgs e) => ToggleCabinetWindow();
    private void collapseGoals() => ToggleSection(goalsCard, goalsCollapseButton, true);
    private void collapseJournal() => ToggleSection(journalCard, journalCollapseButton, false);
    /// <summary>
    /// Activates the pet overlay first if it is not already active, then opens the together window
    /// as a modal dialog owned by this panel. ShowDialog blocks until the window closes.
    /// </summary>
    private void openTogetherWindow()
    {
        if (!overlay.Active) overlay.ActivatePet();
        new TogetherWindow(game, () =>
        {
            Save();
            Refresh();
            overlay.InvalidateVisual();
        }, null) { Owner = this }.ShowDialog();
    }
}
