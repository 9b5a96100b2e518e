/*
 * Renders a static reference sheet of the pet's animation cycles. It paints a dark background with
 * a title and subtitle, then four labelled rows of eight framed cells for idle, crawl, run and
 * dig, and a row of eight typing frames. Each cell turns its index into the animation argument, so
 * neighbouring cells show successive poses.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace JaldeVik;

internal sealed class MotionRigStudySheet : FrameworkElement
{
    protected override void OnRender(DrawingContext d)
    {
        Art.Box(d, new Rect(0, 0, ActualWidth, ActualHeight), Color.FromRgb(18, 26, 31), 1);
        Art.Text(d, "HAZEL MOTION RIG", 24, 15, 12, Art.Cyan, true, false, 2000);
        Art.Text(d, "one body model · four-paw crawl · upright sprint · alternating dig · active typing paws",
            24, 39, 18, Art.Paper, true, false, 2000);
        // Rows sit 120 pixels apart at tops 82, 202, 322 and 442. Each lambda maps the cell index
        // to its own argument: IDLE cell 3 gets 3/3.2 ≈ 0.94, while RUN cell 3 gets 13.5.
        Row(d, "IDLE", 82, 8, (i, p) => SpriteAssets.TryDrawIdle(d, p, .68, i / 3.2, true));
        Row(d, "CRAWL", 202, 8, (i, p) => SpriteAssets.TryDrawWalk(d, p, .68, i * 3.5, true));
        Row(d, "RUN", 322, 8, (i, p) => SpriteAssets.TryDrawRun(d, p, .68, i * 4.5, true));
        Row(d, "DIG", 442, 8, (i, p) => SpriteAssets.TryDrawDig(d, p, .62, i / 7.0, true));
        Art.Text(d, "TYPING PAWS", 24, 558, 10, Art.Gold, true, false, 2000);
        for (var i = 0; i < 8; i++)
        {
            var x = 145 + i * 116.0;
            Art.Box(d, new Rect(x, 548, 104, 68), Color.FromRgb(29, 42, 48), 1, 7);
            SpriteAssets.TryDrawTyping(d, new Point(x + 52, 581), .62, i * .12, true);
        }
    }
    /// <summary>
    /// Draws the label to the left of count boxes, each 104x96, spaced 116 apart from x=145. It
    /// passes each cell's index and an anchor point to the caller's delegate; the anchor is at the
    /// box's horizontal centre, 55 below its top.
    /// </summary>
    private static void Row(DrawingContext d, string label, double top, int count, Action<int, Point> draw)
    {
        Art.Text(d, label, 24, top + 31, 10, Art.Gold, true, false, 2000);
        for (var i = 0; i < count; i++)
        {
            var x = 145 + i * 116.0;
            Art.Box(d, new Rect(x, top, 104, 96), Color.FromRgb(29, 42, 48), 1, 7);
            draw(i, new Point(x + 52, top + 55));
        }
    }
}
