/*
 * Runs the pet's direct interactions. It starts and steps shared "together" activities, picks idle
 * poses and need thoughts, and handles being picked up, dragged, dropped and petted, plus the spin
 * dash that rapid petting unlocks. The entry points BeginTogether, PickUp, Drop and Pet clear
 * overlapping state (target item, bed, emote, thought, support) before setting a pose, so
 * leftovers from an earlier behaviour do not linger. A plush carried as TargetItem acts as a
 * backpack: BackpackLocked decides whether it stays on, and several paths pause or restore it
 * around user actions. SpinDashStep and TogetherStep are per-frame steppers for the state that
 * BeginSpinDash and BeginTogether set up; together activities end through FinishTogether, which
 * records them, or StopTogether.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace JaldeVik;

public sealed partial class HedgehogBrain
{
    /// <summary>
    /// Returns false without side effects when the activity is unknown, the pet is held, falling,
    /// burrowing or already in a spin dash or together activity, or the manual cooldown has not
    /// elapsed. Otherwise it clears the current target, emote and thought, then lets the switch set
    /// duration, pose and speech.
    /// </summary>
    public bool BeginTogether(string activity, Game g)
    {
        if (!TogetherWindow.HasActivityForTest(activity) || Held || Falling || Burrowing ||
            SpinDashActive || TogetherActive || Memory.ActiveSeconds < Memory.NextManualTogetherAt)
            return false;

        // The 60-second cooldown is set before the switch, so a name that passes the first check
        // but reaches the default branch still uses up the cooldown.
        Memory.NextManualTogetherAt = Memory.ActiveSeconds + 60;
        // A worn backpack is paused so the activity can run. It is kept in use and marked as
        // carried during care only for the water break.
        if (BackpackLocked(g))
        {
            PauseBackpackForUserAction(g);
            if (activity == "Water break" && pausedBackpack is not null)
            {
                backpackDuringCare = true;
                pausedBackpack.InUse = true;
            }
        }
        if (Asleep) WakeEarly(g);
        if (TargetItem is not null)
        {
            TargetItem.InUse = false;
            // Releasing the old target first keeps it from staying flagged InUse or pet-dragged
            // after TargetItem is cleared.
            TargetItem.BeingDraggedByPet = false;
        }
        TargetItem = null;
        restingBed = null;
        Typing = false;
        g.FacingRight = true;
        Emote = PetEmote.None;
        emoteUntil = 0;
        ThoughtItem = null;
        thoughtUntil = 0;
        togetherActivity = activity;
        togetherStartedAt = g.Time;
        togetherBreaths = 0;
        togetherResetItems.Clear();
        togetherResetTarget = null;

        switch (activity)
        {
            case "Water break":
                // Durations are in game seconds measured against g.Time.
                togetherUntil = g.Time + 4.4;
                Set(PetPose.Drink);
                g.Say("I brought my own water. Let’s sip together.", 5, false);
                break;
            case "Slow breathing":
                // Next(3) yields 0 to 2, so there are 3 to 5 breaths of 4 seconds each. For
                // example, a roll of 1 gives 4 breaths and a 16 s activity.
                togetherBreaths = 3 + random.Next(3);
                togetherUntil = g.Time + togetherBreaths * 4;
                Set(PetPose.Sniff);
                break;
            case "Gentle stretch":
                togetherUntil = g.Time + 4.8;
                Set(PetPose.Stretch);
                break;
            case "Quiet minute":
                togetherUntil = g.Time + 60;
                Set(PetPose.Emote);
                // Besides its 60-second timer, this activity also starts the game's quiet minute.
                g.BeginQuietMinute();
                break;
            case "Notice something good":
                togetherUntil = g.Time + 6;
                Set(PetPose.Cuddle);
                g.Say(Dialogue.Pick(voice, Dialogue.NoticeGood), 7, false);
                break;
            case "Tidy together":
            case "Tiny desk reset":
                // Tidy activities have no timer. They end in TogetherStep once the queue is empty.
                // The queue holds items that can be put away, are not worn and have a cabinet
                // catalogue entry of the same kind, nearest to the pet first.
                togetherUntil = double.MaxValue;
                togetherResetItems.AddRange(g.Room.Items.Where(i =>
                        PetRoom.CanPutAway(i) && !RoyalWear.Worn(i) &&
                        CabinetCatalog.Items.Any(c => c.Kind == i.Kind))
                    .OrderBy(i => Math.Abs(i.X - g.PetPosition.X)));
                Set(PetPose.Sniff);
                break;
            case "Kind sentence":
                togetherUntil = g.Time + 7;
                Set(PetPose.Cuddle);
                g.Say(Dialogue.Pick(voice, Dialogue.KindFriend), 8, false);
                break;
            default:
                // The name was already assigned above, so it is cleared again before reporting
                // failure.
                togetherActivity = "";
                return false;
        }
        return true;
    }
    /// <summary>
    /// Does nothing while the pet is held, falling, burrowing, asleep, exploring, typing or busy
    /// with an item. Otherwise it picks either an awake rest or a pose chosen from needs and the
    /// time of day, and schedules the next idle performance.
    /// </summary>
    public void PerformIdle(Game g)
    {
        if (Held || Falling || Burrowing || Asleep || Exploring ||
            TargetItem != null || Typing)
            return;
        // Needs are ensured before any meter is read below.
        Memory.EnsureNeeds();
        if (activeToy != null && !ToyActive) ClearToy();
        // One roll from 0 to 99 drives both choices. Below 28 means rest when every need is at
        // least 35. In the final branch, below 42 gives Sniff, 42 to 77 gives Groom and 78 to 99
        // gives Stretch; for example, 50 gives Groom.
        int pick = random.Next(100);
        Emote = PetEmote.None;
        emoteUntil = 0;
        if (!Memory.Sleepy && Memory.Hunger >= 35 && Memory.Thirst >= 35 &&
            Memory.Joy >= 35 && pick < 28)
        {
            // The rest lasts 4 to 9 seconds, and the next idle performance comes 30 to 61 seconds
            // later.
            BeginAwakeRest(4 + random.NextDouble() * 5);
            nextIdlePerformance = g.Time + 30 + random.Next(32);
            return;
        }
        // Yawns when sleepy, between 21:00 and 05:59 on the local clock, or when the next nap is
        // less than 18 seconds away. Low food or drink is checked before low joy.
        if (Memory.Sleepy || DateTime.Now.Hour >= 21 || DateTime.Now.Hour < 6 || nextNap - g.Time < 18)
            Set(PetPose.Yawn);
        else if (Memory.Hunger < 28 || Memory.Thirst < 28)
            Set(PetPose.Sniff);
        else if (Memory.Joy < 28)
            Set(PetPose.Stretch);
        else
            Set(pick < 42 ? PetPose.Sniff : pick < 78 ? PetPose.Groom : PetPose.Stretch);
        // Without a rest, the next performance comes 26 to 61 seconds later.
        nextIdlePerformance = g.Time + 26 + random.Next(36);
    }

    /// <summary>
    /// Scores each need as 100 minus its meter and returns the item kind for the largest deficit,
    /// using a matching item in the room if one exists and a fixed default otherwise. For example,
    /// Hunger 80, Thirst 30, Energy 60 and Joy 90 give deficits 20, 70, 40 and 10, so thirst wins
    /// and the first filled drink or Water is returned. OrderByDescending is stable, so on ties the
    /// earlier need wins, starting with hunger.
    /// </summary>
    internal ItemKind StrongestNeedItem(Game g)
    {
        // Bowls and feeders count only when filled, and plants only below variant 11.
        var food = g.Room.Items.FirstOrDefault(i => PetItem.IsSolidSnack(i.Kind) &&
            (i.Kind is not (ItemKind.FoodBowl or ItemKind.AutoFeeder) || i.Filled) &&
            (i.Kind != ItemKind.Plant || i.Variant < 11));
        var drink = g.Room.Items.FirstOrDefault(i => PetItem.IsDrink(i.Kind) && i.Filled);
        var bed = g.Room.Items.FirstOrDefault(i =>
            i.Kind is ItemKind.Bed or ItemKind.Cushion or ItemKind.House);
        var energy = g.Room.Items.FirstOrDefault(i =>
            i.Kind is ItemKind.Ball or ItemKind.Jingle or ItemKind.Plush);
        return new[]
        {
            (100 - Memory.Hunger, food?.Kind ?? ItemKind.FoodBowl),
            (100 - Memory.Thirst, drink?.Kind ?? ItemKind.Water),
            (100 - Memory.Energy, bed?.Kind ?? ItemKind.House),
            (100 - Memory.Joy, energy?.Kind ?? ItemKind.Ball)
        }.OrderByDescending(choice => choice.Item1).First().Item2;
    }
    /// <summary>
    /// Maps an item kind to a dream key. Every kind not listed, Ball included, falls through to
    /// "ball".
    /// </summary>
    private static string NeedDreamKey(ItemKind item) => item switch
    {
        ItemKind.Strawberry => "strawberry",
        ItemKind.Apple => "apple",
        ItemKind.Plant => "fern",
        ItemKind.FoodBowl or ItemKind.AutoFeeder => "kibble",
        ItemKind.Coffee => "coffee",
        ItemKind.Water or ItemKind.Fountain => "water",
        ItemKind.House => "house",
        ItemKind.Cushion => "cushion",
        ItemKind.Bed => "bed",
        ItemKind.Jingle => "jingle",
        ItemKind.Plush => "plush",
        _ => "ball"
    };
    /// <summary>
    /// Shows the most pressing need as a thought for 6 seconds with a sniff, and defers the next
    /// need thought by 180 to 240 seconds.
    /// </summary>
    private void ShowStrongestNeedThought(Game g)
    {
        ThoughtItem = StrongestNeedItem(g);
        thoughtUntil = g.Time + 6;
        Emote = PetEmote.None;
        emoteUntil = 0;
        Set(PetPose.Sniff);
        nextNeedThoughtAt = g.Time + 180 + random.NextDouble() * 60;
    }
    internal void ShowStrongestNeedThoughtForTest(Game g) => ShowStrongestNeedThought(g);

    private void BeginAwakeRest(double seconds)
    {
        // Rest is clamped to 3 to 12 seconds. PerformIdle's 4 to 9 second range is never cut,
        // while a request of 20 becomes 12.
        restDuration = Math.Clamp(seconds, 3, 12);
        Emote = PetEmote.None;
        emoteUntil = 0;
        Set(PetPose.Rest);
    }
    internal void BeginAwakeRestForTest(double seconds = 6) =>
        BeginAwakeRest(seconds);
    internal double RestDurationForTest => restDuration;

    /// <summary>
    /// True only when the target is an in-use plush whose carry time has not run out and the pet is
    /// in one of the backpack states: carrying pose, being moved, falling or sleeping with it.
    /// </summary>
    internal bool BackpackLocked(Game g) =>
        TargetItem?.Kind == ItemKind.Plush && TargetItem.InUse &&
        g.Time < plushCarryUntil &&
        (Pose == PetPose.PlushCarry || movingWithBackpack || backpackFalling ||
         sleepingWithBackpack);

    /// <summary>
    /// Forces a clean worn-backpack state. Any other target is released, every pause and movement
    /// flag is reset, the plush is carried for 600 seconds, and the pose clock starts at
    /// BackpackPutOnSeconds rather than zero.
    /// </summary>
    internal void WearPlushForUiTest(Game g, PetItem plush)
    {
        if (TargetItem is not null && !ReferenceEquals(TargetItem, plush))
        {
            TargetItem.InUse = false;
            TargetItem.BeingDraggedByPet = false;
        }
        pausedBackpack = null;
        backpackDuringCare = resumingBackpack = movingWithBackpack =
            backpackFalling = sleepingWithBackpack = false;
        TargetItem = plush;
        plush.InUse = true;
        plush.Falling = false;
        plushCarryUntil = g.Time + 600;
        Set(PetPose.PlushCarry);
        PoseTime = BackpackPutOnSeconds;
    }
    internal double PlushCarryUntilForTest => plushCarryUntil;

    public void PickUp(Game g)
    {
        // Picking up is ignored during a spin dash or a together activity.
        if (SpinDashActive || TogetherActive) return;
        // A backpack paused for care is put back on if it is still in the room and its pause has
        // not expired. It keeps the carry deadline it had when paused.
        if (!BackpackLocked(g) && pausedBackpack is { } paused && g.Room.Items.Contains(paused) &&
            g.Time < pausedBackpackUntil)
        {
            if (TargetItem is not null)
            {
                TargetItem.InUse = false;
                TargetItem.BeingDraggedByPet = false;
            }
            pausedBackpack = null;
            backpackDuringCare = resumingBackpack = false;
            TargetItem = paused;
            paused.InUse = true;
            paused.Falling = false;
            plushCarryUntil = pausedBackpackUntil;
            Set(PetPose.PlushCarry);
        }
        // With the backpack on, a pick-up only switches to moving with it and returns early. None
        // of the held setup below runs.
        if (BackpackLocked(g))
        {
            movingWithBackpack = true;
            g.MessageUntil = 0;
            return;
        }
        // Asleep is captured first. Only an awake pet goes through WakeEarly, while a sleeping one
        // is carried asleep and tracked through carriedAsleep.
        bool wasAsleep = Asleep;
        if (!wasAsleep) WakeEarly(g);
        pendingWakeBlanket = null;
        pendingWakeBlanketDuration = 0;
        longBlanketCarry = false;
        // Blankets of variant 1 are set back to 0 and released with zero velocity. The ToArray
        // snapshot keeps the loop independent of any change to the room's items during release.
        foreach (var blanket in g.Room.Items.Where(i =>
                     i.Kind == ItemKind.Blanket && i.Variant == 1).ToArray())
        {
            blanket.Variant = 0;
            g.Room.ReleasePetBlanket(blanket, default);
        }
        if (TargetItem != null)
            {
                TargetItem.InUse = false;
                TargetItem.BeingDraggedByPet = false;
            }
        platform = null;
        supportId = 0;
        TargetItem = null;
        fallVelocity = 0;
        tossVelocityX = 0;
        g.Climbing = false;
        Set(PetPose.Held);
        g.MessageUntil = 0;
        // If the pet asked to be lifted to an item that still exists, its thought stays up with no
        // time limit while held.
        if (liftRequestedItem is not null && g.Room.Items.Contains(liftRequestedItem))
        {
            ThoughtItem = liftRequestedItem.Kind;
            thoughtUntil = double.MaxValue;
        }
        restingBed = burrowItem = null;
        carriedAsleep = wasAsleep;
        sleepCarryTooFast = false;
        // These values are the baseline for the drag-speed check in DragTo.
        sleepCarryLastPoint = g.PetPosition;
        sleepCarryLastTime = g.Time;
        // Being lifted reschedules the nap, pushes the next dig 120 to 180 seconds out and the
        // next follow 30 seconds out.
        ScheduleNap(g);
        nextDig = g.Time + 120 + random.Next(61);
        nextFollowAt = g.Time + 30;
        followUntil = 0;
        idle = 0;
        // The voice line and sound play only for an awake pet, so a sleeping one is lifted
        // silently.
        if (!wasAsleep) g.Say(CompanionVoice.Pick(Kind, "pickup", voice), 3);
        if (!wasAsleep) g.Sound("pickup");
    }

    public void DragTo(Game g, Point position)
    {
        // The target is clamped to the allowed pet area before any use.
        if (!Held) return;
        Point target = g.ClampPetPoint(position, 45, 40, 32);

        // In backpack mode, the pet moves and the plush stays 18 px toward the back of the facing
        // direction and 32 px lower, pinned so it cannot start falling.
        if (movingWithBackpack)
        {
            g.PetPosition = target;
            g.Ground = g.PetGroundAt(target);
            if (TargetItem is not null)
            {
                TargetItem.X = g.PetPosition.X - (g.FacingRight ? 18 : -18);
                TargetItem.Y = g.PetPosition.Y + 32;
                TargetItem.Falling = false;
            }
            return;
        }

        if (carriedAsleep)
        {
            // The elapsed time is floored at 0.016 s so two drags in the same tick cannot divide
            // by zero. Moving 10 px in that time is 625 px/s, above 420, which wakes the pet and
            // ends the sleeping carry.
            double dt = Math.Max(.016, g.Time - sleepCarryLastTime);
            if ((target - sleepCarryLastPoint).Length / dt > 420)
            {
                sleepCarryTooFast = true;
                WakeEarly(g);
                carriedAsleep = false;
            }
            sleepCarryLastPoint = target;
            sleepCarryLastTime = g.Time;
        }
        g.PetPosition = target;
        g.Ground = g.PetGroundAt(target);
    }

    public void Drop(Game g) => Drop(g, default);
    /// <summary>
    /// A release does nothing unless the pet is held. The velocity is the throw speed in pixels per
    /// second.
    /// </summary>
    public void Drop(Game g, Vector velocity)
    {
        if (!Held) return;
        // A backpack drop uses the backpackFalling path instead of Fall, so the plush stays the
        // in-use target next to the pet. Speeds are clamped to ±520 sideways and ±650 vertically.
        if (movingWithBackpack)
        {
            movingWithBackpack = false;
            backpackFalling = true;
            backpackFallLag = 0;
            fallStartY = g.PetPosition.Y;
            LastFallDistance = 0;
            platform = null;
            supportId = 0;
            stage = 0;
            restingBed = pendingWakeBlanket = null;
            pendingWakeBlanketDuration = 0;
            g.Climbing = false;
            Set(PetPose.Fall);
            TransitionTime = TransitionLength;
            tossVelocityX = Math.Clamp(velocity.X, -520, 520);
            fallVelocity = Math.Clamp(velocity.Y, -650, 650);
            if (TargetItem is not null)
            {
                TargetItem.X = g.PetPosition.X - (g.FacingRight ? 18 : -18);
                TargetItem.Y = g.PetPosition.Y + 32;
                TargetItem.Falling = false;
                TargetItem.InUse = true;
            }
            // The play sound marks a real toss: more than 100 px/s sideways or faster than 100
            // px/s upward.
            if (Math.Abs(tossVelocityX) > 100 || fallVelocity < -100)
                g.Sound("play");
            return;
        }
        // The pet stays asleep only if it was carried asleep, was never dragged too fast and is
        // released at no more than 250 px/s. Then the nearest still bed, cushion or house within
        // 45 px sideways (54 for a house) and 95 px of the pet's feet (Y + 32) takes it directly.
        bool sleeping = carriedAsleep && !sleepCarryTooFast && velocity.Length <= 250;
        var bed = sleeping
            ? g.Room.Items.Where(i => i.Kind is ItemKind.Bed or ItemKind.Cushion or ItemKind.House)
                .Where(i => !i.Falling && !i.Dragging &&
                            Math.Abs(i.X - g.PetPosition.X) < (i.Kind == ItemKind.House ? 54 : 45) &&
                            Math.Abs(i.Floor(g.Ground) - (g.PetPosition.Y + 32)) < 95)
                .OrderBy(i => Math.Abs(i.X - g.PetPosition.X)).FirstOrDefault()
            : null;
        carriedAsleep = false;
        if (bed is not null) { SettleInBed(g, bed, true); return; }
        // Without a bed, the pet falls and remembers to sleep once it lands.
        sleepAfterLanding = sleeping;
        exhaustedAfterLanding = false;
        Fall(g);
        // Fall zeroes both velocities, so the throw speed must be assigned after the call.
        tossVelocityX = Math.Clamp(velocity.X, -520, 520);
        fallVelocity = Math.Clamp(velocity.Y, -650, 650);
        if (Math.Abs(tossVelocityX) > 100 || fallVelocity < -100)
            g.Sound("play");
    }

    public void Fall(Game g)
    {
        // The start height is recorded only when a fall begins, so calling Fall again mid-fall
        // keeps the measured fall distance.
        if (Pose != PetPose.Fall)
        {
            fallStartY = g.PetPosition.Y;
            LastFallDistance = 0;
            if ((platform is not null || supportId != 0) && voice.NextDouble() < .5)
                g.SayReaction("weeee");
        }
        // A blanket being dragged by the pet is released with the current velocities before they
        // are zeroed below.
        if (TargetItem is { BeingDraggedByPet:true } blanket)
        {
            g.Room.ReleasePetBlanket(blanket, new Vector(tossVelocityX, fallVelocity));
            TargetItem = null;
        }
        platform = null;
        supportId = 0;
        stage = 0;
        fallVelocity = tossVelocityX = 0;
        restingBed = pendingWakeBlanket = null;
        pendingWakeBlanketDuration = 0;
        longBlanketCarry = false;
        g.Climbing = false;
        Set(PetPose.Fall);
    }

    public void Pet(Game g)
    {
        // Petting is ignored while the pet is held, falling, climbing, burrowing, spin dashing or
        // in a together activity. A toy that accepts a stop request also consumes the pat.
        if (Held || Falling || g.Climbing || Burrowing || SpinDashActive || TogetherActive) return;
        if (TargetItem != null && RequestToyStop(TargetItem)) return;

        if (Asleep)
        {
            // A pet sleeping in a house wakes and prepares to carry its blanket out. A pet
            // sleeping anywhere else stays asleep and still counts as petted, without a cuddle or
            // purr.
            if (restingBed?.Kind == ItemKind.House)
            {
                WakeEarly(g);
                PrepareWakeBlanketCarry(g);
                Set(PetPose.Wake);
                return;
            }
        }
        // A worn backpack is paused and marked as carried during care, as in the water-break
        // activity.
        if (BackpackLocked(g))
        {
            PauseBackpackForUserAction(g);
            if (pausedBackpack is not null)
            {
                backpackDuringCare = true;
                pausedBackpack.InUse = true;
            }
        }
        // Every accepted pat is counted toward the spin dash, including pats on a sleeping pet.
        bool spin = RegisterRapidPet(g);
        if (!Asleep)
        {
            if (TargetItem != null) TargetItem.InUse = false;
            TargetItem = null;
            Set(PetPose.Cuddle);
        }
        if (!Asleep) g.Sound("purr");
        // Care is recorded before a spin dash starts, so the triggering pat still counts as
        // petting.
        g.Room.Complete(CareAction.Petted, g);
        if (spin) BeginSpinDash(g);
    }

    private bool RegisterRapidPet(Game g)
    {
        // Keeps a sliding 20-second window of pat times. True on the 100th pat inside the window,
        // and only for a hedgehog.
        while (petClickTimes.Count > 0 &&
               g.Time - petClickTimes.Peek() > 20)
            petClickTimes.Dequeue();
        petClickTimes.Enqueue(g.Time);
        return Kind == CompanionKind.Hedgehog &&
            petClickTimes.Count >= 100;
    }

    private void BeginSpinDash(Game g)
    {
        // Clearing the queue means another spin dash needs a fresh 100 pats.
        petClickTimes.Clear();
        // The target is released unless it is a locked backpack, which stays on through the dash.
        if (!BackpackLocked(g) && TargetItem is not null)
        {
            TargetItem.InUse = false;
            TargetItem.BeingDraggedByPet = false;
            TargetItem = null;
        }
        restingBed = pendingWakeBlanket = wakeTargetItem = null;
        pendingWakeBlanketDuration = 0;
        carriedAsleep = sleepCarryTooFast = sleepAfterLanding = exhaustedAfterLanding = false;
        platform = null;
        supportId = 0;
        stage = 0;
        g.Climbing = false;
        Typing = false;
        followUntil = runUntil = ballChaseUntil = hyperUntil = 0;
        coffeeCrashPending = false;
        DreamText = ""; DreamNeedsCare = false; dreamUntil = 0;
        ThoughtItem = null; thoughtUntil = 0;
        Emote = PetEmote.None; emoteUntil = 0;
        spinDashStage = 1;
        spinDashStageStartedAt = g.Time;
        spinDashEndsAt = 0;
        spinDashVelocity = default;
        spinDashHadHorizontalBounce = spinDashHadWindowBounce = false;
        lastSpinDashBounceAt = lastSpinDashBallHitAt = 0;
        lastSpinDashBallId = "";
        // The achievement flag is taken before the unlock is stored, so the moment is recorded
        // only on the first dash.
        spinDashShowAchievement = !Memory.SpinDashUnlocked;
        Memory.SpinDashUnlocked = true;
        if (spinDashShowAchievement)
            Memory.AddMoment("Discovery", "Spin Dash",
                "You found Hazel's hidden hundred-pat burst and watched her ricochet across the desktop.",
                "⚡");
        Set(PetPose.SpinDash);
        TransitionTime = TransitionLength;
        g.SaySpinDash();
        g.Sound("chirp");
    }

    /// <summary>
    /// Stage 1 waits 1.15 s. Stage 2 launches at 900 px/s in the facing direction with a slight
    /// upward push and bounces for 4.2 s. Stage 3 lands and, after 1.35 s, collapses the pet
    /// asleep.
    /// </summary>
    private void SpinDashStep(Game g, double dt)
    {
        if (spinDashStage == 1)
        {
            if (g.Time - spinDashStageStartedAt < 1.15) return;
            spinDashStage = 2;
            spinDashStageStartedAt = g.Time;
            spinDashEndsAt = g.Time + 4.2;
            spinDashVelocity = new(g.FacingRight ? 900 : -900, -165);
            g.Sound("play");
        }
        if (spinDashStage == 2)
        {
            // Each frame is split into four substeps so every collision test covers a shorter
            // move; at dt 0.016 and 900 px/s each substep moves 3.6 px.
            int steps = 4;
            double subDt = dt / steps;
            for (int part = 0; part < steps; part++)
            {
                // The collision point sits 11 px below PetPosition, and the hit radius is 21 px. The same
                // offset is removed again when PetPosition is written back, so PetPosition and the collision
                // centre must stay in step.
                var old = new Point(g.PetPosition.X, g.PetPosition.Y + 11);
                var target = old + spinDashVelocity * subDt;
                // Gravity adds 620 px/s² up to 780 px/s downward. The horizontal drag of 0.996 per
                // sixtieth of a second is frame-rate independent through Pow; after one second
                // about 0.786 of the speed remains.
                spinDashVelocity.Y = Math.Min(780, spinDashVelocity.Y + 620 * subDt);
                spinDashVelocity.X *= Math.Pow(.996, subDt * 60);
                // The pet area is looked up at the starting point, not the target.
                var area = g.PetAreaAt(old);
                bool bouncedHorizontally = false;
                bool bouncedAgainstWindow = false;
                bool bounced = false;
                // The outer area reflects with rebound factors of 0.9 on the sides, 0.84 on the
                // top and 0.74 on the floor.
                if (target.X - 21 < area.Left)
                {
                    target.X = area.Left + 21;
                    spinDashVelocity.X = Math.Abs(spinDashVelocity.X) * .9;
                    bounced = bouncedHorizontally = true;
                }
                else if (target.X + 21 > area.Right)
                {
                    target.X = area.Right - 21;
                    spinDashVelocity.X = -Math.Abs(spinDashVelocity.X) * .9;
                    bounced = bouncedHorizontally = true;
                }
                if (target.Y - 21 < area.Top)
                {
                    target.Y = area.Top + 21;
                    spinDashVelocity.Y = Math.Abs(spinDashVelocity.Y) * .84;
                    bounced = true;
                }
                else if (target.Y + 21 > area.Bottom)
                {
                    target.Y = area.Bottom - 21;
                    spinDashVelocity.Y = -Math.Abs(spinDashVelocity.Y) * .74;
                    bounced = true;
                }
                // Window surfaces are continuous bounce planes, not only the visible
                // rounded ends of a window edge.
                foreach (var surface in g.Room.Platforms)
                {
                    var bounds = surface.Bounds;
                    bool vertical = target.Y + 21 > bounds.Top &&
                                    target.Y - 21 < bounds.Bottom;
                    if (vertical && spinDashVelocity.X > 0 &&
                        old.X + 21 <= bounds.Left &&
                        target.X + 21 >= bounds.Left)
                    {
                        target.X = bounds.Left - 21;
                        spinDashVelocity.X = -Math.Abs(spinDashVelocity.X) * .88;
                        bounced = bouncedHorizontally = bouncedAgainstWindow = true;
                    }
                    else if (vertical && spinDashVelocity.X < 0 &&
                        old.X - 21 >= bounds.Right &&
                        target.X - 21 <= bounds.Right)
                    {
                        target.X = bounds.Right + 21;
                        spinDashVelocity.X = Math.Abs(spinDashVelocity.X) * .88;
                        bounced = bouncedHorizontally = bouncedAgainstWindow = true;
                    }
                    bool horizontal = target.X + 21 > bounds.Left &&
                                      target.X - 21 < bounds.Right;
                    if (horizontal && spinDashVelocity.Y > 0 &&
                        old.Y + 21 <= bounds.Top &&
                        target.Y + 21 >= bounds.Top)
                    {
                        target.Y = bounds.Top - 21;
                        spinDashVelocity.Y = -Math.Abs(spinDashVelocity.Y) * .76;
                        bounced = bouncedAgainstWindow = true;
                    }
                    else if (horizontal && spinDashVelocity.Y < 0 &&
                             old.Y - 21 >= bounds.Bottom &&
                             target.Y - 21 <= bounds.Bottom)
                    {
                        target.Y = bounds.Bottom + 21;
                        spinDashVelocity.Y = Math.Abs(spinDashVelocity.Y) * .82;
                        bounced = bouncedAgainstWindow = true;
                    }
                }
                // A ball centre is 20 px above its floor and counts as hit within 43 px. The same
                // ball cannot be hit again within 0.28 s, which stops it from being struck on
                // every substep while it overlaps.
                foreach (var ball in g.Room.Items.Where(i => i.Kind == ItemKind.Ball &&
                             !i.Dragging && !i.InUse))
                {
                    double floor = ball.Floor(g.Ground);
                    var ballCenter = new Point(ball.X, floor - 20);
                    if ((target - ballCenter).Length <= 43 &&
                        (ball.Id != lastSpinDashBallId ||
                         g.Time - lastSpinDashBallHitAt >= .28))
                    {
                        // The direction follows the velocity sign, or the facing side when
                        // horizontal speed is under 1.
                        double direction = Math.Abs(spinDashVelocity.X) < 1
                            ? (g.FacingRight ? 1 : -1)
                            : Math.Sign(spinDashVelocity.X);
                        var launch = SpinDashBallLaunchVelocity(direction);
                        // The ball is moved 43 px ahead so it clears the hit radius, and each hit
                        // costs the pet 28% of its horizontal speed.
                        ball.X = target.X + direction * 43;
                        ball.Y = target.Y + 20;
                        ball.SupportId = 0;
                        ball.Falling = true;
                        ball.Dragging = false;
                        ball.VelocityX = launch.X;
                        ball.FallVelocity = launch.Y;
                        ball.BallDropHeight = Math.Max(ball.BallDropHeight, 650);
                        ball.BallImpactSpeed = 1450;
                        ball.BallImpactAngle = 55;
                        ball.LastBounceAt = g.Time;
                        lastSpinDashBallId = ball.Id;
                        lastSpinDashBallHitAt = g.Time;
                        spinDashVelocity.X *= .72;
                        g.Burst(new(target.X + direction * 21, target.Y), 12, 1);
                        g.Sound("bounce");
                    }
                }
                if (bounced)
                {
                    spinDashHadHorizontalBounce |= bouncedHorizontally;
                    spinDashHadWindowBounce |= bouncedAgainstWindow;
                    // The bounce sound is limited to once every 0.12 s, even when several bounces
                    // happen across substeps.
                    if (g.Time - lastSpinDashBounceAt > .12)
                    {
                        g.Sound("bounce");
                        lastSpinDashBounceAt = g.Time;
                    }
                }
                // The 11 px collision offset is removed here, and the facing side follows the
                // horizontal velocity.
                g.PetPosition = new(target.X, target.Y - 11);
                g.Ground = g.PetGroundAt(target);
                g.FacingRight = spinDashVelocity.X >= 0;
                StepDistance += Math.Abs(spinDashVelocity.X * subDt);
            }
            // Once time runs out, the pet lands on the nearest platform top at or below its
            // collision point within 21 px sideways. A zero Id is treated as no platform, leaving
            // the area bottom as the floor. The pet stands 32 px above the floor and is clamped
            // inside the area.
            if (g.Time < spinDashEndsAt) return;
            var final = g.PetAreaAt(g.PetPosition);
            double floorY = final.Bottom;
            var platform = g.Room.Platforms
                .Where(p => g.PetPosition.X >= p.Bounds.Left - 21 &&
                            g.PetPosition.X <= p.Bounds.Right + 21 &&
                            p.Bounds.Top >= g.PetPosition.Y + 11)
                .OrderBy(p => p.Bounds.Top).FirstOrDefault();
            if (platform.Id != 0) floorY = platform.Bounds.Top;
            g.PetPosition = new(Math.Clamp(g.PetPosition.X, final.Left + 21, final.Right - 21),
                floorY - 32);
            g.Ground = final.Bottom;
            spinDashVelocity = default;
            spinDashStage = 3;
            spinDashStageStartedAt = g.Time;
            if (spinDashShowAchievement) spinDashAchievementUntil = g.Time + 6;
            g.Sound("land");
            return;
        }
        // After the landing pause, energy drops to zero and the pet collapses asleep, using the
        // backpack form when the backpack is still locked.
        if (spinDashStage == 3 && g.Time - spinDashStageStartedAt >= 1.35)
        {
            spinDashStage = 0;
            spinDashVelocity = default;
            Memory.Energy = 0;
            if (BackpackLocked(g)) CollapseAsleepWithBackpack(g);
            else CollapseAsleep(g, true);
            PreviousPose = Pose;
            TransitionTime = TransitionLength;
        }
    }

    private void TogetherStep(Game g, double dt)
    {
        // Tidy activities walk to each queued item in turn. Items no longer in the room or no
        // longer able to be put away are pruned first, and the nearest remaining one becomes the
        // target when the current target is gone.
        if (togetherActivity is "Tiny desk reset" or "Tidy together")
        {
            togetherResetItems.RemoveAll(i =>
                !g.Room.Items.Contains(i) || !PetRoom.CanPutAway(i));
            if (togetherResetTarget is null || !togetherResetItems.Contains(togetherResetTarget))
                togetherResetTarget = togetherResetItems
                    .OrderBy(i => Math.Abs(i.X - g.PetPosition.X)).FirstOrDefault();
            var target = togetherResetTarget;
            if (target == null)
            {
                FinishTogether(g);
                g.Say("All tucked back into the cabinet for you.", 5);
                return;
            }
            // The activity waits while the user drags the target or it is falling, and resumes
            // once it settles.
            if (target.Dragging || target.Falling)
            {
                return;
            }
            double distance = target.X - g.PetPosition.X;
            if (Math.Abs(distance) > 15)
            {
                // The pet walks at up to 150 px/s and puts the item away once within 15 px. For
                // example, 100 px away at dt 0.016 gives a 2.4 px step.
                double step = Math.Clamp(distance, -150 * dt, 150 * dt);
                g.FacingRight = step >= 0;
                Set(PetPose.Walk);
                g.PetPosition += new Vector(step, 0);
                StepDistance += Math.Abs(step);
            }
            else
            {
                TargetItem = null;
                togetherResetItems.Remove(target);
                togetherResetTarget = null;
                // An empty trash bin is marked filled before it is put away.
                if (target.Kind == ItemKind.TrashBin && !target.Filled) target.Filled = true;
                if (g.Room.TryPutAway(target, g)) g.Sound("land");
            }
            return;
        }
        // Timed activities end only when their deadline passes.
        if (g.Time >= togetherUntil) FinishTogether(g);
    }

    /// <summary>Stops a manual activity without recording it.</summary>
    internal void StopTogether(Game g)
    {
        // Resets the same fields as FinishTogether, but also clears InUse on a pending tidy target
        // and starts the game's quiet minute. The room layout is not re-notified.
        if (!TogetherActive) return;
        if (togetherResetTarget is not null) togetherResetTarget.InUse = false;
        togetherActivity = "";
        togetherStartedAt = togetherUntil = 0;
        togetherBreaths = 0;
        togetherResetItems.Clear();
        togetherResetTarget = null;
        TargetItem = null;
        Set(PetPose.Sniff);
        g.BeginQuietMinute();
    }

    private void FinishTogether(Game g)
    {
        // The activity is recorded under today's diary date before its name is cleared, and the
        // layout notice covers items moved during tidying.
        Memory.RecordTogether(CareDiary.Today, togetherActivity);
        g.Room.LayoutChanged();
        togetherActivity = "";
        togetherStartedAt = togetherUntil = 0;
        togetherBreaths = 0;
        togetherResetItems.Clear();
        togetherResetTarget = null;
        TargetItem = null;
        Set(PetPose.Sniff);
    }
}
