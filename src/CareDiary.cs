using System.Text.Json.Serialization;

namespace JaldeVik;

/// <summary>
/// Daily care goals and streaks, plus the mess timers. A day's entry is created by its first
/// record or grace mark.
/// </summary>
public sealed class CareDiary
{
    /// <summary>The local calendar day.</summary>
    public static DateOnly Today => DateOnly.FromDateTime(DateTime.Now);
    public List<CareDay> Days { get; set; } = new();
    /// <summary>The last day Hazel greeted the player; null before the first greeting.</summary>
    public DateOnly? LastVisit { get; set; }
    public int MessesCleaned { get; set; }
    // Seconds until the pending potty after a meal or drink; 0 means none is pending.
    public double MealMessCountdown { get; set; }
    public double DrinkMessCountdown { get; set; }
    public double ActiveSecondsSinceMess { get; set; }
    /// <summary>The best running streak, for the goals header.</summary>
    [JsonIgnore] public string Badge
    {
        get { int best = Enum.GetValues<CareAction>().Max(a => Streak(a, Today)); return best > 1 ? $"{best}-day streak" : "A fresh day"; }
    }
    /// <summary>True only the first time the action is recorded that day.</summary>
    public bool Record(CareAction action, DateOnly day) => Day(day).Done.Add(action);
    public bool Has(CareAction action, DateOnly day) => Days.Any(d => d.Date == day && d.Done.Contains(action));
    /// <summary>
    /// Consecutive days with the action, ending at <paramref name="day"/>. That day may still be
    /// waiting for its care without breaking the streak, and a grace day bridges the gap without
    /// adding to it.
    /// </summary>
    public int Streak(CareAction action, DateOnly day)
    {
        int count = 0;
        for (var d = day; ; d = d.AddDays(-1))
        {
            var entry = Days.FirstOrDefault(x => x.Date == d);
            if (entry?.Done.Contains(action) == true) count++;
            else if (d != day && entry?.Grace != true) return count;
        }
    }
    public void MarkGrace(DateOnly day) => Day(day).Grace = true;
    CareDay Day(DateOnly day)
    {
        var entry = Days.FirstOrDefault(d => d.Date == day);
        if (entry is null) Days.Add(entry = new CareDay { Date = day });
        return entry;
    }
}
