namespace JaldeVik;

/// <summary>
/// A note Hazel shows at a local time. At is the next time it is due; Repeat is "Once", "Daily" or
/// "Weekly" (see ReminderSchedule.TakeDue).
/// </summary>
public sealed class HazelReminder
{
    public string Text { get; set; } = "";
    public DateTime At { get; set; }
    public string Repeat { get; set; } = "Once";
}
