/*
 * Drives the hedgehog's trips to room items and what it does when it gets there. User requests
 * (GoTo, HearJingle, ChaseBall) set TargetItem and a pose, and the per-frame ItemStep walks to an
 * approach point near the target, then hands off to eating, drinking, sleeping, wearing, toy and
 * plush-carry steps. A carried plush acts as a backpack: a user request sets it down through
 * pausedBackpack, and ResumePausedBackpack picks it back up afterwards, either straight away after
 * care or by walking back while its carry deadline lasts. FallStep moves the hedgehog while
 * airborne and catches it on ledges, beds, logs or houses. SyncSupport drops it when its platform
 * moves or vanishes. The item being left has InUse cleared before TargetItem changes, so it is not
 * left marked busy.
 */
using System;
using System.Linq;

namespace JaldeVik;

public sealed partial class HedgehogBrain {
    /// <summary>
    /// Refuses while held, asleep, burrowing, spin-dashing or in a together action. If the backpack
    /// is locked, the bag is set down first. For drinks, solid snacks and wearables, the paused bag
    /// is also marked in use and backpackDuringCare is set, so ResumePausedBackpack re-equips it
    /// directly once the care ends.
    /// </summary>
    public void GoTo(Game g, PetItem item) {
        if (Held || Asleep || Burrowing || SpinDashActive || TogetherActive) return;
        if (BackpackLocked(g)) {
            bool userRequestedCare = PetItem.IsDrink(item.Kind) || PetItem.IsSolidSnack(item.Kind) || RoyalWear.IsWearable(item.Kind);
            PauseBackpackForUserAction(g);
            if (userRequestedCare && pausedBackpack != null) {
                backpackDuringCare = true;
                pausedBackpack.InUse = true;
            }
        }
        // A pending lift request for a different item is dropped, because this request replaces
        // it.
        if (liftRequestedItem != null && !ReferenceEquals(liftRequestedItem, item)) liftRequestedItem = null;
        // The point checked is one pixel above the item's floor, where the hedgehog would stand.
        // If it is outside the allowed area, the current target is released and the item only
        // appears as a four-second thought.
        if (!g.IsPetPointAllowed(new(item.X, item.Floor(g.Ground) - 1))) {
            if (TargetItem != null) TargetItem.InUse = false;
            TargetItem = null;
            ThoughtItem = item.Kind;
            thoughtUntil = g.Time + 4;
            g.Say("That screen is outside my cozy roaming area.", 4);
            return;
        }
        // Active toy play, dressing for another item and any bed rest all end before the new
        // target is taken.
        if (ToyActive) CancelItem();
        if (dressingItem != null && !ReferenceEquals(dressingItem, item)) CancelDressing();
        restingBed = null;
        // Once the hedgehog has touched the log's silhouette, moving the mouse
        // elsewhere must not yank it away while it is crossing. Its saved destination
        // is the far side, so it cannot backtrack into the log.
        if (ReferenceEquals(TargetItem, item) && item.Kind == ItemKind.HideLog && crossingLog) return;
        // The item she leaves is released, as FinishItem does.
        if (TargetItem != null) TargetItem.InUse = false;
        TargetItem = item;
        crossingLog = false;
        // Cross-monitor travel is tried only when not falling, and if it takes the item GoTo stops
        // here. While falling, the pose is left alone so the fall completes first.
        if (!Falling && TravelToOtherMonitorItem(g, item)) return;
        // While exploring, an item that cannot be reached goes to ConsiderUnreachableItem instead
        // of starting a walk.
        if (Exploring && !ItemIsReachable(g, item)) {
            ConsiderUnreachableItem(g, item);
            return;
        }
        if (!Falling) Set(PetPose.Walk);
    }
    /// <summary>
    /// Both queue methods store the item only while their state is active; otherwise the call does
    /// nothing.
    /// </summary>
    internal void QueueAfterBurrow(PetItem item) {
        if (Burrowing) postBurrowItem = item;
    }
    internal void QueueAfterFountain(PetItem item) {
        if (fountainExiting) postFountainItem = item;
    }
    /// <summary>
    /// Ends dressing, any manual reaction and toy play, showing Sniff if a toy was active.
    /// </summary>
    public void CancelItem() {
        CancelDressing();
        CancelManualReaction();
        bool wasToy = ToyActive;
        ClearToy();
        if (wasToy) Set(PetPose.Sniff);
        // The early return keeps a backpack carry going. If the carry deadline has not passed and
        // a carry, fall or sleep with the bag is active, the plush stays the in-use target and the
        // flags below are not reset.
        if (TargetItem?.Kind == ItemKind.Plush && TargetItem.InUse
            && lastGameTime < plushCarryUntil
            && (Pose == PetPose.PlushCarry || movingWithBackpack || backpackFalling || sleepingWithBackpack)) return;
        // Otherwise the target is released and all log, fountain and blanket state is reset, along
        // with any item queued after the fountain.
        if (TargetItem != null) { TargetItem.InUse = false; TargetItem.BeingDraggedByPet = false; }
        TargetItem = null;
        hideLogOccluded = crossingLog = fountainExiting = longBlanketCarry = false;
        postFountainItem = null;
        // Only walking and item-interaction poses are replaced with Sniff; any other pose is left
        // as it is.
        if (Pose is PetPose.Eat or PetPose.StrawberryEat or PetPose.AppleEat or PetPose.FeederEat or PetPose.Drink or PetPose.Coffee or PetPose.Walk or PetPose.ClimbSlow or PetPose.ClimbFast or PetPose.Dig or PetPose.Wear or PetPose.RunFast or PetPose.RainSlicker or PetPose.RoyalCape or PetPose.RoyalCrown or PetPose.PlushCarry) Set(PetPose.Sniff);
    }
    /// <summary>
    /// Acts only when the current target is a plush. It saves the bag and its remaining carry
    /// deadline and clears the carry flags. The bag is then placed 42 px behind the hedgehog (to
    /// its left when facing right), clamped with a 35 px margin. TargetItem is cleared so the
    /// caller can set a new one.
    /// </summary>
    private void PauseBackpackForUserAction(Game g) {
        var bag = TargetItem;
        if (bag?.Kind != ItemKind.Plush) return;
        pausedBackpack = bag;
        pausedBackpackUntil = plushCarryUntil;
        movingWithBackpack = backpackFalling = sleepingWithBackpack = false;
        bag.InUse = false;
        bag.BeingDraggedByPet = false;
        bag.X = g.ClampPetX(g.PetPosition.X + (g.FacingRight ? -42 : 42), g.PetPosition.Y, 35);
        // PetPosition is the body centre; +32 is the foot line, so the bag rests on the hedgehog's floor.
        bag.Y = g.PetPosition.Y + 32;
        bag.Falling = false;
        bag.VelocityX = bag.FallVelocity = 0;
        TargetItem = null;
        // The room is told its layout changed because the bag now rests on the floor as a free
        // item.
        g.Room.LayoutChanged();
    }
    /// <summary>
    /// pausedBackpack is cleared at once, so a paused bag is resumed at most once.
    /// </summary>
    private bool ResumePausedBackpack(Game g) {
        var bag = pausedBackpack; pausedBackpack = null;
        if (backpackDuringCare) {
            backpackDuringCare = false;
            if (bag != null && g.Room.Items.Contains(bag)) {
                TargetItem = bag; bag.InUse = true;
                plushCarryUntil = pausedBackpackUntil;
                // In the care path the bag is re-equipped with its original deadline. If the bag
                // was removed from the room, the code falls through to the deadline check below.
                Set(PetPose.PlushCarry);
                // The care interaction already put it on well before the
                // backpack timer expires. Returning straight to carry preserves
                // the backpack while still showing that bowls, sips, and treats
                // belong to the hedgehog rather than to the bag.
                PoseTime = BackpackPutOnSeconds; PreviousPose = Pose; TransitionTime = TransitionLength;
                ChoosePlushDestination(g);
                return true;
            }
        }
        // The walk-back resume needs the deadline to still be in the future. For example, with
        // pausedBackpackUntil 30 and g.Time 31, this returns false and the bag stays on the floor.
        if (bag == null || g.Time >= pausedBackpackUntil || !g.Room.Items.Contains(bag)) return false;
        // resumingBackpack marks this walk as a return to the bag rather than a fresh visit.
        resumingBackpack = true;
        TargetItem = bag;
        Set(PetPose.Walk);
        return true;
    }
    /// <summary>
    /// Returns true when a bag was taken off. A bag held back during care is dropped 24 px behind
    /// the hedgehog. Otherwise the bag must be locked on and be the current target.
    /// </summary>
    internal bool RemoveBackpack(Game g) {
        CompleteManualReaction(g, ItemKind.Plush);
        if (backpackDuringCare && pausedBackpack is { } deferred) {
            backpackDuringCare = false; pausedBackpack = null;
            deferred.InUse = false; deferred.Falling = false;
            deferred.X = g.PetPosition.X + (g.FacingRight ? -24 : 24); deferred.Y = g.PetPosition.Y + 32;
            g.Room.LayoutChanged();
            return true;
        }
        if (!BackpackLocked(g) || TargetItem is not { } bag) return false;
        // Read before the flags are cleared, so a bag removed mid-fall or during sleep does not
        // interrupt that animation with Sniff.
        bool falling = backpackFalling || sleepingWithBackpack;
        movingWithBackpack = backpackFalling = sleepingWithBackpack = false;
        backpackFallLag = 0;
        bag.InUse = false;
        bag.BeingDraggedByPet = false;
        // Places the bag 24 px behind the hedgehog at foot level, the same placement as the
        // deferred case.
        bag.X = g.PetPosition.X - (g.FacingRight ? 24 : -24);
        bag.Y = g.PetPosition.Y + 32;
        bag.Falling = false;
        bag.VelocityX = bag.FallVelocity = 0;
        TargetItem = null;
        if (!falling) Set(PetPose.Sniff);
        g.Room.LayoutChanged();
        return true;
    }
    /// <summary>
    /// Calls the hedgehog to a jingle toy even from sleep. WakeEarly may make it grumpy if its
    /// energy is not yet restored.
    /// </summary>
    public void HearJingle(Game g, PetItem toy) {
        if (Held || Falling || Burrowing || SpinDashActive) return;
        if (BackpackLocked(g)) PauseBackpackForUserAction(g);
        if (!g.IsPetPointAllowed(new(toy.X, toy.Floor(g.Ground) - 1))) {
            g.Say("I hear it, but that screen is outside my cozy roaming area.", 4);
            return;
        }
        bool wasAsleep = Asleep;
        WakeEarly(g);
        // A blanket scheduled for after waking is cancelled, because the jingle takes over the
        // wake-up.
        pendingWakeBlanket = null; pendingWakeBlanketDuration = 0;
        if (TargetItem != null) TargetItem.InUse = false;
        if (wasAsleep) {
            // Sheet and pillow removal is a window animation, not a hedgehog move.
            // Keep the target off the bed/collider until that can finish cleanly.
            wakeTargetItem = toy;
            TargetItem = null;
        } else {
            TargetItem = toy;
        }
        // Following stops, the next follow is pushed 40 s out, the nap is rescheduled and idle
        // time resets.
        followUntil = 0; nextFollowAt = g.Time + 40; ScheduleNap(g); idle = 0;
        // Waking completes before the hedgehog actually crosses the screen.
        // Only awake responses switch to a walking pose immediately.
        if (wasAsleep) Set(PetPose.Wake); else if (!Exploring) Set(PetPose.Walk);
        // The hedgehog turns toward the toy even while only the wake animation plays.
        g.FacingRight = toy.X >= g.PetPosition.X;
        if (!wasAsleep) {
            Emote = PetEmote.Music;
            emoteUntil = g.Time + 3.5;
        }
        // Sleeping responses get only the wake animation.
        if (!wasAsleep) g.Say(Dialogue.Pick(voice, Dialogue.Jingle), 4);
    }
    /// <summary>
    /// Refuses when held, burrowing, asleep or out of energy, and silently ignores balls outside
    /// the roaming area.
    /// </summary>
    public void ChaseBall(Game g, PetItem ball, System.Windows.Vector throwVelocity) {
        if (Held || Burrowing || Asleep || Memory.Energy <= 0) return;
        if (BackpackLocked(g)) PauseBackpackForUserAction(g);
        if (!g.IsPetPointAllowed(new(ball.X, ball.Floor(g.Ground) - 1))) return;
        restingBed = pendingWakeBlanket = null;
        pendingWakeBlanketDuration = 0;
        if (TargetItem != null) TargetItem.InUse = false;
        TargetItem = ball;
        // The chase lasts a random run duration. runUntil is only ever extended by Math.Max here,
        // so a longer existing run is kept.
        double runDuration = RunSeconds(random.NextDouble());
        ballChaseUntil = g.Time + runDuration;
        runUntil = Math.Max(runUntil, ballChaseUntil);
        followUntil = 0; nextFollowAt = g.Time + 30; idle = 0;
        Emote = PetEmote.Play; emoteUntil = g.Time + 4.5;
        if (Asleep) Set(PetPose.Wake);
        else if (!Falling && !Exploring) Set(PetPose.Walk);
        // Facing follows the direction of the throw, not where the ball currently is.
        g.FacingRight = throwVelocity.X >= 0;
        // Only the hedgehog companion picks from the ball-chase lines; other kinds use one fixed
        // line.
        g.Say(Kind == CompanionKind.Hedgehog ? Dialogue.Pick(voice, Dialogue.BallChase) : "Ball chase!", 3.5);
        g.Sound("chirp");
    }
    /// <summary>
    /// Starts a hyper run for a random duration and marks a crash as pending. Digging and napping
    /// are pushed to at least 15 s after the boost ends.
    /// </summary>
    private void StartCoffeeBoost(Game g) {
        double duration = RunSeconds(random.NextDouble());
        hyperUntil = runUntil = g.Time + duration; coffeeCrashPending = true;
        nextDig = Math.Max(nextDig, hyperUntil + 15);
        nextNap = Math.Max(nextNap, hyperUntil + 15);
        Emote = PetEmote.Sparkles; emoteUntil = g.Time + 4;
        // Heads for the far half of the current area, 60 px from its edge. For example, with area
        // Left 0 and Width 1000 and the hedgehog at X 300, 300 < 500 gives targetX 940.
        var area = g.PetAreaAt(g.PetPosition); targetX = g.PetPosition.X < area.Left + area.Width / 2 ? area.Right - 60 : area.Left + 60;
        if (!Falling && !Exploring && Pose != PetPose.PlushCarry) Set(PetPose.Walk);
        g.Say(Dialogue.Pick(voice, Dialogue.CoffeeBoost), 5); g.Sound("chirp");
    }
    /// <summary>
    /// Acts only when asleep with energy below its sleep target: 100 in a bed, floorSleepTarget
    /// otherwise, with a 0.01 tolerance. The hedgehog then stays grumpy for 20 to 60 s and its
    /// dream is cleared.
    /// </summary>
    private void WakeEarly(Game g) {
        if (!Asleep) return;
        double target = restingBed != null ? 100 : floorSleepTarget;
        if (Memory.Energy >= target - 0.01) return;
        grumpyUntil = g.Time + 20 + random.NextDouble() * 40;
        DreamText = ""; DreamNeedsCare = false; dreamUntil = 0;
        Emote = PetEmote.Grumpy; emoteUntil = g.Time + 4;
        g.Say(Dialogue.Pick(voice, Dialogue.WakeEarly), 5);
    }
    /// <summary>
    /// Only a sleeping hedgehog and filled coffee trigger this. The coffee becomes the item to go
    /// to after the wake animation, and TargetItem stays empty until then.
    /// </summary>
    public void SmellCoffee(Game g, PetItem coffee) {
        if (!Asleep || !coffee.Filled) return;
        DreamText = ""; DreamNeedsCare = false; dreamUntil = 0;
        wakeTargetItem = coffee;
        TargetItem = null;
        g.FacingRight = coffee.X >= g.PetPosition.X;
        Set(PetPose.Wake);
        g.Say("That coffee smells strong enough to wake a tiny hedgehog.", 5);
        g.Sound("snuffle");
    }
    // House-sized rooms create a second vertical band around 100 px above the
    // screen floor. Plants and lamps belong at the normal floor band, whose
    // bottom is only 32 px below a hedgehog standing on the floor collider.
    internal static bool HasLedgeRoom(Game g, double x, double floor) {
        var area = g.PetAreaAt(new(x, floor));
        // Ledge settling must match the visible footprint. A fixed 78 px reserve
        // dropped the hedgehog when a 0.55× monitor was displayed at 0.7×, even
        // though the shelf was comfortably wide enough on screen.
        double scale = 0.7 * PixelAssets.UserScale;
        // For example, at UserScale 1, scale is 0.7, so the reserve is max(100, 62.6) = 100 and
        // halfWidth is max(45, 41.6) = 45. At UserScale 2 they become 117.2 and 75.2.
        double reserveHeight = Math.Max(100, 78 * scale + 8);
        double halfWidth = Math.Max(45, 48 * scale + 8);
        // All four must hold: the point is allowed, the reserve height fits below the area top,
        // and the footprint fits inside the area horizontally.
        return g.IsPetPointAllowed(new(x, floor)) && floor - reserveHeight >= area.Top
            && x - halfWidth >= area.Left && x + halfWidth <= area.Right;
    }
    /// <summary>
    /// Runs each frame while the hedgehog stands on a platform. A platform that is missing comes
    /// back as a default value with Id 0, and that triggers a fall.
    /// </summary>
    public void SyncSupport(Game g) {
        if (platform == null || supportId == 0) return;
        var current = g.Room.Platforms.FirstOrDefault(p => p.Id == supportId);
        if (current.Id == 0 || !HasLedgeRoom(g, g.PetPosition.X, current.Bounds.Top)) Fall(g);
        // Don't compare the platform's top with the hedgehog's foot Y each frame: this
        // slides every frame in lockstep with a window-follow platform (a window under
        // the dragged one) and forces a re-fall from sample jitter. Keep the support
        // unless it actually moves or the hedgehog leaves it.
        else if (Math.Abs(current.Bounds.Left - platform.Value.Left) > 0.5 || Math.Abs(current.Bounds.Top - platform.Value.Top) > 0.5) Fall(g);
        else {
            // The stored bounds are refreshed from the current ones, so size changes that leave
            // the top-left corner in place are accepted.
            platform = current.Bounds;
            // The hedgehog falls when it comes within 12 px of either end of the platform.
            if (g.PetPosition.X < current.Bounds.Left + 12 || g.PetPosition.X > current.Bounds.Right - 12) Fall(g);
            else {
            // The platform counts as touching the ground when its bottom is within 14 px of the
            // ground under its centre.
            platformTouchesGround = current.Bounds.Bottom >= g.PetGroundAt(new(current.Bounds.Left + current.Bounds.Width / 2,current.Bounds.Bottom)) - 14;
            // A support point outside the allowed area, or closer than 35 px to the area top, also
            // ends the support.
            if (!g.IsPetPointAllowed(g.PetPosition) || g.PetPosition.Y < g.PetAreaAt(g.PetPosition).Top + 35) Fall(g);
            }
        }
    }
    // A fall passes through the monitors between its start and landing bands.
    // Attachments are searched in every monitor rather than only the snapshot
    // area used to detect the walk off the ledge. That prevents a second ledge
    // or an item on a third displayed screen from being skipped mid-fall.
    private void FallStep(Game g, double dt) {
        // The foot line before this step; the ledge and bed searches look for surfaces crossed
        // between here and the new feet.
        double oldFeet = g.PetPosition.Y + 32;
        // Gravity adds 1000 px/s² and fall speed is capped at 900 px/s.
        fallVelocity = Math.Min(900, fallVelocity + 1000 * dt);
        double nextX = g.ClampPetX(g.PetPosition.X + tossVelocityX * dt, g.PetPosition.Y, 35);
        // When the clamp cut the move short, horizontal velocity reverses at 35% as a bounce off
        // the edge.
        if (Math.Abs(nextX - (g.PetPosition.X + tossVelocityX * dt)) > .01) tossVelocityX *= -.35;
        // A flung hedgehog should settle rather than sliding back and forth across
        // its new perch. Each 60 Hz frame scales ordinary screen friction.
        tossVelocityX *= Math.Pow(.985, dt * 60);
        // Recompute after friction. A fling aimed at a display edge otherwise
        // carries the hedgehog past its final clamp and can hide it offscreen
        // until nearby diagnostics force a broader placement reset.
        nextX = g.ClampPetX(nextX, g.PetPosition.Y, 35);
        g.Ground = g.PetGroundAt(new(nextX, g.PetPosition.Y));
        // newY is capped so the feet never pass the ground beneath nextX.
        double newY = Math.Min(g.Ground - 32, g.PetPosition.Y + fallVelocity * dt);
        // A ledge qualifies when its top lies between the old feet (with 2 px tolerance) and the
        // new feet, and the hedgehog is at least 12 px inside its ends. For example, with oldFeet
        // 400 and new feet 420, tops 398 and 410 qualify but 395 does not. The smallest top, the
        // first one crossed, wins.
        var ledge = g.Room.Platforms.Where(p =>
            HasLedgeRoom(g, nextX, p.Bounds.Top) &&
            nextX >= p.Bounds.Left + 12 && nextX <= p.Bounds.Right - 12 &&
            p.Bounds.Top >= oldFeet - 2 && p.Bounds.Top <= newY + 32).OrderBy(p => p.Bounds.Top).FirstOrDefault();
        // Beds, logs and houses use the same crossing window, within 48 px horizontally for a
        // house and 38 px otherwise. They are ignored during a backpack fall.
        var bed = backpackFalling ? null : g.Room.Items.Where(i => (i.Kind is ItemKind.Bed or ItemKind.HideLog or ItemKind.House) && HasLedgeRoom(g, i.X, i.Floor(g.Ground)) &&
            !i.Falling && !i.Dragging && Math.Abs(g.PetPosition.X - i.X) < (i.Kind == ItemKind.House ? 48 : 38) &&
            i.Floor(g.Ground) >= oldFeet - 2 && i.Floor(g.Ground) <= newY + 32).OrderBy(i => i.Floor(g.Ground)).FirstOrDefault();
        // A bed wins when there is no ledge, or when its floor is at or above the ledge top,
        // meaning it is reached first.
        if (bed != null && (ledge.Id == 0 || bed.Floor(g.Ground) <= ledge.Bounds.Top)) { SettleInBed(g, bed, sleepAfterLanding); return; }
        if (backpackFalling)
            backpackFallLag += (Math.Clamp(Math.Abs(fallVelocity) / 155, 0, 6) - backpackFallLag) * Math.Min(1, dt * 4);
        if (ledge.Id != 0) {
            // The feet snap onto the ledge top, and the ledge becomes the support that SyncSupport
            // checks.
            g.PetPosition = new(nextX, ledge.Bounds.Top - 32); platform = ledge.Bounds; supportId = ledge.Id;
            platformTouchesGround = ledge.Bounds.Bottom >= g.PetGroundAt(new(ledge.Bounds.Left + ledge.Bounds.Width / 2, ledge.Bounds.Bottom)) - 14; fallVelocity = tossVelocityX = 0;
            if (backpackFalling) { FinishBackpackFall(g); return; }
            if (sleepAfterLanding) { bool exhausted = exhaustedAfterLanding; sleepAfterLanding = exhaustedAfterLanding = false; CollapseAsleep(g, exhausted); return; }
            // With no lift request to resume, the hedgehog starts patrolling the ledge.
            if (!ResumeLiftRequest(g)) StartTopPatrol(g, ledge.Bounds);
        } else {
            g.PetPosition = new(nextX, newY);
            if (backpackFalling && TargetItem is { } airBag) {
                // The airborne bag trails 18 px behind and rides up by the current lag.
                airBag.X = g.PetPosition.X - (g.FacingRight ? 18 : -18);
                airBag.Y = g.PetPosition.Y + 32 - backpackFallLag;
                airBag.InUse = true; airBag.Falling = false;
            }
            if (newY >= g.Ground - 32) {
                // The landing distance is measured from fallStartY. The next dig is set 120 to 180
                // s ahead, since random.Next(61) yields 0 to 60.
                LastFallDistance = Math.Max(0, newY - fallStartY); fallVelocity = tossVelocityX = 0; Set(PetPose.Land); idle = 0; nextDig = g.Time + 120 + random.Next(61);
                if (backpackFalling) { FinishBackpackFall(g); return; }
                // Falls of more than 100 px cost 10 joy (floored at 0) and show the grumpy
                // reaction.
                if (LastFallDistance > 100) { Memory.Joy = Math.Max(0, Memory.Joy - 10); Emote = PetEmote.Grumpy; emoteUntil = g.Time + 4; g.SayReaction("ow"); }
                else g.Say(Dialogue.Pick(voice, Dialogue.Landing), 3);
                g.Sound("land"); if (sleepAfterLanding) { bool exhausted = exhaustedAfterLanding; sleepAfterLanding = exhaustedAfterLanding = false; CollapseAsleep(g, exhausted); return; }
                // The result is not needed here because a ground landing has no patrol fallback.
                ResumeLiftRequest(g);
            }
        }
    }
    /// <summary>
    /// Ends a fall with the bag: it is reattached at foot level 18 px behind, and the hedgehog goes
    /// straight into carrying and picks a plush destination.
    /// </summary>
    private void FinishBackpackFall(Game g) {
        sleepingWithBackpack = false; backpackFalling = false; backpackFallLag = 0; fallVelocity = tossVelocityX = 0;
        if (TargetItem is { } bag) { bag.InUse = true; bag.Falling = false; bag.X = g.PetPosition.X - (g.FacingRight ? 18 : -18); bag.Y = g.PetPosition.Y + 32; }
        Set(PetPose.PlushCarry); TransitionTime = TransitionLength; ChoosePlushDestination(g);
        idle = 0; nextDig = g.Time + 120 + random.Next(61); g.Sound("land");
    }
    // Wait until the support finishes settling; never leave the hedgehog
    // stranded merely because a fresh request was made during its landing.
    private bool ResumeLiftRequest(Game g) {
        var target = liftRequestedItem;
        if (target == null) return false;
        // The request and its thought are consumed before validation, so an item that has gone
        // away or is outside the area just drops the request.
        liftRequestedItem = null; ThoughtItem = null; thoughtUntil = 0;
        if (!g.Room.Items.Contains(target) || !g.IsPetPointAllowed(new(target.X, target.Floor(g.Ground) - 1))) return false;
        restingBed = null; TargetItem = target;
        // stage starts at 3 when standing on a support and at 0 otherwise. Exploring passes and
        // edge pauses reset for the new walk.
        stage = supportId != 0 ? 3 : 0; explorePasses = 0; edgePauseUntil = 0; Set(PetPose.Walk);
        // The delivered item's name is inserted in lower case into the chosen line.
        g.Say(string.Format(Dialogue.Pick(voice, Dialogue.LiftDelivered), PetItem.Name(target.Kind).ToLowerInvariant()), 4);
        return true;
    }
    // Items are window-anchored details, not places to get comfortable. Most
    // ordinary ones therefore have no sit/stand interaction at all; only beds
    // have a sleep target.
    private bool ItemStep(Game g, double dt) {
        // Returns false only when there is no target or the target was just cancelled. Any other
        // path handles this frame.
        var item = TargetItem;
        if (item == null) return false;
        if (!g.Room.Items.Contains(item)) { CancelItem(); return false; }
        // Ongoing sub-activities are checked before falling and reachability, so an exit, wear,
        // nibble or play already under way continues.
        if (item.Kind == ItemKind.Fountain && fountainExiting) return FountainExitStep(g, item);
        if (!g.IsPetPointAllowed(new(item.X, item.Floor(g.Ground) - 1))) { CancelItem(); return false; }
        if (RoyalWear.IsWearable(item.Kind) && item.InUse) return WearStep(g, item);
        if (item.Kind == ItemKind.Plant && Pose == PetPose.FernNibble) return FernNibbleStep(g, item);
        if (item.Kind == ItemKind.Ball && Pose == PetPose.BallPlay) return BallPlayStep(g, dt, item);
        if (item.Kind == ItemKind.Jingle && Pose == PetPose.BellPlay) return BellPlayStep(g, dt, item);
        if (item.Kind == ItemKind.Plush && Pose == PetPose.PlushCarry) return PlushCarryStep(g, dt, item);
        if (item.Kind == ItemKind.Ball && item.Falling) {
            // A ball neatly handed over the rail can arrive before the hedgehog's
            // running window has expired. Treat that overlap as a completed hop,
            // not as a cancel and eternal sniff.
            if (g.Time < ballChaseUntil) {
                g.FacingRight = item.X >= g.PetPosition.X;
                Set(PetPose.Sniff);
            } else {
                ballChaseUntil = 0;
                item.InUse = false; TargetItem = null;
                Set(PetPose.Sniff);
            }
            return true;
        }
        // If the hedgehog was using a falling item, or was drinking from it, the item is released
        // and the hedgehog falls too. Otherwise it waits for the item to settle.
        if (item.Falling) {
            if (item.InUse || Pose is PetPose.Drink or PetPose.Coffee or PetPose.FountainDrink) {
                item.InUse = false;
                Fall(g);
            }
            return true;
        }
        // Body may pass under the log's visual bounds, so staying here until
        // walking actually reaches the far point must not be mistaken for a
        // completed accessible interaction.
        if (item.Kind == ItemKind.HideLog && crossingLog) return HideLogStep(g, dt, item);
        if (!ItemIsReachable(g, item)) { ConsiderUnreachableItem(g, item); return true; }
        // The approach point sits on the side the hedgehog comes from. For example, with the
        // hedgehog at 100 and food at 300, entryDirection is -1 and targetX is 282. Bowls, feeders
        // and fountains are approached at their centre.
        double entryDirection = g.PetPosition.X <= item.X ? -1 : 1, targetX = item.Kind switch {
            ItemKind.FoodBowl or ItemKind.AutoFeeder or ItemKind.Fountain => item.X,
            ItemKind.HideLog => item.X + entryDirection * HideLogExitOffset * PixelAssets.UserScale,
            ItemKind.LeafPile or ItemKind.WalkingPad => g.ClampPetX(item.X + entryDirection * 64 * PixelAssets.UserScale, item.Floor(g.Ground) - 32, 35),
            _ when PetItem.IsFood(item.Kind) => item.X + entryDirection * 18,
            _ => item.X
        };
        // Logs and toys need a 2 px match; everything else accepts 18 px.
        double targetDistance = item.Kind == ItemKind.HideLog || NewToyArt.IsToy(item.Kind) ? 2 : 18;
        if (Math.Abs(g.PetPosition.X - targetX) > targetDistance) {
            // Walking speed is 65 px/s, multiplied during a run. The step is clamped so the
            // hedgehog never overshoots targetX.
            double speed = 65 * (g.Time < runUntil ? RunSpeedMultiplier : 1);
            Set(PetPose.Walk); double step = Math.Clamp(targetX - g.PetPosition.X, -speed * dt, speed * dt); g.FacingRight = step > 0; g.PetPosition += new System.Windows.Vector(step, 0); StepDistance += Math.Abs(step);
        } else if (item.Kind == ItemKind.House) {
            // Entering a house caps energy at 94 before settling in.
            Memory.Energy = Math.Min(Memory.Energy, 94);
            SettleInBed(g, item, false);
        } else if (item.Kind == ItemKind.Cushion) {
            // A tired hedgehog (energy below 40) sleeps on the cushion. Otherwise it sits facing
            // right, held 38 px above the floor.
            if (Memory.Energy < 40) { SettleInBed(g, item, false); return true; }
            if (Pose != PetPose.CushionSit) {
                item.InUse = true; g.FacingRight = true; Set(PetPose.CushionSit);
                Emote = PetEmote.Happy; emoteUntil = g.Time + 3; g.Say(Dialogue.Pick(voice, Dialogue.CushionVisit), 5); g.Sound("purr");
            }
            g.PetPosition = new(item.X, item.Floor(g.Ground) - 38);
            // After more than 4 s in the pose, it gains 5 joy and 8 hygiene, both capped at 100,
            // and leaves.
            if (PoseTime > 4) { item.InUse = false; Memory.Joy = Math.Clamp(Memory.Joy + 5, 0, 100); Memory.Hygiene = Math.Clamp(Memory.Hygiene + 8, 0, 100); TargetItem = null; Set(PetPose.Sniff); }
        } else if (RoyalWear.IsWearable(item.Kind)) return WearStep(g, item);
        else if (item.Kind == ItemKind.Plush) return PlushCarryStep(g, dt, item);
        else if (item.Kind == ItemKind.Bed) { SettleInBed(g, item, false); return true; }
        else if (item.Kind == ItemKind.Blanket)
            return GenericItemInteractionStep(g, item);
        else if (item.Kind == ItemKind.Plant)
            return FernNibbleStep(g, item);
        else if (item.Kind == ItemKind.HideLog) return HideLogStep(g, dt, item);
        else if (NewToyArt.IsToy(item.Kind)) return BeginNewToy(g, item);
        else if (PetItem.IsFood(item.Kind) || PetItem.IsDrink(item.Kind)) {
            // An unfilled item ends the visit. The line chosen depends on the item: empty bowl,
            // feeder waiting while servings remain, feeder empty, or empty drink.
            if (!item.Filled) { FinishItem(g); g.Say(Dialogue.Pick(voice, item.Kind == ItemKind.FoodBowl ? Dialogue.EmptyBowl : item.Kind == ItemKind.AutoFeeder ? item.Servings > 0 ? Dialogue.FeederWaiting : Dialogue.FeederEmpty : Dialogue.EmptyDrink), 4); return true; }
            bool drink = PetItem.IsDrink(item.Kind);
            PetPose eating = item.Kind switch { ItemKind.Coffee => PetPose.Coffee, ItemKind.Fountain => PetPose.FountainDrink, ItemKind.Strawberry => PetPose.StrawberryEat, ItemKind.Apple => PetPose.AppleEat, ItemKind.AutoFeeder => PetPose.FeederEat, _ => drink ? PetPose.Drink : PetPose.Eat };
            double eatX = item.Kind is ItemKind.FoodBowl or ItemKind.AutoFeeder or ItemKind.Fountain ? item.X : item.X + (g.FacingRight ? -18 : 18);
            if (Pose != eating) {
                // Sip length is random for coffee; otherwise 4 s for the fountain, 4.4 s for
                // fruit, 3.5 s for bowl or feeder, and 4 s for the rest.
                item.InUse = true; foodActionDuration = item.Kind == ItemKind.Coffee ? CoffeeSipSeconds(random.NextDouble())
                    : item.Kind == ItemKind.Fountain ? 4
                    : item.Kind is ItemKind.Apple or ItemKind.Strawberry ? 4.4
                    : item.Kind is ItemKind.FoodBowl or ItemKind.AutoFeeder ? 3.5 : 4;
                g.FacingRight = item.X >= g.PetPosition.X;
                // Recomputed after facing changes, because the 18 px offset depends on which way
                // the hedgehog faces.
                eatX = item.Kind is ItemKind.FoodBowl or ItemKind.AutoFeeder or ItemKind.Fountain ? item.X : item.X + (g.FacingRight ? -18 : 18);
                g.PetPosition = new(eatX, item.Floor(g.Ground) - 32);
                if (drink) g.Sound("sip"); else g.EatingSound(); Set(eating);
            } else g.PetPosition = new(eatX, item.Floor(g.Ground) - 32);
            if (PoseTime > foodActionDuration) {
                ItemKind finishedFood = item.Kind;
                // Records the feed along with whether the player asked for it; clearing the flag
                // afterwards makes that request count once.
                g.Room.Complete(CareAction.Fed, g, finishedFood, item.PlayerRequestedCare);
                item.PlayerRequestedCare = false;
                bool issuedCoffee = finishedFood == ItemKind.Coffee;
                // After solid food, the next snack search is 45 to 90 s away.
                if (!drink) nextSnackSeekAt = g.Time + 45 + random.Next(46);
                // The favourite check is made before discovery, so discovered picks the "found"
                // line the first time and "remembered" after that.
                bool favorite = Memory.IsFavorite(Kind, finishedFood);
                bool discovered = Memory.DiscoverFavorite(Kind, finishedFood);
                // The fountain stays filled and in use while the hedgehog steps out of it through
                // BeginFountainExit.
                if (finishedFood == ItemKind.Fountain) {
                    item.Filled = true;
                    BeginFountainExit(g, item);
                    g.Room.LayoutChanged();
                    if (favorite) {
                        Emote = PetEmote.Heart; emoteUntil = g.Time + 4.5;
                        g.Say(discovered ? string.Format(Dialogue.Pick(voice,Dialogue.FavoriteFound),PetItem.Name(finishedFood)) : Dialogue.Pick(voice,Dialogue.FavoriteRemembered),6);
                        g.Sound("chirp");
                    }
                    return true;
                }
                // Containers stay in the room. The feeder stays filled and counts a use, while
                // bowl, water and coffee become empty. Other food is removed.
                if (finishedFood is ItemKind.FoodBowl or ItemKind.Water or ItemKind.Coffee or ItemKind.AutoFeeder or ItemKind.Fountain) {
                    item.InUse = false;
                    if (finishedFood == ItemKind.AutoFeeder) {
                        item.Filled = true; item.FeederUses++;
                    } else {
                        item.Filled = finishedFood == ItemKind.Fountain;
                    }
                    FinishItem(g); g.Room.LayoutChanged();
                } else { g.Room.Remove(item, g); FinishItem(g); }
                if (issuedCoffee) StartCoffeeBoost(g);
                // The heart reaction is skipped for coffee, so the boost's emote and line are not
                // overwritten.
                if (favorite && !issuedCoffee) { Emote = PetEmote.Heart; emoteUntil = g.Time + 4.5; g.Say(discovered ? string.Format(Dialogue.Pick(voice,Dialogue.FavoriteFound),PetItem.Name(finishedFood)) : Dialogue.Pick(voice,Dialogue.FavoriteRemembered),6); g.Sound("chirp"); }
            }
        } else if (item.Kind == ItemKind.Ball) return BallPlayStep(g, dt, item);
        else if (item.Kind == ItemKind.Jingle) return BellPlayStep(g, dt, item);
        else return GenericItemInteractionStep(g, item);
        return true;
    }

    /// <summary>
    /// The exit target is 38 px opposite the facing direction, clamped with a 45 px margin.
    /// PoseTime resets so the exit is timed from now.
    /// </summary>
    private void BeginFountainExit(Game g, PetItem fountain) {
        fountainExiting = true;
        fountainExitStartedAt = g.Time;
        fountainExitStartX = g.PetPosition.X;
        double outward = g.FacingRight ? -1 : 1;
        fountainExitTargetX = g.ClampPetX(fountain.X + outward * 38, fountain.Floor(g.Ground) - 32, 45);
        PoseTime = 0;
        TransitionTime = TransitionLength;
        fountain.InUse = true;
    }

    private bool FountainExitStep(Game g, PetItem fountain) {
        // The exit lasts 1.25 s with smoothstep easing. For example, at t 0.25 eased is 0.156; at
        // t 0.5 it is 0.5 and the hop peaks at 3 px up.
        double t = Math.Clamp((g.Time - fountainExitStartedAt) / 1.25, 0, 1);
        double eased = t * t * (3 - 2 * t);
        double floor = fountain.Floor(g.Ground);
        double x = fountainExitStartX + (fountainExitTargetX - fountainExitStartX) * eased;
        double hop = Math.Sin(Math.PI * t) * 3;
        g.FacingRight = fountainExitTargetX >= fountainExitStartX;
        g.PetPosition = new(x, floor - 32 - hop);
        // At the end the hedgehog snaps onto the target. The fountain is released, the manual
        // reaction completes, and any paused backpack is resumed.
        if (t >= 1) {
            g.PetPosition = new(fountainExitTargetX, floor - 32);
            fountain.InUse = false; CompleteManualReaction(g, ItemKind.Fountain); TargetItem = null; fountainExiting = false; Set(PetPose.Sniff);
            ResumePausedBackpack(g);
            g.Room.LayoutChanged();
        }
        return true;
    }
}
