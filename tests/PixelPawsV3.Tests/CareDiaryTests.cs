/*
 * Checks CareDiary: one record per action per day, and how Streak counts backwards from a day
 * across grace days and missed days.
 */
using Xunit;

namespace JaldeVik;

public class CareDiaryTests
{
    [Fact]
    public void RecordCountsOncePerDayAndStreaksBridgeGraceDays()
    {
        var diary = new CareDiary(); var today = CareDiary.Today;
        Assert.True(diary.Record(CareAction.Fed, today.AddDays(-4)));
        diary.MarkGrace(today.AddDays(-3));                         // a grace day keeps the chain
        diary.Record(CareAction.Fed, today.AddDays(-2));
        diary.Record(CareAction.Fed, today.AddDays(-1));
        // The days at -4, -2 and -1 count; the grace day bridges them without adding to the count,
        // and an unfed today does not break the chain.
        Assert.Equal(3, diary.Streak(CareAction.Fed, today));       // today is still waiting for its meal
        Assert.True(diary.Record(CareAction.Fed, today));
        // A second record on the same day returns false.
        Assert.False(diary.Record(CareAction.Fed, today));
        Assert.Equal(4, diary.Streak(CareAction.Fed, today));
        Assert.True(diary.Has(CareAction.Fed, today) && !diary.Has(CareAction.Played, today));
        Assert.Equal(0, diary.Streak(CareAction.Played, today));
        diary.Record(CareAction.Played, today.AddDays(-5));         // a missed ordinary day breaks it
        diary.Record(CareAction.Played, today.AddDays(-1));
        // Days -4 to -2 were neither played nor grace, so only day -1 counts.
        Assert.Equal(1, diary.Streak(CareAction.Played, today));
    }
}
