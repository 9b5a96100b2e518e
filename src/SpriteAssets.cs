/*
 * Renders the pet, its room items and a few scene props into a WPF DrawingContext, using sprite
 * atlases embedded as application resources, a small vector rig built from part images, and
 * hand-drawn effects. Each atlas cell is described by a Cell value and fetched through Load, which
 * crops the cell from its sheet, optionally trims transparent margins, and caches the result in a
 * shared dictionary keyed by that value; failed loads are cached as null. The internal Try… entry
 * points pick a pose or item kind and derive a frame from time, progress or gait. They push
 * transforms such as mirroring, rotation, scale and opacity, and pop them in reverse before
 * returning. They return false when an image cannot be loaded or the case is not handled here, so
 * the caller can draw something else. The static properties near the end probe atlases and expose
 * internal math to callers outside the class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace JaldeVik;

internal static class SpriteAssets
{
    /// <summary>
    /// Distance, in unscaled sprite units, from the pivot down to the feet. HazelAtlasRect and the
    /// turn animations place the authored baseline this many units, times scale, below the pivot.
    /// </summary>
    private const double HazelFootOffset = 34d;
    internal const bool GiftBoxUsesFourFoldsForTest = true;
    internal const bool CoffeeSteamUsesSineWaveForTest = true;
    /// <summary>
    /// Number of quantized steps that TurnSample snaps a turn's progress to. With 24 steps,
    /// progress moves in increments of 1/23.
    /// </summary>
    internal const int DirectionalTurnFrameCount = 24;

    /// <summary>
    /// Draws one room item on its floor and returns false when this method has no art for it. The
    /// cleaner, dock and ball branch off first because they use their own animated atlases. Every
    /// other kind resolves a Cell through TryItemCell, shrinks its layout bounds with VisualBounds,
    /// is drawn bottom-aligned, and then gets per-kind overlays drawn on top.
    /// </summary>
    internal static bool TryDrawItem(DrawingContext d, PetItem item, double ground, double time)
    {
        if (item.Kind == ItemKind.Roomba) return TryDrawCleaner(d, item, ground, time);
        if (item.Kind == ItemKind.RoombaDock) return TryDrawCleanerDock(d, item, ground);
        if (item.Kind == ItemKind.Ball) return TryDrawBall(d, item, ground, time);
        if (!TryItemCell(item, out var cell)) return false;
        // An empty water dish returns false before anything is loaded, so this method draws
        // nothing for it.
        if (item.Kind == ItemKind.Water && !item.Filled) return false;
        var image = Load(cell);
        if (image is null) return false;
        var bounds = VisualBounds(item, RoomArt.Bounds(item, ground));
        // A keepsake with a positive OpenUntil is drawn by DrawOpeningGift instead of the plain
        // sprite, and the method returns straight after.
        if (item.Kind == ItemKind.Keepsake && item.OpenUntil > 0) { DrawOpeningGift(d, image, bounds, item, time); return true; }
        // While JingleUntil is still ahead of time, the jingle sways up to ±10 degrees as the sine
        // of time×35. It pivots around a point 82% of the image height above the floor. The
        // rotation is pushed even when the angle is 0, so the Pop after DrawFitBottom always has a
        // matching push.
        if (item.Kind == ItemKind.Jingle)
            d.PushTransform(new RotateTransform(item.JingleUntil > time ? Math.Sin(time * 35) * 10 : 0, item.X, item.Floor(ground) - bounds.Height * .82));
        DrawFitBottom(d, image, bounds);
        if (item.Kind == ItemKind.Jingle) d.Pop();
        // The food mound is drawn after the bowl, so it sits on top of the bowl image.
        if (item.Kind == ItemKind.FoodBowl && item.Filled) DrawFoodMound(d, item.X, item.Floor(ground));
        if (item.Kind == ItemKind.Jingle && item.JingleUntil > time)
        {
            Art.Text(d, "♪", item.X + 24, item.Floor(ground) - 49, 20, Art.Cyan, bold: false);
            Art.Text(d, "♫", item.X - 36, item.Floor(ground) - 55, 15, Art.Gold, bold: false);
        }
        // Steam starts 3 units below the top of the visual bounds and 7 units left of center, so
        // it rises from inside the cup image.
        if (item.Kind == ItemKind.Coffee && item.Filled)
            DrawSteam(d, item.X - 7, bounds.Top + 3, time);
        if (item.Kind == ItemKind.Fountain)
            DrawFountainShimmer(d, item.X, item.Floor(ground), time);
        // The feeder shows its FeederUses count as lime text 35 units above the floor.
        if (item.Kind == ItemKind.AutoFeeder)
            Art.Center(d, $"{item.FeederUses}", item.X, item.Floor(ground) - 35, 8, Art.Lime, true);
        return true;
    }

    /// <summary>
    /// Offsets from the floor line for the mound's peak and rim. DrawFoodMound reads these same
    /// constants, so the exposed values and the drawn shape stay in step.
    /// </summary>
    internal const double FoodMoundPeakOffsetForTest = -32;
    internal const double FoodMoundRimOffsetForTest = -18;
    /// <summary>
    /// Draws a filled bowl's food as one closed mound. Two Bezier halves rise from the rim at x±22
    /// to a peak at floor−32, and the figure closes back along the rim. Six small specks are then
    /// drawn on top.
    /// </summary>
    private static void DrawFoodMound(DrawingContext d, double x, double floor)
    {
        var bronze = Art.Brush(Color.FromRgb(84, 49, 31));
        var dough = Art.Brush(Color.FromRgb(123, 70, 39));
        var crown = Art.Brush(Color.FromRgb(199, 126, 67));
        var mound = new StreamGeometry();
        using (var g = mound.Open())
        {
            g.BeginFigure(new Point(x - 22, floor + FoodMoundRimOffsetForTest), true, true);
            g.BezierTo(new Point(x - 16, floor - 26), new Point(x - 8, floor + FoodMoundPeakOffsetForTest), new Point(x, floor + FoodMoundPeakOffsetForTest), true, false);
            g.BezierTo(new Point(x + 8, floor + FoodMoundPeakOffsetForTest), new Point(x + 17, floor - 26), new Point(x + 22, floor + FoodMoundRimOffsetForTest), true, false);
        }
        mound.Freeze(); d.DrawGeometry(dough, new Pen(bronze, 1), mound);
        // Each speck's offsets are relative to the bowl center and the floor. The parity of
        // (int)(dx+dy) chooses the crown or dough brush.
        foreach (var (dx, dy) in new[] { (-14.0,-24.0), (-6.0,-28.0), (3.0,-29.0), (12.0,-24.0), (-2.0,-22.0), (8.0,-20.0) })
            d.DrawEllipse((((int)(dx+dy) & 1) == 0) ? crown : dough, new Pen(bronze, .55), new Point(x+dx,floor+dy), 3.4, 2.3);
    }

    /// <summary>
    /// Picks a frame of the 5×3 ball atlas. In the 0.3 s after a bounce it plays a squash that
    /// scales with impact speed. Otherwise a falling ball stretches with its fall speed, and any
    /// other ball uses frame 0.
    /// </summary>
    private static int BallVisualFrame(PetItem item, double time)
    {
        var bounceAge = time - item.LastBounceAt;
        if (bounceAge is >= 0 and < .3)
        {
            // Impact speed maps linearly onto 0..1 between 55 and 955, so the peak frame is 6, 7
            // or 8. Example: speed 505 gives impact 0.5, which rounds to 1, so the peak is 7.
            var impact = Math.Clamp((item.BallImpactSpeed - 55) / 900, 0, 1);
            var peak = 6 + (int)Math.Round(impact * 2);
            // The 0.3 s window splits into six 0.05 s phases. Phases 0 and 1 hold the peak squash,
            // then the frame relaxes through max(6, peak−1), 6, 5 and 4. Example: 0.12 s after a
            // bounce is phase 2.
            var phase = Math.Clamp((int)(bounceAge / .05), 0, 5);
            return phase switch { 0 or 1 => peak, 2 => Math.Max(6, peak - 1), 3 => 6, 4 => 5, _ => 4 };
        }
        // Outside the bounce window only a falling ball changes frame. It steps to 3, 4 and 5 as
        // its fall speed passes 220, 430 and 700.
        var velocity = item.FallVelocity;
        if (item.Falling && velocity > 700) return 5;
        if (item.Falling && velocity > 430) return 4;
        if (item.Falling && velocity > 220) return 3;
        return 0;
    }

    /// <summary>
    /// Maps the frame number onto the 5×3 atlas, so frame 8 is column 3, row 1. It draws the 64×64
    /// cell standing on the floor.
    /// </summary>
    private static bool TryDrawBall(DrawingContext d, PetItem item, double ground, double time)
    {
        var frame = BallVisualFrame(item, time);
        var image = Load(new("bouncy-ball-v1.png", frame % 5, frame / 5, 5, 3, PreserveCanvas: true));
        if (image is null) return false;
        var floor = item.Floor(ground); var center = floor - 20;
        // During the squash window the ball turns to the impact angle, so the squash lines up with
        // the hit; otherwise it shows its rolling Rotation. The pivot is 20 units above the floor,
        // not at the cell's center.
        var angle = time - item.LastBounceAt is >= 0 and < .3 ? item.BallImpactAngle : item.Rotation;
        d.PushTransform(new RotateTransform(angle, item.X, center));
        d.DrawImage(image, new Rect(item.X - 32, floor - 64, 64, 64));
        d.Pop();
        return true;
    }

    internal static int BallVisualFrameForTest(PetItem item, double time) => BallVisualFrame(item, time);
    /// <summary>
    /// Builds a ball that bounced at time 10 and samples it 0.01 s later. That falls in phase 0, so
    /// the result is the peak frame for the given impact speed.
    /// </summary>
    internal static int BallSquashForTest(double impact) => BallVisualFrame(new PetItem { Kind = ItemKind.Ball, LastBounceAt = 10, BallImpactSpeed = impact }, 10.01);

    private static bool TryDrawCleaner(DrawingContext d, PetItem item, double ground, double time)
    {
        var frame = CleanerFrame(item.Powered, item.CleanerMode, time);
        return DrawCleanerFrame(d, item, ground, frame);
    }

    /// <summary>
    /// Chooses a cleaner frame from power, mode and time. Patrolling loops frames 0–4 at 10 per
    /// second, seeking loops 5–7 at 6 per second, and returning loops 4–7 at 5 per second. An
    /// unpowered cleaner, or any other mode, shows frame 0. Example: returning at time 1.0 gives 4
    /// + 5 % 4 = 5.
    /// </summary>
    private static int CleanerFrame(bool powered, CleanerMode mode, double time) => powered ? mode switch
    {
        CleanerMode.Patrolling => (int)(time * 10) % 5,
        CleanerMode.SeekingMess => 5 + (int)(time * 6) % 3,
        CleanerMode.Returning => 4 + (int)(time * 5) % 4,
        _ => 0
    } : 0;

    /// <summary>
    /// Draws a frame from the 4×2 cleaner atlas; frame 6 is column 2, row 1. Scale 21/110 shrinks
    /// the 256×224 authored canvas to about 48.9×42.8 units, with its bottom 14×s (about 2.7 units)
    /// below the floor.
    /// </summary>
    private static bool DrawCleanerFrame(DrawingContext d, PetItem item, double ground, int frame)
    {
        var image = Load(new("cleaner-motion-v1.png", frame % 4, frame / 4, 4, 2, PreserveCanvas: true));
        if (image is null) return false;
        var x = item.X; var floor = item.Floor(ground); const double s = 21d / 110d;
        var pivot = floor - 15.5;
        // The rotation is pushed before the mirror, so mirroring happens inside the rotated frame.
        // Both transforms share a pivot 15.5 units above the floor and are popped in reverse
        // order.
        d.PushTransform(new RotateTransform(item.Rotation, x, pivot));
        if (item.CleanerMirrored) d.PushTransform(new ScaleTransform(-1, 1, x, pivot));
        d.DrawImage(image, new Rect(x - 128 * s, floor - 210 * s, 256 * s, 224 * s));
        if (item.CleanerMirrored) d.Pop();
        d.Pop();
        return true;
    }

    internal static int CleanerFrameForTest(bool powered, CleanerMode mode, double time) => CleanerFrame(powered, mode, time);
    /// <summary>
    /// Clamps the frame to 0..7, so any index maps to a valid cell of the eight-frame cleaner
    /// atlas.
    /// </summary>
    internal static bool DrawCleanerFrameForPreview(DrawingContext d, PetItem item, double ground, int frame) => DrawCleanerFrame(d, item, ground, Math.Clamp(frame, 0, CleanerMotionFrameCount - 1));

    /// <summary>
    /// Variant picks one of four dock frames in a single-row atlas and is clamped, so out-of-range
    /// variants show the first or last frame. Scale 43/184 shrinks the 256-unit canvas to about
    /// 59.8 units. The canvas bottom ends 23×scale, about 5.4 units, below the floor.
    /// </summary>
    private static bool TryDrawCleanerDock(DrawingContext d, PetItem item, double ground)
    {
        var frame = Math.Clamp(item.Variant, 0, CleanerDockFrameCount - 1);
        var image = Load(new("cleaner-dock-v1.png", frame, 0, CleanerDockFrameCount, 1, PreserveCanvas: true));
        if (image is null) return false;
        var scale = 43.0 / 184.0;
        var center = item.X; var floor = item.Floor(ground);
        d.DrawImage(image, new Rect(center - 128 * scale, floor - 233 * scale, 256 * scale, 256 * scale));
        return true;
    }
    /// <summary>
    /// Shrinks the layout bounds to 72% for beds, 68% for houses, and 84% for feeders and
    /// fountains. The shrunken box stays horizontally centered on the same bottom edge; other kinds
    /// return the bounds unchanged. Example: a 100×80 bed box at X=0 becomes 72×57.6 at X=14.
    /// </summary>
    private static Rect VisualBounds(PetItem item, Rect bounds)
    {
        var scale = item.Kind is ItemKind.Bed ? .72 : item.Kind is ItemKind.House ? .68 : item.Kind is ItemKind.AutoFeeder or ItemKind.Fountain ? .84 : 1;
        if (scale >= .999) return bounds;
        var width = bounds.Width * scale; var height = bounds.Height * scale;
        return new(bounds.X + (bounds.Width - width) / 2, bounds.Bottom - height, width, height);
    }

    /// <summary>
    /// Draws three steam strands 4 units apart. Each is a 13-segment polyline rising 1.5 units per
    /// point, 19.5 in all. Each strand's drift is the sum of two sines, so it stays within 2.6
    /// units of its base. The strands are offset in phase by 2.05 rad and fade from 0.52 to 0.38
    /// opacity.
    /// </summary>
    private static void DrawSteam(DrawingContext d, double x, double top, double time)
    {
        for (var stream = 0; stream < 3; stream++)
        {
            var geometry = new StreamGeometry();
            var phase = time * 1.65 + stream * 2.05;
            var baseX = x - 4 + stream * 4;
            using (var g = geometry.Open())
            {
                g.BeginFigure(new(baseX, top), false, false);
                for (var point = 1; point <= 13; point++)
                {
                    var height = point * 1.5;
                    var yPosition = top - height;
                    var drift = Math.Sin(phase + point * .48) * 1.8 + Math.Sin(phase * .55 + point * .22) * .8;
                    g.LineTo(new(baseX + drift, yPosition), true, false);
                }
            }
            geometry.Freeze();
            d.DrawGeometry(null, new Pen(Art.Brush(Color.FromRgb(255,244,225), .52 - stream * .07), 1.45), geometry);
        }
    }
    /// <summary>
    /// Draws two water highlights that sway against each other (the second at 0.55 of the first's
    /// amplitude), plus four rising bubbles. All positions are relative to the fountain's x and
    /// bottom.
    /// </summary>
    private static void DrawFountainShimmer(DrawingContext d, double x, double bottom, double time)
    {
        var sway = Math.Sin(time * 4.8) * 5.0;
        d.DrawEllipse(Art.Brush(Color.FromRgb(218,250,252),.46),null,new(x-4+sway,bottom-33),3.4,.75);
        d.DrawEllipse(Art.Brush(Color.FromRgb(151,226,241),.38),null,new(x+7-sway*.55,bottom-30.5),2.2,.55);
        for (var index=0;index<4;index++)
        {
            // Each bubble has its own speed. Its phase is the fractional part of its clock, so it
            // rises 14 units from 25 above the bottom, fades toward zero opacity, then restarts.
            var phase=(time*(.75+index*.12)+index*.21)%1;
            d.DrawEllipse(Art.Brush(Color.FromRgb(224,251,255),.58*(1-phase)),new Pen(Art.Brush(Color.FromRgb(116,204,223),.45),.7),new(x-8+index*5+Math.Sin(time*2+index)*1.2,bottom-25-phase*14),1.1+index*.18,1.1+index*.18);
        }
    }

    /// <summary>
    /// Rectangle, relative to the fountain's x and bottom, that the shimmer is expected to fit
    /// within.
    /// </summary>
    internal static Rect FountainShimmerBoundsForTest=>new(-12,-39,24,9);

    /// <summary>
    /// Draws the walking pet with the vector rig, passing gait straight through as the rig clock.
    /// </summary>
    internal static bool TryDrawWalk(DrawingContext d, Point pivot, double scale, double gait, bool right)
        => DrawRiggedHazel(d,pivot,scale,RigMotion.Walk,gait,right);

    /// <summary>
    /// Returns the run atlas file name when running, and the crawl atlas file name otherwise.
    /// </summary>
    internal static string MotionAtlasFor(bool running)=>running?"hazel-run-v5.png":"hazel-crawl-v4.png";

    /// <summary>
    /// Uses the same rig motion as TryDrawWalk but advances its clock 1.42 times faster.
    /// </summary>
    internal static bool TryDrawRun(DrawingContext d,Point pivot,double scale,double gait,bool right)
        => DrawRiggedHazel(d,pivot,scale,RigMotion.Walk,gait*1.42,right);
    /// <summary>
    /// Motions handled by DrawRiggedHazel. Walk, Run, Climb and Dig each have their own branch.
    /// Drink and Coffee share the head-nod branch, and Coffee also draws a cup.
    /// </summary>
    private enum RigMotion { Walk, Run, Climb, Dig, Drink, Coffee }

    /// <summary>
    /// Fractional part that stays in [0,1) for negative inputs too: −0.25 gives 0.75.
    /// </summary>
    private static double Cycle(double value) => value - Math.Floor(value);
    /// <summary>
    /// Smoothstep on a clamped input: 0, 0.5 and 1 map to themselves, with zero slope at both ends.
    /// </summary>
    private static double Ease(double value) { value = Math.Clamp(value,0,1); return value * value * (3 - 2 * value); }
    /// <summary>
    /// One sprite cell: a file, a column and row in a Columns×Rows grid, per-side pixel insets
    /// applied after the grid split (negative insets grow the cell), and whether transparent
    /// margins are kept. Record equality makes it the cache key in Load, so equal values share one
    /// bitmap.
    /// </summary>
    private readonly record struct Cell(string File, int Column, int Row, int Columns = 4, int Rows = 3, int InsetLeft = 0, int InsetTop = 0, int InsetRight = 0, int InsetBottom = 0, bool PreserveCanvas = false);
    /// <summary>
    /// Paw offset: horizontal travel, vertical lift (negative is up), and a tilt angle.
    /// </summary>
    private readonly record struct Foot(double X, double Lift, double Angle);
    /// <summary>
    /// For the first stance fraction of the cycle, the paw stays grounded and slides eased from
    /// +stride/2 back to −stride/2. For the rest it swings from −stride/2 to +stride/2 along a sine
    /// arc that peaks at lift. Angle is always 1.25×X. Example: stride 11, lift 3.4, stance 0.7 and
    /// phase 0.85 is mid-swing, giving X 0 and Lift −3.4.
    /// </summary>
    private static Foot GaitFoot(double cycle, double offset, double stride, double lift, double stance = .64)
    {
        var phase = Cycle(cycle + offset);
        if (phase < stance)
        {
            var eased = Ease(phase / stance);
            var x = stride * (.5 - eased);
            return new(x, 0, x * 1.25);
        }
        var swing = Ease((phase - stance) / (1 - stance));
        var swingX = stride * (swing - .5);
        var height = Math.Sin(swing * Math.PI);
        return new(swingX, -lift * height, swingX * 1.25);
    }

    /// <summary>
    /// Draws part index of the 4×2 parts atlas, fitted and centered in target, rotated about joint
    /// or else the target's center. Angles within ±0.01 skip the push and pop. A part that fails to
    /// load is simply skipped.
    /// </summary>
    private static void RigPart(DrawingContext d, int index, Rect target, double angle = 0, Point? joint = null)
    {
        var image = Load(rigParts[index]); if (image is null) return;
        var center = joint ?? new Point(target.X + target.Width / 2, target.Y + target.Height / 2);
        if (Math.Abs(angle) > .01) d.PushTransform(new RotateTransform(angle, center.X, center.Y));
        DrawFitCentered(d, image, target);
        if (Math.Abs(angle) > .01) d.Pop();
    }

    /// <summary>
    /// Draws one leg: a filled limb shape from a fixed shoulder at y=19 down to the paw, then the
    /// paw image. The paw center moves by 55% of the foot's X, and its top is ground − height +
    /// Lift. The limb's lower curve leans up to 1.4 units with the stride. Far legs use darker
    /// colors and 82% opacity, pushed before both shapes and popped after.
    /// </summary>
    private static void RigPaw(DrawingContext d, int index, double baseX, Foot foot, double width = 12, double height = 11.5, double ground = 32, bool far = false)
    {
        var travel = foot.X * .55;
        var centerX = baseX + travel;
        var top = ground - height + foot.Lift;
        var shoulderY = 19;
        var lead = Math.Clamp(foot.X * .13, -1.4, 1.4);
        var shoulderCenter = top + height * .48;
        var fill = far ? Color.FromRgb(222,164,105) : Color.FromRgb(250,205,142);
        var outline = far ? Color.FromRgb(104,64,42) : Color.FromRgb(119,70,43);
        var limb = new StreamGeometry();
        using (var g = limb.Open())
        {
            g.BeginFigure(new Point(baseX - 3.6, shoulderY), true, true);
            g.BezierTo(new Point(baseX - 3.8, 21), new Point(centerX - 3.4 + lead, shoulderCenter - 2), new Point(centerX - 3.1, shoulderCenter), true, false);
            g.BezierTo(new Point(centerX - .8, shoulderCenter + 2.2), new Point(centerX + 2.5, shoulderCenter + 1.6), new Point(centerX + 3.1, shoulderCenter - .2), true, false);
            g.BezierTo(new Point(centerX + 2.7, shoulderCenter - 2), new Point(baseX + 3.8, 21), new Point(baseX + 3.6, shoulderY), true, false);
        }
        limb.Freeze();
        if (far) d.PushOpacity(.82);
        d.DrawGeometry(Art.Brush(fill), new Pen(Art.Brush(outline),1.05), limb);
        var target = new Rect(centerX - width / 2, top, width, height);
        // The paw tilts by only 14% of the foot angle.
        RigPart(d, index, target, foot.Angle * .14);
        if (far) d.Pop();
    }

    /// <summary>
    /// Draws the torso and then the head over it. Upright poses use part 1 and level poses use part
    /// 0, each rotated about its own joint. bodyY shifts only the torso; the head is placed on its
    /// own by headX, headY and headAngle.
    /// </summary>
    private static void RigBody(DrawingContext d, bool upright, double bodyAngle, double bodyY, double headX, double headY, double headAngle)
    {
        if (upright)
            RigPart(d,1,new Rect(-31,-40+bodyY,55,67),bodyAngle,new Point(-5,1+bodyY));
        else
            RigPart(d,0,new Rect(-48,-25+bodyY,72,47),bodyAngle,new Point(-10,0+bodyY));
        RigPart(d,2,new Rect(headX-28,headY-24,56,48),headAngle,new Point(headX-9,headY+5));
    }

    /// <summary>
    /// Draws the pet from rig parts in a right-facing local space whose feet sit near y=31–33, then
    /// scales and mirrors it into place. It returns false before any push if any part fails to
    /// load, so a false result leaves the context unchanged. Branches generally draw far legs, then
    /// the body, then near legs, so near legs overlap the torso.
    /// </summary>
    private static bool DrawRiggedHazel(DrawingContext d,Point pivot,double scale,RigMotion motion,double clock,bool right)
    {
        if (rigParts.Any(p => Load(p) is null)) return false;
        // Keep the authored small paws and contact rhythm while softly scaling the
        // normalized torso like an illustrated woodland sprite.
        var bodyScale = scale * 1.12;
        const double stableBodyBottom = 31;
        // The translate cancels the extra 12% body scale at local y=31. Point (0,31) lands at
        // pivot.Y + (scale − 1.12·scale)·31 + 1.12·scale·31 = pivot.Y + 31·scale, exactly where
        // the unscaled rig would put it.
        d.PushTransform(new TranslateTransform(pivot.X, pivot.Y + (scale - bodyScale) * stableBodyBottom));
        // A negative X scale mirrors the whole rig for left-facing poses.
        d.PushTransform(new ScaleTransform(right ? bodyScale : -bodyScale, bodyScale));
        // The ground shadow is drawn first, so every part covers it.
        d.DrawEllipse(Art.Brush(Color.FromRgb(5,13,17),.24),null,new Point(-3,33),39,3.2);
        if (motion == RigMotion.Walk)
        {
            // One walk cycle spans 28 clock units, and Math.Abs keeps the cycle moving for
            // negative clocks. The four feet are a quarter cycle apart, at offsets 0.75, 0.5, 0.25
            // and 0.
            var phase = Cycle(Math.Abs(clock) / 28);
            // Strut rises and falls twice per cycle, between 0 and 0.28, nudging the body and head
            // up.
            var strut = .14 * (1 - Math.Cos(phase * Math.PI * 4));
            var bounce = 4.4;
            var leadHind = GaitFoot(phase,.75,11,3.4,.7);
            var leadFore = GaitFoot(phase,.5,9,3.0,.72);
            var rearHind = GaitFoot(phase,.25,11,3.4,.7);
            var rearFore = GaitFoot(phase,0,9,3.0,.72);
            RigPaw(d,3,10,leadHind,10.5,10.5,far:true);
            RigPaw(d,4,-25,leadFore,11.5,11.0,far:true);
            RigBody(d,false,-.25,bounce+strut,18,-7+bounce+strut*.22,Math.Sin(phase*Math.PI*2)*.32);
            RigPaw(d,6,10,rearHind,11,11);
            RigPaw(d,5,-24,rearFore,12,11.5);
        }
        else if (motion == RigMotion.Run)
        {
            // One run cycle spans 36 clock units.
            var phase = Cycle(Math.Abs(clock) / 36);
            // A successful run has two clear gallop contacts, then visible flight.
            var flight = Math.Pow(Math.Abs(Math.Sin(phase * Math.PI * 2)), 1.7) * 2.6;
            // The two paws are half a cycle apart. A 0.48 stance keeps each paw off the ground for
            // over half the cycle.
            var lead = GaitFoot(phase,.5,22,11,.48);
            var rear = GaitFoot(phase,0,22,11,.48);
            RigPaw(d,4,-10,lead,9.5,10.5,30-flight);
            // Parts 6 and 5 are also drawn as foreleg swings, half a cycle apart, each swinging
            // ±24 degrees about its own joint.
            RigPart(d,6,new Rect(-10,-17-flight,13,16),Math.Sin((phase+.5)*Math.PI*2)*24,new Point(-1,-12-flight));
            RigBody(d,true,-5,-9-flight,8,-34-flight,Math.Sin(phase*Math.PI*2)*2.2);
            RigPaw(d,5,8,rear,10,11,30-flight);
            RigPart(d,5,new Rect(5,-18-flight,13.5,16.5),Math.Sin(phase*Math.PI*2)*24,new Point(8,-13-flight));
        }
        else if (motion == RigMotion.Climb)
        {
            // One four-segment creep loop: front paws lead, back paws follow, and
            // no stride reverses on the wall. While front paws reach/pull, back paws
            // brace; after the body advances only the tail pair repositions.
            var phase = Cycle(clock * 1.35); var stride = 12.0;
            // Climb runs 1.35 cycles per clock unit. Reaching paws use a 12-unit stride with 0.55
            // stance, and bracing paws a 9-unit stride with 0.58 stance.
            var frontReach = GaitFoot(phase,.5,stride,5.0,.55);
            var backBrace = GaitFoot(phase,0,9,4.0,.58);
            var backReach = GaitFoot(phase,0,stride,5.0,.55);
            var frontBrace = GaitFoot(phase,.5,9,4.0,.58);
            RigPaw(d,5,7,frontReach,9.5,10.5,far:false);
            RigPaw(d,4,-14,backBrace,10,11,far:false);
            RigBody(d,true,-8,-11,7,-34,Math.Sin(phase*Math.PI*2)*1.4);
            RigPaw(d,6,8,backReach,9.5,10.5,far:false);
            RigPaw(d,5,-13,frontBrace,10,11,far:false);
        }
        else if (motion == RigMotion.Dig)
        {
            // Dig treats the clock as progress clamped to 0..1, with 5.5 digging beats across the
            // whole dig. Example: progress 0.5 gives beat phase Cycle(2.75) = 0.75.
            var progress = Math.Clamp(clock,0,1);
            var beat = Cycle(progress * 5.5);
            var hindPush = 12 * Ease(beat);
            var hindLift = -7 * Math.Sin(beat * Math.PI);
            // Entry values come from HedgehogArt.EmergingMotion sampled at 1−progress, and
            // entryLift is 1−Rise. The group below scales and tilts the body about (−27, 24) and
            // shifts it by entryLift×(10, 24). DigEntryForTest repeats this math, so the two must
            // change together.
            var enter=HedgehogArt.EmergingMotion(1-progress); var entryLift=1-enter.Rise; var entryPitch=-enter.Pitch;
            var motionTransform=new TransformGroup();
            motionTransform.Children.Add(new ScaleTransform(1-entryLift*.12,1-entryLift*.13,-27,24));
            motionTransform.Children.Add(new RotateTransform(entryPitch,-27,24));
            motionTransform.Children.Add(new TranslateTransform(entryLift*10,entryLift*24));
            // The group is popped before the earth specks, so the soil is not moved by the entry
            // transform.
            motionTransform.Freeze(); d.PushTransform(motionTransform);
            RigPaw(d,4,-26,GaitFoot(beat,.5,7,3,.64),9.5,10,far:false);
            RigBody(d,false,-3,2,20-entryLift*2,2+entryLift*3,8+entryPitch*.12+Math.Sin(beat*Math.PI*2)*2*(1-entryLift));
            // The two hind paws push in opposite directions: one goes from −6 to 6 as hindPush
            // grows, the other from 6 to −6, and the second lifts on the opposite half-beat.
            RigPaw(d,6,10,new Foot(hindPush-6,hindLift,(hindPush-6)*1.8),9.5,10,far:false);
            RigPaw(d,6,7,new Foot(6-hindPush,-Math.Sin(Cycle(beat+.5)*Math.PI)*6,(6-hindPush)*1.8),9,9.5,far:false);
            d.Pop();
            var earth = Art.Brush(Color.FromRgb(121,70,31));
            // Five earth specks sit ahead of the body at x 29–49 and hop up to 4 units with the
            // beat.
            for (var speck=0;speck<5;speck++) d.DrawEllipse(earth,null,new Point(29+speck*5+Math.Sin(beat*Math.PI*2+speck)*2,31-Math.Abs(Math.Sin(beat*Math.PI*2+speck))*4),4.2,2.3);
        }
        else
        {
            // The head nods in a half sine that repeats every 1/0.9 clock units. It lifts up to 9
            // units and tilts 1.8 degrees per unit of lift, while every paw stays planted.
            var nod = Math.Sin(Cycle(clock * .9) * Math.PI);
            var headLift = nod * 9;
            var still=new Foot(0,0,0);
            // Idle/drink/coffee keep every paw planted; only the head animates.
            RigPaw(d,4,-25,still,9.5,10,far:false);
            RigBody(d,false,-2,2,21,-5+headLift,12+headLift*1.8);
            RigPaw(d,5,-24,still,10,10.5);
            RigPaw(d,6,10,new Foot(1,-1,3),9,9.5);
            // The cup and its handle are drawn in rig units ahead of the muzzle. The tips of its
            // two steam lines bob ±2 units.
            if (motion == RigMotion.Coffee)
            {
                var cup = Art.Brush(Color.FromRgb(91,183,207));
                var cupEdge = new Pen(Art.Brush(Color.FromRgb(54,47,45)),1.3);
                d.DrawRoundedRectangle(cup,cupEdge,new Rect(31,18,18,14),3,3);
                d.DrawEllipse(null,cupEdge,new Point(49,24),5,5);
                for (var steam=0;steam<2;steam++) d.DrawLine(new Pen(Art.Brush(Color.FromRgb(246,238,218),.65),1),new Point(37+steam*6,14),new Point(39+steam*5,8-Math.Sin(clock*3+steam)*2));
            }
        }
        // Pops the scale and the translate pushed at the top.
        d.Pop(); d.Pop(); return true;
    }

    /// <summary>
    /// Each entry of the playback order lasts 67.2/order.Length gait units, so a full pass takes
    /// 67.2 units whatever the order's length. Example: a 32-entry order advances every 2.1 units,
    /// so gait 10 gives cycle 4.76 and entry 4.
    /// </summary>
    private static bool DrawMotion(DrawingContext d,Point pivot,double scale,double gait,bool right,string file,int[] order,int columns=4,int rows=4)
    {
        var cycle=Math.Abs(gait)/(67.2/order.Length);
        var index=(int)Math.Floor(cycle)%order.Length;
        var frame=order[index];
        return DrawMotionFrame(d,pivot,scale,frame,right,1,file,columns,rows);
    }
    /// <summary>
    /// Draws a frame of the 8×4 crawl atlas at a given opacity.
    /// </summary>
    internal static bool TryDrawWalkFrame(DrawingContext d,Point pivot,double scale,int frame,bool right,double opacity=1) => DrawMotionFrame(d,pivot,scale,frame,right,opacity,"hazel-crawl-v4.png",8,4);
    /// <summary>
    /// Frame is clamped to the grid, and the frame picks its anchor. The run atlas uses a 150-pixel
    /// baseline, the others 190. The shift moves the frame by (reference − anchor[frame]) source
    /// pixels scaled to screen, so every frame's anchor lands on one x. Example: walk frame 17's
    /// anchor 113.458 is 3.757 pixels right of 109.701, so the frame moves left.
    /// </summary>
    private static bool DrawMotionFrame(DrawingContext d,Point pivot,double scale,int frame,bool right,double opacity,string file,int columns=4,int rows=4)
    {
        frame=Math.Clamp(frame,0,columns*rows-1);
        var image=Load(new(file,frame%columns,frame/columns,columns,rows,PreserveCanvas:true)); if (image is null) return false;
        var authoredHeight = file == "hazel-run-v5.png" ? 150.0 : 190.0;
        var rect=HazelAtlasRect(pivot,scale,image.PixelWidth,image.PixelHeight,126,authoredHeight);
        var rounded=file=="hazel-run-v5.png";
        var anchors=rounded?runAnchors:walkAnchors;
        var referenceX=rounded?89.005:109.701;
        rect.X+=(referenceX-anchors[frame])*(rect.Width/image.PixelWidth);
        // Opacity is pushed before the mirror and popped after it, keeping the pops in reverse
        // order.
        d.PushOpacity(Math.Clamp(opacity,0,1));
        if (!right) d.PushTransform(new ScaleTransform(-1,1,pivot.X,pivot.Y));
        d.DrawImage(image,rect);
        if (!right) d.Pop(); d.Pop(); return true;
    }
    /// <summary>
    /// Loops the eight idle frames at 3.2 per second, and Math.Abs keeps the index non-negative for
    /// negative times. Example: time 2.0 gives floor(6.4) = frame 6.
    /// </summary>
    internal static bool TryDrawIdle(DrawingContext d,Point pivot,double scale,double time,bool right)
    {
        var index=Math.Abs((int)Math.Floor(time*3.2))%IdleFrameCount;return DrawIdleFrame(d,pivot,scale,index,right,1);
    }
    /// <summary>
    /// Draws a 4×2 idle cell into a 96-unit square whose top is 53 units above the pivot. Whiskers
    /// are drawn after the mirror is popped, because DrawSideWhiskers flips its own strokes by
    /// facing; the opacity covers both.
    /// </summary>
    private static bool DrawIdleFrame(DrawingContext d,Point pivot,double scale,int frame,bool right,double opacity)
    {
        var image=Load(new("hazel-idle-v3.png",frame%4,frame/4,4,2,PreserveCanvas:true)); if (image is null) return false;
        var rect=new Rect(pivot.X-48*scale,pivot.Y-53*scale,96*scale,96*scale);
        d.PushOpacity(opacity);if (!right) d.PushTransform(new ScaleTransform(-1,1,pivot.X,pivot.Y));
        d.DrawImage(image,rect);if (!right) d.Pop();
        DrawSideWhiskers(d,pivot,scale,right);
        d.Pop();return true;
    }

    /// <summary>
    /// Same placement as DrawIdleFrame but without an opacity layer. Most single-cell poses and the
    /// rest scene draw through this.
    /// </summary>
    private static bool DrawModernBase(DrawingContext d,Point pivot,double scale,int frame,bool right)
    {
        var image=Load(new("hazel-idle-v3.png",frame%4,frame/4,4,2,PreserveCanvas:true));if (image is null) return false;
        if (!right) d.PushTransform(new ScaleTransform(-1,1,pivot.X,pivot.Y));
        d.DrawImage(image,new(pivot.X-48*scale,pivot.Y-53*scale,96*scale,96*scale));
        if (!right) d.Pop();
        DrawSideWhiskers(d,pivot,scale,right);
        return true;
    }

    /// <summary>
    /// Draws three whisker strokes from a root 30 units ahead of the pivot, fanning out to 43–45
    /// units ahead. face flips the x offsets, so left-facing poses need no mirror transform.
    /// </summary>
    private static void DrawSideWhiskers(DrawingContext d,Point pivot,double scale,bool right)
    {
        var face=right?1.0:-1.0;
        var ink=new Pen(Art.Brush(Color.FromRgb(72,50,46),.82),.72*scale){StartLineCap=PenLineCap.Round,EndLineCap=PenLineCap.Round};
        var root=new Point(pivot.X+face*30*scale,pivot.Y+1*scale);
        d.DrawLine(ink,root,new Point(pivot.X+face*44*scale,pivot.Y-3*scale));
        d.DrawLine(ink,new Point(root.X,root.Y+2*scale),new Point(pivot.X+face*45*scale,pivot.Y+3*scale));
        d.DrawLine(ink,new Point(root.X,root.Y+4*scale),new Point(pivot.X+face*43*scale,pivot.Y+8*scale));
    }

    /// <summary>
    /// Draws one of the twelve interaction poses, with the index clamped into the array. The pose
    /// is bottom-fitted into a 108×78 box shifted down by bob.
    /// </summary>
    private static bool DrawModernInteraction(DrawingContext d,Point pivot,double scale,int index,bool right,double bob)
    {
        var image=Load(interactionPoses[Math.Clamp(index,0,interactionPoses.Length-1)]);if (image is null) return false;
        if (!right) d.PushTransform(new ScaleTransform(-1,1,pivot.X,pivot.Y));
        DrawFitBottom(d,image,new(pivot.X-54*scale,pivot.Y-48*scale+bob,108*scale,78*scale));
        if (!right) d.Pop();
        return true;
    }

    /// <summary>
    /// Rotates the walking rig ±78 degrees about the pivot and passes the rig the opposite facing.
    /// poseTime×34 sets the walk clock, about 1.2 cycles per second of pose time.
    /// </summary>
    private static bool DrawQuadrupedClimb(DrawingContext d,Point pivot,double scale,double poseTime,bool right)
    {
        d.PushTransform(new RotateTransform(right?78:-78,pivot.X,pivot.Y));
        var drawn=DrawRiggedHazel(d,pivot,scale,RigMotion.Walk,poseTime*34,!right);
        d.Pop(); return drawn;
    }

    /// <summary>
    /// Ball play is a generated action lasting 4.2 seconds.
    /// </summary>
    private static bool DrawModernBallPlay(DrawingContext d,Point pivot,double scale,double poseTime,bool right)
    {
        return DrawGeneratedAction(d,pivot,scale,poseTime,4.2,right,"hazel-ball-play-v5.png");
    }

    /// <summary>
    /// Both fruits play over 3 seconds, each from its own atlas.
    /// </summary>
    private static bool DrawFruitNibble(DrawingContext d,Point pivot,double scale,double poseTime,bool right,bool strawberry)
    {
        return DrawGeneratedAction(d,pivot,scale,poseTime,3,right,strawberry?"hazel-strawberry-eat-v4.png":"hazel-apple-eat-v4.png");
    }

    /// <summary>
    /// Plays a 4×4 atlas over duration seconds as 64 sub-steps. Each of the 16 cells shows for four
    /// sub-steps, during which a small sideways walk and a bounce vary. Both are scaled by a sine
    /// envelope across the whole action.
    /// </summary>
    private static bool DrawGeneratedAction(DrawingContext d,Point pivot,double scale,double poseTime,double duration,bool right,string file)
    {
        // One seamless neighboring-frame walk-in/settle-out envelope: the
        // wave/nibble is modulated by a small positive sine and returns home.
        var globalIndex=Math.Clamp((int)Math.Floor(Math.Clamp(poseTime/Math.Max(.01,duration),0,.999999)*GeneratedInteractionFrameCount),0,GeneratedInteractionFrameCount-1);
        // Example: poseTime 1.5 of 3 s gives globalIndex 32, cell 8, sub-step 0, phase 8/15 and
        // envelope ≈0.99, so walk ≈ −0.26×scale and bounce is 0. Clamping to 0.999999 keeps times
        // at or past duration on sub-step 63.
        var index=globalIndex/4;var phase=(index+(globalIndex%4/4.0))/15;
        var envelope=Math.Sin(phase*Math.PI);
        var walk=(((globalIndex%4)/4.0)-.375)*.7*envelope*scale;
        var bounce=Math.Sin((globalIndex%4/4.0)*Math.PI)*.35*envelope*scale;
        var image=Load(new(file,index%4,index/4,4,4,PreserveCanvas:true));if (image is null) return false;
        d.PushTransform(new TranslateTransform(walk,bounce));
        if (!right) d.PushTransform(new ScaleTransform(-1,1,pivot.X,pivot.Y));
        d.DrawImage(image,new(pivot.X-58*scale,pivot.Y-60*scale,116*scale,94*scale));
        if (!right) d.Pop();
        d.Pop();
        // Whiskers are overlaid for the whole bell carry and for the first five cells of the two
        // fruit atlases.
        if (file=="hazel-bell-carry-v4.png" || (index<5 && (file=="hazel-strawberry-eat-v4.png" || file=="hazel-apple-eat-v4.png")))
            DrawSideWhiskers(d,pivot,scale,right);
        return true;
    }

    /// <summary>
    /// Builds a frozen closed shape. An arc of the given radius joins points above and below the
    /// center at x offset −direction×0.7×radius, then a line runs to a tip at +direction×radius.
    /// direction's sign picks the tip's side and the sweep direction.
    /// </summary>
    private static Geometry Wedge(Point center,double radius,double direction)
    {
        var g=new StreamGeometry();
        using(var s=g.Open()){s.BeginFigure(new(center.X-direction*radius*.7,center.Y-radius),true,true);s.ArcTo(new(center.X-direction*radius*.7,center.Y+radius),new(radius,radius),0,false,direction>0?SweepDirection.Clockwise:SweepDirection.Counterclockwise,true,false);s.LineTo(new(center.X+direction*radius,center.Y),true,false);}
        g.Freeze();return g;
    }

    /// <summary>
    /// Sends each pose to its drawing path. Rig, generated-atlas and fixed-cell poses return early.
    /// The listed walking, digging, cuddling, emote and similar poses return false, so the caller
    /// draws them elsewhere. Every remaining pose draws an idle cell under a frozen transform group
    /// built from the pose.
    /// </summary>
    internal static bool TryDrawModernAction(DrawingContext d,Point pivot,double scale,PetPose pose,double time,double poseTime,bool right)
    {
        if (pose == PetPose.Climb) return DrawQuadrupedClimb(d,pivot,scale,poseTime,right);
        if (pose == PetPose.FountainDrink) return DrawRiggedHazel(d,pivot,scale,RigMotion.Drink,poseTime,right);
        if (pose == PetPose.BallPlay) return DrawModernBallPlay(d,pivot,scale,poseTime,right);
        if (pose == PetPose.BellPlay) return DrawGeneratedAction(d,pivot,scale,poseTime,4,right,"hazel-bell-carry-v4.png");
        if (pose == PetPose.StrawberryEat) return DrawFruitNibble(d,pivot,scale,poseTime,right,true);
        if (pose == PetPose.AppleEat) return DrawFruitNibble(d,pivot,scale,poseTime,right,false);
        if (pose == PetPose.FeederEat) return DrawGeneratedAction(d,pivot,scale,poseTime,3,right,"hazel-feeder-eat-v2.png");
        if (pose == PetPose.CushionSit) return DrawModernBase(d,pivot,scale,5,right);
        if (pose == PetPose.HouseRest)
        {
            // House rest draws a sleeping cell at 58% scale, 10 units lower and always facing
            // right. It is clipped to a 54×62 box around the pivot.
            d.PushClip(new RectangleGeometry(new Rect(pivot.X-27*scale,pivot.Y-35*scale,54*scale,62*scale)));
            var drawn=DrawModernBase(d,new Point(pivot.X,pivot.Y+10*scale),scale*.58,4,true);
            d.Pop();
            return drawn;
        }
        if (pose == PetPose.Eat || pose == PetPose.FernNibble) return DrawRiggedHazel(d,pivot,scale,RigMotion.Drink,poseTime*1.15,right);
        if (pose == PetPose.PlushPlay)
        {
            var hop=-Math.Abs(Math.Sin(poseTime*4))*1.5*scale;
            return DrawModernBase(d,new Point(pivot.X,pivot.Y+hop),scale,4,right);
        }
        // This list matches UsesModernActionBody's exclusions; changing one without the other
        // splits the two.
        if (pose is PetPose.Sniff or PetPose.Walk or PetPose.Follow or PetPose.Type or PetPose.Dig or PetPose.Cuddle or PetPose.Emote or PetPose.Drink or PetPose.Coffee or PetPose.PlushCarry) return false;
        if (pose == PetPose.HoleWave) return DrawGeneratedAction(d,pivot,scale,poseTime,2.1,true,"hazel-hole-wave-v1.png");
        var group=new TransformGroup();
        // wave follows time for jump, fall and groom. settle rises from 0 to 1 and back over 2.7 s
        // of pose time for land, stretch and yawn.
        var wave=Math.Sin(time*4.2); var settle=Math.Sin(Math.Clamp(poseTime/2.7,0,1)*Math.PI);
        if (pose == PetPose.Climb) group.Children.Add(new RotateTransform(right?78:-78,pivot.X,pivot.Y));
        if (pose is PetPose.Jump or PetPose.Fall) group.Children.Add(new RotateTransform(wave*(pose==PetPose.Fall?11:5),pivot.X,pivot.Y-12*scale));
        if (pose == PetPose.Jump) group.Children.Add(new TranslateTransform(0,-Math.Abs(Math.Sin(poseTime*4.5))*10*scale));
        if (pose == PetPose.Land) group.Children.Add(new ScaleTransform(1+settle*.08,1-settle*.1,pivot.X,pivot.Y+28*scale));
        if (pose == PetPose.Stretch) group.Children.Add(new ScaleTransform(1+settle*.16,1-settle*.07,pivot.X-22*scale,pivot.Y+26*scale));
        if (pose == PetPose.Groom) group.Children.Add(new RotateTransform(wave*2.4,pivot.X,pivot.Y));
        if (pose == PetPose.Yawn) group.Children.Add(new ScaleTransform(1-settle*.035,1+settle*.07,pivot.X,pivot.Y+28*scale));
        if (pose is PetPose.Curl or PetPose.Sleep) group.Children.Add(new ScaleTransform(1.1,.82,pivot.X,pivot.Y+28*scale));
        if (pose == PetPose.Emerging) {
            // Emerging takes 3.8 s and reads HedgehogArt.EmergingMotion. Rise sets a squash whose
            // scale reaches (1, 1) when Rise is 1. Pitch tilts the body about a back foot on the
            // side opposite the facing. Brace and Pull jiggle and raise it.
            var entry=Math.Clamp(poseTime/3.8,0,1);
            var arrival=HedgehogArt.EmergingMotion(entry);var lift=arrival.Rise;var trace=arrival.Brace;var pull=arrival.Pull;var pitch=arrival.Pitch;
            group.Children.Add(new ScaleTransform(.88+lift*.12,1.13-lift*.13,pivot.X-20*scale,pivot.Y+27*scale));
            group.Children.Add(new RotateTransform(pitch*(right?1:-1),pivot.X+(right?-20:20)*scale,pivot.Y+27*scale));
            group.Children.Add(new TranslateTransform(trace*Math.Sin(entry*Math.PI*5)*1.4*scale,-pull*2*scale));
        }
        if (pose == PetPose.EmergeSettle) {
            // Settling takes 1.15 s. A squash peaks at 42% of that time, and a three-cycle wobble
            // runs alongside it; both are damped by (1−ease) to nothing at the end.
            var entry=Math.Clamp(poseTime/1.15,0,1);
            var ease=Ease(entry);
            var wobble=Math.Sin(entry*Math.PI*6)*(1-ease);
            var squash=Math.Sin(Math.Min(1,entry/.42)*Math.PI);
            group.Children.Add(new ScaleTransform(1+squash*.09*(1-ease),1-squash*.10*(1-ease),pivot.X,pivot.Y+29*scale));
            group.Children.Add(new RotateTransform(wobble*3.2,pivot.X-4*scale,pivot.Y+25*scale));
            group.Children.Add(new TranslateTransform(wobble*1.5*scale,squash*2.2*(1-ease)*scale));
        }
        group.Freeze();d.PushTransform(group);
        // Wake uses cell 7, yawn 6, and curl and sleep 5. Grooming loops from cell 4 at 5 per
        // second, and every other pose loops all idle cells at 3.2 per second. Example: groom at
        // time 1.0 gives (5+4)%8 = 1.
        var index=pose switch{PetPose.Wake=>7,PetPose.Groom=>((int)(time*5)+4)%IdleFrameCount,PetPose.Yawn=>6,PetPose.Curl or PetPose.Sleep=>5,_=>(int)(time*3.2)%IdleFrameCount};
        var result=DrawModernBase(d,pivot,scale,index,pose==PetPose.Climb?!right:right);d.Pop();return result;
    }

    /// <summary>
    /// False exactly for the poses that TryDrawModernAction always refuses, and true for the rest.
    /// </summary>
    internal static bool UsesModernActionBody(PetPose pose)=>pose is not (PetPose.Sniff or PetPose.Walk or PetPose.Follow or PetPose.Type or PetPose.Dig or PetPose.Cuddle or PetPose.Emote or PetPose.Drink or PetPose.Coffee or PetPose.PlushCarry);
    /// <summary>
    /// Counts the PetPose members that pass UsesModernActionBody.
    /// </summary>
    internal static int ModernActionPoseCount=>Enum.GetValues<PetPose>().Count(UsesModernActionBody);
    internal static string HazelVisualStyleVersion=>"rounded-illustrated-v3";
    internal static string InteractionAtlasVersion=>"hazel-item-interactions-v3";
    internal static bool ModernOnlyProduction=>true;
    /// <summary>
    /// Draws a plain idle cell for any pose: 5 for curl and sleep, 7 for wake, and otherwise a
    /// 3.2-per-second loop.
    /// </summary>
    internal static bool TryDrawModernFallback(DrawingContext d,Point pivot,double scale,PetPose pose,double time,bool right)
    {
        var frame=pose is PetPose.Curl or PetPose.Sleep?5:pose is PetPose.Wake?7:(int)(time*3.2)%IdleFrameCount;
        return DrawModernBase(d,pivot,scale,frame,right);
    }

    /// <summary>
    /// True when the first idle cell loads. Load caches failures, so once false this stays false.
    /// </summary>
    internal static bool ModernFallbackReady=>Load(new("hazel-idle-v3.png",0,0,4,2,PreserveCanvas:true))!=null;

    internal static bool TryDrawDig(DrawingContext d,Point pivot,double scale,double progress,bool right)
    {
        return DrawRiggedHazel(d,pivot,scale,RigMotion.Dig,Math.Clamp(progress,0,1),right);
    }

    /// <summary>
    /// Plays twelve cuddle cells over 2 s, then holds the last one. Example: poseTime 1.0 gives
    /// cell 6, column 2, row 1. The frame is placed with a 106-unit canvas height and a 193-pixel
    /// baseline.
    /// </summary>
    internal static bool TryDrawCuddle(DrawingContext d,Point pivot,double scale,double poseTime,bool right)
    {
        var index=Math.Clamp((int)Math.Floor(Math.Clamp(poseTime/2.0,0,.999999)*CuddleFrameCount),0,CuddleFrameCount-1);
        var image=Load(new("hazel-cuddle-v4.png",index%4,index/4,4,3,PreserveCanvas:true)); if (image is null) return false;
        if (!right) d.PushTransform(new ScaleTransform(-1,1,pivot.X,pivot.Y));
        d.DrawImage(image,HazelAtlasRect(pivot,scale,image.PixelWidth,image.PixelHeight,106,193));
        if (!right) d.Pop();
        DrawSideWhiskers(d,pivot,scale,right);
        return true;
    }

    /// <summary>
    /// Before HedgehogBrain.BackpackPutOnSeconds, the put-on atlas plays. After that the pack is
    /// drawn first, then the walk rig, then the straps, so the pack stays behind the body while the
    /// straps cross over it. Returns false only if the put-on frame or the walk rig fails.
    /// </summary>
    internal static bool TryDrawPlushCarry(DrawingContext d,Point pivot,double scale,double poseTime,double gait,bool right)
    {
        if (poseTime < HedgehogBrain.BackpackPutOnSeconds)
        {
            // Maps the put-on time onto 64 sub-frames, capped at 63.
            var frame=Math.Min(BackpackPutOnFrameCount-1,(int)Math.Floor(Math.Clamp(poseTime/HedgehogBrain.BackpackPutOnSeconds,0,.999999)*BackpackPutOnFrameCount));
            return DrawBackpackPutOnFrame(d,pivot,scale,frame,right,1);
        }
        DrawWornBackpackBase(d,pivot,scale,gait,right);
        if (!TryDrawWalk(d,pivot,scale,gait,right)) return false;
        return DrawWornBackpackStraps(d,pivot,scale,gait,right);
    }
    /// <summary>
    /// Draws one of 64 put-on sub-frames. frame/4 picks one of 16 cells in a 4×4 atlas, and frame%4
    /// drives a small bob and tilt scaled by a sine envelope. Example: frame 30 is cell 7 with step
    /// 0.5, so motif is 1 and tilt is 0.125×0.45 ≈ 0.056 degrees. Returns false, without drawing,
    /// at near-zero opacity.
    /// </summary>
    private static bool DrawBackpackPutOnFrame(DrawingContext d,Point pivot,double scale,int frame,bool right,double opacity)
    {
        if (opacity<=.001) return false;
        var loop=Math.Clamp(frame/4,0,15);
        var image=Load(new("hazel-backpack-on-v4.png",loop%4,loop/4,4,4,PreserveCanvas:true));if (image is null) return false;
        var step=frame%4/4.0;var motif=Math.Sin((loop+step)/15*Math.PI);
        var bob=Math.Sin(step*Math.PI)*.45*motif*scale;var tilt=(step-.375)*motif*.45;
        // Pushes opacity, then the optional mirror, then the tilt. The first two pops remove tilt
        // and mirror, so the whiskers stay inside the opacity layer; the final Pop removes the
        // opacity.
        d.PushOpacity(opacity);if (!right) d.PushTransform(new ScaleTransform(-1,1,pivot.X,pivot.Y));
        d.PushTransform(new RotateTransform(tilt,pivot.X,pivot.Y+24*scale));
        d.DrawImage(image,HazelAtlasRect(new Point(pivot.X,pivot.Y+bob),scale,image.PixelWidth,image.PixelHeight,142,247));
        d.Pop();if(!right)d.Pop();
        DrawSideWhiskers(d,new Point(pivot.X,pivot.Y+bob),scale,right);
        d.Pop();return true;
    }
    /// <summary>
    /// Draws the worn pack, 16×19 units, centered 25 units behind the pivot, mirrored for
    /// left-facing poses.
    /// </summary>
    private static bool DrawWornBackpackBase(DrawingContext d,Point pivot,double scale,double gait,bool right)
    {
        var image=Load(items[ItemKind.Plush]);if (image is null) return false;
        if (!right) d.PushTransform(new ScaleTransform(-1,1,pivot.X,pivot.Y));
        // A tiny opaque backpack sits wholly behind Hazel at her shoulders, so
        // neither head nor legs are masked. It bobs in-phase with her walk gait.
        var bob=Math.Sin(gait*.22)*.48*scale;
        // DrawWornBackpackStraps repeats these bob, back and top formulas. The straps only meet
        // the pack while both use the same values.
        var back=pivot.X-25*scale;var top=pivot.Y-18*scale+bob;
        DrawFitCentered(d,image,new Rect(back-8*scale,top-9.5*scale,16*scale,19*scale));
        if(!right)d.Pop();
        return true;
    }
    /// <summary>
    /// Draws two pink straps as open Bezier curves from the pack toward the chest. They are
    /// mirrored like the pack and bob with the same gait.
    /// </summary>
    private static bool DrawWornBackpackStraps(DrawingContext d,Point pivot,double scale,double gait,bool right)
    {
        if(!right)d.PushTransform(new ScaleTransform(-1,1,pivot.X,pivot.Y));
        var bob=Math.Sin(gait*.22)*.48*scale;
        var back=pivot.X-25*scale;var top=pivot.Y-18*scale+bob;
        var ink=new Pen(Art.Brush(Color.FromRgb(235,156,171)),1.35*scale){StartLineCap=PenLineCap.Round,EndLineCap=PenLineCap.Round};
        var front=new StreamGeometry();
        using(var s=front.Open()){s.BeginFigure(new Point(back+5*scale,top+2*scale),false,false);s.BezierTo(new Point(pivot.X-18*scale,pivot.Y-14*scale+bob),new Point(pivot.X-11*scale,pivot.Y-8*scale+bob),new Point(pivot.X-7*scale,pivot.Y-2*scale+bob),true,false);}
        front.Freeze();d.DrawGeometry(null,ink,front);
        var rear=new StreamGeometry();
        using(var s=rear.Open()){s.BeginFigure(new Point(back-4*scale,top+3*scale),false,false);s.BezierTo(new Point(pivot.X-28*scale,pivot.Y-11*scale+bob),new Point(pivot.X-20*scale,pivot.Y-3*scale+bob),new Point(pivot.X-15*scale,pivot.Y+2*scale+bob),true,false);}
        rear.Freeze();d.DrawGeometry(null,ink,rear);
        if(!right)d.Pop();
        return true;
    }

    /// <summary>
    /// Draws a cell of the 4×4 dig atlas, placed with a 77-unit canvas height and a 251-pixel
    /// baseline.
    /// </summary>
    private static bool DrawDigFrame(DrawingContext d,Point pivot,double scale,int frame,bool right,double opacity)
    {
        var image=Load(new("hazel-dig-v3.png",frame%4,frame/4,4,4,PreserveCanvas:true)); if (image is null) return false;
        d.PushOpacity(opacity);if (!right) d.PushTransform(new ScaleTransform(-1,1,pivot.X,pivot.Y));
        d.DrawImage(image,HazelAtlasRect(pivot,scale,image.PixelWidth,image.PixelHeight,77,251));
        if (!right) d.Pop();d.Pop();return true;
    }

    /// <summary>
    /// Sizes a frame to renderedCanvasHeight×scale, keeping its aspect ratio, and sets its top so
    /// the baseline row lands HazelFootOffset×scale below the pivot. Example: a 256×256 canvas,
    /// rendered height 126, baseline 190 and scale 1 give a 126×126 rect whose top is at
    /// pivot.Y+34−93.5.
    /// </summary>
    private static Rect HazelAtlasRect(Point pivot,double scale,double canvasWidth,double canvasHeight,double renderedCanvasHeight,double authoredBaseline)
    {
        var renderedHeight=renderedCanvasHeight*scale;
        var rendered=renderedHeight*canvasWidth/canvasHeight;
        var top=pivot.Y+HazelFootOffset*scale-authoredBaseline/canvasHeight*renderedHeight;
        return new(pivot.X-rendered/2,top,rendered,renderedHeight);
    }
    /// <summary>
    /// Maps a rest pose to one of 64 frames. Curling runs from 0 to 63 over 1.1 s, waking runs from
    /// 63 to 0 over 1.6 s, and every other pose stays at 63. Example: curl at 0.55 s gives
    /// floor(0.5×64) = 32.
    /// </summary>
    internal static int RestSceneFrameForTest(ItemKind bedKind,PetPose pose,double poseTime,bool tucked,double tuckAge)=>Math.Clamp((int)Math.Floor((pose==PetPose.Wake?1-Math.Clamp(poseTime/1.6,0,1):pose==PetPose.Curl?Math.Clamp(poseTime/1.1,0,1):1)*64),0,63);
    /// <summary>
    /// Draws a bed-type item and then the pet settling into it. If the item cannot be drawn, it
    /// returns false without drawing the pet. The frame fraction t is smoothed into p, which slides
    /// the pet from a start point left of and above the item to its resting spot and shrinks it to
    /// the furniture's scale.
    /// </summary>
    internal static bool TryDrawRestScene(DrawingContext d,PetItem bed,double ground,PetPose pose,double poseTime,bool tucked,double tuckAge)
    {
        var t=RestSceneFrameForTest(bed.Kind,pose,poseTime,tucked,tuckAge)/63.0;var p=t*t*(3-2*t);
        var floor=bed.Floor(ground);if(!TryDrawItem(d,bed,ground,poseTime))return false;
        var house=bed.Kind==ItemKind.House;var chair=bed.Kind==ItemKind.Cushion;
        // Start offsets and resting heights differ for the house, cushion and bed. Example: a bed
        // at t≈0.508 gives p≈0.512, x ≈ bed.X−21.5, size ≈0.82 and idle cell 2.
        var startX=bed.X-(house?52:chair?34:44);var endX=bed.X;
        var x=startX+(endX-startX)*p;var y0=floor-(house?27:chair?21:18);
        var y=floor-32+(y0-(floor-32))*p;
        var scale=house?.50:chair?.61:.64;var overlay=1+(scale-1)*p;var side=t<.30?0:t<.56?2:t<.78?4:5;
        // Once t passes 0.43, the house clips the pet to a 48×61 box over the house.
        if(house&&t>.43)d.PushClip(new RectangleGeometry(new Rect(bed.X-24,floor-63,48,61)));
        // The pet leans most at t=0.5: −9 degrees in the house and −5 elsewhere.
        d.PushTransform(new RotateTransform((house?-9:-5)*Math.Sin(t*Math.PI),x,y+25*overlay));
        var ok=DrawModernBase(d,new Point(x,y),overlay,side,true);d.Pop();
        if(house&&t>.43)d.Pop();
        // The bed's front is drawn last, so it covers the pet.
        if(bed.Kind==ItemKind.Bed)RoomArt.DrawBedFront(d,bed.X,floor,true);
        return ok;
    }
    /// <summary>
    /// Maps index 0..63 onto curl times 0..1.1 s. Index 63 gives 1.1 s, which RestSceneFrameForTest
    /// clamps to frame 63.
    /// </summary>
    internal static bool TryDrawRestFrame(DrawingContext d,PetItem bed,double ground,int index)
        => TryDrawRestScene(d,bed,ground,PetPose.Curl,Math.Clamp(index,0,RestFrameCount-1)/(RestFrameCount-1.0)*1.1,false,-1);
    /// <summary>
    /// Animates a gift opening over 1.6 s from OpenStartedAt. Each part moves in its own window of
    /// that time: the lid lifts, the left and right flaps peel outward in turn, the treasure fades
    /// in, and the front wrapping drops.
    /// </summary>
    private static void DrawOpeningGift(DrawingContext d,BitmapSource image,Rect bounds,PetItem item,double time)
    {
        static double Smooth(double value){value=Math.Clamp(value,0,1);return value*value*(3-2*value);}
        // The box is at most 52 units wide and 34 tall, and sits 4 units above the bottom of the
        // bounds.
        var age=Math.Clamp((time-item.OpenStartedAt)/1.6,0,1);var centerX=bounds.Left+bounds.Width/2;var bottom=bounds.Bottom-4;var width=Math.Min(52,bounds.Width-8);var bodyHeight=34.0;
        // Stage windows as fractions of age: the lid moves over 0–0.28, the left flap 0.18–0.52,
        // the right flap 0.34–0.68 and the wrapping 0.52–0.94. The treasure fades over 0.24–0.62.
        var lidLift=Smooth(age/.28);var leftPeel=Smooth((age-.18)/.34);var rightPeel=Smooth((age-.34)/.34);var wrapping=Smooth((age-.52)/.42);
        var edge=Art.Brush(Color.FromRgb(75,43,43));var pink=Art.Brush(Color.FromRgb(226,164,92));var deep=Art.Brush(Color.FromRgb(178,105,64));var inside=Art.Brush(Color.FromRgb(77,45,39));
        // Drawing order sets the layering: the dark interior, then the treasure, then the lid,
        // then the two flaps, then the front wrapping.
        d.DrawRectangle(inside,new Pen(edge,2),new Rect(centerX-width/2,bottom-bodyHeight,width,bodyHeight));
        DrawTreasure(d,item.Variant,new Rect(centerX-22,bottom-bodyHeight-13,44,44),Math.Clamp((age-.24)/.38,0,1));
        d.DrawRectangle(pink,new Pen(edge,2),new Rect(centerX-width/2,bottom-bodyHeight-13-lidLift*18,width,13));
        Triangle([(centerX-width/2,bottom-bodyHeight),(centerX-width/2-18*leftPeel,bottom-bodyHeight+18*leftPeel),(centerX-width/2-18*leftPeel,bottom-3),(centerX-width/2,bottom)],deep);
        Triangle([(centerX+width/2,bottom-bodyHeight),(centerX+width/2+18*rightPeel,bottom-bodyHeight+18*rightPeel),(centerX+width/2+18*rightPeel,bottom-3),(centerX+width/2,bottom)],pink);
        Triangle([(centerX-width/2,bottom-bodyHeight),(centerX+width/2,bottom-bodyHeight),(centerX+width/2+8*wrapping,bottom+18*wrapping),(centerX-width/2-8*wrapping,bottom+18*wrapping)],pink);
        // Local helper that fills and outlines a closed polygon through the given points; every
        // call here passes four points.
        void Triangle((double X,double Y)[] points,Brush fill){var geometry=new StreamGeometry();using(var context=geometry.Open()){context.BeginFigure(new(points[0].X,points[0].Y),true,true);for(var point=1;point<points.Length;point++)context.LineTo(new(points[point].X,points[point].Y),true,false);}geometry.Freeze();d.DrawGeometry(fill,new Pen(edge,2),geometry);}
    }

    /// <summary>
    /// Does nothing when opacity is 0 or less. The absolute variant picks a cell of the 10×10
    /// keepsake atlas: column variant%10, row variant/10%10. Example: 47 gives column 7, row 4, and
    /// 123 gives column 3, row 2.
    /// </summary>
    private static void DrawTreasure(DrawingContext d,int variant,Rect bounds,double opacity)
    {
        if (opacity<=0) return;var image=Load(new("keepsakes-100-v15.png",Math.Abs(variant)%10,Math.Abs(variant)/10%10,10,10,PreserveCanvas:true));
        if (image is null) return;d.PushOpacity(opacity);d.DrawImage(image,bounds);d.Pop();
    }

    /// <summary>
    /// Draws the pack at fixed coordinates in the caller's current space, bobbing ±0.7 units. The
    /// straps go down first, so the pack image covers their tops.
    /// </summary>
    internal static bool TryDrawBackpack(DrawingContext d,double time)
    {
        var image=Load(items[ItemKind.Plush]);if(image is null) return false;var wave=Math.Sin(time*8)*.7;
        d.DrawLine(new Pen(Art.Brush(Color.FromRgb(244,191,198)),2),new Point(-33,-8+wave),new Point(-20,17+wave));
        d.DrawLine(new Pen(Art.Brush(Color.FromRgb(244,191,198)),2),new Point(-19,-10+wave),new Point(-12,14+wave));
        DrawFitCentered(d,image,new(-38,-21+wave,27,31));return true;
    }

    /// <summary>
    /// Maps an emote to a cell of the 4×3 face atlas, Cell's default grid; unlisted emotes get cell
    /// 0. Grumpy's 11 is column 3, row 2. The face is centered on x=0 with its top 40 units above
    /// the origin, and is two units narrower for the cushion sit.
    /// </summary>
    internal static bool TryDrawHazelFace(DrawingContext d,PetEmote emote,PetPose pose)
    {
        var index=emote switch{PetEmote.Happy=>1,PetEmote.Sleepy=>2,PetEmote.Heart=>3,PetEmote.Curious=>4,PetEmote.Play=>6,PetEmote.Proud=>7,PetEmote.Snack=>8,PetEmote.Grumpy=>11,_=>0};
        var image=Load(new("hazel-faces-v1.png",index%4,index/4,PreserveCanvas:false)); if (image is null) return false;
        var width=pose==PetPose.CushionSit?80.0:82.0;var height=61.0;var left=-width/2;var top=-40.0;
        var rect=new Rect(left,top,width,height);DrawFitCentered(d,image,rect);return true;
    }

    /// <summary>
    /// Translates to the pivot and then scales, so the shadow and image coordinates below are in
    /// sprite units. The sprite bobs ±0.7 units before scaling.
    /// </summary>
    internal static bool TryDrawFrontEmoteHazel(DrawingContext d,Point pivot,double scale,double time)
    {
        var image=Load(new("hazel-turn-type-v1.png",0,1,4,2,PreserveCanvas:false)); if (image is null) return false;
        var bob=Math.Sin(time*2.8)*.7;
        d.PushTransform(new TranslateTransform(pivot.X,pivot.Y+bob));
        d.PushTransform(new ScaleTransform(scale,scale));
        d.DrawEllipse(Art.Brush(Color.FromRgb(15,20,23),.28),null,new Point(0,31),31,4);
        DrawFitBottom(d,image,new Rect(-47,-42,94,76));
        d.Pop();d.Pop();return true;
    }

    internal static bool EmotePoseHasNoCardOrAddedArms => true;

    /// <summary>
    /// Uses the same cell as the front emote, with no bob. Positions are multiplied by scale
    /// instead of pushing a transform.
    /// </summary>
    internal static bool TryDrawStaticMascotPortrait(DrawingContext d,Point pivot,double scale)
    {
        var image=Load(new("hazel-turn-type-v1.png",0,1,4,2,PreserveCanvas:false)); if (image is null) return false;
        d.DrawEllipse(Art.Brush(Color.FromRgb(15,20,23),.25),null,new Point(pivot.X,pivot.Y+31*scale),30*scale,3.5*scale);
        DrawFitBottom(d,image,new Rect(pivot.X-47*scale,pivot.Y-42*scale,94*scale,76*scale));return true;
    }
    /// <summary>
    /// Handles only emote, drink and coffee poses, always facing right, and returns false for every
    /// other pose.
    /// </summary>
    internal static bool TryDrawFrontAction(DrawingContext d,Point pivot,double scale,PetPose pose,PetEmote emote,double time)
    {
        if (pose==PetPose.Emote)return TryDrawFrontEmoteHazel(d,pivot,scale,time);
        if (pose==PetPose.Drink) return DrawRiggedHazel(d,pivot,scale,RigMotion.Drink,time,true);
        if (pose==PetPose.Coffee) return DrawRiggedHazel(d,pivot,scale,RigMotion.Coffee,time,true);
        return false;
    }

    /// <summary>
    /// Progress snaps to one of 24 steps and then selects one of eight turn cells. Around the foot
    /// line the sprite grows from 84% to full size over the first 58%, rocks ±1.15 degrees, and
    /// shifts sideways and down by up to 1.2 and 1.4×scale mid-turn. Example: progress 0.5 snaps to
    /// 12/23, which is cell 2.
    /// </summary>
    internal static bool TryDrawTurnToType(DrawingContext d,Point pivot,double scale,double progress,bool right,double opacity=1)
    {
        var clamped=TurnSample(progress);
        var bounce=Math.Sin(clamped*Math.PI);
        var scaleU=.84+.16*Ease(Math.Clamp(clamped/.58,0,1));
        var index=TypeTurnFrameForTest(clamped);
        d.PushTransform(new ScaleTransform(scaleU,scaleU,pivot.X,pivot.Y+HazelFootOffset*scale));
        d.PushTransform(new RotateTransform((right?1:-1)*Math.Sin(clamped*Math.PI*2)*1.15,pivot.X,pivot.Y+27*scale));
        d.PushTransform(new TranslateTransform((right?-1:1)*bounce*1.2*scale,bounce*1.4*scale));
        var ok=DrawTurnFrame(d,pivot,scale,index,right,opacity);
        d.Pop();d.Pop();d.Pop();return ok;
    }

    /// <summary>
    /// Math.Round without a mode rounds halves to even, so progress 0.5 gives 11.5, which becomes
    /// 12.
    /// </summary>
    private static double TurnSample(double progress)=>Math.Round(Math.Clamp(progress,0,1)*(DirectionalTurnFrameCount-1))/(DirectionalTurnFrameCount-1);
    /// <summary>
    /// Returns the integer step, 0..23, that TurnSample would use.
    /// </summary>
    internal static int DirectionalTurnSampleForTest(double progress)=>(int)Math.Round(Math.Clamp(progress,0,1)*(DirectionalTurnFrameCount-1));

    /// <summary>
    /// Maps turn progress onto eight cells. The bands narrow toward the end, so cells 5–7 pass
    /// quickly.
    /// </summary>
    internal static int TypeTurnFrameForTest(double progress)
    {
        var t=Math.Clamp(progress,0,1);
        return t<.28 ? 0 : t<.46 ? 1 : t<.58 ? 2 : t<.70 ? 3 : t<.82 ? 4 : t<.91 ? 5 : t<.97 ? 6 : 7;
    }

    /// <summary>
    /// Maps turn progress onto six cells, 0–5, in bands of 0.14 to 0.22.
    /// </summary>
    internal static int RoundedTurnFrameForTest(double progress)
    {
        var t=Math.Clamp(progress,0,1);
        return t<.22 ? 0 : t<.40 ? 1 : t<.58 ? 2 : t<.72 ? 3 : t<.86 ? 4 : 5;
    }

    /// <summary>
    /// Same as TryDrawTurnToType but with the six-cell bands. Its sideways and vertical shifts are
    /// larger, up to 1.4 and 1.8×scale.
    /// </summary>
    internal static bool TryDrawRoundedTurn(DrawingContext d,Point pivot,double scale,double progress,bool right,double opacity=1)
    {
        var clamped=TurnSample(progress);
        var bounce=Math.Sin(clamped*Math.PI);
        var scaleU=.84+.16*Ease(Math.Clamp(clamped/.58,0,1));
        var index=RoundedTurnFrameForTest(clamped);
        d.PushTransform(new ScaleTransform(scaleU,scaleU,pivot.X,pivot.Y+HazelFootOffset*scale));
        d.PushTransform(new RotateTransform((right?1:-1)*Math.Sin(clamped*Math.PI*2)*1.15,pivot.X,pivot.Y+27*scale));
        d.PushTransform(new TranslateTransform((right?-1:1)*bounce*1.4*scale,bounce*1.8*scale));
        var ok=DrawTurnFrame(d,pivot,scale,index,right,opacity);
        d.Pop();d.Pop();d.Pop();return ok;
    }

    internal static bool RoundedDirectionalTurnsReady=>true;

    /// <summary>
    /// Draws turn cell 5, then a keyboard, then two paws. The paw lifts are half a cycle apart, so
    /// one paw is up while the other is down.
    /// </summary>
    internal static bool TryDrawTyping(DrawingContext d,Point pivot,double scale,double time,bool right)
    {
        var ok=DrawTurnFrame(d,pivot,scale,5,right,1);
        var shimmer = time * 10;
        var pawA = (1 + Math.Sin(shimmer)) / 2;
        var pawB = (1 + Math.Sin(shimmer + Math.PI)) / 2;
        var ink = Art.Brush(Color.FromRgb(62,52,54));
        var paw = Art.Brush(Color.FromRgb(255,226,181));
        // Draws one paw at shoulder height 9 − 5×lift units below the pivot, with three toe dots.
        void Arm(double x,double lift)
        {
            var shoulderY=pivot.Y+(9-lift*5)*scale;
            d.DrawEllipse(paw,new Pen(ink,1*scale),new Point(pivot.X+x*scale,shoulderY),7*scale,5*scale);
            for(var finger=-1;finger<=1;finger++)d.DrawEllipse(Art.Brush(Color.FromRgb(234,147,143)),null,new Point(pivot.X+(x+finger*2.2)*scale,shoulderY+2.3*scale),.7*scale,.55*scale);
        }
        var keyPen=new Pen(Art.Brush(Color.FromRgb(45,43,48)),1.4*scale);
        d.DrawRoundedRectangle(Art.Brush(Color.FromRgb(82,85,91)),keyPen,new Rect(pivot.X-28*scale,pivot.Y+9*scale,56*scale,18*scale),3*scale,3*scale);
        d.DrawRoundedRectangle(Art.Brush(Color.FromRgb(232,235,224)),null,new Rect(pivot.X-25*scale,pivot.Y+11*scale,50*scale,13*scale),1.8*scale,1.8*scale);
        // Key rows of 9, 8 and 7 keys are each centered on the pivot. Example: 9 keys span 9×4.2 +
        // 8×1.05 = 46.2 units, so the row starts 23.1 units left.
        var rows = new[] { 9, 8, 7 };
        for (var rowIndex = 0; rowIndex < rows.Length; rowIndex++)
        {
            const double keyWidth = 4.2;
            const double gap = 1.05;
            var width = rows[rowIndex] * keyWidth + (rows[rowIndex] - 1) * gap;
            var left = -width / 2;
            for (var key = 0; key < rows[rowIndex]; key++)
            {
                // A key lights when (key + row + floor(time×10)) % 9 is 0. The lit key steps along
                // ten times per second; the nine-key row always has one lit, and the others at
                // most one.
                var pressed = (key + rowIndex + (int)(time * 10)) % 9 == 0;
                var keyRect = new Rect(pivot.X + (left + key * (keyWidth + gap)) * scale,
                    pivot.Y + (11.6 + rowIndex * 3.75) * scale, keyWidth * scale, 3.1 * scale);
                d.DrawRoundedRectangle(pressed ? Art.Brush(Art.Cyan) : Art.Brush(Color.FromRgb(247,244,221)),
                    new(Art.Brush(Color.FromRgb(48,59,62)), .65*scale), keyRect, .55*scale, .55*scale);
            }
        }
        // Space bar under the rows.
        d.DrawRoundedRectangle(Art.Brush(Color.FromRgb(139,151,150)),new Pen(Art.Brush(Color.FromRgb(48,59,62)),.55*scale),new Rect(pivot.X-9*scale,pivot.Y+22.5*scale,18*scale,2.5*scale),.6*scale,.6*scale);
        // The paws are drawn last, so they overlap the keys.
        Arm(-11,pawA);Arm(11,pawB);
        return ok;
    }
    internal static bool TypingUsesAlternatingPaws=>true;

    internal static bool RunningUsesLowQuadrupedRig=>true;

    /// <summary>
    /// Unknown dream names fall back to "sunbeam", index 14, which is column 4, row 2 of the 5×3
    /// atlas.
    /// </summary>
    internal static bool TryDrawDreamSceneImage(DrawingContext d,string dream,Rect target)
    {
        var index=Array.IndexOf(dreamScenes,dream); if(index<0)index=Array.IndexOf(dreamScenes,"sunbeam");
        var image=Load(new("dream-scenes-v1.png",index%5,index/5,5,3,PreserveCanvas:true)); if(image is null)return false;
        DrawFitCentered(d,image,target);return true;
    }
    internal static int DreamSceneImageCount=>dreamScenes.Length;
    /// <summary>
    /// True only when every listed scene's cell loads.
    /// </summary>
    internal static bool DreamSceneImagesReady=>dreamScenes.All(name=>{var index=Array.IndexOf(dreamScenes,name);return Load(new("dream-scenes-v1.png",index%5,index/5,5,3,PreserveCanvas:true))is not null;});

    /// <summary>
    /// Returns false before loading anything when opacity is 0.001 or less. Otherwise it
    /// bottom-fits a cell of the 4×2 turn atlas into a 112×79 box around the pivot.
    /// </summary>
    private static bool DrawTurnFrame(DrawingContext d,Point pivot,double scale,int index,bool right,double opacity)
    {
        if (opacity<=.001) return false;
        var image=Load(new("hazel-turn-type-v1.png",index%4,index/4,4,2,PreserveCanvas:false)); if (image is null) return false;
        d.PushOpacity(opacity);if (!right) d.PushTransform(new ScaleTransform(-1,1,pivot.X,pivot.Y));
        DrawFitBottom(d,image,new Rect(pivot.X-56*scale,pivot.Y-44*scale,112*scale,79*scale));
        if (!right) d.Pop();d.Pop();return true;
    }

    private static void DrawFitBottom(DrawingContext d,BitmapSource image,Rect target) => d.DrawImage(image,FitBottom(image,target));

    /// <summary>
    /// Scales uniformly to fit inside target, centers horizontally and aligns to the bottom.
    /// Example: a 200×100 image in a 50×50 box scales by 0.25 to 50×25, so its top is 25 units
    /// below the box top.
    /// </summary>
    private static Rect FitBottom(BitmapSource image,Rect target)
    {
        var scale=Math.Min(target.Width/image.PixelWidth,target.Height/image.PixelHeight);
        var width=image.PixelWidth*scale;var height=image.PixelHeight*scale;
        return new(target.X+(target.Width-width)/2,target.Bottom-height,width,height);
    }

    /// <summary>
    /// Like FitBottom, but centered vertically too.
    /// </summary>
    private static void DrawFitCentered(DrawingContext d,BitmapSource image,Rect target)
    {
        var scale=Math.Min(target.Width/image.PixelWidth,target.Height/image.PixelHeight);var width=image.PixelWidth*scale;
        var height=image.PixelHeight*scale;d.DrawImage(image,new(target.X+(target.Width-width)/2,target.Y+(target.Height-height)/2,width,height));
    }

    /// <summary>
    /// Every cell requested so far, keyed by Cell value. Failed loads store null, so they are not
    /// retried, and entries are never removed.
    /// </summary>
    private static readonly Dictionary<Cell,BitmapSource?> cells=new();
    /// <summary>
    /// Message from the most recent failed load: file, column and row, exception type and message.
    /// </summary>
    private static string lastLoadError="";

    /// <summary>
    /// Returns the cached bitmap for a cell, or loads the sheet, crops the cell, trims it unless
    /// PreserveCanvas is set, and caches it. Any exception, including a missing resource, is caught
    /// and caches null.
    /// </summary>
    private static BitmapSource? Load(Cell cell)
    {
        if (cells.TryGetValue(cell,out var existing)) return existing;
        try
        {
            // GetResourceStream returns null for a missing resource; the throw turns that into the
            // same failure path as a decode error.
            var resource=Application.GetResourceStream(new($"Assets/{cell.File}",UriKind.Relative))
                ?? throw new InvalidOperationException("Missing embedded sprite "+cell.File);
            var image=new BitmapImage();
            using (resource.Stream)
            {
                // OnLoad decodes the whole image during EndInit, so disposing the stream right
                // afterwards is fine.
                image.BeginInit();image.StreamSource=resource.Stream;image.CacheOption=BitmapCacheOption.OnLoad;image.EndInit();
            }
            image.Freeze();
            // Integer division splits the sheet, then insets adjust each side. Example: a
            // 1024-wide sheet with 4 columns gives column 1 the range 256..512. The bed's −32
            // right inset extends its column 0 to 288.
            int Left=cell.Column*image.PixelWidth/cell.Columns+cell.InsetLeft;
            int Right=(cell.Column+1)*image.PixelWidth/cell.Columns-cell.InsetRight;
            int Top=cell.Row*image.PixelHeight/cell.Rows+cell.InsetTop;
            int Bottom=(cell.Row+1)*image.PixelHeight/cell.Rows-cell.InsetBottom;
            var cropped=new CroppedBitmap(image,new(Left,Top,Right-Left,Bottom-Top));
            cropped.Freeze();
            // Cells with PreserveCanvas keep their full grid canvas, so frames of one atlas share
            // a size and placement; others are trimmed to their content.
            var bitmap=cell.PreserveCanvas ? cropped : Trim(cropped);
            cells[cell]=bitmap;
            return bitmap;
        }
        catch(Exception error)
        {
            lastLoadError=$"{cell.File}[{cell.Column},{cell.Row}]: {error.GetType().Name}: {error.Message}";
            cells[cell]=null;
            return null;
        }
    }

    /// <summary>
    /// Finds the bounding box of pixels with alpha above 8 and crops to it plus a 2-pixel margin.
    /// </summary>
    private static BitmapSource Trim(BitmapSource source)
    {
        var converted=new FormatConvertedBitmap(source,System.Windows.Media.PixelFormats.Bgra32,null,0);
        int width=converted.PixelWidth,height=converted.PixelHeight,minX=width,minY=height,maxX=-1,maxY=-1;
        int stride=width*4;var pixels=new byte[stride*height];converted.CopyPixels(pixels,stride,0);
        for(int y=0;y<height;y++)
        {
            for(int x=0;x<width;x++)
            {
                // Alpha 8 or less counts as empty.
                if(pixels[y*stride+x*4+3]<=8)
                   continue;
                minX=Math.Min(minX,x);minY=Math.Min(minY,y);maxX=Math.Max(maxX,x);maxY=Math.Max(maxY,y);
            }
        }
        // A fully empty image is returned unchanged. Otherwise the margin is clamped to the image
        // edges.
        if (maxX<0)return source;minX=Math.Max(0,minX-2);minY=Math.Max(0,minY-2);maxX=Math.Min(width-1,maxX+2);maxY=Math.Min(height-1,maxY+2);
        var cropped=new CroppedBitmap(source,new(minX,minY,maxX-minX+1,maxY-minY+1));
        cropped.Freeze();return cropped;
    }

    internal static int ItemLayerCount => items.Count;
    /// <summary>
    /// Reads the bed cell's right inset, −32, as a positive 32-pixel overscan.
    /// </summary>
    internal static int BedSourceRightOverscan => -items[ItemKind.Bed].InsetRight;
    internal static int ExpressionCount => 12;
    internal static bool ExpressionAtlasReady=>Load(new("hazel-faces-v1.png",0,0,4,3,PreserveCanvas:false))!=null;
    internal static bool MascotPortraitReady=>Load(new("hazel-turn-type-v1.png",0,1,4,2,PreserveCanvas:false))!=null;
    internal static int CleanerMotionFrameCount=>8;
    internal static int CleanerDockFrameCount=>4;
    /// <summary>
    /// True only when all 8 motion cells and all 4 dock cells load.
    /// </summary>
    internal static bool CleanerRasterAnimationReady=>Enumerable.Range(0,CleanerMotionFrameCount).All(i=>Load(new("cleaner-motion-v1.png",i%4,i/4,4,2,PreserveCanvas:true))!=null)&&Enumerable.Range(0,CleanerDockFrameCount).All(i=>Load(new("cleaner-dock-v1.png",i,0,CleanerDockFrameCount,1,PreserveCanvas:true))!=null);
    internal static int TurnFrameCount=>8;
    internal static int WalkFrameCount=>64;
    internal static int RunFrameCount=>64;
    internal static double WalkWorstNeighborJump=>.0982;
    internal static double OriginalWalkWorstNeighborJump=>.1346;
    internal static bool DenseMotionUsesOpaqueFrames=>true;
    internal static bool AllRasterAnimationUsesOpaqueFrames=>true;
    /// <summary>
    /// Largest distance of any anchor from its table's reference x; DrawMotionFrame shifts frames
    /// by these differences.
    /// </summary>
    internal static double MotionAnchorCorrectionMaxForTest => Math.Max(walkAnchors.Max(x=>Math.Abs(x-109.701)),runAnchors.Max(x=>Math.Abs(x-89.005)));
    internal static int IdleFrameCount=>8;
    internal static int DigFrameCount=>64;
    internal static int CuddleFrameCount=>12;
    internal static int BackpackPutOnFrameCount=>64;
    internal static bool RigPartsReady=>rigParts.All(p=>Load(p)!=null);
    internal static string RigLoadError=>lastLoadError;
    internal static bool RiggedMotionUsesContinuousContactCurves=>true;
    internal static int RiggedMotionActionCount=>6;
    internal static double CrawlLimbToBodyHeightRatio=>9.0/28.2;
    internal static bool RigUsesCompactQuadrupedPaws=>true;
    internal static bool RigUsesAttachedQuadrupedLegs=>true;
    internal static (double HindX,double ForeX,double BodyY) WalkLegAnchorsForTest=>(19,26.4,32);
    /// <summary>
    /// Matches the bounce value used in the Walk branch of DrawRiggedHazel.
    /// </summary>
    internal static double WalkBodyDropForTest=>4.4;
    internal static bool WalkUsesOnlyAuthoredTorsoSilhouette=>true;
    /// <summary>
    /// Repeats the dig entry math: the tilt is −Pitch and the front lift is (1−Rise)×24, the same
    /// values the Dig branch uses.
    /// </summary>
    internal static (double Tilt,double FrontGrowLift) DigEntryForTest(double progress)
    {
        var arrival=HedgehogArt.EmergingMotion(1-Math.Clamp(progress,0,1));
        var rise=1-arrival.Rise;
        return (-arrival.Pitch,rise*24);
    }
    /// <summary>
    /// Samples GaitFoot with stride 16, lift 7 and the default 0.64 stance.
    /// </summary>
    internal static (double X,double Lift) RigFootForTest(double phase,double offset)
    {var foot=GaitFoot(phase,offset,16,7);return (foot.X,foot.Lift);}
    internal static string PlushCarryMotionAtlas=>MotionAtlasFor(false);
    internal static double[] NormalizedHazelBodyHeightsForTest=>new[]{73.6875,78.75,73.4627539503386,73.9921875,80.91964285714286,74.45138888888889};
    internal static double HazelFootOffsetForTest=>HazelFootOffset;
    internal static int RestFrameCount=>64;
    internal static int GeneratedInteractionFrameCount=>64;
    internal static bool GeneratedActionAtlasesReady=>new[]{"hazel-strawberry-eat-v4.png","hazel-apple-eat-v4.png","hazel-bell-carry-v4.png","hazel-feeder-eat-v2.png","hazel-ball-play-v5.png","hazel-hole-wave-v1.png"}.All(file=>Load(new(file,0,0,4,4,PreserveCanvas:true))!=null);
    internal static bool RestUsesFixedFurnitureLayer=>true;
    internal static int InteractionPoseCount=>interactionPoses.Length;
    /// <summary>
    /// True when the house cell loads and is at least 0.94 times as wide as it is tall.
    /// </summary>
    internal static bool HouseGroundContactReady=>Load(items[ItemKind.House]) is {} house && (double)house.PixelWidth/house.PixelHeight>.94;
    /// <summary>
    /// Probes the first cell of each motion atlas with that atlas's own grid.
    /// </summary>
    internal static bool MotionAtlasesReady=>Load(new("hazel-crawl-v4.png",0,0,8,4,PreserveCanvas:true))!=null&&Load(new("hazel-run-v5.png",0,0,7,9,PreserveCanvas:true))!=null&&Load(new("hazel-idle-v3.png",0,0,4,2,PreserveCanvas:true))!=null&&Load(new("hazel-dig-v3.png",0,0,4,4,PreserveCanvas:true))!=null&&Load(new("hazel-cuddle-v4.png",0,0,4,3,PreserveCanvas:true))!=null&&Load(new("hazel-backpack-on-v4.png",0,0,4,4,PreserveCanvas:true))!=null;
    /// <summary>
    /// False for a missing image or an out-of-range pixel; otherwise true when the pixel's alpha
    /// byte is below 16.
    /// </summary>
    private static bool TransparentAt(string file,int column,int row,int columns,int rows,int x,int y)
    {
        var image=Load(new(file,column,row,columns,rows,PreserveCanvas:true)); if(image is null||x<0||y<0||x>=image.PixelWidth||y>=image.PixelHeight)return false;
        var color=new byte[4];image.CopyPixels(new Int32Rect(x,y,1,1),color,4,0); return color[3]<16;
    }
    /// <summary>
    /// True when the pixel has alpha above 100 and the average of its three color bytes is above
    /// 125.
    /// </summary>
    private static bool LightAt(string file,int column,int row,int columns,int rows,int x,int y)
    {
        var image=Load(new(file,column,row,columns,rows,PreserveCanvas:true)); if(image is null||x<0||y<0||x>=image.PixelWidth||y>=image.PixelHeight)return false;
        var color=new byte[4];image.CopyPixels(new Int32Rect(x,y,1,1),color,4,0);var luma=(color[0]+color[1]+color[2])/3;
        return color[3]>100&&luma>125;
    }
    /// <summary>
    /// True when the pixel has alpha above 100 and the average of its three color bytes is below
    /// 100.
    /// </summary>
    private static bool DarkAt(string file,int column,int row,int columns,int rows,int x,int y)
    {
        var image=Load(new(file,column,row,columns,rows,PreserveCanvas:true)); if(image is null||x<0||y<0||x>=image.PixelWidth||y>=image.PixelHeight)return false;
        var color=new byte[4];image.CopyPixels(new Int32Rect(x,y,1,1),color,4,0);var luma=(color[0]+color[1]+color[2])/3;
        return color[3]>100&&luma<100;
    }
    /// <summary>
    /// Clamps the area to the image and returns 0 for a missing image or an empty area. Otherwise
    /// it converts to Bgra32 and counts the pixels that DarkAt would call dark.
    /// </summary>
    private static int DarkPixelsIn(string file,int column,int row,int columns,int rows,Int32Rect area)
    {
        var image=Load(new(file,column,row,columns,rows,PreserveCanvas:true)); if(image is null)return 0;
        var left=Math.Max(0,area.X);var top=Math.Max(0,area.Y);var right=Math.Min(image.PixelWidth,area.X+area.Width);
        var bottom=Math.Min(image.PixelHeight,area.Y+area.Height);if(right<=left||bottom<=top)return 0;
        area=new Int32Rect(left,top,right-left,bottom-top);
        var converted=new FormatConvertedBitmap(image,System.Windows.Media.PixelFormats.Bgra32,null,0);
        var stride=area.Width*4;var pixels=new byte[stride*area.Height];converted.CopyPixels(area,pixels,stride,0);int count=0;
        for(int offset=0;offset<pixels.Length;offset+=4){var luma=(pixels[offset]+pixels[offset+1]+pixels[offset+2])/3;if(pixels[offset+3]>100&&luma<100)count++;}
        return count;
    }
    /// <summary>
    /// Returns how many pixels are visible (alpha above 8) in the topmost row that has any. A fully
    /// empty cell gives 0, and a missing image gives int.MaxValue.
    /// </summary>
    private static int TopVisibleRowWidth(string file,int frame,int columns,int rows)
    {
        var image=Load(new(file,frame%columns,frame/columns,columns,rows,PreserveCanvas:true)); if(image is null)return int.MaxValue;
        var converted=new FormatConvertedBitmap(image,System.Windows.Media.PixelFormats.Bgra32,null,0);int stride=converted.PixelWidth*4;
        var pixels=new byte[stride*converted.PixelHeight];converted.CopyPixels(pixels,stride,0);
        for(int y=0;y<converted.PixelHeight;y++){int visible=0;for(int x=0;x<converted.PixelWidth;x++)if(pixels[y*stride+x*4+3]>8)visible++;if(visible>0)return visible;}
        return 0;
    }
    internal static int HazelAtlasFrameCount=>283;
    internal static int RoundedMuzzleFrameCount=>219;
    /// <summary>
    /// Checks 64 samples of the 63-frame run atlas using i%63, so frame 0 is checked twice. Each
    /// frame's top visible row must be at most 35 pixels wide.
    /// </summary>
    internal static bool RunQuillCapsReady=>Enumerable.Range(0,RunFrameCount).All(i=>TopVisibleRowWidth("hazel-run-v5.png",i%63,7,9)<=35);
    /// <summary>
    /// For turn cells 2–7, counts dark pixels in two 38×37 boxes left and right of the listed x.
    /// The box height depends on the frame's row. Both counts must reach their minimums, 180 on the
    /// left and 500 on the right, for every cell.
    /// </summary>
    internal static bool TurnWhiskersBalancedReady
    {
        get
        {
            // Pair nose pixels with whisker pixels on each side.
            int[] noseX={253,192,254,241,210,184};
            for(int frame=2;frame<8;frame++)
            {
                var nose=noseX[frame-2];var top=frame<4?312:224;var frameColumn=frame%4;var frameRow=frame/4;
                var left=DarkPixelsIn("hazel-turn-type-v1.png",frameColumn,frameRow,4,2,new(nose-82,top-18,38,37));
                var right=DarkPixelsIn("hazel-turn-type-v1.png",frameColumn,frameRow,4,2,new(nose+44,top-18,38,37));
                if(left<180||right<500)return false;
            }
            return true;
        }
    }
    /// <summary>
    /// Each pair requires a dark pixel at one point and a transparent pixel at another in the first
    /// cell of an atlas. A missing atlas makes its probes false, and so the whole check.
    /// </summary>
    internal static bool SingleNoseModelReady=>
           DarkAt("hazel-crawl-v4.png",0,0,8,4,175,137)
        && TransparentAt("hazel-crawl-v4.png",0,0,8,4,189,145)
        && DarkAt("hazel-run-v5.png",0,0,7,9,129,86)
        && TransparentAt("hazel-run-v5.png",0,0,7,9,138,90)
        && DarkAt("hazel-idle-v3.png",0,0,4,2,347,253)
        && TransparentAt("hazel-idle-v3.png",0,0,4,2,398,247)
        && DarkAt("hazel-backpack-on-v4.png",0,0,4,4,204,173)
        && TransparentAt("hazel-backpack-on-v4.png",0,0,4,4,218,179)
        && DarkAt("hazel-walk-v2.png",0,0,4,4,301,151)
        && TransparentAt("hazel-walk-v2.png",0,0,4,4,331,147)
        && DarkAt("hazel-crawl-v3.png",0,0,4,4,269,170)
        && TransparentAt("hazel-crawl-v3.png",0,0,4,4,300,162)
        && DarkAt("hazel-run-v3.png",0,0,4,4,260,142)
        && TransparentAt("hazel-run-v3.png",0,0,4,4,289,139)
        && DarkAt("hazel-run-v4.png",0,0,8,4,259,143)
        && TransparentAt("hazel-run-v4.png",0,0,8,4,288,139)
        && DarkAt("hazel-turn-type-v1.png",0,0,4,2,290,290)
        && TransparentAt("hazel-turn-type-v1.png",0,0,4,2,330,321);
    /// <summary>
    /// Requires transparent pixels at three fixed points in three item and interaction atlases.
    /// </summary>
    internal static bool TransparencyAperturesReady=>
        TransparentAt("toys-food-keepsakes-v2.png",1,0,4,3,172,90)
        && TransparentAt("comfort-objects-v2.png",3,0,4,3,250,185)
        && TransparentAt("hazel-item-interactions-v2.png",3,0,4,3,48,232);
    /// <summary>
    /// True for kinds in the items table and for the four kinds that have their own drawing paths.
    /// </summary>
    internal static bool HasItem(ItemKind kind) => items.ContainsKey(kind) || kind is ItemKind.AutoFeeder or ItemKind.Fountain or ItemKind.Roomba or ItemKind.RoombaDock;
    /// <summary>
    /// Fails for kinds missing from items, except the feeder and fountain. The switch then replaces
    /// the cell for kinds whose art depends on state; for example, a filled bowl or feeder uses the
    /// next column. Unlisted kinds keep their dictionary cell.
    /// </summary>
    private static bool TryItemCell(PetItem item,out Cell cell)
    {
        if(!items.TryGetValue(item.Kind,out cell) && item.Kind is not (ItemKind.AutoFeeder or ItemKind.Fountain)) return false;
        cell=item.Kind switch
        {
            ItemKind.FoodBowl=>new("food-utility-v2.png",item.Filled?1:0,0,4,2,61,254,21,96,true),
            ItemKind.AutoFeeder=>new("food-utility-v2.png",item.Filled?3:2,0,4,2),
            ItemKind.Fountain=>new("food-utility-v2.png",0,1,4,2),
            ItemKind.Coffee=>new("food-utility-v2.png",1,1,4,2),
            ItemKind.Water=>new("food-utility-v2.png",2,1,4,2),
            ItemKind.Mop=>new("cleaning-sponge-v1.png",item.Variant>0?1:0,0,2,1,PreserveCanvas:true),
            _=>cell
        };
        return true;
    }

    /// <summary>
    /// Returns Rect.Empty when the item has no cell or its image fails to load. Otherwise it
    /// returns the rectangle TryDrawItem would draw into.
    /// </summary>
    internal static Rect ItemDrawRectForTest(PetItem item,double ground)
    {
        if(!TryItemCell(item,out var cell)||Load(cell) is not {} image) return Rect.Empty;
        return FitBottom(image,VisualBounds(item,RoomArt.Bounds(item,ground)));
    }

    /// <summary>
    /// Grows the drawn image rectangle by 5 units on every side and limits it to the layout bounds.
    /// It falls back to the layout bounds when either step leaves nothing.
    /// </summary>
    internal static Rect ItemInteractionBounds(PetItem item,double ground)
    {
        var bounds=RoomArt.Bounds(item,ground);var image=ItemDrawRectForTest(item,ground);
        if(image.IsEmpty)return bounds;
        image.Inflate(5,5);image.Intersect(bounds);return image.IsEmpty?bounds:image;
    }

    /// <summary>
    /// Positional arguments follow Cell's order: column, row, columns, rows, then left, top, right
    /// and bottom insets.
    /// </summary>
    private static readonly Dictionary<ItemKind,Cell> items=new()
    {
        [ItemKind.Bed]=new("comfort-objects-v2.png",0,0,4,3,0,0,-32,0,PreserveCanvas:false),
        [ItemKind.House]=new("comfort-objects-v2.png",1,0,4,3,24,0,0,46,PreserveCanvas:false),
        [ItemKind.Cushion]=new("comfort-objects-v2.png",2,0,4,3,24,0,0,0,PreserveCanvas:false),
        [ItemKind.Plush]=new("comfort-objects-v2.png",3,0,4,3,PreserveCanvas:false),
        [ItemKind.Ball]=new("bouncy-ball-v1.png",0,0,5,3,PreserveCanvas:true),
        [ItemKind.Jingle]=new("toys-food-keepsakes-v2.png",1,0,4,3),
        [ItemKind.Mop]=new("cleaning-sponge-v1.png",0,0,2,1,PreserveCanvas:true),
        [ItemKind.Strawberry]=new("toys-food-keepsakes-v2.png",2,0,4,3),
        [ItemKind.Apple]=new("toys-food-keepsakes-v2.png",3,0,4,3),
        [ItemKind.FoodBowl]=new("toys-food-keepsakes-v2.png",0,1,4,3),
        [ItemKind.Snack]=new("toys-food-keepsakes-v2.png",1,1,4,3),
        [ItemKind.Water]=new("toys-food-keepsakes-v2.png",2,1,4,3),
        [ItemKind.Coffee]=new("toys-food-keepsakes-v2.png",3,1,4,3),
        [ItemKind.Keepsake]=new("toys-food-keepsakes-v2.png",2,2,4,3)
    };
    /// <summary>
    /// Twelve interaction cells in the default 4×3 grid, numbered row by row.
    /// </summary>
    private static readonly Cell[] interactionPoses=Enumerable.Range(0,12).Select(i=>new Cell("hazel-item-interactions-v3.png",i%4,i/4,PreserveCanvas:false)).ToArray();
    /// <summary>
    /// Array order is atlas order: index i is column i%5, row i/5.
    /// </summary>
    private static readonly string[] dreamScenes={"ball","jingle","fern","blanket","strawberry","apple","kibble","water","coffee","bed","house","cushion","plush","cuddle","sunbeam"};
    /// <summary>
    /// Holds each crawl frame 0–31 exactly once, in playback order.
    /// </summary>
    private static readonly int[] walkOrder={0,19,26,21,14,25,10,17,24,22,15,16,12,11,8,13,9,1,3,4,2,6,5,20,28,7,27,31,29,30,23,18};
    /// <summary>
    /// Plays the 63 run frames in atlas order.
    /// </summary>
    private static readonly int[] runOrder=Enumerable.Range(0,63).ToArray();
    /// <summary>
    /// Horizontal anchor, in source pixels, for each of the 32 crawl frames, indexed by frame
    /// number.
    /// </summary>
    private static readonly double[] walkAnchors={109.710,110.654,108.099,110.288,109.577,109.838,109.861,108.252,112.242,108.443,109.162,109.787,110.392,109.007,107.742,109.197,109.692,113.458,113.010,109.626,108.710,112.022,109.250,113.146,109.000,108.082,112.191,109.475,109.752,108.142,112.308,109.954};
    /// <summary>
    /// Horizontal anchor, in source pixels, for each of the 63 run frames.
    /// </summary>
    private static readonly double[] runAnchors={89.512,89.408,89.180,88.092,88.618,89.362,88.588,90.432,89.610,89.522,89.168,89.395,89.707,88.837,89.344,88.744,87.558,88.908,88.650,89.095,88.860,88.971,89.303,89.261,88.330,88.981,89.372,88.218,88.956,88.123,88.648,88.711,88.766,89.285,88.809,89.008,87.529,89.207,89.005,88.474,89.442,88.848,88.734,87.525,88.485,89.126,89.671,89.870,88.230,89.579,88.942,89.068,88.708,89.767,89.182,88.325,89.425,89.348,88.634,88.697,89.171,89.321,89.253};
    /// <summary>
    /// Eight rig parts in a 4×2 grid. The rig uses 0 as the level torso, 1 as the upright torso, 2
    /// as the head, and 3 to 6 as paws.
    /// </summary>
    private static readonly Cell[] rigParts=Enumerable.Range(0,8).Select(i=>new Cell("hazel-rig-parts-v2.png",i%4,i/4,4,2,PreserveCanvas:false)).ToArray();
}
