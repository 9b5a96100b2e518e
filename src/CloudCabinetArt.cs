using System;
using System.Windows;
using System.Windows.Media;

namespace JaldeVik;

/// <summary>
/// Vector art of Hazel's cloud cabinet: a puffy cloud-topped cupboard, closed on the panel and
/// open, with perspective doors and a recessed shelf wall, in the cabinet view.
/// </summary>
internal static class CloudCabinetArt
{
    public static readonly Color Dark = Color.FromRgb(30, 40, 60), Edge = Color.FromRgb(126, 160, 198),
        Blue = Color.FromRgb(84, 122, 168), Cream = Color.FromRgb(255, 243, 222);
    private static readonly Color Cloud = Color.FromRgb(222, 234, 247);

    /// <summary>
    /// Draws the cabinet into width x height and returns the inner shelf wall. When open, the body
    /// narrows so the swung-out doors fit beside it; nearer edges are taller, giving perspective.
    /// </summary>
    public static Rect Frame(DrawingContext d, double width, double height, bool open)
    {
        var door = open ? Math.Min(26, width * .06) : 0;
        var body = new Rect(door + 4, 16, Math.Max(1, width - door * 2 - 8), Math.Max(1, height - 20));
        // Puffs along the top make the cloud; the body is drawn over their lower halves.
        var puffs = Math.Max(3, (int)(body.Width / 44));
        for (var i = 0; i < puffs; i++)
        {
            var radius = i % 2 == 0 ? 17.0 : 13.0;
            d.DrawEllipse(Art.Brush(Cloud), new Pen(Art.Brush(Edge), 2), new Point(body.X + 14 + i * (body.Width - 28) / (puffs - 1), body.Y + 4), radius, radius * .9);
        }
        Art.Box(d, body, Cloud, 1, 16, Edge, 2);
        var wall = new Rect(body.X + 12, body.Y + 30, Math.Max(1, body.Width - 24), Math.Max(1, body.Height - 44));
        if (!open)
        {
            var half = wall.Width / 2;
            for (var side = 0; side < 2; side++)
            {
                var leaf = new Rect(wall.X + side * half + 2, wall.Y, Math.Max(1, half - 4), wall.Height);
                Art.Box(d, leaf, Blue, .22, 10, Edge, 1.5);
                d.DrawEllipse(Art.Brush(Cream), new Pen(Art.Brush(Blue), 1.2), new Point(side == 0 ? leaf.Right - 10 : leaf.X + 10, leaf.Y + leaf.Height / 2), 4, 4);
            }
            return wall;
        }
        // Recessed wall: a dark back with a soft shadow under the top edge.
        Art.Box(d, wall, Dark, 1, 8, Edge, 1.5);
        Art.Box(d, new Rect(wall.X + 1, wall.Y + 1, wall.Width - 2, Math.Min(14, wall.Height)), Colors.Black, .22, 7);
        foreach (var (hinge, outer) in new[] { (body.X, 2.0), (body.Right, width - 2) })
            d.DrawGeometry(Art.Brush(Cloud), new Pen(Art.Brush(Edge), 2),
                RoomArt.Polygon(new(hinge, wall.Y), new(outer, wall.Y - 12), new(outer, wall.Bottom + 12), new(hinge, wall.Bottom)));
        return wall;
    }

    /// <summary>
    /// Cream text centred in the area. Long text is shrunk by an estimated glyph width of .55 em,
    /// so labels stay on one line.
    /// </summary>
    public static void Copy(DrawingContext d, string text, Rect area, double size, bool bold = false)
    {
        size = Math.Min(size, area.Width / Math.Max(1, text.Length * .55));
        Art.Center(d, text, area.X + area.Width / 2, area.Y + (area.Height - size * 1.33) / 2, size, Cream, bold);
    }
}
