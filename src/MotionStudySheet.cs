/*
 * Draws six key poses of a jump, landing and carry sequence side by side. Each pose sits in a
 * framed panel with a ground line under it and a caption beneath. The keys, times and labels
 * arrays are matched by index and must stay the same length.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace JaldeVik;

internal sealed class MotionStudySheet : FrameworkElement
{
    protected override void OnRender(DrawingContext d)
    {
        Art.Box(d, new Rect(0, 0, ActualWidth, ActualHeight), Color.FromRgb(22, 31, 35), 1);
        Art.Text(d, "ORIGINAL MOTION STUDY", 30, 20, 13, Art.Cyan, true, false, 2000);
        Art.Text(d, "Readable key poses: anticipate · stretch · float · squash · settle · carry", 30, 47, 25,
            Art.Paper, true, false, 2000);
        var keys = new[]
        {
            PetPose.Jump, PetPose.Jump, PetPose.Jump, PetPose.Jump, PetPose.Land, PetPose.Held
        };
        var times = new[] { 0.00, 0.22, 0.43, 0.82, 0.06, 0.4 };
        var labels = new[] { "CROUCH", "LIFT", "AIRBORNE", "TOUCHDOWN", "SETTLE", "CARRIED" };
        for (var i = 0; i < keys.Length; i++)
        {
            var x = 24 + i * 178.0;
            Art.Box(d, new Rect(x, 105, 164, 205), Color.FromRgb(31, 44, 47), 1, 8);
            // Only Jump frames are lifted. The time divided by 0.86, clamped to 0..1, maps onto
            // half a sine arc 50 pixels high. Time 0.43 gives sin(π/2) = 1, the −50 peak; 0.82
            // gives about −7; 0 stays on the ground.
            var jumpHeight = keys[i] == PetPose.Jump ? -Math.Sin(Math.Clamp(times[i] / .86, 0, 1) * Math.PI) * 50 : 0;
            HedgehogArt.Draw(d, new Point(x + 78, 235 + jumpHeight), 1.25, keys[i], i * .25, times[i]);
            d.DrawLine(new Pen(Art.Brush(Art.Muted, .35), 1), new Point(x + 18, 275), new Point(x + 146, 275));
            Art.Center(d, labels[i], x + 82, 328, 11, Art.Cyan, true);
        }
    }
}
