/*
 * Draws twelve frames of the Cuddle pose in a grid of two rows by six on a fixed 1100 by 470
 * background, each frame numbered 01 to 12.
 */
using System.Windows;
using System.Windows.Media;

namespace JaldeVik;

internal sealed class CuddleStudySheet : FrameworkElement
{
    protected override void OnRender(DrawingContext d)
    {
        Art.Box(d, new Rect(0,0,1100,470), Color.FromRgb(22,31,35), 1, 0, null);
        Art.Text(d, "HAZEL'S GENTLE PETTING REACTION", 28, 22, 14, Art.Cyan, true, true, 2000);
        Art.Text(d, "Twelve drawn poses: she notices the affection, lowers into it, relaxes, then looks back up.", 28, 49, 12, Art.Paper, false, false, 2000);
        for (int i=0;i<12;i++)
        {
            // The cells are 180 apart: frame 7 starts the second row at x 18 and y 265.
            double x = 18 + (i % 6) * 180, y = 85 + (i / 6) * 180;
            Art.Box(d, new Rect(x,y,164,158), Color.FromRgb(31,44,47), 1, 10, null);
            // Spreads frames across 0 to 2, for example frame 1 gives about 0.017 and frame 12
            // gives 1.85.
            double p = (i + 0.1) / 12.0 * 2.0;
            HedgehogArt.Draw(d, new Point(x + 82, y + 101), 1.05, PetPose.Cuddle, p, p, true);
            Art.Center(d, $"FRAME {i + 1:00}", x + 82, y + 140, 9, Art.Muted, true);
        }
    }
}
