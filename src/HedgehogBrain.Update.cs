/*
 * Runs one behaviour tick for the companion pet. Update first advances every timer and tracks the
 * mouse, then walks a priority ladder in which the first case that applies acts and usually
 * returns: held, toys, exhaustion, falls and burrows, timed poses, sleep and waking, urgent needs,
 * item steps, scares, idle scenes, visits, and finally walking or wandering. The private helpers
 * below handle dreams, scares and the item searches. Each search calls GoTo and reports whether
 * the pet actually committed. Most cooldowns are absolute times compared against g.Time, so zero
 * or a past time means ready or inactive.
 */
using System;
using System.Linq;
using System.Windows;

namespace JaldeVik
{
    public sealed partial class HedgehogBrain
    {
        /// <summary>
        /// Expects dt as seconds since the last tick and mouse in the same coordinates as
        /// PetPosition. Everything up to the Held check runs on every tick, so timers keep moving
        /// while the pet is being dragged.
        /// </summary>
        public void Update(Game g, double dt, Point mouse)
        {
            lastGameTime = g.Time;
            SyncDressing();
            RoyalWear.Sync(g);
            // Keeps a paused backpack pinned beside the pet, 18 px behind it in the facing
            // direction and 32 px lower, which is ground level. The pairing is dropped once the
            // pack leaves the room or the player starts dragging it.
            if (backpackDuringCare && pausedBackpack is { } pausedPack)
            {
                if (!g.Room.Items.Contains(pausedPack) || pausedPack.Dragging) { backpackDuringCare = false; pausedBackpack = null; }
                else { pausedPack.X = g.PetPosition.X + (g.FacingRight ? -18 : 18); pausedPack.Y = g.PetPosition.Y + 32; pausedPack.InUse = true; pausedPack.Falling = false; }
            }
            Memory.EnsureNeeds();
            // A toy reference can outlive the toy session, so it is cleared as soon as ToyActive
            // goes false.
            if (activeToy != null && !ToyActive) ClearToy();
            // If the requested item is gone, its thought is cleared only when it was shown with no
            // expiry (thoughtUntil at double.MaxValue). Timed thoughts expire normally below.
            if (liftRequestedItem != null && !g.Room.Items.Contains(liftRequestedItem))
            {
                liftRequestedItem = null;
                if (thoughtUntil == double.MaxValue) { ThoughtItem = null; thoughtUntil = 0; }
            }
            // A negative requestedNapRemaining means no requested nap. While asleep it counts down
            // and floors at 0, which the Sleep branch treats as time to wake. While awake it
            // survives only if the pet is heading to a Bed, House or Cushion.
            if (requestedNapRemaining >= 0 && Asleep) requestedNapRemaining = Math.Max(0, requestedNapRemaining - dt);
            else if (requestedNapRemaining >= 0 && TargetItem?.Kind is not (ItemKind.Bed or ItemKind.House or ItemKind.Cushion)) requestedNapRemaining = -1;
            PoseTime += dt;
            // TransitionTime is capped at TransitionLength, so a finished transition reads as
            // exactly complete.
            TransitionTime = Math.Min(TransitionLength, TransitionTime + dt);
            HoleLife = Math.Max(0, HoleLife - dt);
            ExitHoleLife = Math.Max(0, ExitHoleLife - dt);
            // These expiry checks use zero as "inactive".
            if (Emote != PetEmote.None && g.Time >= emoteUntil) Emote = PetEmote.None;
            if (ThoughtItem.HasValue && g.Time >= thoughtUntil) ThoughtItem = null;
            if (grumpyUntil > 0 && g.Time >= grumpyUntil) grumpyUntil = 0;
            if (runUntil > 0 && g.Time >= runUntil) runUntil = 0;
            // hyperUntil is kept while a coffee crash is pending, because the crash branch below
            // waits for g.Time to pass it.
            if (hyperUntil > 0 && g.Time >= hyperUntil && !coffeeCrashPending) hyperUntil = 0;
            // A pet resting on a bed rides along with it. If the bed moves from X 200 to 230, the
            // pet shifts by +30. A removed or falling bed drops the pet instead.
            if (restingBed != null)
            {
                if (!g.Room.Items.Contains(restingBed) || restingBed.Falling) Fall(g);
                else
                {
                    var point = new Point(restingBed.X, restingBed.Floor(g.Ground));
                    g.PetPosition += point - bedPosition;
                    bedPosition = point;
                }
            }
            // mouseSpeed is in pixels per second and is 0 when dt is 0, which avoids a division by
            // zero. Jitter of 2 px or less does not count as movement. A real move keeps
            // mouseRecent alive for 2.5 seconds.
            double mouseSpeed = dt > 0 ? (mouse - lastMouse).Length / dt : 0;
            bool moved = (mouse - lastMouse).Length > 2;
            lastMouse = mouse;
            if (moved) mouseRecent = 2.5; else mouseRecent = Math.Max(0, mouseRecent - dt);
            idle = moved || Typing ? 0 : idle + dt;
            // Captured before g.Climbing is reset, so the exhaustion branch can still tell that
            // the pet was mid-climb this tick.
            bool wasClimbing = g.Climbing || Pose == PetPose.Climb || (Exploring && stage == 2);
            g.Climbing = false;
            if (Held) return;
            if (ToyActive && NewToyStep(g, dt)) return;
            if (SpinDashActive) { SpinDashStep(g, dt); return; }
            if (TogetherActive && !Burrowing && !Falling) { TogetherStep(g, dt); return; }
            if (fountainExiting)
            {
                if (TargetItem is { } fountainItem && g.Room.Items.Contains(fountainItem)) { FountainExitStep(g, fountainItem); return; }
                CancelItem();
                return;
            }
            // At zero energy the pet never sleeps in mid-air. Climbing, falling or burrowing pets
            // are first brought down with sleep flagged for landing, and only a grounded pet
            // collapses directly.
            if (Memory.Energy <= 0 && !Asleep)
            {
                if (Pose == PetPose.PlushCarry && TargetItem?.Kind == ItemKind.Plush && TargetItem.InUse) { CollapseAsleepWithBackpack(g); return; }
                if (backpackFalling) { FallStep(g, dt); return; }
                if (wasClimbing) { sleepAfterLanding = exhaustedAfterLanding = true; Fall(g); return; }
                if (Falling) { sleepAfterLanding = exhaustedAfterLanding = true; FallStep(g, dt); return; }
                if (Burrowing) { sleepAfterLanding = exhaustedAfterLanding = true; BurrowStep(g); return; }
                CollapseAsleep(g, true);
                return;
            }
            // The crash waits until hyper time is over and the pet is grounded. It then releases
            // any held item, caps energy at 45 and starts a nap with a sleepy emote.
            if (coffeeCrashPending && g.Time >= hyperUntil && !Falling && !Burrowing && !Exploring)
            {
                coffeeCrashPending = false; hyperUntil = 0; if (TargetItem != null) TargetItem.InUse = false; TargetItem = null;
                Memory.Energy = Math.Min(Memory.Energy, 45);
                Nap(g, false, false); Emote = PetEmote.Sleepy; emoteUntil = g.Time + 4;
                g.Say(Dialogue.Pick(voice, Dialogue.CoffeeCrash), 6, false);
                return;
            }
            if (Burrowing) { BurrowStep(g); return; }
            if (Falling) { FallStep(g, dt); return; }
            // While the post-burrow delay runs, nothing else in the ladder is allowed to act.
            if (postBurrowInteractionAt > g.Time) return;
            if (postBurrowItem != null)
            {
                // The queued item is taken and cleared before use, so it is used at most once even
                // if it has left the room.
                var nextItem = postBurrowItem; postBurrowItem = null; postBurrowInteractionAt = 0;
                if (g.Room.Items.Contains(nextItem)) g.Room.Use(nextItem, g);
                return;
            }
            if (postFountainItem != null)
            {
                var nextItem = postFountainItem; postFountainItem = null;
                if (g.Room.Items.Contains(nextItem)) g.Room.Use(nextItem, g);
                return;
            }
            if (Pose == PetPose.Sniff && TargetItem is null && pausedBackpack != null && ResumePausedBackpack(g)) return;
            // Timed scenes end by switching to Sniff. Rest, Cuddle, Potty and Curl always return.
            // Groom, Yawn, Stretch and Land fall through once finished, so the rest of the ladder
            // still runs on that same tick.
            if (Pose == PetPose.Rest)
            {
                if (Typing) { Set(PetPose.Type); return; }
                if (PoseTime >= restDuration) Set(PetPose.Sniff);
                return;
            }
            if (Pose == PetPose.Cuddle) { if (PoseTime > 2) Set(PetPose.Sniff); return; }
            if (Pose is PetPose.Groom or PetPose.Yawn or PetPose.Stretch)
            {
                // Groom lasts 3.2 seconds. Yawn and Stretch last 2.7.
                if (PoseTime > (Pose == PetPose.Groom ? 3.2 : 2.7)) Set(PetPose.Sniff);
                else return;
            }
            if (Pose == PetPose.Land) { if (PoseTime > 0.32) Set(PetPose.Sniff); else return; }
            if (Pose == PetPose.Potty)
            {
                // The mess is deposited once, 1.4 seconds into the pose, and the wet flag is reset
                // so it cannot carry over to the next potty.
                if (PoseTime > 1.4) { g.Room.DepositMess(g, wetPotty); wetPotty = false; Set(PetPose.Sniff); }
                return;
            }
            if (Pose == PetPose.Curl) { if (PoseTime > 1.1) Set(PetPose.Sleep); return; }
            if (Pose == PetPose.Sleep)
            {
                // A sleeping backpack carry is released once plushCarryUntil has passed.
                if (sleepingWithBackpack && g.Time >= plushCarryUntil) ReleaseSleepingBackpack(g);
                UpdateDream(g);
                // A bed rests the pet fully to 100. Floor sleep stops at floorSleepTarget instead.
                double restedTarget = restingBed != null ? 100 : floorSleepTarget;
                // The && binds tighter than the ||. The pet wakes when a requested nap reaches
                // exactly 0, or, with no request, once energy is within .001 of the target; for
                // example, a target of 50 wakes at 49.9995. Energy is then capped to the target.
                if (requestedNapRemaining == 0 || requestedNapRemaining < 0 && Memory.Energy >= restedTarget - .001)
                {
                    requestedNapRemaining = -1;
                    Memory.Energy = Math.Min(Memory.Energy, restedTarget); DreamText = "";
                    DreamNeedsCare = false; dreamUntil = 0;
                    PrepareWakeBlanketCarry(g);
                    Set(PetPose.Wake);
                    // Floor sleepers wake grumpy for 20 to 60 seconds. Their line depends on
                    // whether the target was 50 or less.
                    if (restingBed == null)
                    {
                        grumpyUntil = g.Time + 20 + random.NextDouble() * 40;
                        Emote = PetEmote.Grumpy; emoteUntil = g.Time + 4;
                        g.Say(Dialogue.Pick(voice, restedTarget <= 50 ? Dialogue.HalfRested : Dialogue.FloorRested), 5, false);
                    }
                    else g.Say(Dialogue.Pick(voice, Dialogue.BedRested), 4, false);
                }
                return;
            }
            if (Pose == PetPose.Wake)
            {
                if (StepHouseExit(g)) return;
                // After 1.6 seconds of waking, the pet either stays put and reschedules a nap, or
                // resumes its backpack carry, a remembered target, a blanket drag, or plain
                // sniffing, in that order.
                if (PoseTime > 1.6)
                {
                    if (!LeaveRestingSpot(g)) { idle = 0; ScheduleNap(g); return; }
                    if (sleepingWithBackpack)
                    {
                        // The carry resumes only while plushCarryUntil is still ahead and the pack
                        // is still in use. Otherwise the pack is released.
                        if (g.Time < plushCarryUntil && TargetItem is { } sleepingPack && sleepingPack.InUse)
                        {
                            sleepingWithBackpack = false;
                            Set(PetPose.PlushCarry);
                            TransitionTime = TransitionLength;
                            ChoosePlushDestination(g);
                        }
                        else ReleaseSleepingBackpack(g);
                    }
                    else if (wakeTargetItem != null && g.Room.Items.Contains(wakeTargetItem))
                    {
                        var target = wakeTargetItem; wakeTargetItem = null;
                        GoTo(g, target);
                    }
                    else if (pendingWakeBlanket != null && g.Room.Items.Contains(pendingWakeBlanket)) BeginBlanketDrag(g, pendingWakeBlanket, true, pendingWakeBlanketDuration);
                    else Set(PetPose.Sniff);
                    idle = 0; ScheduleNap(g);
                }
                return;
            }
            // A need thought appears only when the pet has no target, is not exploring, and is not
            // shown while the user types.
            if (g.Time >= nextNeedThoughtAt && g.MeaningBubbleAvailable && !Exploring && TargetItem == null && !Typing) { ShowStrongestNeedThought(g); return; }
            // Below 25 energy, an awake pet that is not already headed for a rest item drops its
            // current item and goes to sleep.
            if (Memory.Energy < 25 && Pose != PetPose.PlushCarry && restingBed is null && TargetItem?.Kind is not (ItemKind.Bed or ItemKind.House or ItemKind.Cushion))
            {
                var bed = ChooseSleepSpot(g);
                if (bed != null) { CancelItem(); GoTo(g, bed); return; }
            }
            // Survival outranks whimsy: the hedgehog abandons a floor play session when thirst is
            // dangerous.
            if ((TargetItem == null || Pose == PetPose.PlushCarry) && Memory.Thirst < 30 && TrySeekDrink(g)) return;
            // Snacks are survival, not optional entertainment: a hungry pet can abandon floor play
            // and walk to its food instead.
            if ((TargetItem == null || Pose == PetPose.PlushCarry) && Memory.Hunger < 30 && TrySeekSnack(g)) return;
            if (Exploring && TargetItem == null) { Explore(g, dt); return; }
            if (ItemStep(g, dt)) return;
            if (TryMonitorVisit(g) || TryAutonomousWindowVisit(g)) return;
            if (Kind == CompanionKind.Owl && g.Time >= nextWord) { TeachWord(g); return; }
            if (Kind == CompanionKind.Treefrog && HuntFly(g, dt)) return;
            if ((Kind is CompanionKind.Kitty or CompanionKind.Dinosaur) && CursorPlay(g, dt, mouse, mouseSpeed)) return;
            // The scare check runs on every tick once due. BeginScared itself postpones the scare
            // if the pet is busy.
            if (g.Time >= nextScaredAt) BeginScared(g);
            if (scaredUntil > g.Time)
            {
                // While scared, the pet follows the cursor horizontally at up to 55 px/s, about
                // 5.5 px at dt 0.1, until it is within 75 px. It then shows a heart and the scare
                // ends early.
                double delta = mouse.X - g.PetPosition.X;
                if (Math.Abs(delta) > 75)
                {
                    double step = Math.Clamp(delta, -55.0 * dt, 55.0 * dt);
                    g.FacingRight = step > 0;
                    Set(PetPose.Follow);
                    g.PetPosition += new Vector(step, 0);
                    StepDistance += Math.Abs(step);
                    return;
                }
                Emote = PetEmote.Heart; emoteUntil = g.Time + 3; scaredUntil = 0;
                g.Say(Dialogue.Pick(voice, Dialogue.ScaredClose), 5, false);
            }
            if (Typing) { Set(PetPose.Type); Compliment(g); return; }
            if (Pose == PetPose.Type) Set(PetPose.Sniff);
            if (RoyalWear.TryRemark(g)) return;
            if (!Memory.GraceActive && Kind == CompanionKind.Hedgehog && Memory.ActiveSeconds >= Memory.NextHazelismAt && !g.Conversation.Waiting(Memory)) { ShareHazelism(g); return; }
            // An idle scene returns only if it started a lingering pose. Otherwise the tick
            // carries on to the lower rungs.
            if (g.Time >= nextIdlePerformance) { PerformIdle(g); if (Pose is PetPose.Groom or PetPose.Yawn or PetPose.Stretch or PetPose.Rest) return; }
            if (g.Time >= nextDig && (Kind == CompanionKind.Hedgehog || Kind == CompanionKind.Owl || Kind == CompanionKind.Otter)) { Dig(g); return; }
            // The ambient snuffle repeats every 38 to 92 seconds, since random.Next(55) yields 0
            // through 54.
            if (g.Time >= nextAmbientSound) { g.Sound("snuffle"); nextAmbientSound = g.Time + 38 + random.Next(55); }
            Compliment(g);
            if (mouseRecent > 0 && (mouse - g.PetPosition).Length < 180)
            {
                // Any break in closeness resets the accumulator, so the 10 seconds must be
                // continuous.
                nearJoyTick += dt;
                // Staying within 180 px of a recently moved cursor adds 1 joy every 10
                // seconds, capped at 100. The leftover time is kept rather than discarded.
                if (nearJoyTick >= 10) { Memory.Joy = Math.Min(100, Memory.Joy + 1); nearJoyTick -= 10; }
            }
            else nearJoyTick = 0;
            // The new toy outranks a default hide log, which in turn outranks comfort and routine objects.
            if (g.Time >= nextNewToyVisit && TryNewToyVisit(g)) return;
            if (g.Time >= nextHideLogVisit && TryHideLogInteraction(g)) return;
            if (!Memory.GraceActive && g.Time >= nextComfortVisit && TryComfortInteraction(g)) return;
            if (TryPassingInteraction(g)) return;
            // PetPosition.Y sits 32 px above the ground. Off a platform, a gap of more than 6 px means
            // the pet is no longer standing on anything.
            if (!platform.HasValue && Math.Abs(g.PetPosition.Y - (g.PetGroundAt(g.PetPosition) - 32)) > 6)
            {
                // Interruptions cannot teleport a pet across a gap. Jump to its nearest supporting level,
                // then choose the next exact ledge when the fall lands.
                Fall(g); return;
            }
            // Each follow session lasts 5 seconds. The next one may start 35 to 59 seconds after
            // that session ends.
            if (FollowMouse && mouseRecent > 0 && g.Time >= nextFollowAt)
            {
                followUntil = g.Time + 5;
                nextFollowAt = followUntil + 35 + random.Next(25);
            }
            bool followingMouse = FollowMouse && mouseRecent > 0 && g.Time < followUntil;
            var wander = g.PetAreaAt(g.PetPosition);
            double goal;
            if (followingMouse)
            {
                var delta = mouse.X - g.PetPosition.X;
                // The goal stops 135 px short of the cursor on the pet's side. With the pet at 100
                // and the mouse at 400, the delta is 300 and the goal is 265. Within 135 px, the
                // pet stays where it is.
                goal = Math.Abs(delta) > 135 ? mouse.X - Math.Sign(delta) * 135 : g.PetPosition.X;
            }
            else
            {
                // A wander point left from another area is replaced as well as a reached one.
                if (Math.Abs(targetX - g.PetPosition.X) < 3 || targetX < wander.Left || targetX > wander.Right)
                {
                    // After reaching its point, the pet sniffs and waits until it has held its
                    // pose for 3 seconds before choosing a new point.
                    if (Pose != PetPose.Sniff) Set(PetPose.Sniff);
                    // Animation poses are terminal-time scenes, not permanent room states.
                    // After the scene ends, resume the walk instead of leaving the pet
                    // frozen in Sniff until the mouse moves enough to start following.
                    if (PoseTime < 3) return;
                    // New points keep 60 px from each edge. The random span is floored at 1 px, so
                    // a narrow area still yields a point.
                    targetX = wander.Left + 60 + random.NextDouble() * Math.Max(1, wander.Width - 120);
                }
                goal = targetX;
            }
            // The goal stays 55 px inside the area, so the pet never walks into a wall edge. An
            // area narrower than 110 px holds the goal at its middle.
            double wanderMid = (wander.Left + wander.Right) / 2;
            goal = Math.Clamp(goal, Math.Min(wander.Left + 55, wanderMid), Math.Max(wander.Right - 55, wanderMid));
            // Speeds are in pixels per second, and any kind not listed walks at 42.
            double baseSpeed = Kind switch { CompanionKind.Otter => 64.0, CompanionKind.Treefrog => 76.0, CompanionKind.Dinosaur => 55.0, _ => 42.0 };
            double speed = baseSpeed * (g.Time < runUntil ? RunSpeedMultiplier : 1);
            // The step is limited to speed times dt. At 42 px/s and dt 0.05, for example, it moves
            // at most 2.1 px per tick.
            double walkStep = Math.Clamp(goal - g.PetPosition.X, -dt * speed, dt * speed);
            // Steps of .01 px or less count as standing still, which avoids flipping the facing
            // direction or the walk pose on rounding noise.
            if (Math.Abs(walkStep) > .01) { Set(Kind == CompanionKind.Treefrog ? PetPose.Climb : followingMouse ? PetPose.Follow : PetPose.Walk); g.FacingRight = walkStep > 0; } else Set(PetPose.Sniff);
            // Footsteps sound every .42 seconds, or every .32 while running.
            if (Math.Abs(walkStep) > .01 && g.Time >= nextStepSound) { g.Sound("step"); nextStepSound = g.Time + (g.Time < runUntil ? .32 : .42); }
            double nextX = g.PetPosition.X + walkStep;
            // The ground is re-sampled at the clamped X. In WPF coordinates a larger Y is lower,
            // so a drop of more than 4 px means the pet stepped off an edge and falls instead of
            // snapping down.
            double oldGround = g.Ground; nextX = g.ClampPetX(nextX, g.PetPosition.Y, 35);
            g.Ground = g.PetGroundAt(new Point(nextX, g.PetPosition.Y));
            if (g.Ground > oldGround + 4) { g.PetPosition = new Point(nextX, g.PetPosition.Y); Fall(g); return; }
            // The treefrog bobs up to 24 px while it moves, following the absolute sine of time at
            // 7 rad/s. Other kinds stand exactly 32 px above the ground.
            g.PetPosition = new Point(nextX, g.Ground - 32 - (Kind == CompanionKind.Treefrog && Math.Abs(walkStep) > .01 ? Math.Abs(Math.Sin(g.Time * 7)) * 24 : 0));
            StepDistance += Math.Abs(walkStep);
        }
        /// <summary>
        /// A dream shows for 4 to 8 seconds. After it ends, the next one waits 180 to 240 seconds.
        /// DreamNeedsCare is set when the stat that matches the strongest need is below 50, and
        /// hunger is the fallback for any other kind.
        /// </summary>
        private void UpdateDream(Game g)
        {
            if (dreamUntil > 0 && g.Time >= dreamUntil) { DreamText = ""; DreamNeedsCare = false; dreamUntil = 0; nextDreamAt = g.Time + 180 + random.NextDouble() * 60; }
            if (g.Time < nextDreamAt || dreamUntil > 0) return;
            var need = StrongestNeedItem(g);
            DreamText = NeedDreamKey(need);
            DreamNeedsCare = need switch
            {
                ItemKind.Bed or ItemKind.Cushion or ItemKind.House => Memory.Energy < 50,
                ItemKind.Water or ItemKind.Coffee or ItemKind.Fountain => Memory.Thirst < 50,
                ItemKind.Ball or ItemKind.Jingle or ItemKind.Plush => Memory.Joy < 50,
                _ => Memory.Hunger < 50
            };
            dreamUntil = g.Time + 4 + random.NextDouble() * 4;
        }
        /// <summary>
        /// A scare lasts 45 seconds and clears the current target. The next one is set 3300 to 3900
        /// seconds away. A busy pet simply retries in 60 seconds.
        /// </summary>
        private void BeginScared(Game g)
        {
            // A sleeping or dragged brain must not remain Sleep/Held with a fresh 45-second scare
            // timer. That produced a repeated dialogue loop while the pet stayed asleep.
            if (Asleep || Held || Falling || Burrowing || Exploring)
            {
                nextScaredAt = g.Time + 60;
                return;
            }
            scaredUntil = g.Time + 45; nextScaredAt = g.Time + 3300 + random.Next(601);
            TargetItem = null; Emote = PetEmote.Curious; emoteUntil = g.Time + 4;
            g.Say(Dialogue.Pick(voice, Dialogue.ScaredStart), 5, false);
        }
        /// <summary>
        /// Picks the closest free passing item within 62 px horizontally whose floor is within 15
        /// px of the pet's feet. It returns true only when it acted.
        /// </summary>
        private bool TryPassingInteraction(Game g)
        {
            var item = g.Room.Items.Where(i => !i.Dragging && !i.Falling && !i.InUse && IsPassingInteractionKind(i.Kind))
                .Where(i => Math.Abs(i.X - g.PetPosition.X) < 62 && Math.Abs(i.Floor(g.Ground) - (g.PetPosition.Y + 32)) < 15)
                .OrderBy(i => Math.Abs(i.X - g.PetPosition.X)).FirstOrDefault();
            if (item == null)
            {
                // The remembered item is forgotten only once every room item is more than 100 px
                // away, so walking past a cluster does not re-roll each item.
                if (g.Room.Items.All(i => Math.Abs(i.X - g.PetPosition.X) > 100)) lastPassedItem = ""; return false;
            }
            // Each item is rolled once per pass. A 1-in-4 chance then decides whether the pet
            // stops at it.
            if (lastPassedItem == item.Id) return false;
            lastPassedItem = item.Id;
            if (random.Next(4) != 0) return false;
            if (item.Kind == ItemKind.Blanket && g.Time < nextBlanketPlay) return false;
            if (item.Kind == ItemKind.Plant)
            {
                // Lower Hunger means hungrier, so below 70 the pet goes to eat a plant of variant
                // under 11 one time in three. Otherwise it only sniffs and remarks, which still
                // counts as acting.
                if (Memory.Hunger < 70 && item.Variant < 11 && random.Next(3) == 0) { item.PlayerRequestedCare = false; GoTo(g, item); return true; }
                Emote = PetEmote.Leaf; emoteUntil = g.Time + 3; Set(PetPose.Sniff);
                g.Say(Dialogue.Pick(voice, Dialogue.PlantVisit), 4, false); return true;
            }
            // Empty bowls are ignored, and so are full ones when the pet is well fed (Hunger above
            // 75) or well watered (Thirst above 70).
            if (item.Kind is ItemKind.FoodBowl or ItemKind.AutoFeeder) { if (!item.Filled || Memory.Hunger > 75) return false; }
            if (item.Kind is ItemKind.Water or ItemKind.Fountain) { if (!item.Filled || Memory.Thirst > 70) return false; }
            // A filled coffee is taken in passing only when the pet is thirsty and not already hyper.
            if (item.Kind == ItemKind.Coffee) { if (!item.Filled || Hyper || Memory.Thirst > 70) return false; }
            item.PlayerRequestedCare = false;
            GoTo(g, item);
            return true;
        }
        internal static bool IsPassingInteractionKind(ItemKind kind) => kind is ItemKind.Ball or ItemKind.Plant or ItemKind.Jingle or ItemKind.Water or ItemKind.Coffee
            or ItemKind.FoodBowl or ItemKind.Blanket or ItemKind.Cushion or ItemKind.Plush or ItemKind.AutoFeeder or ItemKind.Fountain or ItemKind.HideLog or ItemKind.WalkingPad or ItemKind.LeafPile;
        /// <summary>
        /// Targets the nearest free hide log the pet may stand at, measured by squared distance to
        /// its feet.
        /// </summary>
        private bool TryHideLogInteraction(Game g)
        {
            var log = g.Room.Items.Where(i => i.Kind == ItemKind.HideLog && !i.Dragging && !i.Falling && !i.InUse)
                .Where(i => g.IsPetPointAllowed(new Point(i.X, i.Floor(g.Ground) - 1)))
                .OrderBy(i => Math.Pow(i.X - g.PetPosition.X, 2) + Math.Pow(i.Floor(g.Ground) - (g.PetPosition.Y + 32), 2)).FirstOrDefault();
            // With no reachable hide log, the search is retried after 10 seconds.
            if (log == null) { nextHideLogVisit = g.Time + 10; return false; }
            GoTo(g, log);
            // GoTo may end in a target, a burrow or just a thought. Any of these counts as
            // committed and earns a 90 to 180 second cooldown. Otherwise the pet retries after 10
            // seconds.
            bool committed = TargetItem == log || Burrowing || ThoughtItem == ItemKind.HideLog;
            nextHideLogVisit = g.Time + (committed ? 90 + random.NextDouble() * 90 : 10);
            return committed;
        }
        private bool TryComfortInteraction(Game g)
        {
            // A comfort advertisement may reject an immediate pass even while the hedgehog is near a
            // default hide log. Keep its cooldown independent from that lane.
            nextComfortVisit = g.Time + 55 + random.NextDouble() * 125;
            // OrderBy with random keys shuffles the candidates, so each allowed comfort item has
            // the same chance of being chosen.
            var options = g.Room.Items.Where(i => !i.Dragging && !i.Falling && !i.InUse && i.Kind is ItemKind.Ball or ItemKind.Plant or ItemKind.Jingle or ItemKind.Cushion or ItemKind.Plush)
                .Where(i => g.IsPetPointAllowed(new Point(i.X, i.Floor(g.Ground) - 1)))
                .Where(i => i.Kind != ItemKind.Plant || (Memory.Hunger < 70 && i.Variant < 11))
                .OrderBy(_ => random.Next()).ToList();
            if (options.Count == 0) return false;
            options[0].PlayerRequestedCare = false; GoTo(g, options[0]);
            // Reports success only if GoTo produced a target, a burrow or a thought.
            return TargetItem != null || Burrowing || ThoughtItem.HasValue;
        }
        /// <summary>
        /// Has no cooldown of its own. Update calls it on every tick while Thirst is below 30 and
        /// the pet is free.
        /// </summary>
        private bool TrySeekDrink(Game g)
        {
            // Fountains come first, then the nearest bowl, water before coffee.
            var item = g.Room.Items
                .Where(i => i.Kind is ItemKind.Water or ItemKind.Coffee or ItemKind.Fountain)
                .Where(i => i.Filled && !i.Dragging && !i.Falling && !i.InUse &&
                    g.IsPetPointAllowed(new Point(i.X, i.Floor(g.Ground) - 1)))
                .OrderBy(i => i.Kind == ItemKind.Fountain ? 0 : 1)
                .ThenBy(i => Math.Pow(i.X - g.PetPosition.X, 2) + Math.Pow(i.Floor(g.Ground) - (g.PetPosition.Y + 32), 2))
                .ThenBy(i => i.Kind == ItemKind.Water ? 0 : 1)
                .FirstOrDefault();
            if (item == null) return false;
            item.PlayerRequestedCare = false;
            GoTo(g, item);
            // Succeeds only if GoTo actually committed to this item or to its kind.
            return TargetItem == item || Burrowing || (ThoughtItem == item.Kind);
        }

        // Exposes the drink search to tests.
        internal bool TrySeekDrinkForTest(Game g) => TrySeekDrink(g);

        /// <summary>
        /// Gated by nextSnackSeekAt, which is not changed here.
        /// </summary>
        private bool TrySeekSnack(Game g)
        {
            // Hunger is a low-frequency need, not a fresh walk after every AI tick.
            if (g.Time < nextSnackSeekAt) return false;
            // Takes the nearest reachable solid snack, skipping empty bowls and feeders and plants
            // of variant 11 or more. At equal distance, non-plant food is preferred.
            var item = g.Room.Items
                .Where(i => PetItem.IsSolidSnack(i.Kind))
                .Where(i => !i.Dragging && !i.Falling && !i.InUse && g.IsPetPointAllowed(new Point(i.X, i.Floor(g.Ground) - 1)))
                .Where(i => i.Kind is not (ItemKind.FoodBowl or ItemKind.AutoFeeder) || i.Filled)
                .Where(i => i.Kind != ItemKind.Plant || i.Variant < 11)
                .OrderBy(i => Math.Pow(i.X - g.PetPosition.X, 2) + Math.Pow(i.Floor(g.Ground) - (g.PetPosition.Y + 32), 2))
                .ThenBy(i => i.Kind == ItemKind.Plant ? 1 : 0)
                .FirstOrDefault();
            if (item == null) return false;
            item.PlayerRequestedCare = false;
            GoTo(g, item);
            return TargetItem == item || Burrowing || (ThoughtItem == item.Kind);
        }
    }
}
