/*
 * Checks that ReminderSchedule.TakeDue hands out one due reminder per call, earliest first.
 * One-off reminders leave the list, repeating ones move forward, and null comes back once nothing
 * is due.
 */
using Xunit;

namespace JaldeVik;

public class ReminderScheduleTests
{
    [Fact]
    public void TakeDueShowsEachDueTimeOnce()
    {
        var now = new DateTime(2025, 3, 10, 9, 0, 0);
        var once = new HazelReminder { Text = "Stretch", At = now.AddMinutes(-5) };
        var daily = new HazelReminder { Text = "Water", At = now.AddDays(-3), Repeat = "Daily" };
        var later = new HazelReminder { Text = "Call", At = now.AddHours(2), Repeat = "Weekly" };
        var reminders = new List<HazelReminder> { once, daily, later };

        Assert.Same(daily, ReminderSchedule.TakeDue(reminders, now));   // the earliest first, missed days only once
        // The three missed days are shown only once: At jumps from now minus 3 days to now plus 1
        // day, the first daily step after now.
        Assert.Equal(now.AddDays(1), daily.At);
        Assert.Same(once, ReminderSchedule.TakeDue(reminders, now));
        Assert.DoesNotContain(once, reminders);
        Assert.Null(ReminderSchedule.TakeDue(reminders, now));
        Assert.Same(later, ReminderSchedule.TakeDue(reminders, now.AddHours(2)));
        Assert.Equal(now.AddDays(7).AddHours(2), later.At);
        Assert.Equal(2, reminders.Count);
    }
}
