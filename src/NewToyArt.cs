/*
 * Draws the leaf-pile and walking-pad toys, and draws the pet while it plays with them. Both
 * images load on first use and are cached in static fields. DrawItem paints the toy itself.
 * LeafOcclusion builds a clip shape from the leaf image's opaque columns. DrawHazel draws the pet
 * with that shape cut out, so the leaves appear in front of her, and adds a falling leaf fragment
 * during part of a leaf session.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace JaldeVik;

internal static class NewToyArt
{
    private static BitmapSource? leaf;
    private static BitmapSource? pad;
    /// <summary>
    /// Holds one entry per column of the 112-wide leaf image: the row of the first pixel with alpha
    /// above 32, or 45 for a fully transparent column. It is filled on the first LeafOcclusion
    /// call.
    /// </summary>
    private static int[]? leafTops;

    internal static bool IsToy(ItemKind kind) => kind is ItemKind.LeafPile or ItemKind.WalkingPad;

    internal static BitmapSource Load(string name) =>
        BitmapFrame.Create(new Uri("pack://application:,,,/PixelPawsV3;component/Assets/" + name),
            BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);

    internal static BitmapSource Leaf => leaf ??= Load("leaf-pile-v1.png");

    internal static BitmapSource Pad => pad ??= Load("walking-pad-v1.png");

    internal static bool DrawItem(DrawingContext d, PetItem item, double ground)
    {
        if (!IsToy(item.Kind)) return false;
        var floor = item.Floor(ground);
        if (item.Kind == ItemKind.LeafPile)
        {
            // The pile slides sideways by the rounded toy phase. It is drawn 112x45, with its
            // bottom edge on the floor.
            d.DrawImage(Leaf, new Rect(item.X - 56 + Math.Round(item.ToyPhase), floor - 45, 112, 45));
            return true;
        }
        d.DrawImage(Pad, new Rect(item.X - 64, floor - 20, 128, 20));
        var belt = new Rect(item.X - 54, floor - 17, 108, 4);
        d.DrawRectangle(new SolidColorBrush(Color.FromRgb(60, 64, 65)), null, belt);
        // Stripes repeat every 22 pixels, so the offset wraps at 22, and its sign follows
        // ToyDirection. C# % keeps the dividend's sign, so phase 30 with direction −1 gives −8 and
        // the stripes shift the other way.
        var offset = Math.Round(item.ToyPhase) * item.ToyDirection % 22;
        d.PushClip(new RectangleGeometry(belt));
        // Stripes are 2 pixels wide and 22 apart. The clip pushed above trims any stripe that
        // falls outside the 108x4 belt.
        for (var x = item.X - 64 - offset; x < item.X + 54; x += 22)
        {
            d.DrawRectangle(new SolidColorBrush(Color.FromRgb(183, 190, 190)), null,
                new Rect(x, floor - 17, 2, 4));
        }
        d.Pop();
        return true;
    }

    internal static Geometry LeafOcclusion(PetItem item, double ground, bool nest)
    {
        // The byte buffer is sized for exactly 112x45 pixels. After conversion to Bgra32, byte +3
        // of each four-byte pixel is alpha.
        if (leafTops == null)
        {
            var converted = new FormatConvertedBitmap(Leaf, PixelFormats.Bgra32, null, 0);
            var pixels = new byte[112 * 45 * 4];
            converted.CopyPixels(pixels, 112 * 4, 0);
            leafTops = new int[112];
            for (var x = 0; x < 112; x++)
            {
                leafTops[x] = 45;
                for (var y = 0; y < 45; y++)
                {
                    if (pixels[(y * 112 + x) * 4 + 3] > 32)
                    {
                        leafTops[x] = y;
                        break;
                    }
                }
            }
        }
        var scale = PixelAssets.UserScale;
        var floor = item.Floor(ground);
        var group = new GeometryGroup();
        for (var x = 0; x < 112; x++)
        {
            if (leafTops[x] >= 45) continue;
            // Each rectangle is one column wide and runs from the column top to 10 units below the
            // floor, scaled by UserScale around item.X. While nesting, every non-empty column
            // starts at row 30 instead, giving a flat band instead of the leaf outline.
            double top = nest ? 30 : leafTops[x];
            group.Children.Add(new RectangleGeometry(new Rect(
                item.X + (x - 56 + Math.Round(item.ToyPhase)) * scale,
                floor + (top - 45) * scale, scale, (55 - top) * scale)));
        }
        return group;
    }

    internal static void DrawHazel(DrawingContext d, Game g)
    {
        var pet = g.Pet;
        // Callers must only use this while the pet has a target item.
        var item = pet.TargetItem!;
        var isLeaf = item.Kind == ItemKind.LeafPile;
        var scale = PixelAssets.UserScale;
        if (isLeaf)
        {
            // Clipping to a huge rectangle minus the occlusion shape leaves the pet visible
            // everywhere except behind the leaf columns. The clip is popped straight after the pet
            // is drawn.
            d.PushClip(new CombinedGeometry(GeometryCombineMode.Exclude,
                new RectangleGeometry(new Rect(-100000, -100000, 200000, 200000)),
                LeafOcclusion(item, g.Ground, pet.ToyNesting)));
        }
        HedgehogArt.Draw(d, g.PetPosition + new Vector(0, 32), .7 * scale, pet.ToyRenderPose, g.Time, pet.PoseTime,
            g.FacingRight, pet.StepDistance);
        if (isLeaf) d.Pop();
        // Between ToyAge 6.7 and 9.5, and only when not nesting, a 15x12 crop of the leaf image is
        // drawn beside the pet at 10x8 scaled. It starts falling at 8.5 with a quadratic drop
        // capped at 27. For example, age 9.0 gives fall 0.5 and a drop of 0.25 × 45 = 11.25.
        if (isLeaf && !pet.ToyNesting && pet.ToyAge >= 6.7 && pet.ToyAge < 9.5)
        {
            var fall = Math.Clamp(pet.ToyAge - 8.5, 0, 1);
            var leafBit = new CroppedBitmap(Leaf, new Int32Rect(0, 31, 15, 12));
            d.DrawImage(leafBit, new Rect(
                g.PetPosition.X + (pet.ToyDirectionForRender > 0 ? -15 : 5) * scale,
                g.PetPosition.Y + 32 - 33 * scale + Math.Min(27, fall * fall * 45) * scale,
                10 * scale, 8 * scale));
        }
    }
}
