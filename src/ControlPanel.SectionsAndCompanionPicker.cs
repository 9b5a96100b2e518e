/*
 * Builds collapsible section headers for the control panel and replaces the companion ComboBox's
 * look with a template built in code. CollapsibleHeader lays out a title next to a caller-supplied
 * button, restyles that button as a rounded pill, and routes its clicks to a caller-supplied
 * action. ToggleSection reads a card's current visibility, flips it through ApplySectionState,
 * records the result in the goals or journal flag on data, and saves. ApplySectionState is static
 * and only maps a collapsed flag to visibility, glyph and tooltip. StyleCompanionPicker assembles
 * FrameworkElementFactory trees for the items, the closed picker surface and the drop-down popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace JaldeVik;

public sealed partial class ControlPanel : Window
{
    /// <summary>
    /// Mutates the passed-in toggle (size, colors, template, content) rather than creating one, and
    /// adds a Click handler on every call, so calling it twice with the same button runs the action
    /// twice per click. The initial "−" glyph matches the expanded state that ApplySectionState
    /// uses.
    /// </summary>
    private FrameworkElement CollapsibleHeader(string title, System.Windows.Media.Color accent, Button toggle, Action click)
    {
        // Column 0 takes the remaining width for the title; column 1 sizes to the 34-wide toggle,
        // keeping it at the right edge.
        var header = new Grid { Margin = new Thickness(0, 2, 0, 0) };
        header.ColumnDefinitions.Add(new ColumnDefinition());
        header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        var label = Label(title, 11, accent, true);
        label.VerticalAlignment = VerticalAlignment.Center;
        header.Children.Add(label);
        toggle.Width = 34;
        toggle.Height = 24;
        toggle.Content = "−";
        toggle.FontSize = 15;
        toggle.FontWeight = FontWeights.Bold;
        toggle.Foreground = Art.Brush(accent);
        toggle.Background = Art.Brush(System.Windows.Media.Color.FromRgb(42, 45, 51));
        // Same hue as the accent but with alpha 150 of 255, giving a partly transparent outline.
        toggle.BorderBrush = Art.Brush(System.Windows.Media.Color.FromArgb(150, accent.R, accent.G, accent.B));
        toggle.BorderThickness = new Thickness(1);
        toggle.Cursor = System.Windows.Input.Cursors.Hand;
        toggle.Padding = new Thickness(0);
        toggle.HorizontalContentAlignment = HorizontalAlignment.Center;
        toggle.VerticalContentAlignment = VerticalAlignment.Center;
        // A custom template replaces the default button chrome so the corners can be rounded:
        // radius 12 on a 24-high button makes fully round ends. The TemplateBindings carry the
        // Background, BorderBrush and BorderThickness set above into the Border; without them
        // those setters would have no visible effect.
        var shell = new FrameworkElementFactory(typeof(Border));
        shell.SetValue(Border.CornerRadiusProperty, new CornerRadius(12));
        shell.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(Control.BackgroundProperty));
        shell.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(Control.BorderBrushProperty));
        shell.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(Control.BorderThicknessProperty));
        var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
        presenter.SetValue(ContentPresenter.HorizontalAlignmentProperty, HorizontalAlignment.Center);
        presenter.SetValue(ContentPresenter.VerticalAlignmentProperty, VerticalAlignment.Center);
        shell.AppendChild(presenter);
        toggle.Template = new ControlTemplate(typeof(Button)) { VisualTree = shell };
        // Sender and event args are discarded; the caller's action decides what toggling means.
        toggle.Click += (_, _) => click();
        Grid.SetColumn(toggle, 1);
        header.Children.Add(toggle);
        return header;
    }

    /// <summary>
    /// The new state is derived from the current one: a Visible card becomes collapsed, and
    /// anything else (Collapsed or Hidden) becomes expanded. The goals flag picks which persisted
    /// field receives the state, and Save runs after every toggle.
    /// </summary>
    private void ToggleSection(Border card, Button toggle, bool goals)
    {
        bool collapsed = card.Visibility == Visibility.Visible;
        ApplySectionState(card, toggle, collapsed);
        if (goals) data.GoalsCollapsed = collapsed; else data.JournalCollapsed = collapsed;
        Save();
    }
    /// <summary>
    /// Example: collapsed true gives Visibility.Collapsed, content "＋" and tooltip "Expand
    /// section"; false gives Visible, "−" and "Minimize section".
    /// </summary>
    internal static void ApplySectionState(Border card, Button toggle, bool collapsed)
    {
        card.Visibility = collapsed ? Visibility.Collapsed : Visibility.Visible;
        toggle.Content = collapsed ? "＋" : "−";
        toggle.ToolTip = collapsed ? "Expand section" : "Minimize section";
    }

    /// <summary>
    /// Replaces the combo's entire template and item container style. Because OverridesDefaultStyle
    /// is set, no theme style fills in anything this method leaves out.
    /// </summary>
    internal static void StyleCompanionPicker(ComboBox combo)
    {
        var shell = Art.Brush(System.Windows.Media.Color.FromRgb(22, 38, 40));
        var popup = Art.Brush(System.Windows.Media.Color.FromRgb(27, 40, 43));
        var text = Art.Brush(System.Windows.Media.Color.FromRgb(255, 239, 216));
        var gold = Art.Brush(System.Windows.Media.Color.FromRgb(205, 116, 151));
        var sage = Art.Brush(System.Windows.Media.Color.FromRgb(48, 70, 70));
        var plumSelected = Art.Brush(System.Windows.Media.Color.FromRgb(81, 57, 78));

        combo.OverridesDefaultStyle = true;
        combo.Background = shell;
        combo.Foreground = text;
        combo.BorderBrush = gold;
        combo.BorderThickness = new Thickness(1);
        // The right padding uses the same reserve as the selected-text margin below, leaving room
        // for the caret badge.
        combo.Padding = new Thickness(10, 5, ControlPanel.CompanionPickerRightReserveForTest, 5);
        combo.Cursor = System.Windows.Input.Cursors.Hand;

        // Item containers get their own template with a Border named "ItemBorder", so the triggers
        // below can recolor that Border by TargetName.
        var item = new Style(typeof(ComboBoxItem));
        item.Setters.Add(new Setter(Control.OverridesDefaultStyleProperty, true));
        item.Setters.Add(new Setter(Control.BackgroundProperty, System.Windows.Media.Brushes.Transparent));
        item.Setters.Add(new Setter(Control.ForegroundProperty, text));
        item.Setters.Add(new Setter(Control.PaddingProperty, new Thickness(4, 3, 4, 3)));
        item.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch));
        var itemShell = new FrameworkElementFactory(typeof(Border));
        itemShell.Name = "ItemBorder";
        itemShell.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(Control.BackgroundProperty));
        itemShell.SetValue(Border.CornerRadiusProperty, new CornerRadius(12));
        itemShell.SetValue(FrameworkElement.MarginProperty, new Thickness(3, 2, 3, 2));
        var itemContent = new FrameworkElementFactory(typeof(ContentPresenter));
        itemContent.SetValue(FrameworkElement.MarginProperty, new TemplateBindingExtension(Control.PaddingProperty));
        itemContent.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
        itemContent.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
        itemShell.AppendChild(itemContent);
        var itemTemplate = new ControlTemplate(typeof(ComboBoxItem)) { VisualTree = itemShell };
        // Two triggers can both be active on one item. The selected trigger is added after the
        // hover trigger, so it wins: a highlighted item that is also selected shows plumSelected,
        // not sage.
        var hoverTrigger = new System.Windows.Trigger { Property = ComboBoxItem.IsHighlightedProperty, Value = true };
        hoverTrigger.Setters.Add(new Setter(Border.BackgroundProperty, sage, "ItemBorder"));
        itemTemplate.Triggers.Add(hoverTrigger);
        var selectedTrigger = new System.Windows.Trigger { Property = ListBoxItem.IsSelectedProperty, Value = true };
        selectedTrigger.Setters.Add(new Setter(Border.BackgroundProperty, plumSelected, "ItemBorder"));
        itemTemplate.Triggers.Add(selectedTrigger);
        item.Setters.Add(new Setter(Control.TemplateProperty, itemTemplate));
        combo.ItemContainerStyle = item;

        // Children share one Grid cell and stack in append order: the toggle at the back, then the
        // text, the badge and the popup.
        var comboRoot = new FrameworkElementFactory(typeof(Grid));
        var toggle = new FrameworkElementFactory(typeof(System.Windows.Controls.Primitives.ToggleButton));
        toggle.Name = "DropDownToggle";
        // Keeping the inner toggle unfocusable leaves keyboard focus on the ComboBox itself.
        toggle.SetValue(UIElement.FocusableProperty, false);
        toggle.SetValue(FrameworkElement.CursorProperty, System.Windows.Input.Cursors.Hand);
        // TwoWay, so a click on the toggle opens the drop-down, and closing the drop-down unchecks
        // the toggle again.
        toggle.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty,
            new Binding("IsDropDownOpen") { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent), Mode = BindingMode.TwoWay });
        var toggleVisual = new FrameworkElementFactory(typeof(Border));
        toggleVisual.Name = "PickerShell";
        toggleVisual.SetValue(Border.BackgroundProperty, shell);
        toggleVisual.SetValue(Border.BorderBrushProperty, gold);
        toggleVisual.SetValue(Border.BorderThicknessProperty, new Thickness(1));
        toggleVisual.SetValue(Border.CornerRadiusProperty, new CornerRadius(ControlPanel.CompanionPickerCornerRadiusForTest));
        var toggleTemplate = new ControlTemplate(typeof(System.Windows.Controls.Primitives.ToggleButton)) { VisualTree = toggleVisual };
        // Only the toggle's Border reacts to hover; the text and badge above it ignore hit tests,
        // so pointing at them still counts as over the toggle.
        var hover = new System.Windows.Trigger { Property = UIElement.IsMouseOverProperty, Value = true };
        hover.Setters.Add(new Setter(Border.BackgroundProperty, sage, "PickerShell"));
        toggleTemplate.Triggers.Add(hover);
        toggle.SetValue(Control.TemplateProperty, toggleTemplate);
        comboRoot.AppendChild(toggle);

        // Shows the combo's Tag, not its SelectedItem, so whatever code sets Tag controls the
        // displayed text; with a null Tag the surface stays blank.
        var selectedSurface = new FrameworkElementFactory(typeof(TextBlock));
        selectedSurface.SetBinding(TextBlock.TextProperty,
            new Binding("Tag") { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) });
        selectedSurface.SetValue(TextBlock.ForegroundProperty, text);
        selectedSurface.SetValue(TextBlock.FontFamilyProperty, UiTheme.Heading);
        selectedSurface.SetValue(TextBlock.FontSizeProperty, 14.0);
        selectedSurface.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
        selectedSurface.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
        // The right margin reuses the reserve so the CharacterEllipsis trimming stops before the
        // badge, which occupies 38 plus 8 margin on the right.
        selectedSurface.SetValue(FrameworkElement.MarginProperty, new Thickness(18, 4, ControlPanel.CompanionPickerRightReserveForTest, 4));
        selectedSurface.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
        selectedSurface.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
        // Not hit-test visible, so clicks pass through to the toggle underneath.
        selectedSurface.SetValue(UIElement.IsHitTestVisibleProperty, false);
        comboRoot.AppendChild(selectedSurface);

        var glyphBadge = new FrameworkElementFactory(typeof(Border));
        glyphBadge.SetValue(FrameworkElement.WidthProperty, 38.0);
        glyphBadge.SetValue(FrameworkElement.HeightProperty, 38.0);
        glyphBadge.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, 8, 0));
        glyphBadge.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Right);
        glyphBadge.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
        glyphBadge.SetValue(Border.BackgroundProperty, plumSelected);
        // A radius of 19 on a 38-by-38 border draws a circle.
        glyphBadge.SetValue(Border.CornerRadiusProperty, new CornerRadius(19));
        glyphBadge.SetValue(UIElement.IsHitTestVisibleProperty, false);
        var caret = new FrameworkElementFactory(typeof(TextBlock));
        caret.SetValue(TextBlock.TextProperty, "⌄");
        caret.SetValue(TextBlock.ForegroundProperty, text);
        caret.SetValue(TextBlock.FontSizeProperty, 17.0);
        caret.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
        caret.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
        caret.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
        glyphBadge.AppendChild(caret);
        comboRoot.AppendChild(glyphBadge);

        var popupFactory = new FrameworkElementFactory(typeof(System.Windows.Controls.Primitives.Popup));
        // "PART_Popup" is the part name ComboBox looks for in its template to manage the
        // drop-down.
        popupFactory.Name = "PART_Popup";
        popupFactory.SetValue(System.Windows.Controls.Primitives.Popup.PlacementProperty, System.Windows.Controls.Primitives.PlacementMode.Bottom);
        popupFactory.SetValue(System.Windows.Controls.Primitives.Popup.AllowsTransparencyProperty, true);
        // StaysOpen false closes the popup when the user clicks outside it.
        popupFactory.SetValue(System.Windows.Controls.Primitives.Popup.StaysOpenProperty, false);
        popupFactory.SetBinding(System.Windows.Controls.Primitives.Popup.IsOpenProperty,
            new Binding("IsDropDownOpen") { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) });
        var popupShell = new FrameworkElementFactory(typeof(Border));
        popupShell.SetValue(Border.BackgroundProperty, popup);
        popupShell.SetValue(Border.BorderBrushProperty, gold);
        popupShell.SetValue(Border.BorderThicknessProperty, new Thickness(1));
        popupShell.SetValue(Border.CornerRadiusProperty, new CornerRadius(15));
        popupShell.SetValue(Border.PaddingProperty, new Thickness(4));
        popupShell.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 5, 0, 0));
        // Binding MinWidth to the combo's ActualWidth keeps the list at least as wide as the
        // closed picker.
        popupShell.SetBinding(FrameworkElement.MinWidthProperty,
            new Binding("ActualWidth") { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) });
        var scroll = new FrameworkElementFactory(typeof(ScrollViewer));
        scroll.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
        scroll.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
        // Beyond 440 device-independent pixels the list scrolls vertically; horizontal scrolling
        // is disabled, so items are laid out to the popup's width.
        scroll.SetValue(FrameworkElement.MaxHeightProperty, 440.0);
        // Generated items, using the container style above, are placed here.
        var itemsPresenter = new FrameworkElementFactory(typeof(ItemsPresenter));
        scroll.AppendChild(itemsPresenter);
        popupShell.AppendChild(scroll);
        popupFactory.AppendChild(popupShell);
        comboRoot.AppendChild(popupFactory);
        combo.Template = new ControlTemplate(typeof(ComboBox)) { VisualTree = comboRoot };
    }
}
