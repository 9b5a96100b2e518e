/*
 * Renders a fixed study grid of hedgehog pose blends. The top row blends from the large profile
 * pose to the front pose. The bottom row blends from the front pose to the profile pose. Each cell
 * is labelled with its blend percentage and captioned underneath.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace JaldeVik;

/// <summary>Development sheet showing ten blended pose samples between the profile and front poses,
/// in both directions.</summary>
public sealed class TransitionStudySheet : FrameworkElement
{
    protected override void OnRender(DrawingContext d)
    {
        Art.Box(d, new(0, 0, ActualWidth, ActualHeight), Color.FromRgb(20, 30, 34));
        Art.Text(d, "HAZEL'S SOFT POSE CHANGES", 30, 22, 12, Art.Cyan, true, false, 2000);
        Art.Text(d, "Turn, lower, settle — then type type type.", 30, 51, 25,
            Art.Paper, true, false, 2000);
        // Ten evenly spaced blend amounts from 0 to 1 in steps of 1/9. Labels round, so 5/9 shows
        // as 56%.
        var values = Enumerable.Range(0, 10).Select(i => i / 9.0).ToArray();
        for (int row = 0; row < 2; row++)
            for (int i = 0; i < values.Length; i++)
            {
                // Cells are 98 pixels wide placed every 107 pixels, leaving 9-pixel gaps; the rows
                // sit 192 pixels apart.
                double x = 20 + i * 107, y = 88 + row * 192;
                Art.Box(d, new(x, y, 98, 162), Color.FromRgb(31, 46, 54), 1, 4);
                var start = row == 0 ? PetPose.ProfileBig : PetPose.Front;
                var end = row == 0 ? PetPose.Front : PetPose.Profile;
                double value = values[i];
                // The blend amount also drives the tilt and tip offset, reaching 0.58 and 34 at
                // full blend.
                HedgehogArt.DrawAnimated(d, new(x + 49, y + 107), 0.88, end, start, value,
                    y: 2 + value, tilt: value * 0.58, tail: true, tipOffset: value * 34);
                // Only the pure 0% and 100% cells get the lime label.
                Art.Center(d, $"{value * 100:0}%", x + 49, y + 139, 9, value == 0 || value == 1 ? Art.Lime : Art.Muted, true);
            }
        Art.Text(d, "PROFILE → FRONT + SIT · 24 QUICK TRANSITION SAMPLES", 30, 258, 11, Art.Gold, true, false, 2000);
        Art.Text(d, "FRONT + SIT → PROFILE · SAME MOTION REVERSED", 30, 468, 11, Art.Gold, true, false, 2000);
    }
}
