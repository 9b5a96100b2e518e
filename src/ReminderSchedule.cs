namespace JaldeVik;

internal static class ReminderSchedule
{
    /// <summary>
    /// Takes the earliest reminder due at <paramref name="now"/> (local time), or returns null. A
    /// one-time reminder leaves the list; a repeating one moves to its first time after now, so each
    /// due time shows once, even after the app was closed for days.
    /// </summary>
    public static HazelReminder? TakeDue(List<HazelReminder> reminders, DateTime now)
    {
        var due = reminders.Where(r => r.At <= now).OrderBy(r => r.At).FirstOrDefault();
        if (due is null) return null;
        if (due.Repeat is "Daily" or "Weekly")
            while (due.At <= now) due.At = due.At.AddDays(due.Repeat == "Weekly" ? 7 : 1);
        else reminders.Remove(due);
        return due;
    }
}
