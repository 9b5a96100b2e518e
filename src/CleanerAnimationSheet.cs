using System.Windows;
using System.Windows.Media;

namespace JaldeVik;

/// <summary>
/// Review sheet of the auto cleaner's raster animation: every motion frame, the frames each mode
/// plays over fixed times, and the dock cells.
/// </summary>
internal sealed class CleanerAnimationSheet : FrameworkElement
{
    protected override void OnRender(DrawingContext d)
    {
        Art.Box(d, new Rect(0, 0, ActualWidth, ActualHeight), Color.FromRgb(18, 25, 31), 1);
        Art.Text(d, "AUTO CLEANER ANIMATION", 28, 18, 13, Art.Cyan, true, false, 2000);
        Art.Text(d, "Eight motion frames, the frames each mode plays, and the four dock lights.", 28, 45, 23, Art.Paper, true, false, 2000);
        Art.Text(d, $"MOTION FRAMES 0–{SpriteAssets.CleanerMotionFrameCount - 1}", 28, 84, 11, Art.Gold, true);
        for (var frame = 0; frame < SpriteAssets.CleanerMotionFrameCount; frame++)
        {
            var x = 24 + frame * 133.0; var floor = 170.0;
            Cell(d, new Rect(x, 102, 121, 88), floor);
            SpriteAssets.DrawCleanerFrameForPreview(d, new PetItem { Kind = ItemKind.Roomba, X = x + 60, Y = floor }, floor, frame);
            Art.Center(d, $"FRAME {frame}", x + 60, 174, 9.5, Art.Cyan, true);
        }
        Art.Text(d, "MODES OVER TIME (t = 0.0 … 0.7 s)", 28, 200, 11, Art.Gold, true);
        CleanerMode[] modes = [CleanerMode.Patrolling, CleanerMode.SeekingMess, CleanerMode.Returning, CleanerMode.Docked];
        string[] names = ["PATROLLING", "SEEKING MESS", "RETURNING", "DOCKED · OFF"];
        for (var row = 0; row < modes.Length; row++)
        {
            var top = 218 + row * 72.0; var floor = top + 52; var powered = modes[row] != CleanerMode.Docked;
            Art.Text(d, names[row], 28, top + 24, 11, Art.Cyan, true);
            for (var i = 0; i < 8; i++)
            {
                // Times step by 0.1 s, so each row shows how fast its frame range cycles.
                var x = 150 + i * 118.0; var time = i * .1;
                Cell(d, new Rect(x, top, 108, 66), floor);
                RoomArt.Draw(d, new PetItem { Kind = ItemKind.Roomba, X = x + 54, Y = floor, Powered = powered, CleanerMode = modes[row] }, floor, time);
                Art.Text(d, $"F{SpriteAssets.CleanerFrameForTest(powered, modes[row], time)}", x + 6, top + 3, 9, Art.Muted, true);
            }
        }
        Art.Text(d, $"DOCK CELLS 0–{SpriteAssets.CleanerDockFrameCount - 1}", 28, 510, 11, Art.Gold, true);
        for (var cell = 0; cell < SpriteAssets.CleanerDockFrameCount; cell++)
        {
            var x = 24 + cell * 266.0; var floor = 592.0;
            Cell(d, new Rect(x, 528, 254, 74), floor);
            RoomArt.Draw(d, new PetItem { Kind = ItemKind.RoombaDock, X = x + 127, Y = floor, Variant = cell }, floor, 0);
            Art.Text(d, $"CELL {cell}", x + 8, 532, 9.5, Art.Cyan, true);
        }
    }

    /// <summary>
    /// A card with a faint floor line, so the surface reads even where the art is transparent.
    /// </summary>
    private static void Cell(DrawingContext d, Rect card, double floor)
    {
        Art.Box(d, card, Color.FromRgb(30, 42, 48), 1, 10, Color.FromRgb(54, 73, 80));
        d.DrawLine(new Pen(Art.Brush(Art.Muted, .35), 1), new Point(card.X + 10, floor), new Point(card.Right - 10, floor));
    }
}
