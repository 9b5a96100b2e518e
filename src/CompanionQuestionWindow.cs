/*
 * Shows a speech-bubble window above the pet that asks the current companion question and sends
 * the user's answer to the conversation logic. Sync is called repeatedly: it hides the window when
 * no question is active, rebuilds the content only when the question kind or text changes, and
 * refreshes the countdown each time. Build picks one of four input layouts by kind. Every answer
 * path ends in Finish, which hides the window, clears shownKind and calls the changed callback.
 * Place positions the bubble from the pet's point, and TakePreview builds a layout and hands it
 * out detached.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;

namespace JaldeVik;

internal sealed class CompanionQuestionWindow : Window
{
    /// <summary>
    /// Pet point and area from Place are relative to this window's Left and Top, which are added
    /// back to get screen coordinates.
    /// </summary>
    private readonly Overlay overlay;
    private readonly Game game;
    private readonly Action changed;
    private CompanionQuestionKind shownKind;
    private bool closing;
    /// <summary>
    /// Starts as a real TextBlock so Sync can set its text even before any Build, and each Build
    /// replaces it with a fresh one.
    /// </summary>
    private TextBlock countdown = CountdownLine();
    private string shownQuestion = "";

    public CompanionQuestionWindow(Overlay overlay, Game game, Action changed)
    {
        this.overlay = overlay;
        this.game = game;
        this.changed = changed;
        // WPF throws when Owner is set to a window that has not been shown yet, so ownership is
        // only taken while the overlay is visible.
        if (overlay.IsVisible) Owner = overlay;
        WindowStyle = WindowStyle.None;
        ResizeMode = ResizeMode.NoResize;
        AllowsTransparency = true;
        Background = Brushes.Transparent;
        ShowInTaskbar = false;
        ShowActivated = false;
        Topmost = true;
        Width = 390;
        Height = 232;
        // The native handle exists only from SourceInitialized on. The current style value at the
        // same index is read back and one bit is ORed in, so bits already set are kept.
        SourceInitialized += (_, _) =>
        {
            IntPtr handle = new WindowInteropHelper(this).Handle;
            Native.SetWindowLong(handle, -20, Native.GetWindowLong(handle, -20) | 0x80);
        };
    }

    public void Sync()
    {
        CompanionQuestionKind kind = game.Conversation.ActiveKind(game.Pet.Memory);
        if (kind == CompanionQuestionKind.None) { Hide(); return; }
        // Comparing the question text as well as the kind makes a new question of the same kind
        // rebuild the controls, and so clears any half-typed answer.
        if (kind != shownKind || shownQuestion != game.Conversation.Question(game.Pet.Memory))
        {
            shownKind = kind;
            shownQuestion = game.Conversation.Question(game.Pet.Memory);
            Build(kind);
        }
        // The remaining time is clamped at zero and rounded up, so 0.2 seconds shows as 1 and an
        // expired question shows 0 seconds. From 60 on it switches to minutes, also rounded up:
        // 125.3 seconds gives whole 126, and 126 / 60.0 = 2.1 rounds up to "3 minutes".
        double seconds = Math.Max(0, game.Pet.Memory.PendingQuestionUntil - game.Pet.Memory.ActiveSeconds);
        int whole = (int)Math.Ceiling(seconds);
        countdown.Text = whole >= 60 ? $"I’ll wait up to {Math.Ceiling(whole / 60.0):0} minutes · no pressure" : $"I’ll wait up to {whole} seconds · no pressure";
        if (!IsVisible) Show();
    }

    private void Build(CompanionQuestionKind kind)
    {
        // The mood grid has seven buttons in two rows of four columns, so it gets the most height.
        // Fact gets 310, and Name and Company share 290.
        Height = kind == CompanionQuestionKind.Fact ? 310 : kind == CompanionQuestionKind.Mood ? 370 : 290;
        var root = new Grid();
        root.RowDefinitions.Add(new RowDefinition());
        // The fixed 25-pixel second row holds the two small circles that trail from the card
        // toward the pet.
        root.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
        var panel = new StackPanel();
        panel.Children.Add(new TextBlock { FontFamily = UiTheme.Body, Text = "♥  A LITTLE QUESTION", FontSize = 12, FontWeight = FontWeights.Bold, Foreground = Art.Brush(Color.FromRgb(191, 91, 128)), Margin = new Thickness(0, 0, 0, 7) });
        panel.Children.Add(new TextBlock { FontFamily = UiTheme.Body, Text = game.Conversation.Question(game.Pet.Memory), FontSize = 16, FontWeight = FontWeights.SemiBold, Foreground = Art.Brush(Color.FromRgb(57, 43, 53)), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 10) });
        if (kind == CompanionQuestionKind.Fact) BuildFact(panel);
        else if (kind == CompanionQuestionKind.Name) BuildName(panel);
        else if (kind == CompanionQuestionKind.Mood) BuildMood(panel);
        else BuildCompany(panel);
        // A new countdown line is needed because the old one is still the child of the replaced
        // panel, and a WPF element can have only one parent.
        countdown = CountdownLine();
        panel.Children.Add(countdown);
        var card = new Border { Background = Art.Brush(Color.FromRgb(255, 246, 226)), BorderBrush = Art.Brush(Color.FromRgb(112, 72, 94)), BorderThickness = new Thickness(2), CornerRadius = new CornerRadius(15), Padding = new Thickness(17, 14, 17, 12), Margin = new Thickness(3, 3, 3, 0), Child = panel };
        root.Children.Add(card);
        var tail = new Canvas { Width = 34, Height = 25, HorizontalAlignment = HorizontalAlignment.Left };
        tail.Children.Add(new Ellipse { Width = 12, Height = 12, Fill = Art.Brush(Color.FromRgb(255, 246, 226)), Stroke = Art.Brush(Color.FromRgb(112, 72, 94)), StrokeThickness = 1.7 });
        // Each position call targets the ellipse just added, the last child. The small one sits
        // lower and further right than the large one.
        Canvas.SetLeft(tail.Children[tail.Children.Count - 1], 4);
        tail.Children.Add(new Ellipse { Width = 6, Height = 6, Fill = Art.Brush(Color.FromRgb(255, 246, 226)), Stroke = Art.Brush(Color.FromRgb(112, 72, 94)), StrokeThickness = 1.2 });
        Canvas.SetLeft(tail.Children[tail.Children.Count - 1], 17);
        Canvas.SetTop(tail.Children[tail.Children.Count - 1], 15);
        Grid.SetRow(tail, 1);
        root.Children.Add(tail);
        Content = root;
    }

    private void BuildFact(Panel panel)
    {
        var box = new TextBox { MaxLength = CompanionConversation.AnswerLimit, FontSize = 13, Padding = new Thickness(6) };
        panel.Children.Add(box);
        var row = new StackPanel { Orientation = Orientation.Horizontal };
        // The window stays open when AnswerFact returns false, so the user can correct the text.
        row.Children.Add(Choice("Remember", () => { if (game.Conversation.AnswerFact(game, box.Text)) Finish(); }));
        row.Children.Add(Choice("Skip", () => { game.Conversation.Skip(game); Finish(); }));
        row.Children.Add(Choice("Don't ask again", () => { game.Conversation.Decline(game); Finish(); }));
        panel.Children.Add(row);
    }

    private void BuildName(Panel panel)
    {
        var grid = new Grid();
        grid.ColumnDefinitions.Add(new ColumnDefinition());
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(102) });
        var box = new TextBox { MaxLength = CompanionConversation.AnswerLimit, FontSize = 13, Padding = new Thickness(9, 7, 9, 7), Background = Art.Brush(Colors.White), Foreground = Art.Brush(Color.FromRgb(57, 43, 53)), BorderBrush = Art.Brush(Color.FromRgb(211, 151, 173)), BorderThickness = new Thickness(1), ToolTip = "Letters, spaces, apostrophes, and hyphens" };
        grid.Children.Add(box);
        var remember = Choice("Remember", () => { if (game.Conversation.AnswerName(game, box.Text)) Finish(); });
        remember.Margin = new Thickness(7, 0, 0, 0);
        Grid.SetColumn(remember, 1);
        grid.Children.Add(remember);
        panel.Children.Add(grid);
        var row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 7, 0, 0) };
        row.Children.Add(Choice("Skip", () => { game.Conversation.Skip(game); Finish(); }));
        row.Children.Add(Choice("Don't ask again", () => { game.Conversation.Decline(game); Finish(); }));
        panel.Children.Add(row);
    }

    private void BuildMood(Panel panel)
    {
        var grid = new UniformGrid { Columns = 4 };
        (string badge, string label, string mood)[] options = { ("😊","Happy","happy"),("😌","Okay","okay"),("😔","Sad","sad"),("😰","Anxious","anxious"),("😴","Tired","tired"),("🌧","Overwhelmed","overwhelmed"),("🤍","Lonely","lonely") };
        foreach (var option in options)
        {
            var text = new StackPanel();
            text.Children.Add(new TextBlock { Text = option.badge, FontFamily = new FontFamily("Segoe UI Emoji"), FontSize = 21, TextAlignment = TextAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center });
            text.Children.Add(new TextBlock { FontFamily = UiTheme.Body, Text = option.label, FontSize = 10, TextAlignment = TextAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center, TextWrapping = TextWrapping.Wrap });
            // The answer is recorded and the bubble closed first. Only moods that
            // PersonalSupport.Negative accepts open a separate SupportWindow, which gets the same
            // changed callback.
            var button = Choice(text, () => { game.Conversation.AnswerMood(game, option.mood); Finish(); if (PersonalSupport.Negative(option.mood)) new SupportWindow(game, changed).Show(); });
            button.Margin = new Thickness(2);
            button.Height = 58;
            grid.Children.Add(button);
        }
        panel.Children.Add(grid);
        panel.Children.Add(PrivacyChoices());
    }

    private void BuildCompany(Panel panel)
    {
        var grid = new UniformGrid { Columns = 2 };
        (string label, string pref)[] options = { ("☁  Quiet company","quiet"),("★  Encouragement","encourage"),("☺  A little laugh","laugh"),("♥  Gentle check-ins","check") };
        foreach (var option in options)
        {
            var choice = Choice(option.label, () => { game.Conversation.AnswerCompany(game, option.pref); Finish(); });
            choice.Margin = new Thickness(3);
            grid.Children.Add(choice);
        }
        panel.Children.Add(grid);
        panel.Children.Add(SkipButton());
    }

    private FrameworkElement PrivacyChoices()
    {
        var row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 7, 0, 0) };
        row.Children.Add(Choice("Skip", () => { game.Conversation.Skip(game); Finish(); }));
        row.Children.Add(Choice("Don't ask again", () => { game.Conversation.Decline(game); Finish(); }));
        return row;
    }

    private Button SkipButton()
    {
        var button = Choice("Not now", () => { game.Conversation.Skip(game); Finish(); });
        button.HorizontalAlignment = HorizontalAlignment.Left;
        button.Width = 78;
        button.Margin = new Thickness(2, 7, 0, 0);
        return button;
    }

    /// <summary>
    /// The button's default template is replaced with a rounded Border. Template bindings let each
    /// button's own Background, BorderBrush and BorderThickness show through, and its Padding
    /// becomes the presenter's margin.
    /// </summary>
    private static Button Choice(object content, Action action)
    {
        var button = new Button
        {
            Content = content,
            FontSize = 12,
            FontWeight = FontWeights.SemiBold,
            Foreground = Art.Brush(Color.FromRgb(66, 48, 61)),
            Background = Art.Brush(Color.FromRgb(250, 220, 224)),
            BorderBrush = Art.Brush(Color.FromRgb(203, 128, 155)),
            BorderThickness = new Thickness(1),
            Padding = new Thickness(7, 5, 7, 5),
            Cursor = System.Windows.Input.Cursors.Hand
        };
        var border = new FrameworkElementFactory(typeof(Border));
        border.SetValue(Border.CornerRadiusProperty, new CornerRadius(8));
        border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(Control.BackgroundProperty));
        border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(Control.BorderBrushProperty));
        border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(Control.BorderThicknessProperty));
        var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
        presenter.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
        presenter.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
        presenter.SetValue(FrameworkElement.MarginProperty, new TemplateBindingExtension(Control.PaddingProperty));
        border.AppendChild(presenter);
        button.Template = new ControlTemplate(typeof(Button)) { VisualTree = border };
        button.Click += (_, _) => action();
        return button;
    }

    private static TextBlock CountdownLine() => new() { FontSize = 12, Foreground = Art.Brush(Color.FromRgb(126, 99, 111)), Margin = new Thickness(0, 9, 0, 0) };

    /// <summary>
    /// Checks that every CountdownLine call returns a new instance, which Build depends on because
    /// each rebuilt panel takes its own countdown as a child.
    /// </summary>
    internal static bool RebuildCountdownNodesAreIndependentForTest() => !ReferenceEquals(CountdownLine(), CountdownLine());

    /// <summary>
    /// Resetting shownKind means the next Sync rebuilds from scratch, even if the same question
    /// comes back.
    /// </summary>
    private void Finish()
    {
        Hide();
        shownKind = CompanionQuestionKind.None;
        changed();
    }

    /// <summary>
    /// Centres the bubble horizontally on the pet and puts its bottom 47 pixels above the pet
    /// point, kept 8 pixels inside the pet area. Math.Max stops the lower bound from passing the
    /// upper one, which would make Math.Clamp throw. For example, with an area from 0 to 300 and a
    /// width of 390 the upper bound becomes 8, so the bubble pins to the left margin.
    /// </summary>
    public void Place(Point pet)
    {
        Rect area = game.PetAreaAt(pet);
        Left = overlay.Left + Math.Clamp(pet.X - Width / 2, area.Left + 8, Math.Max(area.Left + 8, area.Right - Width - 8));
        Top = overlay.Top + Math.Clamp(pet.Y - Height - 47, area.Top + 8, Math.Max(area.Top + 8, area.Bottom - Height - 8));
    }

    public void CloseCompletely()
    {
        // The flag makes repeated calls close the window only once.
        if (closing) return;
        closing = true;
        Close();
    }

    /// <summary>
    /// Builds the chosen layout with a fixed countdown text, then detaches the content so the
    /// caller can parent it elsewhere. The window itself is left empty, with shownKind set to that
    /// kind.
    /// </summary>
    internal FrameworkElement TakePreview(CompanionQuestionKind kind)
    {
        shownKind = kind;
        Build(kind);
        countdown.Text = "I’ll wait up to 10 minutes · no pressure";
        var value = (FrameworkElement)Content;
        Content = null;
        return value;
    }
}
