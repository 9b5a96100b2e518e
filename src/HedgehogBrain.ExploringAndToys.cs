/*
 * Runs the companion's short scripted behaviours: chasing flies, pouncing on a fast cursor, timed
 * sayings, climbing onto and patrolling a platform top, stepping out of a house, playing on toy
 * items and dressing up. The step methods are called once per frame with the game and the elapsed
 * seconds. They move g.PetPosition directly and return whether they used the frame. Most timers
 * are absolute g.Time values compared against the current time. Exploring is driven by the shared
 * stage field: 1 walks to the climb side, 2 climbs or leaps, 5 pulls up, 3 patrols the top and 4
 * heads home.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace JaldeVik;

public sealed partial class HedgehogBrain
{
    /// <summary>
    /// random drives timings and choices, while voice is passed only to the dialogue pickers in
    /// this code.
    /// </summary>
    private readonly Random random = new();
    private readonly Random voice = new();
    public PetMemory Memory { get; set; } = new();
    private double foodActionDuration = 3;
    public bool FollowMouse = true, RecognizeActivity = true;
    public string Context = "";
    /// <summary>
    /// Each next* field is the absolute game time at which that behaviour may run again, so a
    /// bigger value means a longer wait.
    /// </summary>
    double nextDig = 150, nextNap = 90, nextCompliment = 14, targetX = 600, nextFollowAt = 8, nextAmbientSound = 12,
        nextSpeciesAction = 9, nextWord = 3600, nextIdlePerformance = 20, nextNeedThoughtAt = 180,
        restDuration = 6;
    readonly Queue<double> petClickTimes = new();
    string lastSpinDashBallId = "";
    string togetherActivity = "";
    readonly List<PetItem> togetherResetItems = [];
    double nextScaredAt = 3600, floorSleepTarget = 75, nextWindowVisit = 120, nextMonitorVisit = 60, digDuration = 4, undergroundDuration = 7;
    string lastPassedItem = "";
    public string DreamText { get; private set; } = "";
    double requestedNapRemaining = -1;
    /// <summary>
    /// Items whose player-requested reaction is still pending; RequestManualReaction trims this set
    /// down to the newest request plus a few protected items.
    /// </summary>
    readonly HashSet<PetItem> manualReactionItems = new();
    /// <summary>
    /// toyStopAt is -1 until an early stop of the walking pad is scheduled; nextNewToyVisit is an
    /// absolute game time.
    /// </summary>
    double toyStopAt = -1, nextNewToyVisit = 75;
    /// <summary>
    /// +1 when the pet starts on the toy's left, -1 when it starts on the right; NewToyStep mirrors
    /// every horizontal offset by this sign.
    /// </summary>
    int toyDirection = 1;

    /// <summary>
    /// Returns false only when there are no flies; otherwise it chases the nearest fly for this
    /// frame and eats it when close enough.
    /// </summary>
    bool HuntFly(Game g, double dt)
    {
        if (g.Flies.Count == 0) return false;
        var fly = g.Flies.OrderBy(f => (f.P - g.PetPosition).Length).First();
        actionTarget = fly.P;
        Set(PetPose.Hunt);
        // Horizontal speed is capped at 135 px/s, so a 0.016 s frame moves at most about 2.2 px.
        var dx = Math.Clamp(fly.P.X - g.PetPosition.X, -135 * dt, 135 * dt);
        g.FacingRight = dx > 0;
        var floor = g.PetGroundAt(new Point(g.PetPosition.X + dx, g.PetPosition.Y));
        // Screen Y grows downward, so Math.Min keeps the pet at or above floor level while it bobs
        // 0–18 px around a point 25 px below the fly.
        g.PetPosition = new Point(g.PetPosition.X + dx, Math.Min(floor - 32, fly.P.Y + 25 + Math.Abs(Math.Sin(g.Time * 8)) * 18));
        // The catch distance is measured after this frame's move.
        if ((fly.P - g.PetPosition).Length < 45)
        {
            g.Flies.Remove(fly);
            g.Say(CompanionVoice.Pick(Kind, "play", voice), 4);
            g.Sound("nibble");
            Set(PetPose.Sniff);
        }
        return true;
    }

    bool CursorPlay(Game g, double dt, Point mouse, double mouseSpeed)
    {
        // A pounce already under way continues here until it ends, whatever the cursor does.
        if (Pose is PetPose.Swat or PetPose.Chew)
        {
            var speed = Kind == CompanionKind.Dinosaur ? 190 : 155;
            var dx = Math.Clamp(actionTarget.X - g.PetPosition.X, -speed * dt, speed * dt);
            g.FacingRight = dx > 0;
            // The hop height follows sin(PoseTime/1.1·π): it peaks at 0.55 s and is back on the
            // ground at 1.1 s, 35 px high for Kitty and 12 px for others.
            g.PetPosition = new Point(g.ClampPetX(g.PetPosition.X + dx, g.PetPosition.Y, 35),
                g.PetGroundAt(g.PetPosition) - 32 - Math.Sin(Math.Min(1, PoseTime / 1.1) * Math.PI) * (Kind == CompanionKind.Kitty ? 35 : 12));
            // After 1.15 s the pounce ends, with a 6–15 s cooldown, since random.Next(10) gives
            // 0–9.
            if (PoseTime > 1.15) { Set(PetPose.Sniff); nextSpeciesAction = g.Time + 6 + random.Next(10); }
            return true;
        }
        var distance = (mouse - g.PetPosition).Length;
        // Kitty reacts within 270 px and others within 360 px; only the Dinosaur also reacts to a
        // cursor moving at 350 px/s or slower.
        if (g.Time < nextSpeciesAction || distance >= (Kind == CompanionKind.Kitty ? 270 : 360) ||
            (Kind != CompanionKind.Dinosaur && mouseSpeed <= 350)) return false;
        actionTarget = mouse;
        Set(Kind == CompanionKind.Kitty ? PetPose.Swat : PetPose.Chew);
        g.Say(Kind == CompanionKind.Kitty ? "Cursor pounce! You wiggled it first." : "CHOMP! The cursor escaped this time.", 3);
        g.Sound("play");
        return true;
    }
    void Compliment(Game g)
    {
        if (Memory.GraceActive) return;
        if (g.Time < nextCompliment) return;
        // The cooldown of 38–57 s is reset before any line is chosen.
        nextCompliment = g.Time + 38 + random.Next(20);
        // A recalled memory is only shared while the bubble slot is free.
        if (g.BubbleSlotAvailable)
        {
            var memory = Friendship.Recall(Memory);
            // A null recall falls through to an ordinary line.
            if (memory != null) { g.Say(memory, 7); return; }
        }
        if (Kind != CompanionKind.Hedgehog) { g.Say(CompanionVoice.Pick(Kind, "ambient", voice)); return; }
        // Unrecognised contexts, or a disabled RecognizeActivity, use the generic hedgehog lines.
        var current = RecognizeActivity ? Context switch
        {
            "gaming" => Dialogue.Gaming,
            "math" => Dialogue.Math,
            "code" => Dialogue.Code,
            "writing" => Dialogue.Writing,
            "art" => Dialogue.Art,
            _ => Dialogue.Generic
        } : Dialogue.Generic;
        g.Say(Dialogue.Pick(voice, current));
    }
    void ShareHazelism(Game g)
    {
        // Scheduled on Memory.ActiveSeconds rather than g.Time: the next one is 600–900 active
        // seconds away.
        Memory.NextHazelismAt = Memory.ActiveSeconds + 600 + random.Next(301);
        // One time in three the emote is Squeak, otherwise Proud.
        Emote = random.Next(3) == 0 ? PetEmote.Squeak : PetEmote.Proud;
        emoteUntil = g.Time + 4;
        Set(PetPose.Emote);
        g.Say(Dialogue.Pick(voice, Dialogue.Hazelisms), 7);
        g.Sound("chirp");
    }
    internal void ShareHazelismForTest(Game g) => ShareHazelism(g);
    void StartTopPatrol(Game g, Rect r)
    {
        stage = 3;
        // Min/Max keep left ≤ right even on platforms narrower than 92 px, so Math.Clamp below
        // gets a valid range.
        var left = Math.Min(r.Right - 46, r.Left + 46); var right = Math.Max(r.Left + 46, r.Right - 46);
        g.PetPosition = new Point(Math.Clamp(g.PetPosition.X, left, right), r.Top - 32);
        // The first patrol leg heads to the edge opposite the side the pet climbed.
        exploreTargetX = climbRightSide ? left : right;
        // The patrol lasts 14–22 s, and it also needs two completed edge passes before stage 4
        // begins.
        exploreUntil = g.Time + 14 + random.NextDouble() * 8; explorePasses = 0; edgePauseUntil = 0;
        Set(PetPose.Land);
        g.Sound("land");
        CommentOnPlatform(g);
    }
    void BeginTopPull(Game g, Rect r, double top)
    {
        // Stage 5 animates from jumpStart to actionTarget, a point 62 px inside the climb-side
        // edge clamped to a 46 px margin.
        stage = 5; jumpStart = g.PetPosition;
        var side = climbRightSide ? r.Right - 62 : r.Left + 62;
        actionTarget = new Point(Game.ClampWithinMargin(side, r.Left, r.Right, 46), top);
        Set(PetPose.Land);
    }
    void CommentOnPlatform(Game g)
    {
        // The context of the platform whose Id equals supportId picks the window-specific lines;
        // unmatched contexts use the generic window lines.
        var current = g.Room.Platforms.FirstOrDefault(p => p.Id == supportId).Context switch
        {
            "math" => Dialogue.CalculatorWindow,
            "art" => Dialogue.PaintWindow,
            "writing" => Dialogue.WritingWindow,
            "code" => Dialogue.CodeWindow,
            "files" => Dialogue.FilesWindow,
            "terminal" => Dialogue.TerminalWindow,
            _ => Dialogue.GenericWindow
        };
        g.Say(Dialogue.Pick(voice, current));
    }
    internal void CommentOnPlatformForTest(Game g, long id) { supportId = id; CommentOnPlatform(g); }
    /// <summary>
    /// edgeVisits counts every edge arrival, so every tenth arrival slips off.
    /// </summary>
    bool ShouldSlipAtEdge() => ++edgeVisits % 10 == 0;
    void Explore(Game g, double dt)
    {
        // The caller must have set platform; this dereferences it without a check.
        var r = platform!.Value;
        // Axolotls never take the top-platform path.
        if (Kind == CompanionKind.Axolotl)
        {
            // Axolotls move to a spot 12 px left of the platform at 55 px/s on each axis and hide
            // there.
            var resting = new Point(g.ClampPetX(r.Left - 12, g.PetPosition.Y, 45), Math.Clamp(r.Bottom - 32, 50, g.PetGroundAt(g.PetPosition) - 32));
            var axolotlDx = Math.Clamp(resting.X - g.PetPosition.X, -55 * dt, 55 * dt);
            var axolotlDy = Math.Clamp(resting.Y - g.PetPosition.Y, -55 * dt, 55 * dt);
            g.FacingRight = axolotlDx >= 0; g.PetPosition += new Vector(axolotlDx, axolotlDy); Set(PetPose.Hide);
            // Once settled and hidden for over 8 s, the axolotl lets go of the platform and falls.
            if (Math.Abs(axolotlDx) < 1 && Math.Abs(axolotlDy) < 1 && PoseTime > 8) { platform = null; supportId = 0; Fall(g); }
            return;
        }
        var area = g.PetAreaAt(new Point(r.Left + r.Width / 2, r.Top + 1));
        // The climb column sits 23 px outside the chosen edge, kept 40 px inside the allowed area.
        var side = Math.Clamp(climbRightSide ? r.Right + 23 : r.Left - 23, area.Left + 40, area.Right - 40);
        // The top target stands on the platform but never rises above 60 px below the area's top.
        var top = Math.Max(area.Top + 60, r.Top - 32);
        var floor = g.PetGroundAt(new Point(side, r.Bottom));
        double x = side, targetY = floor - 32;
        // Reaching the column within 2 px starts stage 2 and records jumpStart for the rise and
        // the leap.
        if (stage == 1 && Math.Abs(g.PetPosition.X - side) < 2) { stage = 2; jumpStart = g.PetPosition; Set(Kind == CompanionKind.Treefrog ? PetPose.Jump : PetPose.Climb); }
        var rise = jumpStart.Y - top;
        // Treefrogs leap instead of climbing only when the rise is above 5 px and at most 520 px.
        var leapsToTop = Kind == CompanionKind.Treefrog && rise is > 5 and <= 520;
        if (stage == 2 && leapsToTop)
        {
            const double duration = .68; // seconds for the frog's climb
            var t = Math.Clamp(PoseTime / duration, 0, 1);
            var topX = Math.Clamp(climbRightSide ? r.Right - 68 : r.Left + 68, area.Left + 50, area.Right - 50);
            x = jumpStart.X + (topX - jumpStart.X) * t;
            // A lerp minus a sine arc: at t = 0.5 the frog is halfway across and up, plus 95 px
            // higher.
            targetY = jumpStart.Y + (top - jumpStart.Y) * t - Math.Sin(t * Math.PI) * 95;
            g.PetPosition = new Point(x, targetY); g.FacingRight = topX >= jumpStart.X;
            // Every leap frame returns here; the patrol starts only when t reaches 1.
            if (t >= 1) StartTopPatrol(g, r); return;
        }
        // Climbers rise at up to 66 px/s through the movement code below until within 2 px of the
        // top.
        if (stage == 2) { targetY = top; if (Math.Abs(g.PetPosition.Y - top) < 2) { BeginTopPull(g, r, top); return; } }
        if (stage == 5)
        {
            // Smoothstep easing e = t²(3−2t) over 0.48 s, with a 5 px sine lift; at t = 0.5, e =
            // 0.5 and the lift is its full 5 px.
            var t = Math.Clamp(PoseTime / .48, 0, 1); var e = t * t * (3 - 2 * t);
            var lift = Math.Sin(t * Math.PI) * 5;
            g.PetPosition = new Point(jumpStart.X + (actionTarget.X - jumpStart.X) * e, jumpStart.Y + (actionTarget.Y - jumpStart.Y) * e - lift);
            if (t >= 1) StartTopPatrol(g, r); return;
        }
        if (stage == 3)
        {
            targetY = top;
            // Let the arrival landing settle before starting a walk;
            // otherwise the first arrival frame can visibly overlap the idle frame.
            if (Pose == PetPose.Land && PoseTime < .42) { g.PetPosition = new Point(g.PetPosition.X, top); return; }
            var left = Math.Min(r.Right - 46, r.Left + 46); var right = Math.Max(r.Left + 46, r.Right - 46);
            if (edgePauseUntil > 0)
            {
                // The pet faces the nearer edge while peering over it.
                var facingRight = Math.Abs(g.PetPosition.X - left) >= Math.Abs(g.PetPosition.X - right);
                x = g.PetPosition.X; g.FacingRight = facingRight; Set(PetPose.Peer);
                if (g.Time < edgePauseUntil) { g.PetPosition = new Point(x, top); return; }
                // The pause ends by counting a pass and turning toward the edge stored when the
                // pet arrived.
                edgePauseUntil = 0; explorePasses++;
                exploreTargetX = pendingEdgeTarget;
                if (g.Time >= exploreUntil && explorePasses >= 2) stage = 4;
            }
            x = exploreTargetX;
            // Arrival at the target edge: either slip off or start a peering pause.
            if (stage == 3 && Math.Abs(g.PetPosition.X - x) < 2)
            {
                var leftEdge = Math.Abs(x - left) < 2;
                if (ShouldSlipAtEdge())
                {
                    // The slip puts the pet 12 px beyond the edge, clears the platform and stage,
                    // and falls.
                    g.PetPosition = new Point(leftEdge ? r.Left - 12 : r.Right + 12, top);
                    platform = null; supportId = 0; stage = 0; g.FacingRight = !leftEdge; Fall(g);
                    g.Say(Dialogue.Pick(voice, Dialogue.EdgeSlip), 3); return;
                }
                pendingEdgeTarget = leftEdge ? right : left;
                // The peer pause lasts 1.15–1.7 s.
                edgePauseUntil = g.Time + 1.15 + random.NextDouble() * .55;
                g.FacingRight = !leftEdge; Set(PetPose.Peer);
                g.Say(Dialogue.Pick(voice, Dialogue.EdgeCaution), 3.5);
                g.PetPosition = new Point(x, top);
                return;
            }
            if (Kind == CompanionKind.Dinosaur) Set(PetPose.Chew);
        }
        if (stage == 4) // heading home: every fifth decision asks for a lift instead of burrowing down
        {
            // returnDecisions counts every stage-4 frame across visits, so each fifth one restarts
            // a patrol toward the farther edge instead of burrowing.
            if (++returnDecisions % 5 == 0)
            {
                var left = Math.Min(r.Right - 46, r.Left + 46);
                var right = Math.Max(r.Left + 46, r.Right - 46);
                var facingRight = Math.Abs(g.PetPosition.X - left) < Math.Abs(g.PetPosition.X - right);
                stage = 3; explorePasses = 0; exploreUntil = g.Time + 14 + random.NextDouble() * 8;
                exploreTargetX = facingRight ? right : left; edgePauseUntil = 0;
                Set(PetPose.Emote); Emote = PetEmote.Curious; emoteUntil = g.Time + 4;
                g.Say(Dialogue.Pick(voice, Dialogue.LiftRequest), 7);
                return;
            }
            // Otherwise the pet burrows to the floor below, kept 55 px inside the area.
            BeginBurrow(g, new Point(Game.ClampWithinMargin(g.PetPosition.X, area.Left, area.Right, 55), floor - 32));
            g.Say(Dialogue.Pick(voice, Dialogue.TunnelHome), 3.5);
            return;
        }
        // Climbing is reported only in stage 2; stages 1 and 3 walk.
        g.Climbing = stage == 2;
        if (g.Climbing) { g.FacingRight = climbRightSide; Set(PetPose.Climb); }
        else if (Math.Abs(g.PetPosition.X - x) > 2) Set(PetPose.Walk);
        else if (stage == 3 && Kind == CompanionKind.Dinosaur) Set(PetPose.Chew);
        else Set(PetPose.Sniff);
        // Walking moves at most 52 px/s horizontally and adjusts height at up to 66 px/s.
        var dx = Math.Clamp(x - g.PetPosition.X, -dt * 52, dt * 52);
        var dy = Math.Clamp(targetY - g.PetPosition.Y, -dt * 66, dt * 66);
        // StepDistance counts only horizontal movement, and never while climbing.
        if (!g.Climbing && Math.Abs(dx) > .01) g.FacingRight = dx > 0; g.PetPosition += new Vector(dx, dy); if (!g.Climbing) StepDistance += Math.Abs(dx);
    }
    internal void RequestManualReaction(PetItem item)
    {
        // Drops every other pending item except the worn teddy, the paused backpack and the
        // resting bed.
        manualReactionItems.RemoveWhere(i => i != item && i != WornTeddy &&
                                             i != pausedBackpack && !ReferenceEquals(i, restingBed));
        manualReactionItems.Add(item);
    }
    void CancelManualReaction()
    {
        // With a target, only that item's request is dropped; with none, all pending requests are
        // cleared.
        if (TargetItem != null) manualReactionItems.Remove(TargetItem);
        else manualReactionItems.Clear();
    }
    internal void DiscardManualReaction(PetItem item) => manualReactionItems.Remove(item);
    internal bool HasRequestedDestination(PetItem item) => TargetItem == item || wakeTargetItem == item ||
        postBurrowItem == item || postFountainItem == item;
    internal bool CompleteManualReaction(Game g, ItemKind kind)
    {
        // The first pending item of the given kind is consumed, and its reaction line is spoken.
        var item = manualReactionItems.FirstOrDefault(i => i.Kind == kind);
        if (item == null) return false;
        manualReactionItems.Remove(item);
        g.SayReaction(InteractionDialogue.Next(Memory, kind, voice));
        return true;
    }
    // True while stepping out of the house after waking up in it.
    internal bool HouseExiting => Pose == PetPose.Wake && restingBed?.Kind == ItemKind.House && PoseTime >= 1.6;
    /// <summary>
    /// After 1.6 s of waking in a house, the pet glides 82·scale px out over another 1.6 s. It
    /// returns true while the exit is in progress or the pet falls, and false when done or not
    /// exiting.
    /// </summary>
    bool StepHouseExit(Game g)
    {
        if (!HouseExiting) return false;
        var house = restingBed!; var bedY = house.Floor(g.Ground); var scale = PixelAssets.UserScale; var area = g.PetAreaAt(new Point(house.X, bedY - 1));
        var supportArea = g.Room.Platforms.FirstOrDefault(p => p.Id == house.SupportId && p.Id != 0);
        // The exit range is the area inset by 45 px, narrowed to the supporting platform inset by
        // 45 px when the house sits on one.
        var exitLeft = Math.Max(area.Left + 45, supportArea.Id != 0 ? supportArea.Bounds.Left + 45 : area.Left + 45);
        var exitRight = Math.Min(area.Right - 45, supportArea.Id != 0 ? supportArea.Bounds.Right - 45 : area.Right - 45);
        // If the insets leave no room, the pet falls instead of walking out.
        if (exitRight < exitLeft) { Fall(g); return true; }
        // The side is chosen once, toward more room, with ties going right; e.g. house.X 400 with
        // range 100–600 gives 200 < 300, so it goes left.
        if (houseExitSide == 0) houseExitSide = exitRight - house.X >= house.X - exitLeft ? 1 : -1;
        var exitX = Math.Clamp(house.X + houseExitSide * 82 * scale, exitLeft, exitRight);
        var t = Math.Clamp((PoseTime - 1.6) / 1.6, 0, 1);
        // Smoothstep easing, so the walk starts and ends gently.
        var eased = t * t * (3 - 2 * t);
        var oldX = g.PetPosition.X;
        var nextX = house.X + (exitX - house.X) * eased;
        StepDistance += Math.Abs(nextX - oldX);
        g.PetPosition = new Point(nextX, bedY - 32);
        g.FacingRight = exitX >= house.X;
        return t < 1;
    }
    internal int ToyDirectionForRender => toyDirection;
    internal bool ToyActive => activeToy != null && ReferenceEquals(activeToy, TargetItem);
    internal double ToyAge => toyAge;
    /// <summary>
    /// Nesting covers the curl and sleep phases, from toy age 2 s up to 24 s.
    /// </summary>
    internal bool ToyNesting => toyNest && toyAge is >= 2 and < 24;
    internal PetPose ToyRenderPose => Pose;
    /// <summary>
    /// Releases the active toy and resets its timers and leaf sound, so a later BeginNewToy starts
    /// fresh.
    /// </summary>
    internal void ClearToy()
    {
        StopLeafSound(); leafSoundGame = null;
        if (activeToy != null) { activeToy.InUse = false; activeToy.ToyPhase = 0; }
        activeToy = null; toyAge = 0; toyStopAt = -1; toyNest = false;
    }
    /// <summary>
    /// The stop cue goes to the game that started the leaf sound.
    /// </summary>
    void StopLeafSound() { if (leafSoundCue != null) { leafSoundGame?.Sound("leaf-stop"); leafSoundCue = null; } }
    void SyncLeafSound(Game g)
    {
        // Only leaf piles have a cue; it depends on the toy age and on whether the pet is nesting.
        var wanted = activeToy?.Kind == ItemKind.LeafPile ? LeafSounds.CueAt(toyAge, toyNest) : null;
        // Called every frame, it restarts sound only when the wanted cue changes.
        if (wanted == leafSoundCue) return;
        StopLeafSound(); leafSoundGame = g; leafSoundCue = wanted;
        if (wanted != null) g.Sound(wanted);
    }
    internal bool RequestToyStop(PetItem item)
    {
        if (!ToyActive || !ReferenceEquals(item, activeToy)) return false;
        // The walking pad stops at the current age, but not before 3 s, and only the first request
        // counts. A nesting leaf pile jumps to age 24, straight to waking. Other toys accept the
        // request without changing anything.
        if (item.Kind == ItemKind.WalkingPad) { if (toyStopAt < 0) toyStopAt = Math.Max(3, toyAge); } else if (toyNest && toyAge < 24) toyAge = 24;
        return true;
    }
    bool BeginNewToy(Game g, PetItem item)
    {
        var scale = PixelAssets.UserScale; var area = g.PetAreaAt(new Point(item.X, item.Floor(g.Ground) - 1));
        var halfWidth = 94 * scale;
        // The toy needs 94·scale px on each side plus a 24 px margin inside the area, and 70·scale
        // px of head room above its floor.
        var fits = item.X - halfWidth >= area.Left + 24 && item.X + halfWidth <= area.Right - 24 && item.Floor(g.Ground) - 70 * scale >= area.Top;
        if (platform.HasValue) fits &= item.X - halfWidth >= platform.Value.Left + 12 && item.X + halfWidth <= platform.Value.Right - 12;
        // Returns true even when refusing, because the frame is still used by the sniff and the
        // line.
        if (!fits) { CancelItem(); Set(PetPose.Sniff); g.Say("Could we give this a little more room?", 4); return true; }
        toyDirection = g.PetPosition.X <= item.X ? 1 : -1; item.ToyDirection = toyDirection;
        activeToy = item; item.InUse = true; toyAge = 0; toyStopAt = -1;
        // Every third leaf-pile visit, at counts 3, 6, 9, becomes a nap in the pile.
        toyNest = item.Kind == ItemKind.LeafPile && ++leafVisits % 3 == 0;
        Typing = false; g.FacingRight = toyDirection > 0; Set(PetPose.Sniff); SyncLeafSound(g); return true;
    }
    bool NewToyStep(Game g, double dt)
    {
        // The lerp fraction is clamped to 0–1, so each phase holds its end value.
        double Lerp(double a, double b, double v) => a + (b - a) * Math.Clamp(v, 0, 1);
        var item = activeToy!;
        // The play is abandoned if the toy is removed, moved, in a disallowed spot, or the pet is
        // falling.
        if (!g.Room.Items.Contains(item) || item.Dragging || item.Falling || !g.IsPetPointAllowed(new Point(item.X, item.Floor(g.Ground) - 1)) || Falling)
        {
            CancelItem(); if (!Falling) Fall(g); return false;
        }
        var scale = PixelAssets.UserScale; var floor = item.Floor(g.Ground); var oldX = g.PetPosition.X; var oldPhase = item.ToyPhase;
        toyAge += dt; SyncLeafSound(g); var age = toyAge; var x = item.X; var y = floor;
        if (item.Kind == ItemKind.WalkingPad)
        {
            // The pad runs until 9 s unless an earlier stop was scheduled.
            var actualStop = toyStopAt < 0 ? 9 : Math.Min(9, toyStopAt);
            // Low energy, hunger or thirst forces an early stop, at no less than 3 s.
            if (Memory.Energy < 20 || Memory.Hunger < 15 || Memory.Thirst < 15)
            {
                if (toyStopAt < 0) toyStopAt = Math.Max(3, age); actualStop = Math.Min(9, toyStopAt);
            }
            var driveEnd = Math.Clamp(age - actualStop, 0, 1.5);
            // Belt travel: 0 until 3 s, then 14·(age−3)², reaching 14 at 4 s, then 28 per second;
            // at age 6 with a stop at 9 the travel is 70.
            item.ToyPhase = age < 3 ? 0 : age < 4 ? 14 * (age - 3) * (age - 3) : 14 + 28 * (Math.Min(age, actualStop) - 4);
            if (age >= actualStop)
            {
                var heldTraveled = actualStop < 4 ? 14 * (actualStop - 3) * (actualStop - 3) : 14 + 28 * (actualStop - 4);
                var settleVelocity = 28 * Math.Clamp(actualStop - 3, 0, 1);
                // The belt coasts to rest over 1.5 s: the factor d − d²/3 has slope 0 at d = 1.5,
                // adding 21 when the settle velocity is 28.
                item.ToyPhase = heldTraveled + settleVelocity * (driveEnd - driveEnd * driveEnd / 3);
            }
            item.ToyPhase = Math.Max(0, item.ToyPhase);
            // The pet steps on over 3 s, rising 18 px, rides until the stop plus 1.5 s (sitting
            // for the last 0.25 s), then steps off.
            if (age < 3) { x = item.X + Lerp(-64, 0, age / 3) * scale; y -= Lerp(0, 18, age / 3) * scale; Set(PetPose.Walk); }
            else if (age < actualStop + 1.5) { y = floor - 18 * scale; Set(age < actualStop + 1.25 ? PetPose.Walk : PetPose.Sit);
                StepDistance += Math.Max(0, item.ToyPhase - oldPhase) * scale; }
            else { x = item.X + Lerp(0, 94, (age - actualStop - 1.5) / 3) * scale; y -= Lerp(18, 0, (x - (item.X + 45 * scale)) / (28 * scale)) * scale; Set(PetPose.Walk); }
            // The exit point mirrors by toyDirection, matching the mirroring of x applied to
            // g.PetPosition below.
            if (age >= actualStop + 4.5) { FinishNewToy(g, item, new Point(item.X + toyDirection * 94 * scale, floor - 32)); return true; }
        }
        else
        {
            // ToyPhase stays 0 for other toys except for the wobble during the sniff at 3–4.5 s.
            item.ToyPhase = 0;
            if (toyNest)
            {
                // Nest timeline: walk in for 2 s, curl until 3.1, sleep until 24, wake until 25.2,
                // walk out over 2.8 s, and finish at 28.
                if (age < 2) { x = item.X + Lerp(-64, 0, age / 2) * scale; Set(PetPose.Walk); }
                else if (age < 3.1) { Set(PetPose.Curl); y -= 4 * scale; }
                else if (age < 24) { Set(PetPose.Sleep); y -= 4 * scale; }
                else if (age < 25.2) { Set(PetPose.Wake); y -= 4 * scale; }
                else { x = item.X + Lerp(0, 94, (age - 25.2) / 2.8) * scale; Set(PetPose.Walk); }
                if (age >= 28) { FinishNewToy(g, item, new Point(item.X + toyDirection * 94 * scale, floor - 32)); return true; }
            }
            else
            {
                // Normal play: sniff 64 px back, walk in over 2 s, sniff while the toy wobbles,
                // hop 29 px between 4.5 and 6 s, walk off over 2.5 s, sit, and finish at 9.5 s.
                if (age < 1) { x = item.X - 64 * scale; Set(PetPose.Sniff); }
                else if (age < 3) { x = item.X + Lerp(-64, 0, (age - 1) / 2) * scale; Set(PetPose.Walk); }
                else if (age < 4.5) { Set(PetPose.Sniff); item.ToyPhase = Math.Sin(age * 23); }
                else if (age < 6) { y -= Math.Sin(Math.PI * (age - 4.5) / 1.5) * 29 * scale; Set(PetPose.Sniff); }
                else { x = item.X + Lerp(0, 94, (age - 6) / 2.5) * scale; Set(age < 8.5 ? PetPose.Walk : PetPose.Sit); }
                if (age >= 9.5) { FinishNewToy(g, item, new Point(item.X + toyDirection * 94 * scale, floor - 32)); return true; }
            }
        }
        // Offsets are mirrored about the toy; with toyDirection −1, x = item.X − 64 places the pet
        // at item.X + 64.
        g.FacingRight = toyDirection > 0; g.PetPosition = new Point(item.X + (x - item.X) * toyDirection, y - 32);
        StepDistance += Math.Abs(g.PetPosition.X - oldX); return true;
    }
    void FinishNewToy(Game g, PetItem item, Point exit)
    {
        ClearToy(); TargetItem = null; g.PetPosition = exit; Set(PetPose.Sniff);
        // The next spontaneous toy visit comes 120–240 s later.
        nextNewToyVisit = g.Time + 120 + random.Next(121);
        g.Room.Complete(CareAction.Played, g, item.Kind, playerRequested: true); ResumePausedBackpack(g); g.Room.LayoutChanged();
    }
    internal bool TryNewToyVisit(Game g)
    {
        // Rescheduling before the checks means a failed attempt waits another 120 s.
        nextNewToyVisit = g.Time + 120;
        // Energy, hunger and thirst must all be at least 30.
        if (Memory.Energy < 30 || Memory.Hunger < 30 || Memory.Thirst < 30) return false;
        var item = g.Room.Items.Where(i => NewToyArt.IsToy(i.Kind) && !i.InUse && !i.Dragging &&
            !i.Falling && Memory.Level >= Friendship.RequiredLevel(i.Kind) &&
            g.IsPetPointAllowed(new Point(i.X, i.Floor(g.Ground) - 1))).OrderBy(_ => random.Next()).FirstOrDefault();
        if (item == null) return false;
        // GoTo either targets the toy or starts a burrow; anything else counts as failure.
        GoTo(g, item); return TargetItem == item || Burrowing;
    }
    /// <summary>
    /// Non-null only while the dressing item is the current target and in use.
    /// </summary>
    internal PetItem? DressingItem => ReferenceEquals(dressingItem, TargetItem) && dressingItem?.InUse == true ? dressingItem : null;
    /// <summary>
    /// Progress runs from 0 to 1 over DressUpSeconds, and is 1 when nothing is being put on.
    /// </summary>
    internal double DressUpProgress => DressingItem == null ? 1 : Math.Clamp((lastGameTime - dressingStarted) / DressUpSeconds, 0, 1);
    /// <summary>
    /// An item that is already worn stays in use.
    /// </summary>
    void CancelDressing() { if (dressingItem is { Worn: false }) dressingItem.InUse = false; dressingItem = null; }
    /// <summary>
    /// Dressing is cancelled when the target changes or the pet is held, asleep, burrowing or
    /// falling.
    /// </summary>
    void SyncDressing() { if (dressingItem != null && (!ReferenceEquals(TargetItem, dressingItem) || Held || Asleep || Burrowing || Falling)) CancelDressing(); }
    bool WearStep(Game g, PetItem item)
    {
        if (Memory.Level < Friendship.RequiredLevel(item.Kind)) { CancelItem(); return false; }
        // The dress-up timer starts on the first call, and again after the item stopped being in
        // use.
        if (!ReferenceEquals(dressingItem, item) || !item.InUse)
        {
            dressingItem = item; dressingStarted = g.Time; item.InUse = true;
            g.FacingRight = item.X >= g.PetPosition.X; Set(PetPose.Sniff); PreviousPose = Pose; TransitionTime = TransitionLength;
        }
        if (g.Time - dressingStarted >= DressUpSeconds)
        {
            // Finishing marks the item worn, clears the target and reports a player-requested
            // play.
            item.Worn = item.InUse = true; dressingItem = null;
            // Accessory dress-ups have no action bubble or care animation.
            TargetItem = null; Set(PetPose.Sniff);
            g.Room.Complete(CareAction.Played, g, item.Kind, playerRequested: true);
            ResumePausedBackpack(g);
            RoyalWear.Sync(g); g.Room.LayoutChanged();
        }
        return true;
    }
}
