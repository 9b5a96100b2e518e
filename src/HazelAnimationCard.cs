/*
 * Renders preview sheets of the hedgehog. One card lays a spec's samples out as numbered tiles,
 * eight per row, each a frozen moment of one pose; bed and house rest tiles draw the item, the
 * resting hedgehog and then the item's front, while other tiles derive time, travel, phase and
 * emote from the tile index. A second sheet shows every pose except Climb in a seven-column grid.
 */
using System.Windows;
using System.Windows.Media;

namespace JaldeVik;

internal sealed class HazelAnimationCard(HazelAnimationCardSpec spec) : FrameworkElement
{
    internal const double CardWidth = 1600;
    private const int Columns = 8;
    private const double Header = 112;
    private const double TileWidth = 194;
    private const double TileHeight = 142;
    /// <summary>
    /// One header, one TileHeight per row of eight, and a 24 margin; e.g. 20 samples give 3 rows,
    /// 112 + 426 + 24 = 562.
    /// </summary>
    internal double CardHeight { get; } = Header + Math.Ceiling(spec.Samples / (double)Columns) * TileHeight + 24;

    protected override void OnRender(DrawingContext d)
    {
        Art.Box(d, new(0, 0, ActualWidth, ActualHeight), Color.FromRgb(14, 22, 27));
        Art.Text(d, "HAZEL · " + spec.Title, 28, 20, 17, Art.Cyan, true, true);
        Art.Text(d, spec.Description, 28, 51, 13, Art.Paper);
        Art.Text(d, $"{spec.Samples} CHRONOLOGICAL PHASES · ONE FACING DIRECTION · FIXED SCALE + BASELINE", 28, 78, 10, Art.Muted, true);
        for (int i = 0; i < spec.Samples; i++) DrawSample(d, i);
    }

    private void DrawSample(DrawingContext d, int index)
    {
        int column = index % Columns, row = index / Columns;
        double x = 18 + column * TileWidth, y = Header + row * TileHeight;
        Art.Box(d, new(x, y, 184, 132), Color.FromRgb(29, 42, 48), 1, 9);
        double floor = y + 101;
        d.DrawLine(new Pen(Art.Brush(Color.FromRgb(79, 99, 106), .70), 1), new(x + 8, floor), new(x + TileWidth - 18, floor));
        bool facingRight = true;
        if (spec.Kind is HazelCardKind.BedRest or HazelCardKind.HouseSleep)
        {
            var item = new PetItem { Kind = spec.Kind == HazelCardKind.BedRest ? ItemKind.Bed : ItemKind.House, X = x + 91, Y = floor, Filled = true };
            // t runs 0 to 1 across the tiles, and a lone sample gets 1. Below .58 the hedgehog
            // curls while scale grows from 0 to 1.10; after that it sleeps at 1.2, rising to about
            // 1.305 at t = 1. E.g. t = .29 gives Curl at scale 0.55.
            double t = spec.Samples <= 1 ? 1 : index / (double)(spec.Samples - 1);
            var pose = t < .58 ? PetPose.Curl : PetPose.Sleep;
            double scale = t < .58 ? t / .58 * 1.10 : 1.2 + (t - .58) * .25;
            RoomArt.Draw(d, item, floor); PixelAssets.DrawRestScene(d, item, floor, pose, scale, facingRight);
            // Foreground goes last so the bed or house front covers the resting hedgehog.
            PixelAssets.DrawRestForeground(d, item, floor);
        }
        else
        {
            // t advances a fixed 1/12 per tile regardless of sample count, while cycle is
            // normalised to 0..1 across the card.
            double t = index / 12.0;
            double cycle = spec.Samples <= 1 ? 0 : index / (double)(spec.Samples - 1);
            // Sprint cards move 4.2 per tile, walking, running and blanket dragging 2.1, and other
            // poses t·48, which is 4 per tile.
            double distance = spec.Kind == HazelCardKind.Sprint ? index * 4.2 : spec.Pose is PetPose.Walk or PetPose.Run or PetPose.BlanketDrag ? index * 2.1 : t * 48;
            // Casts 1 through count−1 in turn, so with four emotes the tiles go 1, 2, 3, 1…;
            // non-Emote poses get Happy.
            var emote = spec.Pose == PetPose.Emote ? (PetEmote)(1 + index % (Enum.GetValues<PetEmote>().Length - 1)) : PetEmote.Happy;
            // Several interactive poses scale cycle to a pose-specific span; the
            // HoleRemove..PanicHole test relies on the enum's declaration order.
            double phase = spec.Pose == PetPose.PlushCarry ? cycle * 3.55 : spec.Pose == PetPose.BellPlay ? cycle * 4 : spec.Pose == PetPose.BallPlay ? cycle * 4.2 : spec.Pose == PetPose.HoleWave ? cycle * 2.1 : spec.Pose is >= PetPose.HoleRemove and <= PetPose.PanicHole ? cycle * 3 : t;
            var origin = new Point(x + 91, floor); PetItem? fountain = null;
            if (spec.Pose == PetPose.FountainDrink) { fountain = new PetItem { Kind = ItemKind.Fountain, X = origin.X, Y = floor, Filled = true, InUse = true }; RoomArt.Draw(d, fountain, floor, t); }
            if (spec.Pose == PetPose.BallPlay)
            {
                double arc = Math.Clamp(phase / 4.2, 0, 1);
                // Over the first 30% of the arc the ball moves from 58 to 44 right of the
                // hedgehog, then bounces between 44 and 52, then rolls out to 56; its height lifts
                // by up to 12 only while the sine is positive.
                double ballX = arc < .30 ? 58 - 14 * (arc / .30) : arc < .68 ? 44 + Math.Abs(Math.Sin(phase * 8)) * 8 : 44 + 12 * ((arc - .68) / .32);
                RoomArt.Draw(d, new PetItem { Kind = ItemKind.Ball, X = origin.X + ballX, Y = floor - Math.Max(0, Math.Sin(phase * 8)) * 12, Filled = true }, floor, t);
            }
            HedgehogArt.Draw(d, origin, .72, spec.Pose, t, phase, facingRight, distance, emote, cycle, spec.Kind == HazelCardKind.Sprint, fountain?.Kind);
            // Drawn after the hedgehog so this fountain front strip covers its lower edge.
            if (fountain is not null)
            {
                const double s = 2.0;
                d.DrawRectangle(new SolidColorBrush(Color.FromRgb(32, 52, 62)), null, new(fountain.X - 18 * s, fountain.Floor(floor) - 5 * s, 36 * s, 5 * s));
                d.DrawRectangle(new SolidColorBrush(Color.FromRgb(126, 153, 158)), null, new(fountain.X - 16 * s, fountain.Floor(floor) - 5 * s, 32 * s, 3 * s));
            }
            if (spec.Pose == PetPose.Emote) HedgehogArt.DrawEmote(d, origin, emote, t, new(ActualWidth, ActualHeight));
        }
        // One-based and zero-padded: index 7 prints 008.
        Art.Text(d, $"{index + 1:000}", x + 10, y + 111, 8, Art.Cyan, true);
        if (spec.Kind is not (HazelCardKind.BedRest or HazelCardKind.HouseSleep)) Art.Text(d, "R", x + TileWidth - 34, y + 111, 8, Art.Muted, true);
    }
}

internal sealed class HazelPoseAuditSheet : FrameworkElement
{
    /// <summary>
    /// Uses the same Climb filter as the poses array in OnRender, so the count in the subtitle
    /// matches the cells drawn.
    /// </summary>
    internal static int PoseCount => Enum.GetValues<PetPose>().Count(pose => pose != PetPose.Climb);

    protected override void OnRender(DrawingContext d)
    {
        Art.Box(d, new(0, 0, ActualWidth, ActualHeight), Art.Ink);
        Art.Text(d, "HAZEL · COMPLETE RUNTIME POSE AUDIT", 28, 22, 24, Art.Cyan, true);
        Art.Text(d, $"All {PoseCount} states use selected Hazel B on a native 32x32 grid; retired sprites are excluded.", 28, 56, 15, Color.FromRgb(225, 229, 226));
        var poses = Enum.GetValues<PetPose>().Where(pose => pose != PetPose.Climb).ToArray();
        double cellWidth = (ActualWidth - 56) / 7, cellHeight = 156;
        for (int index = 0; index < poses.Length; index++)
        {
            int col = index % 7, row = index / 7;
            double x = 28 + col * cellWidth, y = 92 + row * cellHeight;
            Art.Box(d, new(x + 5, y, cellWidth - 10, 140), Color.FromRgb(29, 46, 52), 1, 10);
            var pose = poses[index];
            // This value fills the argument slot where the animation card passes cycle; dig poses
            // get .55 and all others -1.
            double phase = pose is PetPose.Dig or PetPose.DigPeek or PetPose.DigBurst ? .55 : -1;
            bool front = PetAnimation.FrontFacing(pose); double scale = 0.86;
            HedgehogArt.Draw(d, new(x + cellWidth / 2, y + 87), scale, pose, 1.35, 1.35, true, 54, PetEmote.Happy, phase);
            // Front-facing poses get gold labels, the rest cyan.
            Art.Center(d, pose.ToString().ToUpperInvariant(), x + cellWidth / 2, y + 124, 10, front ? Art.Gold : Art.Cyan, true);
        }
        Art.Text(d, "selected-hazel-b · all right-facing production render paths", 28, ActualHeight - 24, 12, Color.FromRgb(165, 184, 188), true);
    }
}
