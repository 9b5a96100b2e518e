using System.Text.Json.Serialization;

namespace JaldeVik;

/// <summary>
/// Everything one companion remembers: needs, bond, clocks, grace, what the player shared, and the
/// scrapbook. Saved with System.Text.Json, so only settable properties persist, setters never
/// normalise (save → load → save must give the same text), and migration happens only in
/// EnsureNeeds. Clocks named *At/*Until count active seconds, not wall time.
/// </summary>
public sealed class PetMemory
{
    // 0 = the old bond scale / meters not set up yet; 1 = current.
    public int FriendshipVersion { get; set; }
    public int NeedsVersion { get; set; }

    /// <summary>
    /// Idempotent and cheap, so callers run it on every refresh: first-run meters, the one-time
    /// move to the current bond scale, and collections an older save left null.
    /// </summary>
    public void EnsureNeeds()
    {
        if (NeedsVersion < 1) { Hunger = Thirst = Energy = Joy = 80; Hygiene = 100; NeedsVersion = 1; }
        // The old scale gave a level every 30 points; the save keeps that level on the new curve.
        if (FriendshipVersion < 1) { BondPoints = Threshold(Math.Max(0, BondPoints) / 30); FriendshipVersion = 1; }
        PlayerFacts ??= new(); DeclinedQuestions ??= new(); DisabledSupportTopics ??= new(); RecentSupportLines ??= new();
        SessionSuggestions ??= new(); ComfortScores ??= new(); ComfortSnoozedUntil ??= new();
        RecentTogetherActivities ??= new(); TogetherActivityCounts ??= new(); Moments ??= new(); ItemTutorials ??= new();
        Keepsakes ??= new(); InteractionLineBags ??= new(); LastInteractionLines ??= new();
    }

    // Bond.
    public int BondPoints { get; set; }
    /// <summary>Care XP below one whole point, carried to the next gain.</summary>
    public double BondRemainder { get; set; }
    public int AnnouncedLevel { get; set; }
    public bool Level50ThankYouShown { get; set; }
    [JsonIgnore] public int Level => LevelFor(BondPoints);
    /// <summary>Cumulative XP for a level: 300 for level 1, and each level asks 100 more than the last.</summary>
    public static int Threshold(int level) => (int)Cumulative(level);
    static long Cumulative(long level) => 50 * level * (level + 5);
    public static int LevelFor(int points)
    {
        if (points < Threshold(1)) return 0;
        // The square root is only a first guess; the loops make it exact.
        long level = (long)((Math.Sqrt(25 + points / 12.5) - 5) / 2);
        while (Cumulative(level + 1) <= points) level++;
        while (Cumulative(level) > points) level--;
        return (int)level;
    }
    [JsonIgnore] public string BondProgress => $"Level {Level} · {BondPoints - Threshold(Level)} / {Threshold(Level + 1) - Threshold(Level)} XP";
    [JsonIgnore] public string BondTitle => Level switch { < 1 => "new friends", < 5 => "good friends", < 10 => "close friends", < 25 => "best friends", _ => "kindred spirits" };
    /// <summary>
    /// XP is the care actually given (hunger and thirst restored, energy slept back) scaled by Joy
    /// and Cozy; whole points move into BondPoints and the fraction waits in BondRemainder.
    /// </summary>
    public void GainCareXp(double hunger, double thirst, double energy)
    {
        BondRemainder += (hunger + thirst + energy) * Joy / 100 * Hygiene / 100;
        // The tiny tolerance stops sums like 100 × 0.01 from landing just under a whole point.
        int whole = (int)Math.Floor(BondRemainder + 1e-9);
        BondPoints += whole; BondRemainder = Math.Max(0, BondRemainder - whole);
    }

    // Needs run from 0 to 100, higher is better. Hygiene is the stored Cozy multiplier.
    public double Hunger { get; set; }
    public double Thirst { get; set; }
    public double Energy { get; set; }
    public double Joy { get; set; }
    public double Hygiene { get; set; }
    [JsonIgnore] public bool Sleepy => Energy < 35;
    [JsonIgnore] public string NeedMood => Hunger < 30 ? "a little hungry" : Thirst < 30 ? "a little thirsty" : Joy < 30 ? "hoping to play" : "content";
    /// <summary>A mood word for the mascot; null lets it show its default.</summary>
    public string? Mood(Game g) => g.Pet.Asleep ? "sleeping" : Sleepy ? "sleepy" : Hunger < 30 ? "hungry" : Thirst < 30 ? "thirsty"
        : Joy < 30 ? "lonely" : Joy >= 80 ? "happy" : null;
    /// <summary>
    /// The player's care may fill a meter to 100; the pet's own care stops at 70 and never lowers a
    /// meter that is already higher. Food and drink earn XP for the points actually restored.
    /// </summary>
    public void Receive(CareAction action, ItemKind? item, bool playerInitiated = false)
    {
        double cap = playerInitiated ? 100 : 70;
        double Raise(double value, double amount) => Math.Max(value, Math.Min(cap, value + amount));
        if (action != CareAction.Fed) { Joy = Raise(Joy, action == CareAction.Petted ? 10 : 15); return; }
        double hunger = Hunger, thirst = Thirst;
        if (item is ItemKind.Water or ItemKind.Fountain or ItemKind.Coffee) Thirst = Raise(Thirst, item == ItemKind.Coffee ? 15 : 30);
        else Hunger = Raise(Hunger, item switch { ItemKind.FoodBowl or ItemKind.AutoFeeder => 30, ItemKind.Plant => 5, _ => 15 });
        GainCareXp(Hunger - hunger, Thirst - thirst, 0);
    }
    /// <summary>
    /// Hunger empties in about three hours, thirst in two and a half, joy in three; Cozy drifts
    /// toward the room's score over about ten minutes. Energy drains while awake (three times faster
    /// when she exerts herself) and refills while asleep, twice as fast in a bed; slept energy earns
    /// XP. Grace freezes all decay but not sleep.
    /// </summary>
    public void TickNeeds(double dt, bool asleep, bool inBed, bool exercising, bool hyper, double cozy, bool climbing, bool grace, bool running)
    {
        if (!grace)
        {
            Hunger = Math.Max(0, Hunger - dt / 108); Thirst = Math.Max(0, Thirst - dt / 90); Joy = Math.Max(0, Joy - dt / 108);
            Hygiene += (cozy - Hygiene) * Math.Min(1, dt / 600);
            if (!asleep) Energy = Math.Max(0, Energy - dt / 72 * (exercising || hyper || climbing || running ? 3 : 1));
        }
        if (!asleep) return;
        double before = Energy;
        Energy = Math.Min(100, Energy + dt * (inBed ? .2 : .1));
        GainCareXp(0, 0, Energy - before);
    }
    /// <summary>A cleaned mess freshens her corner at once.</summary>
    public void CleanUp() => Hygiene = Math.Min(100, Hygiene + 10);

    // Active-time clocks.
    public double ActiveSeconds { get; set; }
    public double PassiveBondSeconds { get; set; }
    public double NextKeepsakeAt { get; set; }
    public double NextHazelismAt { get; set; }
    public double NextManualTogetherAt { get; set; }
    public double QuietCompanionUntil { get; set; }

    // Grace: "Off", "OneDay" (a rolling day) or "UntilOff".
    public string GraceMode { get; set; } = "Off";
    public DateTime? GraceEndsAtUtc { get; set; }
    [JsonIgnore] public bool GraceActive => GraceMode == "UntilOff" || GraceMode == "OneDay" && DateTime.UtcNow < GraceEndsAtUtc;
    [JsonIgnore] public string GraceLabel => GraceMode == "OneDay" ? "for one day" : "until you turn it off";
    public void SetGrace(string mode) { GraceMode = mode; GraceEndsAtUtc = mode == "OneDay" ? DateTime.UtcNow.AddDays(1) : null; }

    // The player and gentle questions.
    public string HumanName { get; set; } = "";
    public bool NamePrivate { get; set; }
    [JsonIgnore] public string SpokenName => NamePrivate || string.IsNullOrWhiteSpace(HumanName) ? "friend" : HumanName;
    public Dictionary<string, PlayerFact> PlayerFacts { get; set; } = new();
    public HashSet<string> DeclinedQuestions { get; set; } = new();
    public string PendingQuestion { get; set; } = "";
    public string PendingFact { get; set; } = "";
    public double PendingQuestionUntil { get; set; }
    public int QuestionPromptVariant { get; set; }
    public int QuestionSequence { get; set; }
    public int FactCursor { get; set; }
    public double NextQuestionAt { get; set; }
    public int CheckInsAnswered { get; set; }
    public string LastCheckInMood { get; set; } = "";
    public DateTime? MoodRecordedUtc { get; set; }
    public string PreferredCompany { get; set; } = "";
    /// <summary>
    /// Forgets what the player told her and how they like support, with the moments that hold it;
    /// her own progress and care stay.
    /// </summary>
    public void ForgetHumanDetails()
    {
        HumanName = LastCheckInMood = PreferredCompany = PreferredComfort = ""; NamePrivate = false; MoodRecordedUtc = null;
        PlayerFacts.Clear(); DeclinedQuestions.Clear(); DisabledSupportTopics.Clear(); RecentSupportLines.Clear(); SessionSuggestions.Clear();
        ComfortScores.Clear(); ComfortSnoozedUntil.Clear();
        Moments.RemoveAll(m => m.Personal || m.Title == "Hazel learned your name");
    }

    // Support and comfort.
    public HashSet<string> DisabledSupportTopics { get; set; } = new();
    public List<string> RecentSupportLines { get; set; } = new();
    public double NextSupportAt { get; set; }
    public int SupportBurstsRemaining { get; set; }
    public double SupportQuietUntil { get; set; }
    public double NextRecallAt { get; set; }
    /// <summary>Suggestions already made in this run of the app; never saved.</summary>
    [JsonIgnore] public HashSet<string> SessionSuggestions { get; set; } = new();
    public Dictionary<string, int> ComfortScores { get; set; } = new();
    public Dictionary<string, DateTime> ComfortSnoozedUntil { get; set; } = new();
    public string PreferredComfort { get; set; } = "";
    /// <summary>"yes" counts 2 and makes it the favourite, "little" counts 1, "not-today" rests it until tomorrow; "skip" teaches nothing.</summary>
    public void RateComfort(string activity, string rating)
    {
        if (rating == "yes") { ComfortScores[activity] = ComfortScores.GetValueOrDefault(activity) + 2; PreferredComfort = activity; }
        else if (rating == "little") ComfortScores[activity] = ComfortScores.GetValueOrDefault(activity) + 1;
        else if (rating == "not-today") ComfortSnoozedUntil[activity] = DateTime.Today.AddDays(1).ToUniversalTime();
    }

    // Take Care Together.
    public int TogetherCount { get; set; }
    /// <summary>One spark for the first shared activity of each day.</summary>
    public int CozySparks { get; set; }
    public List<string> RecentTogetherActivities { get; set; } = new();
    public Dictionary<string, int> TogetherActivityCounts { get; set; } = new();
    public void RecordTogether(DateOnly day, string activity)
    {
        TogetherCount++; TogetherActivityCounts[activity] = TogetherActivityCounts.GetValueOrDefault(activity) + 1;
        RecentTogetherActivities.Add(activity); RecentTogetherActivities = RecentTogetherActivities.TakeLast(3).ToList();
        if (SharedOn(day)) return;
        CozySparks++;
        AddMoment("Together", activity, "You took a little pause together: " + activity.ToLowerInvariant() + ".", "✦", date: day);
    }
    /// <summary>A finished activity with its rating; true when it earned that day's spark.</summary>
    public bool CompleteTogether(DateOnly day, string activity, bool helped)
    {
        bool spark = !SharedOn(day);
        RecordTogether(day, activity);
        if (helped) RateComfort(activity, "yes");
        return spark;
    }
    bool SharedOn(DateOnly day) => Moments.Any(m => m.Kind == "Together" && m.Date == day);

    // Scrapbook.
    public List<PetMoment> Moments { get; set; } = new();
    public string LastRevisitedMomentId { get; set; } = "";
    public int RevisitMomentSequence { get; set; }
    /// <summary>
    /// Appends a moment dated today (or <paramref name="date"/>). A personal moment is erased when the
    /// player asks Hazel to forget them; a unique one replaces any earlier moment with its title.
    /// </summary>
    public PetMoment AddMoment(string kind, string title, string text, string icon, bool personal = false, bool unique = false, DateOnly? date = null)
    {
        Moments ??= new();
        if (unique) Moments.RemoveAll(m => m.Title == title);
        var moment = new PetMoment { Id = Guid.NewGuid().ToString("N"), Kind = kind, Title = title, Text = text, Icon = icon, Personal = personal,
            Date = date ?? CareDiary.Today, CreatedAtUtc = DateTime.UtcNow };
        Moments.Add(moment);
        return moment;
    }
    /// <summary>Gives older moments the id that revisiting needs, without dropping or reordering any.</summary>
    public void NormalizeMoments()
    {
        Moments ??= new();
        foreach (var m in Moments) if (string.IsNullOrEmpty(m.Id)) m.Id = Guid.NewGuid().ToString("N");
    }
    /// <summary>Keeps one "Daily care" moment per day that sums up the care given so far.</summary>
    public void Remember(DateOnly day, string petName, CareDay state)
    {
        var done = new List<string>();
        if (state.Done.Contains(CareAction.Fed)) done.Add("ate");
        if (state.Done.Contains(CareAction.Played)) done.Add("played");
        if (state.Done.Contains(CareAction.Petted)) done.Add("enjoyed a cuddle");
        string text = petName + " " + (done.Count < 3 ? string.Join(" and ", done) : $"{done[0]}, {done[1]}, and {done[2]}") + ".";
        var moment = Moments.FirstOrDefault(m => m.Kind == "Daily care" && m.Date == day);
        if (moment is null) AddMoment("Daily care", "A cozy day together", text, "♥", date: day);
        else moment.Text = text;
    }

    /// <summary>ItemKind names whose tutorial was shown.</summary>
    public HashSet<string> ItemTutorials { get; set; } = new();
    public List<string> Keepsakes { get; set; } = new();
    public bool SpinDashUnlocked { get; set; }
    public bool NextEatingSoundIsSecond { get; set; }
    public Dictionary<string, List<int>> InteractionLineBags { get; set; } = new();
    public Dictionary<string, int> LastInteractionLines { get; set; } = new();
    /// <summary>Each companion has one secret favourite treat.</summary>
    public bool IsFavorite(CompanionKind kind, ItemKind food) => food == kind switch
    {
        CompanionKind.Hedgehog or CompanionKind.Dinosaur => ItemKind.Apple, CompanionKind.Owl => ItemKind.Strawberry,
        CompanionKind.Axolotl => ItemKind.Water, CompanionKind.Otter => ItemKind.Fountain, CompanionKind.Treefrog => ItemKind.Plant,
        _ => ItemKind.FoodBowl
    };
    /// <summary>True only the first time the favourite is found; the find is kept as a Discovery moment.</summary>
    public bool DiscoverFavorite(CompanionKind kind, ItemKind food)
    {
        if (!IsFavorite(kind, food) || Moments.Any(m => m.Kind == "Discovery" && m.Title == "A secret favorite")) return false;
        AddMoment("Discovery", "A secret favorite", "You found the favorite treat: " + PetItem.Name(food).ToLowerInvariant() + ".", "★");
        return true;
    }
}
