/*
 * Draws a fixed 1100×540 showcase picture: title text, a rounded panel with a floor line, five
 * room items with the hedgehog shown asleep, eating and held, and a caption under each item.
 * Everything is placed by hard-coded coordinates in one OnRender pass, so drawing order alone
 * decides what overlaps what.
 */
using System.Windows;
using System.Windows.Media;

namespace JaldeVik;

internal sealed class HabitatSheet : FrameworkElement
{
    protected override void OnRender(DrawingContext d)
    {
        Art.Box(d, new(0, 0, 1100, 540), Color.FromRgb(22, 31, 35));
        Art.Text(d, "HAZEL'S LITTLE CORNER", 38, 28, 13, Art.Cyan, true, true);
        Art.Text(d, "A little life on your monitor.", 38, 60, 35, Art.Paper, true);
        Art.Text(d, "Pick her up. Build a cozy corner. A little care, once a day.", 38, 110, 16, Art.Muted);
        Art.Box(d, new(38, 180, 1024, 234), Color.FromRgb(31, 44, 47), 1, 12);
        var floor = 377d;
        d.DrawLine(new Pen(Art.Brush(Art.Muted, 0.30), 2), new(65, floor), new(1040, floor));
        // Item X values must stay matched to the xs array below, which centers each caption under
        // its item.
        foreach (var item in new[] { new PetItem { Kind = ItemKind.Bed, X = 175 }, new PetItem { Kind = ItemKind.Snack, X = 490 }, new PetItem { Kind = ItemKind.Ball, X = 650 }, new PetItem { Kind = ItemKind.Jingle, X = 800, JingleUntil = 5 }, new PetItem { Kind = ItemKind.Plant, X = 955 } })
            RoomArt.Draw(d, item, floor, 2);
        HedgehogArt.Draw(d, new(175, floor - 22), .70, PetPose.Sleep, 2, 2, true);
        // Drawn after the sleeping hedgehog at the same X of 175, so the bed front and blanket
        // cover it; drawing them earlier would leave the hedgehog on top.
        RoomArt.DrawBedFront(d, 175, floor - 10, true); RoomArt.DrawTuckedBlanket(d, new(175, floor - 22), 2, true);
        HedgehogArt.Draw(d, new(440, floor - 22), .70, PetPose.Eat, 2, 1, true);
        HedgehogArt.Draw(d, new(770, 262), .70, PetPose.Held, 2, 1, true);
        Art.Text(d, "click + drag", 811, 226, 13, Art.Cyan);
        Art.Text(d, "♥", 456, 270, 20, Art.Coral);
        string[] labels = ["COZY BED", "DAILY SNACK", "PLAY BALL", "JINGLY TOY", "LITTLE FERN"];
        double[] xs = [175, 490, 650, 800, 955];
        for (int i = 0; i < labels.Length; i++) Art.Center(d, labels[i], xs[i], 389, 11, Art.Cyan, true);
        Art.Text(d, "FEED · PET · PLAY", 38, 449, 15, Art.Paper, true);
        Art.Text(d, "Separate daily streaks. Lasting friendship badges. Unlimited cuddles.", 38, 477, 14, Art.Muted);
        Art.Text(d, "HIDE FROM THE CONTROL PANEL", 820, 461, 13, Art.Coral, true);
    }
}
