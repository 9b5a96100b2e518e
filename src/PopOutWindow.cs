using System.Windows.Interop;

namespace JaldeVik;

/// <summary>
/// A borderless card popped out of the control panel. The Care Check and the Cozy Cabinet share
/// its transparency slider, always-on-top pin, position lock, compact state and hide-on-close;
/// each maps them onto its own SaveData fields.
/// </summary>
internal abstract class PopOutWindow : Window
{
    protected readonly SaveData data; protected readonly Action save; readonly ResizeMode unlockedResize;
    readonly Slider transparency = new() { Minimum = 0, Maximum = PopupTransparency.Maximum, SmallChange = .01, LargeChange = .1, Margin = new Thickness(0, 3, 0, 8) };
    readonly TextBlock transparencyLabel = Label("", 12, Art.Muted);
    readonly CheckBox pin = Check("Always on top"), lockBox = Check("Lock position");
    /// <summary>The transparency, pin and lock controls, placed by each window in its own layout.</summary>
    protected readonly StackPanel windowControls = new();
    // restoring stops the control handlers from saving while the saved state is put back;
    // closing lets CloseCompletely through the hide-on-close guard.
    bool restoring, closing;

    protected abstract double SavedOpacity { get; set; }
    protected abstract bool SavedTopmost { get; set; }
    protected abstract bool SavedLocked { get; set; }
    protected abstract double? SavedLeft { get; set; }
    protected abstract double? SavedTop { get; set; }
    protected abstract bool SavedCompact { get; set; }
    /// <summary>Shows or folds away what compact mode hides.</summary>
    protected abstract void ApplyCompact(bool compact);
    /// <summary>Called when the user finishes moving or resizing the window.</summary>
    protected virtual void KeepSize() { }

    protected PopOutWindow(SaveData data, Action save, Action closed, ResizeMode unlockedResize)
    {
        this.data = data; this.save = save; this.unlockedResize = unlockedResize;
        // AllowsTransparency is what makes Opacity show the desktop through the card.
        WindowStyle = WindowStyle.None; AllowsTransparency = true; Background = Brushes.Transparent;
        ShowInTaskbar = false; FontFamily = UiTheme.Body; Foreground = Art.Brush(Art.Paper);
        // The slider's value is the transparency itself, so the label, the slider and the window
        // can never disagree.
        transparency.ValueChanged += (_, _) => Changed();
        pin.Checked += (_, _) => Changed(); pin.Unchecked += (_, _) => Changed();
        lockBox.Checked += (_, _) => Changed(); lockBox.Unchecked += (_, _) => Changed();
        var toggles = new WrapPanel();
        toggles.Children.Add(pin); toggles.Children.Add(lockBox);
        windowControls.Children.Add(transparencyLabel); windowControls.Children.Add(transparency); windowControls.Children.Add(toggles);
        // Dragging the card and resizing it by the grip both end in WM_EXITSIZEMOVE (0x0232), so
        // the layout is saved once per gesture instead of on every pixel.
        SourceInitialized += (_, _) => HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook((nint h, int msg, nint w, nint l, ref bool handled) =>
        {
            if (msg == 0x0232) { KeepSize(); SavePosition(); }
            return 0;
        });
        // The × only hides the card, so the panel can show the same instance again.
        Closing += (_, e) => { if (closing) return; e.Cancel = true; Hide(); closed(); };
    }

    internal bool ControlsCollapsed { get; private set; }
    internal bool LocationLocked => lockBox.IsChecked == true;
    internal double DisplayedTransparency => transparency.Value;

    public void ShowPinned()
    {
        Restore();
        if (SavedLeft is double left && SavedTop is double top) { Left = left; Top = top; }
        else { var area = SystemParameters.WorkArea; Left = area.Right - Width - 24; Top = area.Top + 24; }
        Show();
    }

    public void CloseCompletely()
    {
        if (closing) return;
        closing = true;
        Close();
    }

    /// <summary>Puts the saved opacity, pin, lock and compact state back on the window.</summary>
    protected void Restore()
    {
        restoring = true;
        transparency.Value = PopupTransparency.FromOpacity(SavedOpacity); pin.IsChecked = SavedTopmost; lockBox.IsChecked = SavedLocked;
        Apply(); restoring = false;
        ControlsCollapsed = SavedCompact; ApplyCompact(ControlsCollapsed);
    }

    void Apply()
    {
        Opacity = PopupTransparency.ToOpacity(transparency.Value); Topmost = pin.IsChecked == true;
        ResizeMode = LocationLocked ? ResizeMode.NoResize : unlockedResize;
        transparencyLabel.Text = $"Transparency {transparency.Value * 100:0}%";
    }

    void Changed()
    {
        Apply();
        if (restoring) return;
        SavedOpacity = Opacity; SavedTopmost = Topmost; SavedLocked = LocationLocked; save();
    }

    protected void ToggleCompact()
    {
        ControlsCollapsed = !ControlsCollapsed; SavedCompact = ControlsCollapsed;
        ApplyCompact(ControlsCollapsed); save();
    }

    void SavePosition() { SavedLeft = Left; SavedTop = Top; save(); }

    /// <summary>Drags the card by this element unless its position is locked.</summary>
    protected void DragBy(UIElement handle) => handle.MouseLeftButtonDown += (_, e) => { if (!LocationLocked && e.ButtonState == MouseButtonState.Pressed) DragMove(); };

    internal void ToggleCompactForTest() => ToggleCompact();
    internal void SetTransparencyForTest(double t) => transparency.Value = t;
    internal void ConfigureForTest(double opacity, bool topmost, bool locked, Point position)
    {
        transparency.Value = PopupTransparency.FromOpacity(opacity); pin.IsChecked = topmost; lockBox.IsChecked = locked;
        Left = position.X; Top = position.Y; SavePosition();
    }

    /// <summary>The font size never goes below 13; bold picks the heading font as well.</summary>
    protected static TextBlock Label(string text, double size, Color color, bool bold = false) => TogetherWindow.Text(text, size, color, bold);

    static CheckBox Check(string text) => new() { Content = text, Foreground = Art.Brush(Art.Paper), Margin = new Thickness(0, 2, 14, 4) };

    /// <summary>A small flat button with rounded corners, as on the control panel.</summary>
    protected static Button Button(string text, Action click)
    {
        var b = new Button { Content = text, Padding = new Thickness(9, 3, 9, 3), FontSize = 13, FontWeight = FontWeights.SemiBold, Background = Art.Brush(Color.FromRgb(35, 47, 53)), Foreground = Art.Brush(Art.Paper), BorderBrush = Art.Brush(Color.FromArgb(125, 167, 217, 236)), BorderThickness = new Thickness(1), Cursor = Cursors.Hand };
        var border = new FrameworkElementFactory(typeof(Border));
        border.SetValue(Border.CornerRadiusProperty, new CornerRadius(9));
        border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
        border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
        border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
        var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
        presenter.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
        presenter.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
        presenter.SetValue(MarginProperty, new TemplateBindingExtension(PaddingProperty));
        border.AppendChild(presenter);
        b.Template = new ControlTemplate(typeof(Button)) { VisualTree = border };
        b.Click += (_, _) => click();
        return b;
    }
}
