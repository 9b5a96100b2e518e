/*
 * Builds a dark modal window around the caller's reminder list, which it edits in place rather
 * than copying. Refresh rebuilds one card per reminder, sorted by due time, each with its own
 * Delete button. The form below collects a note, a time of day and a repeat rule, and Add checks
 * them before appending a reminder and calling save. Every edit runs save and then Refresh, so the
 * list, the stored data and the cards stay in step.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JaldeVik;

/// <summary>
/// Modal list of Hazel's reminders. Each can be deleted, and a new one is added from its text, a
/// time of day and a repeat rule. Every change is saved at once; the care timer delivers them
/// through ReminderSchedule.TakeDue.
/// </summary>
internal sealed class ReminderManagerWindow : Window
{
    /// <summary>
    /// The caller's own list, so whoever else holds it sees every addition and deletion made here.
    /// </summary>
    readonly List<HazelReminder> reminders;
    readonly Action save;
    readonly StackPanel list = new() { Margin = new(0, 14, 0, 0) };
    readonly TextBox text = Field(), time = Field();
    /// <summary>
    /// Shows why Add refused the input, and is cleared after a successful add.
    /// </summary>
    readonly TextBlock message = TogetherWindow.Text("", 12, Art.Coral, top: 8);
    // Repeat values paired with their labels; the first is checked by default.
    readonly (string Value, RadioButton Choice)[] repeats =
        [("Once", Choice("Once")), ("Daily", Choice("Every day")), ("Weekly", Choice("Every week"))];

    public ReminderManagerWindow(List<HazelReminder> reminders, Action save)
    {
        this.reminders = reminders;
        this.save = save;
        Title = "Hazel's reminders";
        Width = 430;
        // The height is at most 600 but shrinks to fit the work area less 40. A 1040-high work
        // area gives 600, and a 560-high one gives 520.
        Height = Math.Min(600, SystemParameters.WorkArea.Height - 40);
        MinWidth = 360; MinHeight = 420;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        ShowInTaskbar = false;
        Background = Art.Brush(Art.Ink);
        Foreground = Art.Brush(Art.Paper);
        FontFamily = UiTheme.Body;

        var root = new StackPanel { Margin = new(20) };
        root.Children.Add(TogetherWindow.Text("⏰  REMINDERS", 18, Color.FromRgb(246, 177, 201), true));
        root.Children.Add(TogetherWindow.Text("Hazel pops up with your note at the time you choose.", 11, Color.FromRgb(181, 202, 199), top: 6));
        root.Children.Add(list);
        root.Children.Add(TogetherWindow.Text("NEW REMINDER", 11, Art.Cyan, true, 18));
        root.Children.Add(TogetherWindow.Text("What should Hazel remind you of?", 12, Art.Paper, top: 8));
        root.Children.Add(text);
        root.Children.Add(TogetherWindow.Text("At what time?", 12, Art.Paper, top: 8));
        // The box is prefilled with the time an hour from now, in the current culture's short time
        // format, which TimeOnly.TryParse in Add reads back.
        time.Text = DateTime.Now.AddHours(1).ToString("t");
        root.Children.Add(time);
        var repeatRow = new WrapPanel { Margin = new(0, 10, 0, 0) };
        // Checking the first choice gives the First lookup in Add a checked button to find before
        // the user picks one.
        repeats[0].Choice.IsChecked = true;
        foreach (var (_, choice) in repeats) repeatRow.Children.Add(choice);
        root.Children.Add(repeatRow);
        var add = Button("＋  Add reminder", true);
        add.Margin = new(0, 12, 0, 0);
        add.Click += (_, _) => Add();
        root.Children.Add(add);
        root.Children.Add(message);
        Content = new ScrollViewer { Content = root, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        Refresh();
    }

    void Add()
    {
        string note = text.Text.Trim();
        // A note that is empty or only whitespace is rejected before the time is even parsed.
        if (note.Length == 0) { message.Text = "Write a few words for Hazel to remind you of."; return; }
        if (!TimeOnly.TryParse(time.Text.Trim(), out var at)) { message.Text = "Enter a time such as " + DateTime.Now.ToString("t") + "."; return; }
        // A time already past today starts tomorrow.
        var due = DateTime.Today + at.ToTimeSpan();
        // At 09:00, a time of 07:30 becomes 07:30 tomorrow. A time equal to the present moment
        // also moves to tomorrow, so a new reminder is never due at once.
        if (due <= DateTime.Now) due = due.AddDays(1);
        // The stored Repeat is the value, not the label, because ReminderSchedule and Refresh
        // compare against "Daily" and "Weekly".
        reminders.Add(new HazelReminder { Text = note, At = due, Repeat = repeats.First(r => r.Choice.IsChecked == true).Value });
        save();
        // Only the note is cleared, so the time and repeat choice carry over to the next reminder.
        text.Clear(); message.Text = "";
        Refresh();
    }

    void Refresh()
    {
        // Rows are rebuilt from scratch each time, so a deleted reminder's card and its handler go
        // away together.
        list.Children.Clear();
        if (reminders.Count == 0) list.Children.Add(TogetherWindow.Text("No reminders yet.", 12, Color.FromRgb(180, 191, 190)));
        // The sorting only affects the display; the list itself keeps the order in which reminders
        // were added.
        foreach (var reminder in reminders.OrderBy(r => r.At).ToList())
        {
            var row = new Grid();
            row.ColumnDefinitions.Add(new());
            row.ColumnDefinitions.Add(new() { Width = GridLength.Auto });
            // A one-time reminder shows its date, for example "Tue, Mar 4 · 9:00 AM". A daily one
            // shows only the time, and a weekly one shows the weekday name.
            string when = reminder.Repeat switch
            {
                "Daily" => $"Every day · {reminder.At:t}",
                "Weekly" => $"Every {reminder.At:dddd} · {reminder.At:t}",
                _ => $"{reminder.At:ddd, MMM d} · {reminder.At:t}"
            };
            row.Children.Add(new StackPanel { Children = { TogetherWindow.Text(reminder.Text, 12, Color.FromRgb(255, 235, 218), true), TogetherWindow.Text(when, 10, Color.FromRgb(180, 191, 190), top: 3) } });
            var delete = Button("Delete", false);
            delete.Height = 34; delete.Margin = new(10, 0, 0, 0); delete.Padding = new(12, 0, 12, 0);
            delete.VerticalAlignment = VerticalAlignment.Center;
            // The handler captures this row's reminder, removes it, saves, and redraws the cards.
            delete.Click += (_, _) => { reminders.Remove(reminder); save(); Refresh(); };
            Grid.SetColumn(delete, 1);
            row.Children.Add(delete);
            list.Children.Add(new Border
            {
                Child = row, Background = Art.Brush(Color.FromRgb(41, 50, 55)), BorderBrush = Art.Brush(Color.FromRgb(83, 75, 91)),
                BorderThickness = new(1), CornerRadius = new(12), Padding = new(12, 10, 12, 10), Margin = new(0, 0, 0, 8)
            });
        }
    }

    static TextBox Field() => new()
    {
        Padding = new(8, 6, 8, 6), Margin = new(0, 4, 0, 0), FontSize = 14,
        Background = Art.Brush(Color.FromRgb(41, 55, 64)), Foreground = Art.Brush(Art.Paper), BorderBrush = Art.Brush(Art.Cyan)
    };

    static RadioButton Choice(string label) => new() { Content = label, Foreground = Art.Brush(Art.Paper), Margin = new(0, 0, 16, 4) };

    /// <summary>
    /// The primary style (green) marks the add action, and the muted style is used for Delete.
    /// </summary>
    static Button Button(string label, bool primary) => new()
    {
        Content = label, Height = 42,
        Background = Art.Brush(primary ? Color.FromRgb(70, 100, 78) : Color.FromRgb(58, 54, 64)),
        Foreground = Art.Brush(Art.Paper), BorderBrush = Art.Brush(Color.FromRgb(88, 78, 96)), BorderThickness = new(1),
        FontWeight = FontWeights.SemiBold, Cursor = Cursors.Hand
    };
}
