/*
 * Exercises PetMemory: care that fills meters and pays XP for the real gain, level thresholds and
 * their inverse, needs ticking with grace, comfort ratings, forgetting the player, moments, and a
 * JSON round trip that must change nothing.
 */
using System.Text.Json;
using Xunit;

namespace JaldeVik;

public class PetMemoryTests
{
    /// <summary>
    /// Fixed versions and needs at 40 give each test a known start.
    /// </summary>
    static PetMemory Fresh() => new() { FriendshipVersion = 1, NeedsVersion = 1, Hunger = 40, Thirst = 40, Energy = 40, Joy = 100, Hygiene = 100 };

    [Fact]
    public void CareRestoresUpToItsCapAndEarnsXpForTheActualGain()
    {
        var m = Fresh();
        m.Receive(CareAction.Fed, ItemKind.FoodBowl, playerInitiated: true);
        // Hunger 40 to 70 earns 30 points, one per point actually gained.
        Assert.Equal((70.0, 30), (m.Hunger, m.BondPoints));
        m.Receive(CareAction.Fed, ItemKind.Water, playerInitiated: false);   // the pet's own care stops at 70
        m.Receive(CareAction.Fed, ItemKind.Apple, playerInitiated: false);   // and never lowers a higher meter
        // Water pays 30 more, 40 to 70; the apple finds hunger already at 70 and adds nothing.
        Assert.Equal((70.0, 70.0, 60), (m.Thirst, m.Hunger, m.BondPoints));
        m.Receive(CareAction.Fed, ItemKind.Water, playerInitiated: true);
        m.Receive(CareAction.Fed, ItemKind.Water, playerInitiated: true);
        // The first drink takes thirst 70 to 100 for 30 points; the second gains nothing.
        Assert.Equal((100.0, 90), (m.Thirst, m.BondPoints));
        m.Receive(CareAction.Petted, null, playerInitiated: true);          // joy rises but earns no XP
        Assert.Equal(90, m.BondPoints);

        m = Fresh(); m.Joy = m.Hygiene = 50;
        m.GainCareXp(20, 0, 0);
        for (int i = 0; i < 100; i++) m.GainCareXp(0, 0, .04);              // 100 × 0.04 × 0.25 = 1
        // The 20 of the first call accounts for the other 5 points.
        Assert.Equal(6, m.BondPoints);
        // Fractions carry in BondRemainder rather than being dropped.
        Assert.True(m.BondRemainder < 1e-4);
    }

    [Fact]
    public void ThresholdsRiseWithoutOverflowAndLevelForInvertsThem()
    {
        Assert.Equal((0, 300), (PetMemory.Threshold(0), PetMemory.Threshold(1)));
        Assert.True(PetMemory.Threshold(11) - PetMemory.Threshold(10) > 100);
        // Thresholds rise strictly up to level 1000 without overflowing, and each one is the first
        // point count of its level.
        for (int level = 1; level <= 1000; level++)
        {
            Assert.True(PetMemory.Threshold(level) > PetMemory.Threshold(level - 1));
            Assert.Equal((level, level - 1), (PetMemory.LevelFor(PetMemory.Threshold(level)), PetMemory.LevelFor(PetMemory.Threshold(level) - 1)));
        }
        Assert.Equal(0, PetMemory.LevelFor(-5));
        var legacy = new PetMemory { BondPoints = 120, NeedsVersion = 1 };
        // The second EnsureNeeds must leave the migrated count unchanged.
        legacy.EnsureNeeds(); int migrated = legacy.BondPoints; legacy.EnsureNeeds();
        Assert.Equal((4, migrated), (legacy.Level, legacy.BondPoints));
    }

    [Fact]
    public void NeedsDecayAwakeSleepRestoresWithXpAndGraceFreezesDecay()
    {
        var m = Fresh(); m.Energy = 99;
        m.TickNeeds(20, true, true, false, false, 100, false, false, false);
        // Energy stops at 100 from 99, and the XP earned stays under one whole point.
        Assert.Equal((100.0, 0), (m.Energy, m.BondPoints));
        Assert.InRange(m.BondRemainder, .99, 1);                          // joy dipped a little in the same tick
        Assert.True(m.Hunger < 40 && m.Thirst < 40);

        m = Fresh();
        m.TickNeeds(60, false, false, true, false, 20, false, false, false);
        Assert.True(m.Energy < 40 && m.Joy < 100 && m.Hygiene < 100);
        m = Fresh();
        // This call differs from the one above only in its eighth argument, and with it set every
        // meter stays at its start.
        m.TickNeeds(60, false, false, true, false, 20, false, true, false);
        Assert.Equal((40.0, 40.0, 40.0, 100.0, 100.0), (m.Hunger, m.Thirst, m.Energy, m.Joy, m.Hygiene));
    }

    [Fact]
    public void GraceLastsOneDayOrUntilTurnedOff()
    {
        var m = new PetMemory();
        Assert.False(m.GraceActive);
        m.SetGrace("OneDay");
        Assert.True(m.GraceActive);
        // Moving the end into the past ends a OneDay grace without waiting a day.
        m.GraceEndsAtUtc = DateTime.UtcNow.AddSeconds(-1);
        Assert.False(m.GraceActive);
        m.SetGrace("UntilOff");
        Assert.True(m.GraceActive && m.GraceEndsAtUtc == null);
        m.SetGrace("Off");
        Assert.False(m.GraceActive);
    }

    [Fact]
    public void ComfortRatingsAndForgettingThePlayer()
    {
        var m = Fresh();
        m.RateComfort("Water break", "yes"); m.RateComfort("Water break", "little");
        m.RateComfort("Water break", "not-today"); m.RateComfort("Quiet minute", "skip");
        // The three answers for "Water break" total 3, and "skip" records no score.
        Assert.Equal(3, m.ComfortScores["Water break"]);
        Assert.False(m.ComfortScores.ContainsKey("Quiet minute"));
        Assert.True(m.ComfortSnoozedUntil["Water break"] > DateTime.UtcNow);

        m.HumanName = "Rowan"; m.LastCheckInMood = "sad"; m.MoodRecordedUtc = DateTime.UtcNow;
        m.PlayerFacts["food"] = new() { Answer = "Pasta" }; m.DisabledSupportTopics.Add("food");
        m.AddMoment("Check-in", "Hazel learned your name", "Rowan.", "♡", false, true);
        m.AddMoment("Check-in", "You trusted Hazel with how you felt", "Sad.", "♡", true);
        m.AddMoment("Discovery", "Spin Dash", "Zoom.", "⚡");
        m.ForgetHumanDetails();
        // Both check-in moments, which pass extra true flags, are removed with the human details;
        // only the Discovery moment remains.
        Assert.True(m.HumanName == "" && m.MoodRecordedUtc == null && m.PlayerFacts.Count == 0 && m.DisabledSupportTopics.Count == 0
            && m.ComfortScores.Count == 0 && m.ComfortSnoozedUntil.Count == 0);
        Assert.Equal("Spin Dash", Assert.Single(m.Moments).Title);
    }

    [Fact]
    public void MomentsGetUniqueIdsAndUniqueTitlesReplaceTheirOlderCopy()
    {
        var m = new PetMemory();
        var first = m.AddMoment("Note", "A note from you", "One.", "✎");
        var second = m.AddMoment("Note", "A note from you", "Two.", "✎");
        Assert.NotEqual(first.Id, second.Id);
        Assert.False(string.IsNullOrEmpty(first.Id));
        Assert.Equal(CareDiary.Today, first.Date);
        m.AddMoment("Milestone", "Bond Level 2", "Grew.", "❀", false, true);
        m.AddMoment("Milestone", "Bond Level 2", "Grew again.", "❀", false, true);
        // The two notes keep separate entries, while the second "Bond Level 2" replaces the first:
        // 2 + 1 = 3.
        Assert.Equal(3, m.Moments.Count);
    }

    [Fact]
    public void SaveLoadSaveIsByteIdenticalAndChangesNothing()
    {
        var m = Fresh();
        m.ActiveSeconds = 456.5; m.HumanName = "Rowan"; m.SetGrace("OneDay"); m.MoodRecordedUtc = DateTime.UtcNow;
        m.PlayerFacts["food"] = new() { Answer = "Pasta" }; m.ComfortSnoozedUntil["Quiet minute"] = DateTime.UtcNow;
        m.ItemTutorials.Add("Water"); m.InteractionLineBags["Ball"] = [2, 0, 1]; m.SessionSuggestions.Add("fact:food");
        m.AddMoment("Note", "A note from you", "Hello.", "✎");
        string saved = JsonSerializer.Serialize(m);
        var loaded = JsonSerializer.Deserialize<PetMemory>(saved)!;
        // Saving again must give the same text, so loading changes nothing.
        Assert.Equal(saved, JsonSerializer.Serialize(loaded));
        // Session suggestions are not carried through a save.
        Assert.Empty(loaded.SessionSuggestions);
        // Level is derived from BondPoints and never written.
        Assert.DoesNotContain("\"Level\"", saved);

        var empty = JsonSerializer.Deserialize<PetMemory>("{}")!;
        // Deserialising alone applies no migration: versions, points and needs stay at zero.
        Assert.Equal((0, 0, 0.0), (empty.NeedsVersion, empty.BondPoints, empty.Hunger));
        var nulls = JsonSerializer.Deserialize<PetMemory>("{\"BondPoints\":450,\"FriendshipVersion\":1,\"Moments\":null,\"DisabledSupportTopics\":null}")!;
        nulls.EnsureNeeds();
        // EnsureNeeds turns null collections into empty ones and keeps versioned points as given.
        Assert.True(nulls.BondPoints == 450 && nulls.Moments.Count == 0 && nulls.DisabledSupportTopics.Count == 0);
    }
}
