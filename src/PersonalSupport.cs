/*
 * Chooses gentle suggestions for the companion from the player's recent check-in mood and stored
 * facts, and PersonalSupportTests exercises that logic together with game, save and window
 * behaviour. CurrentMood drops a mood older than 12 hours, Keys maps the mood to an ordered list
 * of fact keys, Usable filters each stored fact, Line turns a usable fact into a sentence, and
 * NextFact returns the first key not yet suggested this session. Activity ranks a fixed set of
 * comfort activities by learned score, skipping snoozed, negatively scored and already suggested
 * ones. Decline clears pending support and starts a quiet period.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace JaldeVik;

internal static class PersonalSupport
{
    /// <summary>
    /// Exact, case-sensitive match against the five moods that Acknowledge and Keys also single
    /// out; an empty or unknown mood is not negative.
    /// </summary>
    internal static bool Negative(string mood) => mood is "sad" or "anxious" or "tired" or "overwhelmed" or "lonely";
    /// <summary>
    /// A null MoodRecordedUtc keeps the stored mood; a time over 12 hours old yields the empty
    /// string, and a future time gives a negative difference and is kept.
    /// </summary>
    internal static string CurrentMood(PetMemory m) => m.MoodRecordedUtc is DateTime at && DateTime.UtcNow - at > TimeSpan.FromHours(12) ? "" : m.LastCheckInMood;
    internal static string Acknowledge(PetMemory m)
    {
        string name = m.SpokenName;
        // An empty or unrecognised mood falls to the neutral line, so a stale mood always gets
        // that line.
        string tail = CurrentMood(m) switch
        {
            "sad" => "I'm sorry today feels heavy. We can take a small pause together.",
            "anxious" => "we don't have to work everything out right now.",
            "tired" => "a little rest is allowed. You don't have to earn it.",
            "overwhelmed" => "let's make the next moment a little smaller.",
            "lonely" => "I'm glad you told me. Would some company feel nice?",
            _ => "I'm glad we get to share a little of today."
        };
        return name + ", " + tail;
    }

    internal static bool Usable(PetMemory m, string key, out string answer)
    {
        answer = "";
        // Rejects the fact when its topic is disabled, the question was declined, no fact exists,
        // the stored fact is null, or it is marked private.
        if ((m.DisabledSupportTopics?.Contains(key) ?? false) || m.DeclinedQuestions.Contains(key) ||
            !m.PlayerFacts.TryGetValue(key, out var f) || f is null || f.Private) return false;
        // Drops control characters, caps the length at AnswerLimit before trimming, and turns
        // curly apostrophes into straight ones so that "don't" in the pattern below also matches
        // typed curly text.
        string clean = new string(((f.Answer ?? "").Where(c => !char.IsControl(c)).Take(CompanionConversation.AnswerLimit)).ToArray()).Trim().Replace("’", "'");
        // Word boundaries mean "none" or "died" anywhere rejects the answer, while "no" is
        // rejected only as the whole answer, so a name such as "Nora" passes; any text containing
        // "http" is rejected.
        if (clean.Length == 0 || Regex.IsMatch(clean,
            @"(?i)\b(none|nobody|nothing|no one|nope|unknown|unsure|dead|died|hate|don't|dont|not sure|rather not)\b") ||
            clean.Equals("no", StringComparison.OrdinalIgnoreCase) || clean.Contains("http", StringComparison.OrdinalIgnoreCase)) return false;
        var age = DateTime.UtcNow - f.UpdatedUtc;
        // Expiry windows: 7 days for project, goal and lookingforward, 30 for bestfriend and pets,
        // 365 for all others; for example a bestfriend fact updated 31 days ago fails, and a
        // future UpdatedUtc gives a negative age and also fails.
        if (age < TimeSpan.Zero || age > TimeSpan.FromDays(key is "project" or "goal" or "lookingforward" ? 7 : key is "bestfriend" or "pets" ? 30 : 365)) return false;
        // A drink answer naming an alcoholic drink is never offered.
        if (key == "drink" && Regex.IsMatch(clean, @"(?i)\b(beer|wine|vodka|whiskey|alcohol|rum|gin|tequila|cider)\b")) return false;
        answer = clean; return true;
    }

    internal static string? Line(PetMemory m, string key)
    {
        if (!Usable(m, key, out string v)) return null;
        // The cleaned answer is pasted into the template as typed; a usable key without a template
        // here, such as nickname, still returns null.
        return key switch
        {
            "food" => "Would some " + v + " sound comforting for a meal later? Only if that sounds good to you.",
            "snack" or "dessert" => "You mentioned " + v + ". Would a little treat sound nice sometime?",
            "restaurant" => "Would planning a meal from " + v + " give you something pleasant to look forward to?",
            "bestfriend" => "Would sending " + v + " a hello feel nice? A call or message is just an option.",
            "game" or "comfortgame" => "Would a relaxed little break with " + v + " sound nice?",
            "song" or "music" or "sound" => "Would listening to " + v + " feel comforting right now?",
            "book" => "Would a few pages of " + v + " make a nice little break?",
            "show" or "movie" => "Maybe some familiar time with " + v + " would feel nice later?",
            "hobby" => "Would a few easy minutes of " + v + " feel enjoyable, with nothing to finish?",
            "skill" => "You mentioned learning " + v + ". Would one tiny, playful step sound fun another time?",
            "place" => "Would a little time at " + v + " feel relaxing, if it's practical today?",
            "cozy" or "scent" => "Would bringing a little " + v + " into your surroundings feel cozy?",
            "pets" => "If it feels right, would a little time with your pet be nice? You mentioned " + v + ".",
            "animal" => "Would looking at a cute " + v + " picture make a pleasant little distraction?",
            "color" => "A little " + v + " somewhere on your desk might make your corner feel more like you.",
            "flower" => "You mentioned " + v + ". Would a flower picture brighten your little corner?",
            "weather" or "season" => "Would imagining a cozy " + v + " day feel nice for a moment?",
            "goal" or "project" => "For " + v + ", would one tiny next step help, or would leaving it for later feel better?",
            "lookingforward" => "You mentioned looking forward to " + v + ". Is that still a little bright spot?",
            "proud" => "You told me you were proud of " + v + ". That still deserves a little kindness today.",
            "laugh" => "Would a little " + v + " silliness be welcome, or shall we keep things quiet?",
            "morning" => "You described yourself as " + v + ". We can find a pace that suits you today.",
            "weekend" => "Could a tiny piece of your ideal weekend, " + v + ", fit into a break sometime?",
            "travel" => "Would daydreaming about " + v + " be a pleasant little distraction?",
            "holiday" or "tradition" => "Would thinking about " + v + " bring a little familiar comfort?",
            "drink" => "Would a little " + v + " sound nice? We can also just sip water together.",
            _ => null
        };
    }

    /// <summary>
    /// Each negative mood has its own short priority order; any other mood, including an expired
    /// one, tries every question key except nickname in Friendship.Questions order.
    /// </summary>
    internal static string[] Keys(PetMemory m) => CurrentMood(m) switch
    {
        "lonely" => ["bestfriend", "pets", "comfortgame", "hobby", "show"],
        "anxious" => ["sound", "cozy", "song", "place", "scent", "comfortgame"],
        "tired" => ["food", "drink", "cozy", "book", "movie", "snack"],
        "overwhelmed" => ["cozy", "sound", "place", "proud", "food"],
        "sad" => ["food", "bestfriend", "song", "comfortgame", "pets", "laugh", "proud", "dessert"],
        _ => Friendship.Questions.Select(q => q.Key).Where(k => k != "nickname").ToArray()
    };

    internal static string? NextFact(PetMemory m)
    {
        m.SessionSuggestions ??= [];
        // Returns the key, not the sentence, or null when none fits; callers must add "fact:" plus
        // the key to SessionSuggestions to stop it repeating, and laugh is allowed only when
        // PreferredCompany is exactly "A little laugh".
        return Keys(m).FirstOrDefault(k => !m.SessionSuggestions.Contains("fact:" + k) && (k != "laugh" || m.PreferredCompany == "A little laugh") && Line(m, k) is not null);
    }

    internal static string Activity(PetMemory m)
    {
        // These collections may be null on loaded memory, so they are created before any lookup.
        m.ComfortScores ??= []; m.ComfortSnoozedUntil ??= []; m.SessionSuggestions ??= [];
        string fallback = CurrentMood(m) switch { "anxious" => "Slow breathing", "tired" => "Quiet minute", "overwhelmed" => "Tidy together", "lonely" => "Quiet minute", "sad" => "Water break", _ => "Water break" };
        // Distinct removes the repeated fallback; a missing score counts as 0, higher scores win,
        // ties prefer the fallback and otherwise keep array order, and "Quiet minute" is returned
        // when every entry is filtered out; for example an anxious mood with no scores picks "Slow
        // breathing".
        return new[] { fallback, "Water break", "Quiet minute", "Gentle stretch", "Slow breathing", "Kind sentence", "Tidy together" }.Distinct()
            .Where(n => (!m.ComfortSnoozedUntil.TryGetValue(n, out var until) || until <= DateTime.UtcNow) && (!m.ComfortScores.TryGetValue(n, out var score) || score >= 0) && !m.SessionSuggestions.Contains("activity:" + n))
            .OrderByDescending(n => m.ComfortScores.GetValueOrDefault(n)).ThenBy(n => n == fallback ? 0 : 1).FirstOrDefault() ?? "Quiet minute";
    }

    /// <summary>
    /// The quiet period ends 3600 active seconds after the current ActiveSeconds value.
    /// </summary>
    internal static void Decline(PetMemory m) { m.NextSupportAt = 0; m.SupportBurstsRemaining = 0; m.SupportQuietUntil = m.ActiveSeconds + 3600; }
}

internal static class PersonalSupportTests
{
    /// <summary>
    /// Returns 0 and writes every passed check to checks.txt, or returns 1 and writes the first
    /// failure to failure.txt, because Require throws on the first false condition.
    /// </summary>
    internal static int Run(string directory)
    {
        Directory.CreateDirectory(directory);
        var checks = new List<string>();
        void Require(bool ok, string what) { if (!ok) throw new Exception(what); checks.Add(what); }
        try
        {
            // WPF allows only one Application per process, so this method can run once per
            // process.
            UiTheme.Install(new Application());
            // Includes two non-negative moods so the neutral paths are covered as well.
            string[] moods = ["sad", "anxious", "tired", "overwhelmed", "lonely", "happy", "okay"];
            foreach (string mood in moods)
            {
                // A fresh game for each mood keeps one mood's answer from affecting the next.
                var acted = new Game(137);
                acted.Resize(1440, 900, 860);
                acted.Companion();
                var actedMemory = acted.Pet.Memory;
                actedMemory.HumanName = "Rowan";
                actedMemory.PendingQuestion = "Mood";
                Require(acted.Conversation.AnswerMood(acted, mood) && actedMemory.LastCheckInMood == mood, "Accept mood: " + mood);
                // Answering a mood on its own must not schedule support.
                Require(actedMemory.NextSupportAt == 0 && actedMemory.SupportBurstsRemaining == 0, "No unsolicited support burst: " + mood);
                Require(TogetherWindow.HasActivityForTest(PersonalSupport.Activity(actedMemory)), "Existing activity selected: " + mood);
            }

            var m = new PetMemory { HumanName = "Rowan", LastCheckInMood = "sad", MoodRecordedUtc = DateTime.UtcNow };
            foreach (var (key, _) in Friendship.Questions.Where(q => q.Key != "nickname"))
            {
                // Each key is tested as usable, then private, then disabled, and restored after
                // each step so the next key starts clean.
                m.PlayerFacts[key] = new() { Answer = "Favorite" };
                Require(PersonalSupport.Line(m, key) is not null, "Relevant template: " + key);
                m.PlayerFacts[key].Private = true; Require(PersonalSupport.Line(m, key) is null, "Private fact excluded: " + key);
                m.PlayerFacts[key].Private = false;
                m.DisabledSupportTopics.Add(key); Require(PersonalSupport.Line(m, key) is null, "Disabled topic excluded: " + key);
                m.DisabledSupportTopics.Clear();
            }
            // Each answer trips a rejection rule: empty length, a listed word, "don't", or "died".
            foreach (string unusable in new[] { "", "none", "nobody", "I don't have one", "no one", "rather not", "unknown", "they died" })
            {
                m.PlayerFacts["bestfriend"] = new() { Answer = unusable };
                Require(PersonalSupport.Line(m, "bestfriend") is null, "Missing or sensitive friend answer excluded: " + unusable);
            }
            // 31 days is one day past the 30-day window for bestfriend.
            m.PlayerFacts["bestfriend"] = new() { Answer = "Alex", UpdatedUtc = DateTime.UtcNow.AddDays(-31) };
            Require(PersonalSupport.Line(m, "bestfriend") is null, "Old relationship facts expire");
            foreach (string key in new[] { "project", "goal", "lookingforward" })
            {
                // 8 days is one day past the 7-day window for these keys.
                m.PlayerFacts[key] = new() { Answer = "Old event", UpdatedUtc = DateTime.UtcNow.AddDays(-8) }; Require(PersonalSupport.Line(m, key) is null, "Weekly fact expires: " + key);
            }
            m.PlayerFacts["food"] = new() { Answer = "Pasta" }; Require(PersonalSupport.Line(m, "food")!.Contains("Pasta"), "Current favorite used");
            m.PlayerFacts["food"].Answer = "Soup"; Require(!PersonalSupport.Line(m, "food")!.Contains("Pasta"), "Edited fact used immediately");
            m.PlayerFacts.Remove("food"); Require(PersonalSupport.Line(m, "food") is null, "Deleted fact no longer used");

            m.NamePrivate = true; Require(!PersonalSupport.Acknowledge(m).Contains("Rowan"), "Private name is not spoken");
            m.NamePrivate = false;
            m.RateComfort("Water break", "yes"); Require(PersonalSupport.Activity(m) == "Water break", "Explicitly helpful activity preferred");
            m.RateComfort("Water break", "not-today");
            // After "yes" and then "not-today", Water break is no longer chosen yet keeps its
            // score of 2.
            Require(PersonalSupport.Activity(m) != "Water break" && m.ComfortScores["Water break"] == 2, "Not today pauses without erasing prior success");
            // A snooze time already in the past passes the until <= now filter.
            m.ComfortSnoozedUntil["Water break"] = DateTime.UtcNow.AddSeconds(-1); Require(PersonalSupport.Activity(m) == "Water break", "Temporary decline expires");
            m.RateComfort("Quiet minute", "little"); Require(m.ComfortScores["Quiet minute"] == 1, "A little feedback has a smaller positive weight");
            int count = m.ComfortScores.Count; m.RateComfort("Kind sentence", "skip"); Require(m.ComfortScores.Count == count, "Skipped feedback does not train preferences");
            m.SessionSuggestions.Add("activity:Water break"); Require(PersonalSupport.Activity(m) != "Water break", "Do not repeat session activity");
            string? fact = PersonalSupport.NextFact(m);
            // NextFact can return null here, so the repeat check runs only when a key was found.
            if (fact is not null) { m.SessionSuggestions.Add("fact:" + fact); Require(PersonalSupport.NextFact(m) != fact, "Do not repeat session personal suggestion"); }

            // 13 hours is past the 12-hour limit in CurrentMood.
            m.MoodRecordedUtc = DateTime.UtcNow.AddHours(-13); Require(PersonalSupport.CurrentMood(m) == "", "Old mood expires");
            PersonalSupport.Decline(m); Require(m.NextSupportAt == 0 && m.SupportQuietUntil > m.ActiveSeconds, "Decline suppresses follow-ups");

            // A JSON round trip must keep the scores and name while SessionSuggestions comes back
            // empty.
            var loaded = System.Text.Json.JsonSerializer.Deserialize<PetMemory>(System.Text.Json.JsonSerializer.Serialize(m))!;
            Require(loaded.ComfortScores["Quiet minute"] == 1 && loaded.SessionSuggestions.Count == 0 && loaded.HumanName == "Rowan", "Preferences survive saving; session state does not");
            // Old JSON without the newer fields must load, and EnsureNeeds runs before the
            // defaults are checked.
            var legacy = System.Text.Json.JsonSerializer.Deserialize<PetMemory>("{\"HumanName\":\"Old player\",\"BondPoints\":450,\"FriendshipVersion\":1}")!;
            legacy.EnsureNeeds();
            Require(legacy.HumanName == "Old player" && legacy.BondPoints == 450 && legacy.DisabledSupportTopics.Count == 0, "Legacy saves retain progress and gain defaults");
            loaded.ForgetHumanDetails(); Require(loaded.ComfortSnoozedUntil.Count == 0 && loaded.DisabledSupportTopics.Count == 0 && !loaded.MoodRecordedUtc.HasValue, "Forget clears new personal support data");

            var activity = new Game(19); activity.Resize(1440, 900, 860); activity.Companion();
            Require(activity.Pet.BeginTogether("Tidy together", activity), "Tidy together starts directly");
            activity.Pet.StopTogether(activity); Require(!activity.Pet.TogetherActive, "Activity can be stopped immediately");

            var supportGame = new Game(11); supportGame.Resize(1440, 900, 860); supportGame.Companion();
            supportGame.Pet.Memory.HumanName = "Rowan"; supportGame.Pet.Memory.LastCheckInMood = "sad";
            supportGame.Pet.Memory.PlayerFacts["food"] = new() { Answer = "Pasta" };
            // The support window's content is laid out and rendered offscreen at 414 by 520 pixels
            // to support.png, then the window is closed.
            var window = new SupportWindow(supportGame, () => { });
            var content = (FrameworkElement)window.Content;
            content.Measure(new Size(414, 520)); content.Arrange(new Rect(0, 0, 414, 520)); content.UpdateLayout();
            var bitmap = new RenderTargetBitmap(414, 520, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(content);
            var encoder = new PngBitmapEncoder(); encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (var stream = File.Create(Path.Combine(directory, "support.png"))) encoder.Save(stream);
            window.Close();
            File.WriteAllLines(Path.Combine(directory, "checks.txt"), checks); return 0;
        }
        catch (Exception ex) { File.WriteAllText(Path.Combine(directory, "failure.txt"), ex.ToString()); return 1; }
    }
}
