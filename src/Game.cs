/*
 * Holds the simulation state for a desktop companion and a small boss battle, advanced by Update
 * with a time step clamped to 50 ms. In Companion mode Update hands control to the pet brain,
 * room, flies and conversation, or to the built-in Walk patrol when UsesPetBrain is false.
 * Countdown, Battle, Victory and Defeat run the bullet-pattern fight inside Update itself.
 * Work-area rectangles supplied by the host decide where the pet may stand and where Ground lies.
 * Speech methods share a set of bubble timers, which ShouldShowCompanionBubble reads and updates
 * whenever a caller asks whether a bubble may be drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace JaldeVik;

public sealed class Game
{
    /// <summary>
    /// Seeded in the constructor, so bubble cooldowns, sparks, flies and patrol targets repeat for
    /// the same seed.
    /// </summary>
    private readonly Random random;
    public readonly CompanionConversation Conversation;
    public Mode Mode = Mode.Companion;
    /// <summary>
    /// Restored by Pause when it is called a second time.
    /// </summary>
    private Mode previousMode = Mode.Companion;
    public bool UsesPetBrain = true;
    public readonly HedgehogBrain Pet = new();
    public double Time;
    public double StateTime;
    /// <summary>
    /// Set once SetPetWorkAreas has run; after that, SetWorkAreas stops copying its areas into
    /// PetWorkAreas.
    /// </summary>
    private bool petAreasConfigured;
    public double Width = 1440;
    public double Height = 900;
    public double Ground = 850;
    public readonly List<Rect> WorkAreas = [];
    public readonly List<Rect> PetWorkAreas = [];
    /// <summary>
    /// Say clamps this to 3–60 seconds and falls back to 12 when the value is not finite.
    /// </summary>
    public double SpeechBubbleSeconds { get; set; } = 12;
    public CompanionBubbleFrequency BubbleFrequency { get; set; } = CompanionBubbleFrequency.Balanced;
    public Point PetPosition = new(700, 780), Player = new(700, 660);
    public double BattleTime;
    public const double MaxHp = 1800;
    public double BossHp = MaxHp;
    public int Hearts = 5, Phase = 1;
    public double Invulnerable, ShieldCooldown, HitFlash;
    public bool Firing, FacingRight = true, Shielding, Climbing;
    public int Skin;
    public int Wins;
    public string Message = "I live here now.";
    /// <summary>
    /// Absolute game Time at which the current message expires.
    /// </summary>
    public double MessageUntil = 6;
    /// <summary>
    /// Absolute Time at which the bubble most recently granted by ShouldShowCompanionBubble stops
    /// showing.
    /// </summary>
    private double visibleBubbleUntil;
    /// <summary>
    /// Absolute Time before which a new bubble needs a reservation to appear.
    /// </summary>
    private double nextCompanionBubbleAt;
    /// <summary>
    /// The end time of the text just spoken. A text bubble whose end time matches it may skip the
    /// cooldown once.
    /// </summary>
    private double reservedSpeechUntil;
    private string visibleBubbleKey = "";
    private string visibleBubbleMessage = "";
    private double enemyTimer, fireTimer, messageTimer, walkTime;
    private int volley;
    private Rect? platform;
    private int walkStage;
    private double wanderTarget = 700;
    public double NextWindowVisit = 10;
    public readonly List<Shot> Shots = [];
    public readonly List<Spark> Sparks = [];
    public event Action? Won;
    public event Action<string>? Cue;
    public readonly PetRoom Room = new();
    public readonly List<Fly> Flies = [];
    private double nextFly = 12;
    /// <summary>
    /// Until this Time, the reaction bubble may still show during Quiet Together.
    /// </summary>
    private double reactionUntil;

    public void Jingle() => Cue?.Invoke("jingle");
    public void EatingSound() => Sound(Pet.Kind == CompanionKind.Hedgehog ? EatingSounds.NextCue(Pet.Memory) : "nibble");
    /// <summary>
    /// While the pet is asleep, the five listed movement and sleep cues are dropped; every other
    /// cue is still raised.
    /// </summary>
    public void Sound(string cue) { if (Pet.Asleep && cue is "bounce" or "land" or "step" or "snuffle" or "purr") return; Cue?.Invoke(cue); }
    public bool IsCombat => Mode is Mode.Countdown or Mode.Battle;
    /// <summary>
    /// The arena is never smaller than 300 × 250. For example, a 1440 × 900 screen gives Rect(30,
    /// 155, 1380, 705).
    /// </summary>
    public Rect Arena => new(30, 155, Math.Max(300, Width - 60), Math.Max(250, Height - 195));

    /// <summary>
    /// The conversation gets its own seed derived from the game seed, so its choices do not consume
    /// this game's random sequence.
    /// </summary>
    public Game(int seed = 1) { random = new Random(seed); Conversation = new CompanionConversation(seed ^ 20903); }
    public void SetWorkAreas(IEnumerable<Rect> areas)
    {
        WorkAreas.Clear();
        // Areas 100 pixels or less in either dimension are discarded. If none remain, the whole
        // width above Ground is used.
        WorkAreas.AddRange(areas.Where(a => a.Width > 100 && a.Height > 100));
        if (WorkAreas.Count == 0) WorkAreas.Add(new Rect(0, 0, Width, Ground));
        if (!petAreasConfigured) { PetWorkAreas.Clear(); PetWorkAreas.AddRange(WorkAreas); }
        Ground = GroundAt(PetPosition);
    }
    public void SetPetWorkAreas(IEnumerable<Rect> areas)
    {
        petAreasConfigured = true;
        PetWorkAreas.Clear();
        PetWorkAreas.AddRange(areas.Where(a => a.Width > 100 && a.Height > 100));
        // If every pet area is filtered out, the first general work area is used, or the
        // full-width fallback when there are none.
        if (PetWorkAreas.Count == 0) PetWorkAreas.Add(WorkAreas.FirstOrDefault(new Rect(0, 0, Width, Ground)));
        if (!IsPetPointAllowed(PetPosition))
        {
            Rect area = PetAreaAt(PetPosition);
            // A pet outside every allowed area is moved to the nearest one, 45 pixels in from its
            // sides and 32 above its bottom, and the brain is reset.
            PetPosition = new(Math.Clamp(PetPosition.X, area.Left + 45, area.Right - 45), area.Bottom - 32);
            Ground = area.Bottom;
            Pet.Reset(this);
        }
        else Ground = PetGroundAt(PetPosition);
    }
    public Rect WorkAreaAt(Point point) => NearestArea(WorkAreas, point, new Rect(0, 0, Width, Ground));
    public Rect PetAreaAt(Point point) => NearestArea(PetWorkAreas.Count > 0 ? PetWorkAreas : WorkAreas, point, new Rect(0, 0, Width, Ground));
    /// <summary>
    /// Returns the first area in list order that contains the point. Otherwise it returns the area
    /// with the smallest squared distance to its edges, and ties go to the earlier area because
    /// OrderBy is stable.
    /// </summary>
    private static Rect NearestArea(IReadOnlyList<Rect> areas, Point point, Rect fallback)
    {
        if (areas.Count == 0) return fallback;
        foreach (Rect area in areas) if (ContainsInclusive(area, point)) return area;
        return areas.OrderBy(a =>
        {
            // The distance is zero on an axis where the point lies within the rectangle's span.
            // For example, a point at x = 50 against an area starting at x = 100 gives dx = 50.
            double dx = point.X < a.Left ? a.Left - point.X : point.X > a.Right ? point.X - a.Right : 0;
            double dy = point.Y < a.Top ? a.Top - point.Y : point.Y > a.Bottom ? point.Y - a.Bottom : 0;
            return dx * dx + dy * dy;
        }).First();
    }
    private static bool ContainsInclusive(Rect area, Point point) => point.X >= area.Left && point.X <= area.Right && point.Y >= area.Top && point.Y <= area.Bottom;
    public bool IsPetPointAllowed(Point point)
    {
        List<Rect> areas = PetWorkAreas.Count > 0 ? PetWorkAreas : WorkAreas;
        // Points on an area's edge count as inside.
        return areas.Count == 0 ? ContainsInclusive(new Rect(0, 0, Width, Ground), point) : areas.Any(a => ContainsInclusive(a, point));
    }
    public Point ClampPetPoint(Point point, double horizontalMargin = 45, double topMargin = 40, double feetOffset = 32)
    {
        Rect area = PetAreaAt(point);
        // Preserve normal edge margins in wide fullscreen areas, but remain reachable in narrow or busy desktops.
        double left = area.Left + horizontalMargin;
        double right = area.Right - horizontalMargin;
        // In an area narrower than twice the margin both bounds collapse to its centre. For
        // example, with width 60 and margin 45 the point is pinned to Left + 30.
        if (right < left) left = right = area.Left + area.Width / 2;
        return new Point(Math.Clamp(point.X, left, right), Math.Clamp(point.Y, area.Top + topMargin, area.Bottom - feetOffset));
    }
    public double ClampPetX(double x, double y, double margin = 35)
    {
        // An allowed x is returned unchanged. Otherwise it is clamped within the area around the
        // pet's current position, not around (x, y).
        if (IsPetPointAllowed(new(x, y))) return x;
        Rect area = PetAreaAt(PetPosition);
        return Math.Clamp(x, area.Left + margin, area.Right - margin);
    }
    /// <summary>
    /// Clamps x between left + margin and right - margin. Where the span is narrower than twice the
    /// margin the two bounds swap, so Math.Clamp keeps x between them instead of throwing.
    /// </summary>
    public static double ClampWithinMargin(double x, double left, double right, double margin) =>
        Math.Clamp(x, Math.Min(left + margin, right - margin), Math.Max(left + margin, right - margin));
    public double GroundAt(Point point) => WorkAreaAt(point).Bottom;
    public double PetGroundAt(Point point) => PetAreaAt(point).Bottom;

    public void Resize(double width, double height, double ground)
    {
        // The size never drops below 640 × 480, while ground is accepted as given. Only in
        // Companion mode is the pet pulled back inside the new bounds.
        Width = Math.Max(640, width); Height = Math.Max(480, height); Ground = ground;
        if (Mode == Mode.Companion) PetPosition = new(Math.Clamp(PetPosition.X, 44, Width - 44), Math.Clamp(PetPosition.Y, 40, Ground - 32));
    }
    public void Say(string message, double seconds = 4, bool bypassCooldown = false)
    {
        // In Companion mode, speech is dropped while Quiet Together is active, even with bypassCooldown
        // set. Without bypassCooldown it is also dropped during the memory's quiet window, while
        // another bubble is showing, or before the next cooldown ends. Other modes always accept
        // the message.
        if (Mode == Mode.Companion && (Pet.QuietTogetherActive || !bypassCooldown && (Pet.Memory.ActiveSeconds < Pet.Memory.QuietCompanionUntil || Time < visibleBubbleUntil || Time < nextCompanionBubbleAt))) return;
        // A bypassing message clears the visible bubble and its reservation, so the new text can
        // take the slot at once.
        if (Mode == Mode.Companion && bypassCooldown) { visibleBubbleKey = visibleBubbleMessage = ""; visibleBubbleUntil = 0; reservedSpeechUntil = 0; }
        Message = message;
        // For example, SpeechBubbleSeconds of 90 gives 60 seconds, and NaN gives 12.
        MessageUntil = Time + Math.Clamp(double.IsFinite(SpeechBubbleSeconds) ? SpeechBubbleSeconds : 12, 3, 60);
        // The text's end time is reserved so that its own bubble can skip the cooldown that starts
        // here.
        if (Mode == Mode.Companion) { reservedSpeechUntil = MessageUntil; nextCompanionBubbleAt = Time + NextBubbleCooldown(); }
    }
    public void SayConversation(string message, double seconds = 4) => Say(message, seconds, true);
    private double NextBubbleCooldown() { (double low, double high) = BubbleCooldownRange(BubbleFrequency); return low + random.NextDouble() * (high - low); }
    /// <summary>
    /// Frequent gives 60–90 seconds, Quiet 240–360, and anything else 120–180; a random draw of 0.5
    /// under Balanced gives 150.
    /// </summary>
    internal static (double Min, double Max) BubbleCooldownRange(CompanionBubbleFrequency frequency) => (frequency switch { CompanionBubbleFrequency.Frequent => 60, CompanionBubbleFrequency.Quiet => 240, _ => 120 }, frequency switch { CompanionBubbleFrequency.Frequent => 90, CompanionBubbleFrequency.Quiet => 360, _ => 180 });
    /// <summary>
    /// A null separator array splits on whitespace. For example, a three-word message with 4
    /// seconds requested gives max(5.4, 2.5 + 3 × 0.55 = 4.15) = 5.4 seconds, which lies within the
    /// 3.5–24 range.
    /// </summary>
    internal static double ReadableBubbleSeconds(string message, double requestedSeconds) => Math.Clamp(Math.Max(requestedSeconds * 1.35, 2.5 + message.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries).Length * 0.55), 3.5, 24);
    /// <summary>
    /// Hides the current message and frees the bubble slot but leaves the next cooldown in place.
    /// </summary>
    public void BeginQuietMinute() { MessageUntil = 0; visibleBubbleKey = visibleBubbleMessage = ""; visibleBubbleUntil = 0; reservedSpeechUntil = 0; }
    /// <summary>
    /// Skips all of Say's gating. Setting reactionUntil lets this bubble appear even while Quiet
    /// Together is active, until it expires.
    /// </summary>
    internal void SayReaction(string message)
    {
        Message = message;
        MessageUntil = Time + Math.Clamp(SpeechBubbleSeconds, 3, 60);
        visibleBubbleKey = visibleBubbleMessage = "";
        visibleBubbleUntil = 0;
        reservedSpeechUntil = reactionUntil = MessageUntil;
        nextCompanionBubbleAt = Time + NextBubbleCooldown();
    }
    /// <summary>
    /// The phrase always shows for 3.2 seconds, regardless of SpeechBubbleSeconds or the current
    /// gating.
    /// </summary>
    public void SaySpinDash()
    {
        Message = "gotta go fast";
        MessageUntil = Time + 3.2;
        visibleBubbleKey = "";
        visibleBubbleMessage = "";
        visibleBubbleUntil = 0;
        reservedSpeechUntil = MessageUntil;
        nextCompanionBubbleAt = Time + NextBubbleCooldown();
    }
    public bool ShouldShowCompanionBubble(string key, double requestedUntil)
    {
        // In Quiet Together, non-reaction speech and meaning bubbles remain disabled.
        if (Mode != Mode.Companion || Pet.QuietTogetherActive && Time >= reactionUntil || Time >= requestedUntil) return false;
        // The key already on screen keeps returning true until it expires, so repeated calls on
        // each frame do not restart any timers.
        if (key == visibleBubbleKey && Time < visibleBubbleUntil) return true;
        bool textBubble = key.StartsWith("text:", StringComparison.Ordinal);
        // Ends that match within 1 ms identify the text that Say, SayReaction or SaySpinDash just
        // reserved.
        bool reservedReaction = textBubble && Math.Abs(requestedUntil - reservedSpeechUntil) < 0.001;
        if (Time < visibleBubbleUntil) return false;
        if (Time < nextCompanionBubbleAt && !reservedReaction) return false;
        visibleBubbleKey = key;
        // Text bubbles last as long as requested, but other bubbles are capped at 7 seconds.
        visibleBubbleUntil = textBubble ? requestedUntil : Math.Min(requestedUntil, Time + 7);
        if (textBubble) visibleBubbleMessage = Message;
        // The reservation is used up by the first bubble that claims it; any other granted bubble
        // starts a fresh random cooldown.
        if (reservedReaction) reservedSpeechUntil = 0; else nextCompanionBubbleAt = Time + NextBubbleCooldown();
        return true;
    }
    internal static bool IsMeaningBubbleKey(string key) => key.StartsWith("thought:", StringComparison.Ordinal) || key.StartsWith("dream:", StringComparison.Ordinal) || key.StartsWith("emote:", StringComparison.Ordinal);
    internal bool MeaningBubbleAvailable => Time >= visibleBubbleUntil && Time >= nextCompanionBubbleAt;
    internal bool BubbleSlotAvailable => Time >= visibleBubbleUntil && Time >= nextCompanionBubbleAt;
    public string VisibleCompanionBubbleMessage => visibleBubbleMessage;
    internal double NextMeaningBubbleAtForTest => nextCompanionBubbleAt;

    public void StartBattle()
    {
        // The countdown lasts 3 seconds of StateTime before Update switches to Battle.
        Mode = Mode.Countdown; StateTime = 0; BattleTime = 0; BossHp = MaxHp;
        Hearts = 5; Phase = 1; Invulnerable = 0; ShieldCooldown = 0; Shielding = false; Firing = false;
        Shots.Clear(); Sparks.Clear(); enemyTimer = 1; fireTimer = 0; volley = 0; messageTimer = 4;
        PetPosition = new(Width / 2, 250);
        Say("You have challenged the taskbar.", 3);
        Cue?.Invoke("start");
    }

    public void Companion()
    {
        Mode = Mode.Companion; StateTime = 0; Firing = false; Shielding = false; Shots.Clear();
        // The pet is placed 32 pixels above its area's floor with a 44-pixel side margin, and
        // Ground then follows that area.
        PetPosition = ClampPetPoint(new Point(PetPosition.X, PetGroundAt(PetPosition) - 32), 44); Ground = PetGroundAt(PetPosition);
        platform = null; walkStage = 0; wanderTarget = Math.Clamp(PetPosition.X + 160, 60, Width - 60);
        NextWindowVisit = Time + 10; Pet.Reset(this);
        Say($"Hi, I'm {Pet.Profile.Name}. Your little desktop {Pet.Profile.Animal.ToLowerInvariant()}.", 4);
    }
    public void Pause()
    {
        // Calling Pause twice returns to the mode that was active before the first call.
        if (Mode == Mode.Paused) { Mode = previousMode; Firing = false; }
        else { previousMode = Mode; Mode = Mode.Paused; Firing = false; }
    }
    public void Shield()
    {
        if (Mode != Mode.Battle || ShieldCooldown > 0) return;
        // The shield has a 3-second cooldown and gives 0.7 seconds of invulnerability. Update
        // clears Shielding when Invulnerable reaches zero.
        ShieldCooldown = 3; Invulnerable = .7; Shielding = true; Cue?.Invoke("shield");
        Burst(Player, 20, 2);
    }

    public void VisitWindow(Rect? window)
    {
        if (Mode != Mode.Companion) return;
        // With the pet brain active, the window is ignored and only the next visit time moves 22
        // seconds ahead.
        if (UsesPetBrain) { NextWindowVisit = Time + 22; return; }
        // A non-null window starts Walk's climb sequence at stage 1.
        platform = window; walkStage = window != null ? 1 : 0; NextWindowVisit = Time + 18;
        if (window != null) Say("Nice window. Mine now.", 4);
    }
    public void Burst(Point p, int count, int color)
    {
        for (int i = 0; i < count; i++)
        {
            // Each spark gets a random direction, a speed of 40–220 pixels per second and a life
            // of 0.3–0.95 seconds.
            double a = random.NextDouble() * Math.PI * 2;
            double s = 40 + random.NextDouble() * 180;
            double life = .3 + random.NextDouble() * .65;
            Sparks.Add(new Spark { P = p, V = new Vector(Math.Cos(a) * s, Math.Sin(a) * s), Life = life, MaxLife = life, Color = color });
        }
    }
    public void Update(double dt, Point cursor = default)
    {
        if (Mode == Mode.Paused) return;
        // A long frame hitch advances the game by at most 50 ms; for example, dt = 0.2 becomes
        // 0.05.
        dt = Math.Clamp(dt, 0, .05); Time += dt; StateTime += dt;
        Invulnerable = Math.Max(0, Invulnerable - dt); ShieldCooldown = Math.Max(0, ShieldCooldown - dt); HitFlash = Math.Max(0, HitFlash - dt);
        if (Invulnerable == 0) Shielding = false;
        for (int i = Sparks.Count - 1; i >= 0; i--)
        {
            // Sparks fall under a gravity of 140 pixels per second squared and are removed once
            // their life runs out.
            Spark spark = Sparks[i]; spark.P += spark.V * dt; spark.V.Y += 140 * dt; spark.Life -= dt;
            if (spark.Life <= 0) Sparks.RemoveAt(i);
        }

        if (Mode == Mode.Companion)
        {
            // Ground is refreshed from the pet's current area before the brain, room and
            // conversation update. This path returns before any battle logic runs.
            if (UsesPetBrain) { Ground = PetGroundAt(PetPosition); UpdateFlies(dt); Pet.Update(this, dt, cursor); Room.Update(dt, this); Conversation.Update(this); return; }
            Walk(dt);
            return;
        }
        Rect arena = Arena;
        // The player follows the cursor, kept 12 pixels inside the arena.
        Player = new Point(Math.Clamp(cursor.X, arena.Left + 12, arena.Right - 12), Math.Clamp(cursor.Y, arena.Top + 12, arena.Bottom - 12));

        if (Mode == Mode.Countdown)
        {
            if (StateTime >= 3) { Mode = Mode.Battle; StateTime = 0; Say("PHASE 01 / Minor inconvenience", 3); Cue?.Invoke("phase"); }
            return;
        }
        if (Mode is Mode.Victory or Mode.Defeat) return;
        BattleTime += dt;
        // The boss sways around the screen centre by up to min(0.26 × Width, 340) pixels
        // horizontally and bobs between y = 206 and 274.
        PetPosition = new Point(Width / 2 + Math.Sin(BattleTime * .65) * Math.Min(Width * .26, 340), 240 + Math.Sin(BattleTime * 1.1) * 34);
        FacingRight = Math.Cos(BattleTime * .65) > 0;
        // With MaxHp at 1800, the phase is 1 above 1188 HP, 2 above 594 HP, and 3 otherwise.
        int nextPhase = BossHp > MaxHp * .66 ? 1 : BossHp > MaxHp * .33 ? 2 : 3;
        if (nextPhase != Phase)
        {
            // A phase change removes all enemy shots but keeps the player's shots.
            Phase = nextPhase; enemyTimer = .8; Shots.RemoveAll(s => !s.Friendly); Burst(PetPosition, 50, nextPhase == 2 ? 1 : 3);
            Say(nextPhase == 2 ? "PHASE 02 / Unscheduled update" : "PHASE 03 / Administrator of chaos", 3);
            Cue?.Invoke("phase");
        }
        fireTimer -= dt;
        if (Firing && fireTimer <= 0)
        {
            // When the player sits on the boss, the shot aims straight up instead of normalising a
            // near-zero vector.
            Vector direction = PetPosition - Player; if (direction.Length < 1) direction = new(0, -1); direction.Normalize();
            // Held fire produces one shot every 0.11 seconds.
            Shots.Add(new Shot { P = Player, V = direction * 850, Friendly = true, Radius = 4, Life = 2 }); fireTimer = .11;
        }
        enemyTimer -= dt;
        // Enemy volleys come every 1.05, 0.8 or 0.48 seconds in phases 1, 2 and 3.
        if (enemyTimer <= 0) { Attack(); enemyTimer = Phase == 1 ? 1.05 : Phase == 2 ? .8 : .48; }
        messageTimer -= dt;
        if (messageTimer <= 0)
        {
            string[] lines = ["Your cursor has terrible posture.", "I have downloaded more confidence.", "My hitbox is a lifestyle choice.", "This could have been a loading screen.", "You wouldn't uninstall a little guy?", "Skill issue. Probably mine."];
            Say(lines[random.Next(lines.Length)], 3); messageTimer = 8;
        }

        for (int i = Shots.Count - 1; i >= 0; i--)
        {
            Shot shot = Shots[i];
            if (shot.Friendly)
            {
                Vector towardBoss = PetPosition - shot.P;
                // Friendly shots re-aim at the boss every tick, so they home in on it.
                if (towardBoss.Length > 1) { towardBoss.Normalize(); shot.V = towardBoss * 850; }
            }
            shot.P += shot.V * dt; shot.Life -= dt;
            // Shots are also removed once they pass above y = 130, beyond the arena's top edge.
            bool remove = shot.Life <= 0 || shot.P.X < -50 || shot.P.X > Width + 50 || shot.P.Y < 130 || shot.P.Y > Height + 50;
            if (shot.Friendly && (shot.P - PetPosition).Length < 51)
            {
                // Each hit deals 8 damage, so a full 1800 HP takes 225 hits.
                BossHp = Math.Max(0, BossHp - 8); HitFlash = .05; Burst(shot.P, 2, 2); remove = true;
            }
            else if (!shot.Friendly && (shot.P - Player).Length < shot.Radius + 7)
            {
                // An enemy shot that reaches the player is removed even while the player is
                // invulnerable; it just causes no damage then.
                if (Invulnerable <= 0) Hurt();
                if (Shielding) Burst(shot.P, 4, 2);
                remove = true;
            }
            if (remove) Shots.RemoveAt(i);
        }
        // Touching the boss within 58 pixels also costs a heart.
        if ((Player - PetPosition).Length < 58 && Invulnerable <= 0) Hurt();
        // Hearts are checked first, so if both sides reach zero on the same tick the result is a
        // defeat.
        if (Hearts <= 0) Finish(false);
        else if (BossHp <= 0) Finish(true);
    }
    private void UpdateFlies(double dt)
    {
        // Flies exist only for the treefrog. For any other kind they are cleared and the spawn
        // timer is held 8 seconds ahead.
        if (Pet.Kind != CompanionKind.Treefrog) { Flies.Clear(); nextFly = Time + 8; return; }
        if (Flies.Count == 0 && Time >= nextFly)
        {
            Rect area = PetAreaAt(PetPosition);
            Flies.Add(new Fly { P = new Point(area.Left + 90 + random.NextDouble() * Math.Max(1, area.Width - 180), area.Top + 110 + random.NextDouble() * Math.Max(80, area.Height * .55)), V = new Vector(65, -20) });
            // random.Next(25) yields 0–24, so the next spawn comes 18–42 seconds later.
            nextFly = Time + 18 + random.Next(25);
        }
        foreach (Fly fly in Flies)
        {
            fly.Turn -= dt;
            // Each fly turns every 0.25–1.05 seconds, taking a random velocity of up to ±85 pixels
            // per second horizontally and ±60 vertically.
            if (fly.Turn <= 0) { fly.Turn = .25 + random.NextDouble() * .8; fly.V = new Vector(-85 + random.NextDouble() * 170, -60 + random.NextDouble() * 120); }
            fly.P += fly.V * dt;
            Rect area = PetAreaAt(fly.P);
            // The fly bounces off a margin inside its area: 20 px on the sides, 50 px at the top,
            // and 100 px at the bottom. An area under 150 px tall holds it at the bottom margin.
            if (fly.P.X < area.Left + 20 || fly.P.X > area.Right - 20) fly.V.X *= -1;
            if (fly.P.Y < area.Top + 50 || fly.P.Y > area.Bottom - 100) fly.V.Y *= -1;
            fly.P = new Point(Math.Clamp(fly.P.X, area.Left + 20, area.Right - 20), Math.Clamp(fly.P.Y, Math.Min(area.Top + 50, area.Bottom - 100), area.Bottom - 100));
        }
    }
    public void SpawnFly()
    {
        // Spawns a fly only for the treefrog and only when no fly exists, placing it about 240
        // pixels right of and 180 above the pet.
        if (Pet.Kind != CompanionKind.Treefrog || Flies.Count > 0) return;
        Rect area = PetAreaAt(PetPosition);
        Flies.Add(new Fly { P = new Point(Math.Clamp(PetPosition.X + 240, area.Left + 30, area.Right - 30), Math.Max(area.Top + 80, PetPosition.Y - 180)), V = new Vector(45, -20) });
    }
    private void Hurt()
    {
        // Losing a heart grants 1.35 seconds of invulnerability and ends any active shield.
        Hearts = Math.Max(0, Hearts - 1); Invulnerable = 1.35; Shielding = false; Burst(Player, 26, 1); Cue?.Invoke("hurt");
    }
    private void Finish(bool victory)
    {
        Mode = victory ? Mode.Victory : Mode.Defeat; StateTime = 0; Shots.Clear(); Firing = false;
        // Outside Companion mode Say applies no gating, so the closing line always shows.
        Say(victory ? "Fine. You may keep the desktop." : "The taskbar sends its regards.", 60);
        if (victory) { Wins++; Burst(PetPosition, 100, 3); Won?.Invoke(); }
        Cue?.Invoke(victory ? "win" : "lose");
    }
    /// <summary>
    /// Fires a ring of evenly spaced shots, rotated further with each volley. Phase 1 sends 12
    /// shots 30° apart and turns 0.18 rad per volley; phase 3 sends 10 smaller shots and turns 0.37
    /// rad.
    /// </summary>
    private void Attack()
    {
        volley++;
        double speed = Phase == 1 ? 155 : Phase == 2 ? 185 : 205;
        int count = Phase == 1 ? 12 : Phase == 2 ? 14 : 10;
        double offset = volley * (Phase == 3 ? 0.37 : 0.18);
        for (int i = 0; i < count; i++)
        {
            double angle = Math.PI * 2 * i / count + offset;
            Shots.Add(new Shot { P = PetPosition, V = new Vector(Math.Cos(angle), Math.Sin(angle)) * speed, Radius = Phase == 3 ? 6 : 7 });
        }
        if (Phase >= 2)
        {
            Vector toward = Player - PetPosition;
            double angle = Math.Atan2(toward.Y, toward.X);
            // From phase 2 on, three fast shots are aimed at the player, spread 0.15 rad apart.
            for (int j = -1; j <= 1; j++) Shots.Add(new Shot { P = PetPosition, V = new Vector(Math.Cos(angle + j * .15), Math.Sin(angle + j * .15)) * 270, Radius = 5 });
        }
    }

    /// <summary>
    /// Drives the built-in patrol when the pet brain is off. With a platform set it runs five
    /// stages in turn: walk to a point left of the window, climb, pace along the top for 7 seconds,
    /// walk back, and descend. Without a platform it wanders to random x targets.
    /// </summary>
    private void Walk(double dt)
    {
        Climbing = false; walkTime += dt;
        double target = wanderTarget, targetGround = Ground - 32;
        if (platform is Rect area)
        {
            // The climb point is 25 pixels left of the window and 30 pixels above its top, kept at
            // least 34 pixels from the screen sides and at least 54 pixels down.
            double topX = Math.Clamp(area.Left - 25, 34, Width - 34), topY = Math.Max(54, area.Top - 30);
            if (walkStage == 1) { target = topX; if (Math.Abs(PetPosition.X - topX) < 3) walkStage = 2; }
            if (walkStage == 2) { target = topX; targetGround = topY; Climbing = true; if (Math.Abs(PetPosition.Y - topY) < 3) { walkStage = 3; walkTime = 0; } }
            if (walkStage == 3)
            {
                targetGround = topY;
                // Pacing follows a sine wave across the window top, from 50 pixels in to 60 pixels
                // before its right edge.
                target = Math.Clamp(area.Left + 50 + (Math.Sin(walkTime * .35) + 1) * Math.Max(0, area.Width - 110) / 2, 40, Width - 40);
                if (walkTime > 7) { walkStage = 4; Say("Gravity is a suggestion.", 4); }
            }
            if (walkStage == 4) { target = topX; targetGround = topY; if (Math.Abs(PetPosition.X - topX) < 3) walkStage = 5; }
            if (walkStage == 5)
            {
                target = topX; Climbing = true;
                // In stage 5 targetGround keeps its default of Ground − 32, so the pet descends to
                // the floor before the platform is cleared.
                if (Math.Abs(PetPosition.Y - targetGround) < 3) { platform = null; walkStage = 0; }
            }
        }
        else if (Math.Abs(PetPosition.X - target) < 4)
        {
            wanderTarget = 50 + random.NextDouble() * (Width - 100);
            // Most patrols are silent. Saying "my turn" after every arrival is accurate, but it turns
            // an ambient pet into a commentary machine before any trust or play has developed.
            if (random.Next(4) == 0) Say(new[] { "I patrol. You scroll.", "Zero rent. Infinite attitude.", "This taskbar has excellent footing.", "Your tabs are my natural habitat." }[random.Next(4)], 4);
        }

        // Movement is capped at 76 pixels per second horizontally, 90 pixels per second upward and
        // 160 pixels per second downward.
        double dx = Math.Clamp(target - PetPosition.X, -dt * 76, dt * 76), dy = Math.Clamp(targetGround - PetPosition.Y, -dt * 90, dt * 160);
        if (Math.Abs(dx) > .01) FacingRight = dx > 0;
        PetPosition += new Vector(dx, dy);
    }
}
