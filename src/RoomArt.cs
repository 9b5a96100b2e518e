using System;
using System.Windows;
using System.Windows.Media;

namespace JaldeVik;

/// <summary>
/// The room items' one source of sizes and their generic renderer. Drawing hands each kind to the
/// art that owns it first and only then draws a plain shape, so no kind ever draws empty (the
/// cabinet silhouettes refuse an empty drawing).
/// </summary>
internal static class RoomArt
{
    /// <summary>
    /// Width and height at user scale 1, before FloorItemScale. The fern is 50 high, the house 96
    /// and the log 176 wide; the ball matches BallBounds.Radius and the two toys their art.
    /// </summary>
    private static Size Dimensions(ItemKind kind) => kind switch
    {
        ItemKind.Bed => new(112, 60), ItemKind.Snack => new(40, 34), ItemKind.Ball => new(40, 40), ItemKind.Plant => new(44, 50),
        ItemKind.Jingle => new(64, 42), ItemKind.TrashBin => new(40, 54), ItemKind.Poop => new(28, 18), ItemKind.Keepsake => new(60, 52),
        ItemKind.Strawberry => new(32, 34), ItemKind.Apple => new(53, 28), ItemKind.Water or ItemKind.Coffee => new(69, 40),
        ItemKind.FoodBowl => new(56, 34), ItemKind.TrashLid => new(44, 10), ItemKind.Mop => new(58, 34), ItemKind.Puddle => new(56, 12),
        ItemKind.Blanket => new(96, 54), ItemKind.House => new(96, 96), ItemKind.Cushion => new(80, 40), ItemKind.Plush => new(44, 50),
        ItemKind.AutoFeeder => new(60, 76), ItemKind.Fountain => new(64, 56), ItemKind.Roomba => new(46, 31), ItemKind.RoombaDock => new(58, 52),
        ItemKind.HideLog => new(176, 64), ItemKind.MushroomPerch => new(56, 60), ItemKind.LeafPile => new(112, 45), ItemKind.PlayTunnel => new(120, 52),
        ItemKind.NightLight => new(28, 44), ItemKind.WalkingPad => new(128, 20), ItemKind.PrincessDress => new(76, 50),
        ItemKind.PrincessCrown => new(36, 28), ItemKind.CatWands => new(48, 48), _ => new(24, 12)
    };

    /// <summary>
    /// Layout and physics box, bottom-centred on the item. Unlike Draw it includes the user scale,
    /// because physics and layout work in screen units.
    /// </summary>
    public static Rect Bounds(PetItem item, double ground) => Box(item, ground, PixelAssets.UserScale);

    private static Rect Box(PetItem item, double ground, double scale)
    {
        var size = Dimensions(item.Kind); scale *= PixelAssets.FloorItemScale(item.Kind);
        return new(item.X - size.Width * scale / 2, item.Floor(ground) - size.Height * scale, size.Width * scale, size.Height * scale);
    }

    /// <summary>
    /// Cups and hand-held snacks leave the floor while Hazel holds them; the held-item foreground
    /// draws them instead. Floor stations (fern, fountain, bowl, house) stay put.
    /// </summary>
    public static bool HidesWhileInUse(PetItem item) =>
        item.InUse && item.Kind is ItemKind.Snack or ItemKind.Strawberry or ItemKind.Apple or ItemKind.Water or ItemKind.Coffee;

    /// <summary>
    /// Draws unscaled (callers scale), bottom-centred on item.X and its floor.
    /// </summary>
    public static void Draw(DrawingContext d, PetItem item, double ground, double time = 0)
    {
        // A worn dress or crown is drawn on Hazel, not on the floor.
        if (HidesWhileInUse(item) || RoyalWear.Worn(item)) return;
        if (NewToyArt.DrawItem(d, item, ground) || RoyalWearArt.DrawItem(d, item, ground)
            || PixelAssets.DrawItem(d, item, ground, time) || SpriteAssets.TryDrawItem(d, item, ground, time)) return;
        var r = Box(item, ground, 1); var fill = Tint(item.Kind);
        var brush = Art.Brush(fill, item.Kind == ItemKind.Puddle ? .7 : 1);
        var pen = new Pen(Art.Brush(Color.FromRgb((byte)(fill.R * .5), (byte)(fill.G * .5), (byte)(fill.B * .5))), 1.5);
        Point centre = new(r.X + r.Width / 2, r.Y + r.Height / 2);
        d.PushTransform(new RotateTransform(item.Rotation, centre.X, centre.Y));
        switch (item.Kind)
        {
            case ItemKind.Ball or ItemKind.Strawberry or ItemKind.Apple or ItemKind.Poop or ItemKind.Snack or ItemKind.Plush or ItemKind.Puddle or ItemKind.Roomba:
                d.DrawEllipse(brush, pen, centre, r.Width / 2, r.Height / 2); break;
            case ItemKind.House:
                // Walls under a pitched roof.
                d.DrawRectangle(brush, pen, new Rect(r.X + 8, r.Y + r.Height * .4, r.Width - 16, r.Height * .6));
                d.DrawGeometry(brush, pen, Polygon(new(r.X, r.Y + r.Height * .42), new(centre.X, r.Y), new(r.Right, r.Y + r.Height * .42)));
                break;
            case ItemKind.Plant:
                // A pot with a leafy crown.
                d.DrawEllipse(brush, pen, new Point(centre.X, r.Y + r.Height * .32), r.Width / 2, r.Height * .32);
                Art.Box(d, new Rect(centre.X - r.Width * .28, r.Y + r.Height * .6, r.Width * .56, r.Height * .4), Color.FromRgb(177, 112, 61), 1, 3, Color.FromRgb(96, 58, 34), 1.5);
                break;
            default:
                d.DrawRoundedRectangle(brush, pen, r, Math.Min(r.Width, r.Height) * .3, Math.Min(r.Width, r.Height) * .3);
                // A closed bin carries its lid.
                if (item.Kind == ItemKind.TrashBin && item.Filled) d.DrawRoundedRectangle(brush, pen, new Rect(r.X - 2, r.Y - 10, r.Width + 4, 10), 3, 3);
                break;
        }
        d.Pop();
    }

    private static Color Tint(ItemKind kind) => kind switch
    {
        ItemKind.Ball or ItemKind.Strawberry or ItemKind.PrincessDress or ItemKind.Laser or ItemKind.MushroomPerch => Art.Coral,
        ItemKind.Jingle or ItemKind.LeafPile or ItemKind.PrincessCrown or ItemKind.NightLight or ItemKind.Keepsake => Art.Gold,
        ItemKind.Plant or ItemKind.Apple or ItemKind.PlayTunnel => Color.FromRgb(111, 196, 113),
        ItemKind.Water or ItemKind.Fountain or ItemKind.Puddle or ItemKind.FoodBowl or ItemKind.WalkingPad => Art.Cyan,
        ItemKind.Snack or ItemKind.Coffee or ItemKind.Poop or ItemKind.HideLog or ItemKind.House or ItemKind.AutoFeeder => Color.FromRgb(177, 112, 61),
        ItemKind.Bed or ItemKind.Blanket or ItemKind.Cushion or ItemKind.Plush or ItemKind.CatWands => Art.BondPink,
        ItemKind.Roomba or ItemKind.Mop => Color.FromRgb(104, 212, 184),
        _ => Color.FromRgb(166, 190, 190)
    };

    /// <summary>A closed, filled outline through the points, frozen for drawing.</summary>
    internal static Geometry Polygon(params Point[] points)
    {
        var geometry = new StreamGeometry();
        using (var g = geometry.Open()) { g.BeginFigure(points[0], true, true); for (var i = 1; i < points.Length; i++) g.LineTo(points[i], true, false); }
        geometry.Freeze(); return geometry;
    }

    /// <summary>
    /// The bed's front bolster, drawn over a sleeping pet. Tucked in, it stands taller so it hides
    /// her paws.
    /// </summary>
    public static void DrawBedFront(DrawingContext d, double x, double floor, bool tucked)
    {
        var height = tucked ? 16 : 11;
        Art.Box(d, new Rect(x - 40, floor - height - 2, 80, height), Color.FromRgb(171, 120, 160), 1, height / 2.0, Color.FromRgb(96, 62, 90), 1.5);
        d.DrawLine(new Pen(Art.Brush(Color.FromRgb(226, 184, 214), .8), 1.2), new Point(x - 32, floor - height + 1), new Point(x + 32, floor - height + 1));
    }

    /// <summary>
    /// The tucked blanket over a sleeping pet. The point is the pet's body point (PetPosition, 32 above
    /// the ground), and the blanket leaves the head free on the facing side. It drops into place
    /// over half a second from tuckAge 0; -1 (no start time) draws it settled. GameView draws it
    /// outside the item scale, so it applies the user scale itself.
    /// </summary>
    public static void DrawTuckedBlanket(DrawingContext d, Point pet, double tuckAge, bool facingRight)
    {
        var s = PixelAssets.UserScale; var face = facingRight ? 1 : -1;
        var settle = tuckAge < 0 ? 1 : Math.Clamp(tuckAge / .5, 0, 1); settle *= settle * (3 - 2 * settle);
        var left = pet.X - (31 + 7 * face) * s; var top = pet.Y + (12 - 10 * (1 - settle)) * s;
        var quilt = new Rect(left, top, 62 * s, 19 * s);
        Art.Box(d, quilt, Art.BondPink, .92 * (.4 + .6 * settle), 7 * s, Color.FromRgb(118, 75, 94), 1.4 * s);
        // Stitched squares read as a quilt even at a small size.
        for (var i = 1; i < 4; i++)
            d.DrawLine(new Pen(Art.Brush(Color.FromRgb(255, 214, 226), .7), .9 * s), new Point(left + i * 15.5 * s, top + 3 * s), new Point(left + i * 15.5 * s, quilt.Bottom - 3 * s));
    }
}
