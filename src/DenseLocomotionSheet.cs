/*
 * Renders two labelled rows of sixteen sprite frames, crawl and sprint, each laid out as two lines
 * of eight cells and drawn through SpriteAssets at a fixed scale.
 */
using System.Windows;
using System.Windows.Media;

namespace JaldeVik;

internal sealed class DenseLocomotionSheet : FrameworkElement
{
    protected override void OnRender(DrawingContext d)
    {
        Art.Box(d, new Rect(0, 0, ActualWidth, ActualHeight), Color.FromRgb(18, 26, 31), 1, 0, null);
        Art.Text(d, "DENSE LOCOMOTION", 24, 15, 12, Art.Cyan, true, false, 2000);
        Art.Text(d, "continuous rig · planted stance paws · smooth swing arcs · one stable Hazel model", 24, 39, 18, Art.Paper, true, false, 2000);
        Row(d, "ORDINARY FOUR-PAW CRAWL", 82, 16, false); Row(d, "COFFEE / BALL SPRINT", 286, 16, true);
    }
    static void Row(DrawingContext d, string label, double top, int count, bool running)
    {
        Art.Text(d, label, 24, top, 10, running ? Art.Coral : Art.Gold, true, false, 2000);
        for (int i = 0; i < count; i++)
        {
            // Frames 0 to 7 fill the first line, and frames 8 to 15 drop 80 lower into the second
            // line.
            int col = i % 8, mirror = i / 8;
            // The phase step is 28/16 = 1.75 for the crawl and 36/16 = 2.25 for the sprint, so
            // each row spans one even range of phases.
            double left = 24 + col * 132, y = top + 26 + mirror * 80; double phase = running ? i * (36.0 / count) : i * (28.0 / count);
            Art.Box(d, new Rect(left, y, 120, 68), Color.FromRgb(29, 42, 48), 1, 7, null);
            if (running) SpriteAssets.TryDrawRun(d, new Point(left + 60, y + 38), .59, phase, true);
            else SpriteAssets.TryDrawWalk(d, new Point(left + 60, y + 38), .59, phase, true);
        }
    }
}
