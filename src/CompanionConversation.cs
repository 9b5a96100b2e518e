/*
 * Runs the pet's check-in questions and keeps the schedule and the pending question in PetMemory.
 * Update clears questions during grace or while disabled, and it expires an unanswered question
 * after its deadline. Otherwise it asks once ActiveSeconds reaches NextQuestionAt and the pet is
 * free. AskNow asks on demand. AskNext picks a Name, Mood, Company or Fact question from
 * QuestionSequence and the declined list, then stores it as PendingQuestion with a ten-minute
 * deadline. Each Answer method works only while its own kind is pending, records the answer and
 * ends through FinishAnswer. Skip and Decline end the question without an answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaldeVik;

public sealed class CompanionConversation
{
    /// <summary>
    /// The maximum number of characters kept from a fact or name answer after filtering, before the
    /// final trim.
    /// </summary>
    public const int AnswerLimit = 24;
    /// <summary>
    /// When false, Update clears any pending question on each call and AskNow asks nothing.
    /// </summary>
    public bool Enabled { get; set; } = true;
    /// <summary>
    /// The seed comes from the constructor, so the same seed and the same call order repeat the
    /// same prompt variants and reply picks.
    /// </summary>
    readonly Random random;
    public CompanionConversation(int seed = 1) { random = new Random(seed); }
    /// <summary>
    /// The pending question is stored as the enum name in a string and parsed without regard to
    /// case. An empty or unknown string yields None, and None is what makes Waiting false.
    /// </summary>
    public CompanionQuestionKind ActiveKind(PetMemory memory) =>
        Enum.TryParse(memory.PendingQuestion, true, out CompanionQuestionKind k) ? k : CompanionQuestionKind.None;
    public bool Waiting(PetMemory memory) => ActiveKind(memory) != CompanionQuestionKind.None;
    /// <summary>
    /// Fact looks up its prompt by PendingFact. When no entry matches, the default struct has a
    /// null Question and the generic prompt is used. The other kinds index their arrays with the
    /// stored QuestionPromptVariant, so the wording stays the same on every call while the question
    /// is pending. Mood fills {0} with SpokenName.
    /// </summary>
    public string Question(PetMemory memory) => ActiveKind(memory) switch {
        CompanionQuestionKind.Fact => Friendship.Questions.FirstOrDefault(q => q.Key == memory.PendingFact).Question
            ?? "What would you like me to remember?",
        CompanionQuestionKind.Name => Variant(NameQuestions, memory.QuestionPromptVariant),
        CompanionQuestionKind.Mood => string.Format(Variant(MoodQuestions, memory.QuestionPromptVariant), memory.SpokenName),
        CompanionQuestionKind.Company => Variant(CompanyQuestions, memory.QuestionPromptVariant),
        _ => "" };
    /// <summary>
    /// Wraps the variant into the array, for example variant 7 over the six name prompts gives
    /// index 1.
    /// </summary>
    static string Variant(string[] choices, int variant) => choices[Math.Abs(variant) % choices.Length];
    public void Update(Game g)
    {
        var memory = g.Pet.Memory; memory.EnsureNeeds();
        // During grace the next automatic question is pushed an hour past the current time on
        // every call, so the first one comes an hour after grace ends.
        if (memory.GraceActive) { Cancel(memory); memory.NextQuestionAt = memory.ActiveSeconds + 3600; return; }
        // The schedule is left alone here, so re-enabling asks at once if NextQuestionAt has
        // already passed.
        if (!Enabled) { Cancel(memory); return; }
        // A zero or negative NextQuestionAt means no schedule yet, so the first automatic question
        // comes 3600 active seconds from now.
        if (memory.NextQuestionAt <= 0) memory.NextQuestionAt = memory.ActiveSeconds + 3600;
        // Returning while a question is pending keeps a second question from stacking on it. An
        // expired question ends with a random no-answer line.
        if (Waiting(memory))
        {
            if (memory.ActiveSeconds >= memory.PendingQuestionUntil)
            {
                Cancel(memory);
                g.SayConversation(NoAnswerLines[random.Next(NoAnswerLines.Length)], 6);
            }
            return;
        }
        // While the pet is asleep, burrowing or held, NextQuestionAt stays in the past, so the
        // question is asked on the first call after that ends.
        if (memory.ActiveSeconds >= memory.NextQuestionAt && !g.Pet.Asleep && !g.Pet.Burrowing && !g.Pet.Held)
        {
            AskNext(g, true);
            return;
        }
        memory.NextSupportAt = 0; memory.SupportBurstsRemaining = 0;
    }
    /// <summary>
    /// A manual ask never moves NextQuestionAt, so the hourly automatic timer keeps its place.
    /// </summary>
    public void AskNow(Game g)
    {
        if (!Enabled || Waiting(g.Pet.Memory)) return;
        AskNext(g, false);
    }
    public void ResumeAfterRestart(PetMemory memory)
    {
        memory.NextSupportAt = 0; memory.SupportBurstsRemaining = 0;
        // A mood with no timestamp, or one older than 12 hours of wall-clock time, is forgotten.
        if (memory.MoodRecordedUtc is null || DateTime.UtcNow - memory.MoodRecordedUtc.Value > TimeSpan.FromHours(12))
            memory.LastCheckInMood = "";
        // Nothing moves when a question is pending, no schedule exists or the time is still ahead.
        // Otherwise the time steps by hours past ActiveSeconds. For example, 1000 against 9000
        // goes to 4600, then 8200, then 11800.
        if (Waiting(memory) || memory.NextQuestionAt <= 0 || memory.NextQuestionAt > memory.ActiveSeconds) return;
        // One missed question is enough context after restarting; avoid announcing many catch-ups at once.
        do memory.NextQuestionAt += 3600; while (memory.NextQuestionAt <= memory.ActiveSeconds);
    }
    /// <summary>
    /// Chooses a question kind, stores it as pending and, for automatic asks, advances the hourly
    /// schedule.
    /// </summary>
    void AskNext(Game g, bool automatic)
    {
        var memory = g.Pet.Memory;
        // Name comes first while no name is known and Name isn't declined. After that the sequence
        // cycles: remainder 2 modulo 3 gives Company, and anything else gives Mood.
        CompanionQuestionKind kind = string.IsNullOrWhiteSpace(memory.HumanName) && !memory.DeclinedQuestions.Contains("Name")
            ? CompanionQuestionKind.Name : memory.QuestionSequence % 3 == 2 ? CompanionQuestionKind.Company : CompanionQuestionKind.Mood;
        // Once the name is known or declined, odd sequence numbers from 3 turn into Fact
        // questions. So sequences 3, 5 and 7 are facts, 4 and 6 are Mood, and 8 is Company.
        if ((!string.IsNullOrWhiteSpace(memory.HumanName) || memory.DeclinedQuestions.Contains("Name")) && memory.QuestionSequence >= 3 && memory.QuestionSequence % 2 == 1)
        {
            var available = Friendship.Questions.Where(q => !memory.PlayerFacts.ContainsKey(q.Key) && !memory.DeclinedQuestions.Contains(q.Key)).ToArray();
            // The cursor is taken modulo the current count of open facts, which shrinks as facts
            // are answered. For example, cursor 5 with 3 open facts picks index 2, and the cursor
            // then becomes 6.
            if (available.Length > 0) { var next = available[memory.FactCursor++ % available.Length]; memory.PendingFact = next.Key; kind = CompanionQuestionKind.Fact; }
        }
        // A declined kind falls back to the first open fact, then Mood, then Company. If every one
        // is declined, nothing is asked, but an automatic call still advances the schedule so that
        // Update doesn't retry on every call.
        if (memory.DeclinedQuestions.Contains(kind.ToString()))
        {
            var alternative = Friendship.Questions.FirstOrDefault(q => !memory.PlayerFacts.ContainsKey(q.Key) && !memory.DeclinedQuestions.Contains(q.Key));
            // Friendship.Questions holds structs, so a missing match shows up as a null Key
            // instead of a null item.
            if (alternative.Key != null) { kind = CompanionQuestionKind.Fact; memory.PendingFact = alternative.Key; }
            else if (!memory.DeclinedQuestions.Contains("Mood")) kind = CompanionQuestionKind.Mood;
            else if (!memory.DeclinedQuestions.Contains("Company")) kind = CompanionQuestionKind.Company;
            else { if (automatic) AdvanceAutomaticSchedule(memory); return; }
        }
        // QuestionSequence counts only questions actually asked, and it drives the rotation above.
        // The variant fixes the prompt wording for this question's lifetime.
        memory.QuestionSequence++;
        memory.QuestionPromptVariant = random.Next(10000);
        memory.PendingQuestion = kind.ToString();
        memory.PendingQuestionUntil = memory.ActiveSeconds + 600; // Ten minutes: answer, decline, or let it pass.
        // Only automatic asks advance the schedule.
        if (automatic) AdvanceAutomaticSchedule(memory);
        g.Pet.ShowConversationEmote(PetEmote.Curious, g.Time + 4);
        g.Sound("chirp");
    }
    /// <summary>
    /// Steps NextQuestionAt by whole hours until it lies after ActiveSeconds. With no schedule it
    /// starts from ActiveSeconds, giving now plus 3600. For example, 3600 against 3650 becomes
    /// 7200.
    /// </summary>
    static void AdvanceAutomaticSchedule(PetMemory memory)
    {
        if (memory.NextQuestionAt <= 0) memory.NextQuestionAt = memory.ActiveSeconds;
        do memory.NextQuestionAt += 3600; while (memory.NextQuestionAt <= memory.ActiveSeconds);
    }
    /// <summary>
    /// Control characters are dropped, the first 24 characters are kept and the result is trimmed.
    /// For example, "  Maple\n" becomes "Maple". A blank or emptied answer returns false and leaves
    /// the question pending. An earlier answer for the same key is overwritten.
    /// </summary>
    public bool AnswerFact(Game g, string answer)
    {
        var memory = g.Pet.Memory;
        if (ActiveKind(memory) != CompanionQuestionKind.Fact || string.IsNullOrWhiteSpace(answer)) return false;
        string field = memory.PendingFact;
        string clean = new string(answer.Where(c => !char.IsControl(c)).Take(AnswerLimit).ToArray()).Trim();
        if (clean.Length == 0) return false;
        memory.PlayerFacts[field] = new PlayerFact { Answer = clean };
        // For the bestfriend fact, "don't" (with a curly apostrophe normalized), "none", "no one"
        // and "nobody" match anywhere in the answer, ignoring case. "no" matches only as the whole
        // answer.
        string reply = field == "bestfriend" && (clean.Replace("’", "'").Contains("don't", StringComparison.OrdinalIgnoreCase) ||
            clean.Contains("none", StringComparison.OrdinalIgnoreCase) || clean.Contains("no one", StringComparison.OrdinalIgnoreCase) || clean.Equals("no", StringComparison.OrdinalIgnoreCase) || clean.Contains("nobody", StringComparison.OrdinalIgnoreCase))
            ? "I’d be happy to be your little hedgehog best friend." : "I’ll remember that: " + clean + ".";
        FinishAnswer(g, 0, reply);
        return true;
    }
    public void Decline(Game g)
    {
        var memory = g.Pet.Memory;
        // A fact is declined by its own key and any other kind by its enum name, which are the
        // strings AskNext checks.
        memory.DeclinedQuestions.Add(ActiveKind(memory) == CompanionQuestionKind.Fact ? memory.PendingFact : ActiveKind(memory).ToString());
        Skip(g);
    }
    public bool AnswerName(Game g, string answer)
    {
        var memory = g.Pet.Memory;
        if (ActiveKind(memory) != CompanionQuestionKind.Name) return false;
        // Keeps only letters, spaces, apostrophes and hyphens. For example, " Ann-Marie 2 "
        // becomes "Ann-Marie". If nothing remains, the method returns false and the name question
        // stays pending.
        string clean = new string(answer.Trim().Where(c => char.IsLetter(c) || c is ' ' or '\'' or '-').Take(AnswerLimit).ToArray()).Trim();
        if (clean.Length < 1) return false;
        memory.HumanName = clean;
        memory.AddMoment("Check-in", "Hazel learned your name", "You told Hazel your name is " + clean + ", and she promised to remember it.", "♡", false, true, null);
        string[] replies = { clean + "… I like knowing who I get to spend my days with.",
            "Hello, " + clean + ". I’m putting that somewhere very safe in my tiny memory.",
            clean + "! Now our friendship journal has its most important name.",
            "It’s lovely to meet you properly, " + clean + ". I already know I like being here with you." };
        FinishAnswer(g, 2, replies[random.Next(replies.Length)]);
        return true;
    }
    public bool AnswerMood(Game g, string mood)
    {
        var memory = g.Pet.Memory;
        if (ActiveKind(memory) != CompanionQuestionKind.Mood) return false;
        // Unknown moods become "okay". The UTC timestamp lets ResumeAfterRestart forget the mood
        // after 12 hours.
        mood = NormalizeMood(mood);
        memory.LastCheckInMood = mood;
        memory.MoodRecordedUtc = DateTime.UtcNow;
        memory.SupportBurstsRemaining = 0; memory.NextSupportAt = 0;
        memory.AddMoment("Check-in", "You trusted Hazel with how you felt", "You were feeling " + mood + ". Hazel stayed close and answered with care.", "♡", true, false, null);
        // PersonalSupport decides whether the mood is negative. Negative moods get its
        // acknowledgement, and the rest get a line from SupportLine.
        FinishAnswer(g, 1, PersonalSupport.Negative(mood) ? PersonalSupport.Acknowledge(memory) : SupportLine(memory));
        return true;
    }
    public bool AnswerCompany(Game g, string company)
    {
        var memory = g.Pet.Memory;
        if (ActiveKind(memory) != CompanionQuestionKind.Company) return false;
        // Any value other than the three known keys, including null, maps to gentle check-ins, and
        // it gets the matching reply pool below.
        memory.PreferredCompany = company switch { "quiet" => "Quiet company", "encourage" => "Encouragement", "laugh" => "A little laugh", _ => "Gentle check-ins" };
        memory.AddMoment("Check-in", "Hazel learned how to keep you company", "You chose " + memory.PreferredCompany.ToLowerInvariant() + ", so Hazel can remember what feels supportive.", "♡", false, false, null);
        string[] choices = company switch {
            "quiet" => new[] { "Quiet company it is. I’ll stay nearby without asking anything from you.", "I can be a soft little presence without filling the silence.", "We can share a quiet screen. Nothing else is required." },
            "encourage" => new[] { "I’ll remind you that small steps still count.", "Encouragement selected. I believe in every manageable little step.", "I’ll keep a few gentle reminders ready for when you need them." },
            "laugh" => new[] { "A little silliness can make a heavy minute softer. I’m on it.", "Tiny jokes are now part of my official duties.", "I’ll keep the mood lightly seasoned with hedgehog nonsense." },
            _ => new[] { "I’ll keep checking in gently, and you can always say ‘not now’.", "Gentle check-ins it is. You stay in charge of every answer.", "I’ll ask softly sometimes, and quiet is always allowed." } };
        string reply = choices[random.Next(choices.Length)];
        FinishAnswer(g, 1, reply);
        return true;
    }
    /// <summary>
    /// Does nothing when no question is pending. It doesn't add to the declined list, so the same
    /// kind can come back later.
    /// </summary>
    public void Skip(Game g)
    {
        var memory = g.Pet.Memory;
        if (!Waiting(memory)) return;
        Cancel(memory);
        g.SayConversation(SkipLines[random.Next(SkipLines.Length)], 6);
    }
    /// <summary>
    /// Clearing the pending state first ends Waiting before the reply shows. The reply uses
    /// duration argument 8, where the skip and no-answer lines use 6.
    /// </summary>
    void FinishAnswer(Game g, int bond, string response)
    {
        var memory = g.Pet.Memory;
        Cancel(memory); memory.CheckInsAnswered++;
        g.SayConversation(response, 8);
        g.Pet.ShowConversationEmote(PetEmote.Heart, g.Time + 4);
        g.Sound("chirp");
    }
    /// <summary>
    /// An empty PendingQuestion parses to None, so every Waiting check turns false.
    /// </summary>
    static void Cancel(PetMemory memory) { memory.PendingQuestion = ""; memory.PendingQuestionUntil = 0; }
    /// <summary>
    /// Case-insensitive, for example "Sad" becomes "sad" and "great" becomes "okay".
    /// </summary>
    static string NormalizeMood(string mood) => mood.ToLowerInvariant() switch
    {
        "happy" => "happy", "okay" => "okay", "sad" => "sad", "anxious" => "anxious",
        "tired" => "tired", "overwhelmed" => "overwhelmed", "lonely" => "lonely", _ => "okay"
    };
    /// <summary>
    /// Happy, sad, anxious and tired have their own pools, and every other mood uses the default
    /// pool. Lines used recently are avoided, then extras may be added at random. There is a 1 in 3
    /// laugh tag for "A little laugh", a 1 in 4 comfort tag when PreferredComfort is set, and a 1
    /// in 3 name prefix.
    /// </summary>
    string SupportLine(PetMemory memory)
    {
        string[] lines = memory.LastCheckInMood switch {
            "happy" => new[] { "I hope your day has a little happiness in it.", "Your good mood makes my little corner brighter.", "I hope this happy feeling gets to linger awhile.", "You deserve moments that feel light like this.", "I’m doing a tiny happy dance with you.", "Can we keep a little piece of this good moment?", "I hope there is room for a little happy wiggle today.", "Today has at least one warm spot: this one.", "I’m glad I get to share your happy moment.", "Your smile is excellent company." },
            "sad" => new[] { "It’s okay to be sad. I get sad sometimes too.", "You don’t have to hurry out of this feeling.", "I can sit beside a hard moment without trying to fix it.", "You still deserve gentleness on sad days.", "I’m staying close. You don’t have to perform happiness for me.", "A tiny breath and a tiny step are enough right now.", "Sad feelings can take up space here. So can you.", "I’m proud of you for making it through this minute.", "You are still worth caring for when the day feels heavy.", "We can be quiet together until things feel a little softer." },
            "anxious" => new[] { "You’re here with me right now. One small breath at a time.", "You don’t have to solve every future minute at once.", "Let’s make the world tiny for a moment: you, me, and this screen.", "Unclench your shoulders if you can. I’ll wait.", "A worried thought is a visitor, not a command.", "You can take the next thing slowly.", "I’m keeping watch while you find your footing.", "Nothing needs to be perfect in this minute.", "Let’s notice one steady thing nearby together.", "I believe you can meet this moment gently." },
            "tired" => new[] { "Being tired is a reason to be gentle with yourself.", "You’ve done enough to deserve a small pause.", "I can keep quiet company while you recharge.", "Your worth does not depend on how productive you feel.", "A sip of water and one slow breath might be nice.", "Rest counts. Your body is allowed to ask for it.", "We can make this a softer part of the day.", "I’ll keep the cozy corner ready for you.", "You don’t need to spend energy pretending you have more.", "Small, sleepy steps still count." },
            _ => new[] { "However today unfolds, I’m glad I’m spending part of it with you.", "‘Okay’ is a perfectly real way to feel.", "We can let this be an ordinary, gentle minute.", "Thanks for checking in with me.", "I’m happy to keep you company exactly as you are.", "There’s no score for how you’re supposed to feel.", "I hope one small nice thing finds you today.", "We can take the day one little piece at a time.", "I’m here for the quiet middle moments too.", "An ordinary moment together can still be cozy." } };
        // Stored memory may hold no history list.
        memory.RecentSupportLines ??= new List<string>();
        string[] fresh = lines.Where(x => !memory.RecentSupportLines.Contains(x, StringComparer.Ordinal)).ToArray();
        // When every line in the pool is in the history, the history is cleared and the whole pool
        // is used again.
        if (fresh.Length == 0) { memory.RecentSupportLines.Clear(); fresh = lines; }
        string line = fresh[random.Next(fresh.Length)];
        memory.RecentSupportLines.Add(line);
        // Only the last four lines picked are remembered.
        memory.RecentSupportLines = memory.RecentSupportLines.TakeLast(4).ToList();
        if (memory.PreferredCompany == "A little laugh" && random.Next(3) == 0)
            line += " My backup plan is to look very round and hope that helps.";
        if (!string.IsNullOrWhiteSpace(memory.PreferredComfort) && random.Next(4) == 0)
            line += memory.PreferredComfort switch {
                "Slow breathing" => " We can take one slow breath together.",
                "Water break" => " A little water break helped before, if that feels good.",
                "Gentle stretch" => " We could try that gentle stretch you liked.",
                "Quiet minute" => " I remember that a quiet minute can help.",
                _ => "" };
        // The name goes in front and the first letter of the line is lowercased, for example "Sam,
        // rest counts.".
        if (!string.IsNullOrWhiteSpace(memory.HumanName) && random.Next(3) == 0)
            line = $"{memory.SpokenName}, {char.ToLowerInvariant(line[0])}{line.Substring(1)}";
        return line;
    }
    static readonly string[] NameQuestions =
    {
        "What's your name?", "What should I call my favorite person?", "I know your footsteps, but what is your name?",
        "Could you tell me the name I should remember?", "What name belongs in our little friendship journal?",
        "I would like to know you better. What's your name?"
    };
    /// <summary>
    /// Every prompt needs the {0} placeholder because Question passes it through string.Format with
    /// SpokenName.
    /// </summary>
    static readonly string[] MoodQuestions =
    {
        "How are you feeling today, {0}?", "What kind of day is your heart having, {0}?", "Which feeling is closest right now, {0}?",
        "How is today sitting with you, {0}?", "What mood should I keep company, {0}?", "How are things inside your world today, {0}?",
        "What feeling followed you to the desk, {0}?", "How is your day feeling so far, {0}?"
    };
    static readonly string[] CompanyQuestions =
    {
        "What kind of company would feel nicest right now?", "How would you like me to keep you company?",
        "What kind of support fits this moment best?", "Should our next hour be quiet, encouraging, silly, or gently connected?",
        "What would make my company feel most comfortable today?", "How can one small hedgehog best be here for you?"
    };
    /// <summary>
    /// Spoken when a pending question passes its deadline in Update.
    /// </summary>
    static readonly string[] NoAnswerLines =
    {
        "No need to answer. I’m happy just keeping you company.", "The question can float away. I’ll stay nearby.",
        "No answer needed. Your quiet is welcome too.", "That one can wait for another day. I’m still here.",
        "I’ll stop waiting now, with absolutely no hard feelings.", "Question tucked away. Company mode continues."
    };
    /// <summary>
    /// Spoken by Skip, and so also after Decline.
    /// </summary>
    static readonly string[] SkipLines =
    {
        "That’s okay. You never owe me an answer—I’ll just stay close.", "Not now is a complete answer. I’ll keep you company.",
        "We can skip anything that does not feel right today.", "Thank you for telling me. No pressure, ever.",
        "Question dismissed. Tiny supportive presence remains.", "Of course. We can simply share the screen for a while."
    };
}
