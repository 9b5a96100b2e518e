/*
 * Builds a scrollable dialog that offers one shared activity, an optional personal suggestion line
 * and several ways to decline, and records each choice in the pet's memory. Build fills the panel
 * and can run again when the suggestion changes. A one-second timer rewrites the acknowledgment
 * and suggestion texts from memory while the window is open. Every button that closes the window
 * sets `acknowledged` first, so the Closed handler records a decline and calls `changed` only when
 * the window is shut some other way.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace JaldeVik;

internal sealed class SupportWindow : Window
{
    readonly Game game;
    readonly Action changed;
    readonly StackPanel body = new();
    /// <summary>
    /// The timer re-reads memory on each tick so the shown text follows changes made elsewhere; the
    /// Closed handler stops it.
    /// </summary>
    readonly System.Windows.Threading.DispatcherTimer refresh = new()
    {
        Interval = TimeSpan.FromSeconds(1)
    };
    /// <summary>
    /// Key of the fact shown; stays null under "Quiet company" or when NextFact finds none, and the
    /// tick handler then blanks the line.
    /// </summary>
    string? key;
    TextBlock? personal;
    TextBlock? acknowledgment;
    /// <summary>
    /// False until a button handles the outcome; read by the Closed handler.
    /// </summary>
    bool acknowledged;

    public SupportWindow(Game game, Action changed)
    {
        this.game = game;
        this.changed = changed;
        Title = "A little support from Hazel";
        Width = 430;
        // Capped at 630 but at least 40 px shorter than the work area, e.g. a 600 px work area
        // gives 560.
        Height = System.Math.Min(630, SystemParameters.WorkArea.Height-40);
        MinWidth = 360; MinHeight = 420;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        Background = Art.Brush(Art.Ink);
        Foreground = Art.Brush(Art.Paper);
        FontFamily = UiTheme.Body;
        body.Margin = new Thickness(20);
        Content = new ScrollViewer { Content = body, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        Build();
        refresh.Tick += (_, _) =>
        {
            if (acknowledgment != null) acknowledgment.Text = PersonalSupport.Acknowledge(game.Pet.Memory);
            // When Line returns null for the current key, a fallback sentence replaces the
            // suggestion.
            if (personal != null) personal.Text = key == null ? "" : PersonalSupport.Line(game.Pet.Memory, key) ?? "That suggestion is no longer available. We can choose something else.";
        };
        refresh.Start();
        Closed += (_, _) =>
        {
            refresh.Stop();
            if (!acknowledged) { PersonalSupport.Decline(game.Pet.Memory); changed(); }
        };
    }

    TextBlock Text(string text, int size = 14) => new()
    {
        Text = text, FontSize = size, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 12),
        Foreground = Art.Brush(Art.Paper)
    };

    void Button(string text, Action action)
    {
        var b = new Button { Content = text, Padding = new Thickness(10), Margin = new Thickness(0, 4, 0, 4), Background = Art.Brush(Color.FromRgb(66, 88, 79)), Foreground = Art.Brush(Art.Paper) };
        b.Click += (_, _) => action();
        body.Children.Add(b);
    }

    /// <summary>
    /// Setting `acknowledged` before Close keeps the Closed handler from also counting a decline.
    /// </summary>
    void Start(string activity)
    {
        acknowledged = true;
        changed();
        new TogetherWindow(game, changed, activity).Show();
        Close();
    }

    void Build()
    {
        // Build runs again from "A different idea" and "Don't suggest this topic", so the old
        // controls are cleared first.
        body.Children.Clear();
        var memory = game.Pet.Memory;
        body.Children.Add(Text("A little moment together", 21));
        acknowledgment = Text(PersonalSupport.Acknowledge(memory));
        body.Children.Add(acknowledgment);
        // The "Quiet company" preference fixes the activity and also skips the whole fact section
        // below.
        string activity = memory.PreferredCompany == "Quiet company" ? "Quiet minute" : PersonalSupport.Activity(memory);
        memory.SessionSuggestions.Add("activity:" + activity);
        Button($"Let's try: {activity}", () => Start(activity));
        Button("Choose another shared activity", () => { acknowledged = true; new TogetherWindow(game, changed).Show(); Close(); });
        if (memory.PreferredCompany != "Quiet company")
        {
            key = PersonalSupport.NextFact(memory);
            if (key != null)
            {
                memory.SessionSuggestions.Add("fact:" + key);
                personal = Text(PersonalSupport.Line(memory, key) ?? "");
                body.Children.Add(personal);
                Button("A nice idea for later", () =>
                {
                    // Re-records the fact only if Line still yields text for the key.
                    if (PersonalSupport.Line(memory, key) != null)
                        memory.SessionSuggestions.Add("fact:" + key);
                    acknowledged = true; changed(); Close();
                });
                // The key is recorded again before Build calls NextFact anew.
                Button("A different idea", () => { memory.SessionSuggestions.Add("fact:" + key); Build(); });
                Button("Don't suggest this topic", () => { memory.DisabledSupportTopics.Add(key); changed(); Build(); });
            }
        }
        // Quiet companionship runs until 600 seconds past the current ActiveSeconds.
        Button("Just stay nearby", () => { PersonalSupport.Decline(memory); memory.QuietCompanionUntil = memory.ActiveSeconds + 600; game.BeginQuietMinute(); acknowledged = true; changed(); Close(); });
        Button("No thanks", () => { PersonalSupport.Decline(memory); acknowledged = true; changed(); Close(); });
        body.Children.Add(Text("You don't need to feel better for this to count. Every choice is optional.", 12));
    }
}
