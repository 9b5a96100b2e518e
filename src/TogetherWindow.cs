/*
 * Builds a small WPF dialog where the user picks a short wellbeing activity to do alongside the
 * pet, then rates it afterwards. The body panel's contents are swapped in three stages.
 * ShowChoices lists the activity cards, Begin asks the pet to start and shows the guide text, and
 * Finish stores the rating. Each stage clears the same body panel before adding its own controls.
 * The pet's memory supplies the suggestion, the recent list, the per-activity counts that pick
 * which wording is shown, and the cooldown. The changed callback runs after each memory update so
 * the owner can refresh.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace JaldeVik;

internal sealed class TogetherWindow : Window
{
    /// <summary>
    /// Invitations is the one-line teaser on the choice card and Guides is the longer text shown
    /// once started. Both are indexed by the same variant number, so Guides needs at least as many
    /// entries as Invitations; every entry here has equal counts, three each except Tidy together
    /// with one.
    /// </summary>
    private sealed record Activity(
        string Icon,
        string Name,
        string[] Invitations,
        string[] Guides);

    /// <summary>
    /// Array order is the on-screen card order. Name is the key matched against the start argument,
    /// the suggestion, the recent list, the usage counts and the stored rating, so renaming an
    /// entry changes which saved memory lines up with it.
    /// </summary>
    private static readonly Activity[] Activities =
    [
        new("≈", "Water break",
            ["Take one unhurried sip together.", "Pause for a small drink before the next thing.",
             "Let Hazel keep you company while you get some water."],
            ["Bring your drink close. Hazel brought her own cup and will sip with you.",
             "Let your hands pause while you both drink. Nothing needs solving for this moment.",
             "Hazel will lift her own water to her mouth while you take a comfortable sip."]),
        new("○", "Slow breathing",
            ["Follow Hazel through three soft breaths.", "Make the next few seconds smaller and slower.",
             "Breathe at an easy pace with one tiny hedgehog."],
            ["Follow Hazel as she slowly expands on each inhale and settles on each exhale.",
             "Drop your shoulders if that feels comfortable. Hazel will show three to five quiet breaths.",
             "No perfect rhythm needed. Let Hazel’s steady breathing set an easy pace."]),
        new("↗", "Gentle stretch",
            ["Relax your shoulders and stretch with her.", "Give your hands, neck, or shoulders a tiny reset.",
             "Join Hazel for one comfortable little stretch."],
            ["Unclench your hands. Roll your shoulders once, slowly, within a comfortable range.",
             "Reach only as far as feels easy, then let everything soften again.",
             "Look away from the screen for a moment and gently move whatever feels stiff."]),
        new("☾", "Quiet minute",
            ["Share a minute with nothing to prove.", "Let Hazel guard one small patch of silence.",
             "Take a quiet pause without turning it into a task."],
            ["You can simply sit here. Hazel will keep the quiet with you.",
             "Let the next minute be unfinished and ungraded. Nothing is being measured.",
             "Notice the room around you while Hazel settles close. That is enough."]),
        new("✦", "Notice something good",
            ["Choose one small okay thing from today.", "Save one ordinary detail that felt a little kind.",
             "Look for one tiny bright spot with Hazel."],
            ["Think of one thing that was okay today: a taste, a sound, a person, or a finished task.",
             "Name one detail you would not mind carrying into tomorrow.",
             "Find the smallest good thing available. Hazel accepts answers as tiny as a warm sock."]),
        new("⌂", "Tiny desk reset",
            ["Let Hazel clear her deployed cabinet items.", "Hazel can put her little things away for you.",
             "Watch one tiny hedgehog reset her desk."],
            ["Hazel will run to each deployed cabinet item. Her touch sends it safely home.",
             "She will visit every eligible item and return it to the cabinet for you.",
             "Hazel is handling this reset herself, one quick trip at a time."]),
        new("⌂", "Tidy together",
            ["Put away one real-world item while Hazel tidies her things."],
            ["Choose just one thing on your desk to put away, if you want. Hazel will return her eligible items to the cabinet alongside you. Stop whenever you like."]),
        new("♡", "Kind sentence",
            ["Offer yourself one sentence you would give a friend.", "Let Hazel help replace one harsh thought with a fairer one.",
             "Practice one small piece of self-kindness."],
            ["Try: ‘I am allowed to handle this one step at a time.’ Change the words until they feel honest.",
             "Imagine a friend felt exactly as you do. Offer yourself the same fair sentence.",
             "Name one thing you are carrying, then add: ‘It makes sense that this is hard.’"])
    ];

    private readonly Game game;
    private readonly Action changed;
    private readonly StackPanel body = new();
    /// <summary>
    /// Only the surprise button draws from this generator.
    /// </summary>
    private readonly Random random = new(Environment.TickCount);
    /// <summary>
    /// Name of the activity last accepted past the cooldown; Finish uses it both as the rating key
    /// and in the spoken message.
    /// </summary>
    private string selected = "";
    internal static int ActivityCount => Activities.Length;
    /// <summary>
    /// With the table as shown: seven activities with three invitations plus one with a single
    /// invitation gives 22.
    /// </summary>
    internal static int ActivityVariantCount => Activities.Sum(a => a.Invitations.Length);
    internal static bool HasActivityForTest(string name) => Activities.Any(a => a.Name == name);
    internal static string? SuggestedActivity(PetMemory memory) => PersonalSupport.Activity(memory);

    public TogetherWindow(Game game, Action changed, string? startActivity = null)
    {
        this.game = game;
        this.changed = changed;
        Title = "Take Care Together";
        Width = 448;
        Height = 650;
        MinWidth = 390;
        MinHeight = 470;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        ResizeMode = ResizeMode.CanResize;
        Background = Art.Brush(Color.FromRgb(22, 32, 36));
        Foreground = Art.Brush(Art.Paper);
        FontFamily = new("Segoe UI");

        var root = new StackPanel { Margin = new(20) };
        root.Children.Add(Text("♥  TAKE CARE TOGETHER", 18, Color.FromRgb(246, 177, 201), true));
        root.Children.Add(Text("A tiny shared pause. There is no streak, no score, and nothing here can be failed.",
            11, Color.FromRgb(181, 202, 199), top: 6));
        body.Margin = new(0, 15, 0, 0);
        root.Children.Add(body);
        Content = new ScrollViewer { Content = root, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        // The choice list is built first, so a null or unmatched start name simply leaves the list
        // showing. A matching name goes straight into Begin, which still applies the cooldown and
        // the pet's own refusal.
        ShowChoices();
        if (startActivity is not null)
        {
            var activity = Activities.FirstOrDefault(a => a.Name == startActivity);
            if (activity is not null) Begin(activity);
        }
    }

    private void ShowChoices()
    {
        body.Children.Clear();
        var suggested = SuggestedActivity(game.Pet.Memory);
        // A missing recent list is treated as empty, so no card is excluded or marked as just
        // shared.
        var recent = game.Pet.Memory.RecentTogetherActivities ?? [];
        var surprise = Choice("✦  Surprise me with a different little moment", false);
        surprise.Height = 38;
        surprise.Margin = new(0, 0, 0, 10);
        surprise.Click += (_, _) =>
        {
            // Recent names are excluded ignoring case. If every activity is recent, the full table
            // is used instead so the array is never empty when indexed.
            var options = Activities.Where(d => !recent.Contains(d.Name, StringComparer.OrdinalIgnoreCase)).ToArray();
            if (options.Length == 0) options = Activities;
            Begin(options[random.Next(options.Length)]);
        };
        body.Children.Add(surprise);
        foreach (var activity in Activities)
        {
            // When an activity is both the suggestion and the latest shared one, the card shows
            // only the suggestion tag.
            var isSuggested = activity.Name == suggested;
            // Only the final entry of the recent list earns the just shared tag.
            var isJustShared = recent.LastOrDefault() == activity.Name;
            // The same count-based index chooses this card's invitation and, inside Begin, the
            // matching guide.
            var variant = VariantFor(activity);
            var button = new Button
            {
                Background = Art.Brush(isSuggested ? Color.FromRgb(53, 75, 70) : Color.FromRgb(41, 50, 55)),
                BorderBrush = Art.Brush(isSuggested ? Art.Lime : Color.FromRgb(83, 75, 91)),
                BorderThickness = new(1),
                Foreground = Art.Brush(Art.Paper),
                Padding = new(12, 10, 12, 10),
                Margin = new(0, 0, 0, 8),
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Cursor = System.Windows.Input.Cursors.Hand
            };
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new() { Width = new(38) });
            grid.ColumnDefinitions.Add(new());
            var icon = Text(activity.Icon, 20, isSuggested ? Art.Lime : Art.Cyan, true);
            icon.VerticalAlignment = VerticalAlignment.Center;
            grid.Children.Add(icon);
            var stack = new StackPanel();
            stack.Children.Add(Text(activity.Name + (isSuggested ? "  ·  Hazel’s suggestion" : isJustShared ? "  ·  just shared" : ""),
                12, Color.FromRgb(255, 235, 218), true));
            stack.Children.Add(Text(activity.Invitations[variant], 10, Color.FromRgb(180, 191, 190), top: 3));
            Grid.SetColumn(stack, 1);
            grid.Children.Add(stack);
            button.Content = grid;
            button.Click += (_, _) => Begin(activity);
            body.Children.Add(button);
        }
        // Footer showing the saved spark and pause totals, with a singular form when exactly one
        // spark is saved.
        var spark = game.Pet.Memory.CozySparks;
        body.Children.Add(Text($"✦ {spark} cozy spark{(spark == 1 ? "" : "s")} saved from daily shared moments  ·  {game.Pet.Memory.TogetherCount} total pauses", 10,
            Color.FromRgb(188, 228, 139), true, 4));
    }

    private int VariantFor(Activity activity)
    {
        // Creates the count map if memory has none. A name with no entry leaves count at 0, giving
        // the first wording. Example: a count of 4 with three invitations gives index 1; Tidy
        // together always gives 0.
        game.Pet.Memory.TogetherActivityCounts ??= [];
        game.Pet.Memory.TogetherActivityCounts.TryGetValue(activity.Name, out var count);
        return Math.Abs(count) % activity.Invitations.Length;
    }

    private void Begin(Activity activity)
    {
        // Manual starts are rate-limited by active time. Example: 12.3 seconds remaining is shown
        // as 13 seconds, and the current view stays as it is.
        if (game.Pet.Memory.ActiveSeconds < game.Pet.Memory.NextManualTogetherAt)
        {
            Friendship.Show("A little pause",
                $"Choose another activity in {Math.Ceiling(game.Pet.Memory.NextManualTogetherAt - game.Pet.Memory.ActiveSeconds)} seconds.");
            return;
        }
        // Set before the pet is asked, so it also holds the name when the pet refuses.
        selected = activity.Name;
        var variant = VariantFor(activity);
        // When the pet cannot start, the body shows an explanation and a back button that rebuilds
        // the choice list; nothing is recorded.
        if (!game.Pet.BeginTogether(activity.Name, game))
        {
            body.Children.Clear();
            body.Children.Add(Text("Hazel needs one little moment", 20,
                Color.FromRgb(246, 177, 201), true));
            body.Children.Add(Text("She is being carried, falling, or finishing another protected action. Let her settle, then try again.",
                12, Color.FromRgb(224, 211, 204), top: 9));
            var back = Choice("↶  Back to the activities", false);
            back.Margin = new(0, 15, 0, 0);
            back.Click += (_, _) => ShowChoices();
            body.Children.Add(back);
            return;
        }
        // The session entry and the change notice happen only after the pet has accepted the
        // activity.
        game.Pet.Memory.SessionSuggestions.Add("activity:" + selected);
        changed();
        body.Children.Clear();
        body.Children.Add(new Border
        {
            Background = Art.Brush(Color.FromRgb(43, 57, 58)),
            BorderBrush = Art.Brush(Color.FromRgb(105, 84, 111)),
            BorderThickness = new(1),
            CornerRadius = new(16),
            Padding = new(18),
            Child = new StackPanel
            {
                Children =
                {
                    Text("Hazel is doing this with you", 11, Art.Cyan, true),
                    Text(activity.Name, 22, Color.FromRgb(255, 226, 205), true, 7),
                    Text(activity.Guides[variant], 12, Color.FromRgb(224, 229, 220), top: 10)
                }
            }
        });
        // All four answers go through Finish; only Skip bypasses the check that the activity has
        // ended.
        body.Children.Add(Text("When the activity finishes, was it helpful? Answer once, or skip.", 11,
            Color.FromRgb(226, 205, 215), true, 18));
        body.Children.Add(Feedback("♥  Yes, remember this", "yes"));
        body.Children.Add(Feedback("A little", "little"));
        body.Children.Add(Feedback("Not today", "not-today"));
        body.Children.Add(Feedback("Skip", "skip"));
        // Stops the pet's activity and notifies the owner before closing, so no rating is stored
        // on this path.
        var finish = Choice("Stop and close", false);
        finish.Click += (_, _) =>
        {
            game.Pet.StopTogether(game);
            changed();
            Close();
        };
        body.Children.Add(finish);
    }

    private Button Feedback(string label, string rating)
    {
        // Only the yes answer gets the green helped background.
        var button = Choice(label, rating == "yes");
        button.Click += (_, _) => Finish(rating);
        return button;
    }

    private Button Choice(string label, bool helped) => new()
    {
        Content = label,
        Height = 42,
        Margin = new(0, 6, 0, 0),
        Background = Art.Brush(helped ? Color.FromRgb(70, 100, 78) : Color.FromRgb(58, 54, 64)),
        Foreground = Art.Brush(Art.Paper),
        BorderBrush = Art.Brush(Color.FromRgb(88, 78, 96)),
        BorderThickness = new(1),
        FontWeight = FontWeights.SemiBold,
        Cursor = System.Windows.Input.Cursors.Hand
    };

    private void Finish(string rating)
    {
        // Skip closes at once without storing a rating, even while the activity is still running.
        if (rating == "skip") { Close(); return; }
        // A rating is refused while the pet is still doing the activity. The panel stays open so
        // the user can answer later.
        if (game.Pet.TogetherActive)
        {
            Friendship.Show("A moment together", "Let Hazel finish this activity before rating it.");
            return;
        }
        // Both yes and little count as helped for the message and follow-up text; not-today does
        // not.
        var helped = rating is "yes" or "little";
        var justEarned = false;
        // The rating is stored under the activity name captured in Begin.
        game.Pet.Memory.RateComfort(selected, rating);
        var message = rating == "skip"
                          ? "No answer needed. Thank you for sharing a moment."
                          : helped
                              ? "I’ll remember that " + selected.ToLowerInvariant() + " helped today."
                              : "Thank you for telling me. We can leave " + selected.ToLowerInvariant() + " for another day.";
        game.SayConversation(message, 7);
        // The heart emote is scheduled to end five units after the current game time.
        game.Pet.ShowConversationEmote(PetEmote.Heart, game.Time + 5);
        // The owner is notified only after the rating is saved to memory.
        changed();
        body.Children.Clear();
        body.Children.Add(Text(justEarned ? "✦  A new cozy spark!" : "♥  A gentle moment shared",
            21, justEarned ? Art.Lime : Color.FromRgb(246, 177, 201), true));
        body.Children.Add(Text(helped
            ? "Hazel will use this to choose future moments more thoughtfully."
            : "An honest ‘not for me’ helps Hazel know you better too.", 13,
            Color.FromRgb(224, 211, 204), top: 10));
        var done = Choice("Done", true);
        done.Margin = new(0, 14, 0, 0);
        done.Click += (_, _) => Close();
        body.Children.Add(done);
    }

    /// <summary>
    /// Shared text factory used for every label in this window. Sizes are floored at 13, so the 10,
    /// 11 and 12 point sizes used here all render at 13. Bold also switches to the heading font,
    /// and top sets only the top margin.
    /// </summary>
    internal static TextBlock Text(string value, double size, Color color, bool bold = false, double top = 0) => new()
    {
        Text = value,
        FontFamily = bold ? UiTheme.Heading : UiTheme.Body,
        FontSize = Math.Max(13, size),
        Foreground = Art.Brush(color),
        FontWeight = bold ? FontWeights.Bold : FontWeights.Normal,
        TextWrapping = TextWrapping.Wrap,
        Margin = new(0, top, 0, 0)
    };
}
