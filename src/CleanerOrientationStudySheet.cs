using System.Windows;
using System.Windows.Media;

namespace JaldeVik;

/// <summary>
/// Review sheet of the auto cleaner on its dock and on each surface of its clockwise lap, facing
/// forward in the top row and mirrored below.
/// </summary>
internal sealed class CleanerOrientationStudySheet : FrameworkElement
{
    protected override void OnRender(DrawingContext d)
    {
        Art.Box(d, new Rect(0, 0, ActualWidth, ActualHeight), Color.FromRgb(18, 25, 31), 1);
        Art.Text(d, "AUTO CLEANER ORIENTATION", 28, 18, 13, Art.Cyan, true, false, 2000);
        Art.Text(d, "Docked, floor, right wall, roof, left wall: wheels stay on the surface.", 28, 45, 21, Art.Paper, true, false, 2000);
        // Rotations follow PetRoom's surface angles; the first column is the docked cleaner.
        double[] rotations = [0, 0, -90, 180, 90];
        string[] labels = ["DOCKED", "FLOOR 0°", "RIGHT WALL −90°", "ROOF 180°", "LEFT WALL 90°"];
        for (var row = 0; row < 2; row++)
        {
            var top = 104 + row * 142.0;
            Art.Text(d, row == 0 ? "FORWARD" : "MIRRORED", 28, top - 20, 11, Art.Gold, true);
            for (var i = 0; i < rotations.Length; i++)
            {
                var x = 24 + i * 172.0; var cx = x + 80; var pivot = top + 48;
                Art.Box(d, new Rect(x, top, 160, 116), Color.FromRgb(30, 42, 48), 1, 10, Color.FromRgb(54, 73, 80));
                // The surface line lies 15.5 beyond the rotation pivot, along the cleaner's underside.
                var cleaner = new PetItem { Kind = ItemKind.Roomba, X = cx, Y = pivot + 15.5, Rotation = rotations[i], CleanerMirrored = row == 1, Powered = i > 0, CleanerMode = i == 0 ? CleanerMode.Docked : CleanerMode.Patrolling };
                var under = PetRoom.CleanerUnderside(cleaner); var along = new Vector(-under.Y, under.X);
                var contact = new Point(cx, pivot) + under * 15.5;
                d.DrawLine(new Pen(Art.Brush(Art.Muted, .35), 2), contact - along * 40, contact + along * 40);
                if (i == 0) RoomArt.Draw(d, new PetItem { Kind = ItemKind.RoombaDock, X = cx, Y = pivot + 15.5 }, pivot + 15.5, 0);
                RoomArt.Draw(d, cleaner, pivot + 15.5, 1.2);
                Art.Center(d, labels[i], cx, top + 96, 10, Art.Cyan, true);
            }
        }
    }
}
