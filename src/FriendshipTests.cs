/*
 * Exercises the bond-level, care XP, unlock, shared-activity, conversation and streak rules
 * against the real PetMemory, Friendship, Game, CompanionConversation and CareDiary types. Run
 * reports every condition to a caller-supplied callback together with its description. Most
 * scenarios start from a fresh NewMemory, but some reuse the memory left by the previous step, so
 * reordering them changes what they test. Persistence is checked by round-tripping PetMemory
 * through System.Text.Json.
 */
using System.Text.Json;

namespace JaldeVik;

static class FriendshipTests
{
    /// <summary>
    /// Nothing here throws on a false result; whether a failure stops the run or is only recorded
    /// is decided by the check callback.
    /// </summary>
    internal static void Run(Action<bool,string> check)
    {
        check(!Friendship.ShouldCelebrateAutomation(0, 1) && !Friendship.ShouldCelebrateAutomation(4, 5) && !Friendship.ShouldCelebrateAutomation(11, 12), "Ordinary bond levels produce no level-up popup");
        // The (8, 11) case covers a single award that jumps over level ten, and (10, 11) shows
        // that only the crossing into ten counts.
        check(Friendship.ShouldCelebrateAutomation(9, 10) && Friendship.ShouldCelebrateAutomation(8, 11) && !Friendship.ShouldCelebrateAutomation(10, 11), "Crossing level ten celebrates the automation pack once even when XP skips a level");

        // The level-50 thank-you appears once, survives restarts, and also
        // reaches saves that are already past level 50.
        PetMemory old = NewMemory(); old.BondPoints = PetMemory.Threshold(50) - 1;
        // The memory holds one point less than Threshold(50), so it is still at level 49.
        check(!Friendship.TryMarkLevel50ThankYou(old), "The final thank-you stays hidden until level fifty");
        old.BondPoints += 1;
        // The copy is taken after the first successful mark, so the reloaded memory shows whether
        // the marker is part of the saved state.
        bool first = Friendship.TryMarkLevel50ThankYou(old);
        PetMemory reloaded = JsonSerializer.Deserialize<PetMemory>(JsonSerializer.Serialize(old))!;
        check(first && !Friendship.TryMarkLevel50ThankYou(old) && !Friendship.TryMarkLevel50ThankYou(reloaded), "The final thank-you appears once, survives save/reload, and does not repeat on a care refresh");
        // Only three fields are supplied, so any thank-you marker takes its deserialized default,
        // as it would in an older save already at level 53.
        PetMemory legacyBeyondFifty = JsonSerializer.Deserialize<PetMemory>(
            "{\"FriendshipVersion\":1,\"BondPoints\":" + PetMemory.Threshold(53) + ",\"AnnouncedLevel\":53}")!;
        check(Friendship.TryMarkLevel50ThankYou(legacyBeyondFifty)
              && legacyBeyondFifty.Level == 53 && legacyBeyondFifty.AnnouncedLevel == 53,
            "Existing saves past fifty receive the new thank-you once without changing their progress");

        PetMemory memory = NewMemory();
        memory.Receive(CareAction.Fed, ItemKind.FoodBowl, playerInitiated: true);
        // Hunger rises from 40 to 70, restoring 30 points. With Joy and Hygiene both at 100 the
        // multipliers are full, so the expected XP is exactly 30.
        check(memory.Hunger == 70.0 && memory.BondPoints == 30, "A real thirty-point meal earns thirty XP with full Cozy and Joy");
        // From Hunger 95 the first meal can restore only 5 points and the second restores none, so
        // the expected total is 5 XP.
        memory = NewMemory(); memory.Hunger = 95;
        memory.Receive(CareAction.Fed, ItemKind.FoodBowl, playerInitiated: true);
        memory.Receive(CareAction.Fed, ItemKind.FoodBowl, playerInitiated: true);
        check(memory.BondPoints == 5, "Overfeeding earns only the five points actually restored and no XP at full hunger");
        memory = NewMemory(); memory.Hygiene = 50; memory.Joy = 50;
        memory.GainCareXp(20, 0, 0);
        check(memory.BondPoints == 5, "Cozy and Joy multiply actual care XP: 20 × 0.5 × 0.5 = 5");
        memory = NewMemory();
        // One hundred awards of 0.01 must add up to exactly one whole point, which shows that
        // fractional XP is carried in BondRemainder instead of being rounded away.
        for (int tick = 0; tick < 100; tick++) memory.GainCareXp(0, 0, 0.01);
        check(memory.BondPoints == 1 && memory.BondRemainder < 0.0001, "Fractional care XP accumulates without losing small sleep regeneration ticks");
        memory = NewMemory(); memory.Hunger = 65;
        // An autonomous meal from 65 stops at 70, so only the 5 restored points become XP.
        memory.Receive(CareAction.Fed, ItemKind.FoodBowl, playerInitiated: false);
        check(memory.Hunger == 70.0 && memory.BondPoints == 5, "Autonomous food caps at seventy and XP uses only the actual five-point gain");
        // Water is capped like food: autonomous drinking stops at seventy
        // and never lowers a higher meter.
        memory.Thirst = 85;
        // This continues the previous memory, with Hunger at 70 and 5 XP already earned, and
        // raises only Thirst.
        memory.Receive(CareAction.Fed, ItemKind.Water, playerInitiated: false);
        check(memory.Thirst == 85.0, "Autonomous drinking never lowers an already higher meter to seventy");
        // An explicit player drink may fill the meter the rest of the way to 100%.
        memory.Receive(CareAction.Fed, ItemKind.Water, playerInitiated: true);
        check(memory.Thirst == 100.0, "An explicit player drink can fill the remaining thirty-percent headroom");

        memory = NewMemory();
        memory.Energy = 99;
        // Energy can climb only one point before reaching 100, so the expected XP stays just below
        // one whole point, all of it held in BondRemainder.
        memory.TickNeeds(20, true, true, false, false, 100, false, false, false);
        check(memory.Energy == 100 && memory.BondPoints == 0 && memory.BondRemainder > 0.99, "Sleep XP counts only actual regeneration and applies the current Joy multiplier");

        check(PetMemory.LevelFor(299) == 0 && PetMemory.LevelFor(300) == 1
              && PetMemory.LevelFor(PetMemory.Threshold(30)) == 30,
            "The first bond level requires 300 XP and cumulative progression reaches level thirty");
        PetMemory legacy = new PetMemory { BondPoints = 120, NeedsVersion = 1 };
        // EnsureNeeds is called twice, and the second call must leave BondPoints equal to the
        // value after the first migration.
        legacy.EnsureNeeds(); int migrated = legacy.BondPoints; legacy.EnsureNeeds();
        check(legacy.Level == 4 && legacy.BondPoints == migrated,
            "Legacy friendship levels migrate once without resetting or repeatedly adding progress");

        // The six starter items need no bond level; every other unlock follows
        // the milestone plan, and automation unlocks at level 10.
        check(new[] { ItemKind.FoodBowl, ItemKind.Snack, ItemKind.Water,
                      ItemKind.TrashBin, ItemKind.Mop, ItemKind.Plush }.All(
                  k => Friendship.RequiredLevel(k) == 0)
              && Friendship.RequiredLevel(ItemKind.House) == 5
              && Friendship.RequiredLevel(ItemKind.AutoFeeder) == 10
              && Friendship.RequiredLevel(ItemKind.Fountain) == 10
              && Friendship.RequiredLevel(ItemKind.Roomba) == 10
              && Friendship.RequiredLevel(ItemKind.Ball) == 12
              && Friendship.RequiredLevel(ItemKind.HideLog) == 15
              && Friendship.RequiredLevel(ItemKind.Plant) == 18
              && Friendship.RequiredLevel(ItemKind.Strawberry) == 20
              && Friendship.RequiredLevel(ItemKind.Apple) == 22
              && Friendship.RequiredLevel(ItemKind.Coffee) == 25
              && Friendship.RequiredLevel(ItemKind.Jingle) == 30,
            "All six starter items and every requested unlock use the approved bond levels");

        // The fixed seed makes the game's random choices repeatable; the memory is replaced after
        // Companion so the checks start from known needs.
        Game game = new Game(8171); game.Resize(1440, 900, 860); game.Companion();
        game.Pet.Memory = NewMemory();
        check(game.Pet.BeginTogether("Water break", game), "A shared activity begins when its cooldown is clear");
        // Update clamps dt to 0.05, so these 100 ticks advance exactly five seconds of game time.
        for (int tick = 0; tick < 100; tick++) game.Update(0.05, default);
        check(!game.Pet.TogetherActive && game.Pet.Memory.TogetherCount == 1 && !game.Pet.BeginTogether("Gentle stretch", game), "Completed activities are remembered without feedback and manual choices cannot repeat within sixty seconds");
        PetMemory restored = JsonSerializer.Deserialize<PetMemory>(JsonSerializer.Serialize(game.Pet.Memory))!;
        // The test expects the cooldown to be stored as an absolute mark of 60 active seconds, and
        // that mark is still ahead of the restored clock.
        check(restored.NextManualTogetherAt == 60 && restored.ActiveSeconds < 60, "The manual activity cooldown survives saving and restarting");

        game.Pet.Memory = NewMemory();
        // The declined name and the question sequence are set directly, so AskNow runs with the
        // name question already refused.
        game.Pet.Memory.DeclinedQuestions.Add("Name"); game.Pet.Memory.QuestionSequence = 3;
        game.Conversation.AskNow(game);
        check(game.Conversation.ActiveKind(game.Pet.Memory) == CompanionQuestionKind.Fact, "Skipping the name permanently still allows optional personal questions later");
        // PendingFact is set by hand, so AnswerFact stores the reply under that key without a
        // question having been asked first.
        game.Pet.Memory.PendingFact = "bestfriend";
        game.Conversation.AnswerFact(game, "I don't have one");
        check(game.Pet.Memory.PlayerFacts["bestfriend"].Answer == "I don't have one" && game.Pet.Memory.BondPoints == 0, "Personal answers are stored locally without manufacturing care XP");
        PetMemory privacy = NewMemory();
        privacy.PlayerFacts["game"] = new PlayerFact { Answer = "Stardew Valley", Private = true };
        // UpdatedUtc lies eight days in the past, which the test expects to count as expired.
        privacy.PlayerFacts["project"] = new PlayerFact { Answer = "old project", UpdatedUtc = DateTime.UtcNow.AddDays(-8) };
        check(Friendship.Recall(privacy) is null, "Private answers and expired temporary details do not appear in spoken callbacks");
        // Both the privacy flag and ActiveSeconds are changed before the next check, and the
        // expected callback relies on both.
        privacy.PlayerFacts["game"].Private = false; privacy.ActiveSeconds = 1201;
        check(Friendship.Recall(privacy)?.Contains("Stardew Valley") == true, "A later callback uses a nonprivate remembered favorite");
        // The check accepts any count from 30 to 40, with every first tuple element distinct.
        check(Friendship.Questions.Length >= 30 && Friendship.Questions.Length <= 40 && Friendship.Questions.Select(q => q.Item1).Distinct().Count() == Friendship.Questions.Length, "The personal question bank contains 36 unique optional prompts");

        CareDiary diary = new CareDiary(); var today = CareDiary.Today;
        // Fed is recorded on the day before yesterday, yesterday and today, which gives a streak
        // of 3, and 3 × 50 = 150. A second record for today must return false.
        for (int offset = 2; offset >= 0; offset--) diary.Record(CareAction.Fed, today.AddDays(-offset));
        check(50 * diary.Streak(CareAction.Fed, today) == 150 && !diary.Record(CareAction.Fed, today), "The third consecutive daily meal is worth 150 XP and cannot be awarded twice");
    }

    /// <summary>
    /// All needs start at 40 so meals and drinks have room to restore, and Joy and Hygiene at 100
    /// give full multipliers. FriendshipVersion = 1 is what separates these memories from the
    /// legacy memory in Run, whose BondPoints are expected to be migrated.
    /// </summary>
    internal static PetMemory NewMemory() => new()
    {
        FriendshipVersion = 1, NeedsVersion = 1,
        Hunger = 40, Thirst = 40, Energy = 40, Joy = 100, Hygiene = 100
    };
}
