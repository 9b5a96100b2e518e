/*
 * Lays princess dress and crown overlays onto 64x64 pet sprite frames, reading the wear state of
 * whichever game is current. Callers open a scope with For around sprite lookups, and Frame
 * returns the untouched sprite when no game is set or nothing is worn or being put on. Frame picks
 * placement from the sprite file name, frame and row. It then draws the dress from the asset
 * image, a hand-built front dress, a rear dress or a mirrored round dress, and adds a rotated
 * crown. Finished frames are frozen and kept in a bounded first-in, first-out cache, except while
 * an item is being put on.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace JaldeVik
{
    internal static class RoyalWearArt
    {
        /// <summary>
        /// Game whose wear state Frame reads; only Scope sets and restores it, and null makes Frame
        /// return sprites as given.
        /// </summary>
        static Game current;
        /// <summary>
        /// Front-view dress bitmap, built on first use by FrontDress and reused afterwards.
        /// </summary>
        static BitmapSource frontDress;
        /// <summary>
        /// Loaded asset images keyed by the short name that Load puts into the pack URI.
        /// </summary>
        static readonly Dictionary<string, BitmapSource> assets = new();
        /// <summary>
        /// Finished overlay frames keyed by sprite file, frame, row, dress worn and crown worn.
        /// </summary>
        static readonly Dictionary<(string, int, int, bool, bool), BitmapSource> frames = new();
        /// <summary>
        /// Keys in insertion order, so the oldest cached frame is the first evicted.
        /// </summary>
        static readonly Queue<(string, int, int, bool, bool)> order = new();
        /// <summary>
        /// Rotated crown images keyed by whole-degree tilt.
        /// </summary>
        static readonly Dictionary<int, BitmapSource> crowns = new();

        /// <summary>
        /// Disposing the returned scope restores the game that was current before, so nested using
        /// blocks unwind in reverse order.
        /// </summary>
        internal static IDisposable For(Game game) => new Scope(game);

        /// <summary>
        /// The first load of a name is frozen and stored, and later calls return that same
        /// instance.
        /// </summary>
        static BitmapSource Load(string name)
        {
            if (assets.TryGetValue(name, out BitmapSource image)) return image;
            BitmapImage source = new(new Uri("pack://application:,,,/PixelPawsV3;component/Assets/princess-" + name + "-v1.png"));
            source.Freeze();
            return assets[name] = source;
        }

        /// <summary>
        /// Returns false and draws nothing for non-wearable kinds; the dress kind picks the dress
        /// image and any other wearable kind picks the crown.
        /// </summary>
        internal static bool DrawItem(DrawingContext d, PetItem item, double ground)
        {
            if (!RoyalWear.IsWearable(item.Kind)) return false;
            BitmapSource image = Load(item.Kind == ItemKind.PrincessDress ? "dress" : "crown");
            Rect target = RoomArt.Bounds(item, ground);
            d.DrawImage(image, target);
            return true;
        }

        internal static int CachedFrames => frames.Count;

        /// <summary>
        /// Front view for the listed files, for the turn-type sheet from frame 6 on, and for item
        /// interaction rows 1-3 and 5-8.
        /// </summary>
        internal static bool FrontFacing(string file, int frame, int row = 0) => file switch
        {
            "hazel-b-wave-v5.png" or "hazel-b-quiet-v1.png" or "hazel-b-type-v3.png" => true,
            "hazel-b-turn-type-v3.png" => frame >= 6,
            "hazel-item-interactions-v4.png" => row is (>= 1 and <= 3) or (>= 5 and <= 8),
            _ => false
        };

        /// <summary>
        /// The cache is only read when no item is being put on, because transition frames change
        /// with DressUpProgress and the key does not include it.
        /// </summary>
        internal static BitmapSource Frame(
            BitmapSource original,
            string file,
            int frame,
            int row = 0)
        {
            Game game = current;
            if (game is null) return original;
            bool dress = RoyalWear.Has(game, ItemKind.PrincessDress);
            bool crown = RoyalWear.Has(game, ItemKind.PrincessCrown);
            // Kind of the item being put on right now, or null when no dressing animation runs.
            ItemKind? dressing = game.Pet.DressingItem?.Kind;
            if (!dress && !crown && dressing is null) return original;
            var key = (file, frame, row, dress, crown);
            if (dressing is null && frames.TryGetValue(key, out BitmapSource cached)) return cached;
            // Aliased edges and nearest-neighbour scaling keep overlays on whole pixels at 64x64.
            DrawingVisual visual = new();
            RenderOptions.SetEdgeMode(visual, EdgeMode.Aliased);
            RenderOptions.SetBitmapScalingMode(visual, BitmapScalingMode.NearestNeighbor);
            using (DrawingContext d = visual.RenderOpen())
            {
                d.DrawImage(original, new Rect(0, 0, 64, 64));
                // Rear views hide the crown and use the rear dress.
                bool back = file.Contains("back-eat") || (file == "hazel-rest-v4.png" && row == 1);
                bool front = FrontFacing(file, frame, row);
                bool turnType = file == "hazel-b-turn-type-v3.png";
                // Horizontal squeeze for the turn-type sheet: frames 0-5 shrink from 1 to 24/44,
                // and frames 6 and up grow through the table, so frame 2 gives (44-8)/44 ≈ 0.82
                // and frame 8 gives 0.8.
                double leftLayer = turnType
                    ? front ? new[] { .6, .7, .8, .9, .95, 1 }[Math.Clamp(frame - 6, 0, 5)] : (44 - 4 * Math.Clamp(frame, 0, 5)) / 44.0
                    : 1;
                bool lyingPose = file.Contains("sleep") || (file.Contains("rest") && !back);
                bool circledPose = file.Contains("curl") && frame >= 4;
                bool spinPose = file.Contains("spin-dash");
                bool digPose = file.Contains("dig-v15");
                bool emergePose = file.Contains("emerge-v12");
                // Digging lifts the body 3.3 per frame after frame 13, and emerging starts 40
                // higher at frame 0 and settles at frame 11.
                double bodyRise = digPose ? Math.Max(0, frame - 13) * 3.3
                    : emergePose ? (11 - frame) * 40.0 / 11 : 0;
                double bodyDrop = digPose ? Math.Max(0, frame - 15) * 1.2 : 0;
                // Rotation in degrees: digging tips up to 22 between frames 3 and 14, emerging
                // starts at -22, and spinning turns 22.5 per frame, one full turn per 16 frames.
                double bodySlip = digPose ? Math.Clamp(frame - 3, 0, 11) * 2
                    : emergePose ? -(11 - frame) * 2 : 0;
                if (spinPose) bodySlip = frame * 360.0 / 16;
                // Clip to the top 52 rows, then shift and rotate; these three pushes are matched
                // by the three Pops after the crown.
                d.PushClip(new RectangleGeometry(new Rect(0, 0, 64, 52)));
                d.PushTransform(new TranslateTransform(bodyDrop, bodyRise));
                d.PushTransform(new RotateTransform(bodySlip, spinPose ? 32 : 26.4, spinPose ? 37 : 36.2));
                // Dress rectangle, smaller and lower when lying; cx and cy are the crown centre
                // and tilt is its angle.
                Rect target = lyingPose
                    ? new Rect(8, 33, 33, 18)
                    : new Rect(6, 26, 38, 25);
                double cx = 43, cy = lyingPose ? 36.0 : 28.0;
                double tilt = 22;
                if (circledPose)
                {
                    // Blends toward the lying rectangle from frame 4, where p = 1/7, reaching it
                    // fully at frame 10.
                    double p = Math.Clamp((frame - 3) / 7.0, 0, 1);
                    target = Mix(target, new Rect(8, 33, 33, 18), p);
                    cy = 28 + 8 * p;
                }
                // Rear and spin views centre the dress and crown with no tilt, and they take
                // precedence over the front view.
                if (back | spinPose)
                {
                    target = new Rect(12, 34, 40, 17);
                    cx = 32;
                    cy = back ? 22 : 26;
                    tilt = 0;
                }
                else if (front)
                {
                    cx = 32;
                    cy = 20;
                    tilt = 0;
                }
                else if (turnType)
                {
                    // Squeezes toward x = 32: with leftLayer 0.8, X 6 becomes 11.2, width 38
                    // becomes 30.4 and cx 43 becomes 40.8.
                    target = new Rect(32 + (target.X - 32) * leftLayer, target.Y,
                        target.Width * leftLayer, target.Height);
                    cx = 32 + (cx - 32) * leftLayer;
                }

                double progress = game.Pet.DressUpProgress;
                // In the first half of the progress, the dress slides in from x = 32 and rises,
                // with its top going from 27 to 2. In the second half it drops back to 26, so at
                // 0, 0.5 and 1 the rectangle is at (32,27), (6,2) and (6,26).
                if (dressing == ItemKind.PrincessDress)
                {
                    double side = Smooth(Math.Min(1, progress * 2));
                    double hem = progress < 0.5
                        ? 27 - 25 * side
                        : 2 + 24 * Smooth((progress - 0.5) * 2);
                    target = new Rect(32 - 26 * side, hem, 38, 25);
                }
                // The dress is drawn both when worn and while it is being put on, using the
                // drawing that fits the pose.
                if (dress || dressing == ItemKind.PrincessDress)
                {
                    if (back) DrawRearDress(d);
                    else if (front) Pixels(d, FrontDress(), new Rect(32 - 32 * leftLayer, 0, 64 * leftLayer, 64));
                    else if (spinPose) DrawRoundDress(d, target);
                    else Pixels(d, Load("dress"), target);
                }
                // The crown moves from (51,45) untilted to (43,28) at 22 degrees, with a sine lift
                // peaking at 7; at progress 0.5 it sits at (47,29.5).
                if (dressing == ItemKind.PrincessCrown)
                {
                    double t = Smooth(progress);
                    cx = 51 - 8 * t;
                    cy = 45 - 17 * t - Math.Sin(progress * Math.PI) * 7;
                    tilt = 22 * t;
                }
                // The crown is not drawn in rear views.
                if (!back && (crown || dressing == ItemKind.PrincessCrown)) Crown(d, cx, cy, tilt);
                d.Pop();
                d.Pop();
                d.Pop();
                // On typing frames outside the turn sheet, the original sprite is redrawn over the
                // overlays inside the clip, x 18-45 and y 41-51. Then, in rows 38-44, every opaque
                // pixel of exactly the colour d1a082 is repainted, so those pixels show above the
                // dress.
                if (file.Contains("type") && !file.Contains("turn"))
                {
                    d.PushClip(new RectangleGeometry(new Rect(18, 41, 28, 11)));
                    d.DrawImage(original, new Rect(0, 0, 64, 64));
                    d.Pop();
                    // Bgra32 stores blue, green, red, alpha, which is why the comparison reads
                    // 0x82 first.
                    var pixels = new FormatConvertedBitmap(original, PixelFormats.Bgra32, null, 0);
                    var bytes = new byte[64 * 64 * 4];
                    pixels.CopyPixels(bytes, 64 * 4, 0);
                    var mask = Art.Brush(Color.FromRgb(0xd1, 0xa0, 0x82));
                    for (int y = 38; y < 45; y++)
                        for (int x = 18; x < 46; x++)
                        {
                            int p = (y * 64 + x) * 4;
                            if (bytes[p] == 0x82 && bytes[p + 1] == 0xa0 && bytes[p + 2] == 0xd1 && bytes[p + 3] == 255)
                                d.DrawRectangle(mask, null, new Rect(x, y, 1, 1));
                        }
                }
            }
            RenderTargetBitmap bitmap = new(64, 64, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            bitmap.Freeze();
            // Transition frames are not cached; the standing cache is bounded.
            if (dressing is null)
            {
                // Only cache misses reach here, so keys are never queued twice and order matches
                // frames; at 512 entries the oldest is evicted.
                if (frames.Count >= 512) frames.Remove(order.Dequeue());
                frames[key] = bitmap;
                order.Enqueue(key);
            }
            return bitmap;
        }
        /// <summary>
        /// Linear blend: p = 0 gives a, p = 1 gives b.
        /// </summary>
        static Rect Mix(Rect a, Rect b, double p) => new(a.X + (b.X - a.X) * p, a.Y + (b.Y - a.Y) * p, a.Width + (b.Width - a.Width) * p, a.Height + (b.Height - a.Height) * p);
        /// <summary>
        /// Smoothstep after clamping to 0..1, so 0.25 gives 0.15625 and 0.5 gives 0.5.
        /// </summary>
        static double Smooth(double p) { p = Math.Clamp(p, 0, 1); return p * p * (3 - 2 * p); }

        /// <summary>
        /// Built from 1x1 rectangles in fixed colours and mirrored around x = 32, then frozen into
        /// the shared frontDress.
        /// </summary>
        static BitmapSource FrontDress()
        {
            if (frontDress is not null) return frontDress;
            DrawingVisual visual = new();
            RenderOptions.SetEdgeMode(visual, EdgeMode.Aliased);
            using (DrawingContext d = visual.RenderOpen())
            {
                var rose = Art.Brush(Color.FromRgb(0xef, 0x9b, 0xad));
                var hi = Art.Brush(Color.FromRgb(0xff, 0xc7, 0xcc));
                var print = Art.Brush(Color.FromRgb(0xcc, 0x68, 0x89));
                var plum = Art.Brush(Color.FromRgb(0x9c, 0x41, 0x5e));
                var gold = Art.Brush(Color.FromRgb(0xf4, 0xbb, 0x47)); var lace = Art.Brush(Color.FromRgb(0xff, 0xec, 0xaf));
                int[] rows = [35, 35, 36, 36, 37, 37, 38, 38, 39, 39, 40, 40, 41, 41, 41, 41];
                for (int x = 16; x < 48; x++)
                {
                    // Distance from the nearer outer column, 0 at x = 16 and 47 and 15 at x = 31
                    // and 32; for example x = 20 gives 4, so the top is row 37.
                    int side = x < 32 ? x - 16 : 47 - x;
                    int top = rows[side];
                    d.DrawRectangle(rose, null, new Rect(x, top, 1, 50 - top));
                    d.DrawRectangle(gold, null, new Rect(x, top, 1, 1));
                    d.DrawRectangle(hi, null, new Rect(x, top + 1, 1, 1));
                }
                for (int y = 39; y < 51; y++)
                {
                    // Rows 39-41 draw only short strips from the inset to x = 16 and from x = 48.
                    // Lower rows span the width between insets, using lace from row 48.
                    int inset = y < 42 ? 14 : y < 46 ? 12 : 11;
                    if (y < 42)
                    {
                        d.DrawRectangle(rose, null, new Rect(inset, y, 16 - inset, 1));
                        d.DrawRectangle(rose, null, new Rect(48, y, 16 - inset, 1));
                    }
                    else
                        d.DrawRectangle(y >= 48 ? lace : rose, null, new Rect(inset, y, 64 - inset * 2, 1));
                    d.DrawRectangle(plum, null, new Rect(inset, y, 1, 1));
                    d.DrawRectangle(plum, null, new Rect(63 - inset, y, 1, 1));
                }
                d.DrawRectangle(hi, null, new Rect(20, 43, 24, 1));
                for (int side = 0; side < 2; side++)
                {
                    // Draws at x on the first pass and at the mirrored position on the second; x
                    // 15 with width 5 mirrors to 44.
                    void Mark(Brush brush, int x, int y, int width, int height) =>
                        d.DrawRectangle(brush, null, new Rect(side == 0 ? x : 64 - x - width, y, width, height));
                    Mark(hi, 15, 41, 5, 2);
                    Mark(print, 16, 44, 3, 2);
                    Mark(print, 19, 46, 4, 1);
                    Mark(hi, 20, 44, 4, 1);
                    Mark(hi, 23, 45, 3, 1);
                    Mark(print, 24, 47, 4, 1);
                    Mark(print, 12, 47, 2, 2);
                    Mark(rose, 14, 49, 5, 2);
                    Mark(plum, 14, 50, 5, 1);
                    Mark(rose, 24, 49, 4, 2);
                    Mark(plum, 24, 50, 4, 1);
                }
                d.DrawRectangle(gold, null, new Rect(28, 41, 3, 3));
                d.DrawRectangle(gold, null, new Rect(33, 41, 3, 3));
                d.DrawRectangle(lace, null, new Rect(31, 41, 2, 2));
                d.DrawRectangle(print, null, new Rect(31, 44, 2, 3));
            }
            RenderTargetBitmap bitmap = new(64, 64, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            bitmap.Freeze();
            return frontDress = bitmap;
        }

        /// <summary>
        /// Rear view: a bodice narrowing upward by the inset table, then the mirrored gown over
        /// (12,22,40x29), then mirrored gold trim and lace.
        /// </summary>
        static void DrawRearDress(DrawingContext d)
        {
            var rose = Art.Brush(Color.FromRgb(0xef, 0x9b, 0xad));
            var hi = Art.Brush(Color.FromRgb(0xff, 0xc7, 0xcc));
            var plum = Art.Brush(Color.FromRgb(0xcc, 0x68, 0x89));
            var gold = Art.Brush(Color.FromRgb(0xf4, 0xbb, 0x47));
            var lace = Art.Brush(Color.FromRgb(0xff, 0xec, 0xaf));
            int[] rows = [26, 21, 18, 16, 15, 14];
            for (int y = 22; y < 44; y++)
            {
                // Row 22 uses inset 26, a 12-pixel-wide row; rows 28 and below use 14.
                int inset = y < 28 ? rows[y - 22] : 14;
                d.DrawRectangle(y < 27 ? hi : rose, null, new Rect(inset, y, 64 - inset * 2, 1));
            }
            DrawRoundDress(d, new Rect(12, 22, 40, 29));
            d.DrawRectangle(gold, null, new Rect(26, 22, 12, 1));
            // Discrete gold pixels at (21,23),(18,24),(16,25),(15,26) and their mirrors.
            foreach (var (x, y, w) in new[] { (21, 23, 5), (18, 24, 3), (16, 25, 2), (15, 26, 1) })
            {
                d.DrawRectangle(gold, null, new Rect(x, y, w, 1));
                d.DrawRectangle(gold, null, new Rect(64 - x - w, y, w, 1));
            }
            d.DrawRectangle(lace, null, new Rect(27, 23, 10, 1));
            d.DrawRectangle(plum, null, new Rect(31, 31, 2, 6));
            d.DrawRectangle(gold, null, new Rect(27, 27, 3, 4));
            d.DrawRectangle(gold, null, new Rect(34, 27, 3, 4));
            d.DrawRectangle(gold, null, new Rect(30, 28, 4, 3));
            d.DrawRectangle(lace, null, new Rect(31, 28, 2, 2));
        }

        /// <summary>
        /// The left half of the gown fills the left half of r, then the same draw is mirrored about
        /// r's centre, so both halves match the asset's left half.
        /// </summary>
        static void DrawRoundDress(DrawingContext d, Rect r)
        {
            BitmapSource gown = Load("dress");
            d.PushClip(new RectangleGeometry(new Rect(r.X, r.Y, r.Width / 2, r.Height)));
            Pixels(d, gown, new Rect(r.X, r.Y, r.Width, r.Height));
            d.Pop();
            d.PushTransform(new ScaleTransform(-1, 1, r.X + r.Width / 2, r.Y));
            d.PushClip(new RectangleGeometry(new Rect(r.X, r.Y, r.Width / 2, r.Height)));
            Pixels(d, gown, new Rect(r.X, r.Y, r.Width, r.Height));
            d.Pop();
            d.Pop();
        }

        // Each target pixel center projects back through the inverse rotation into the source.
        static void Crown(DrawingContext d, double cx, double cy, double tilt)
        {
            // Tilt is rounded to whole degrees, so each degree is rotated once and cached.
            int degrees = (int)Math.Round(tilt);
            if (!crowns.TryGetValue(degrees, out BitmapSource tilted))
            {
                BitmapSource source = Load("crown");
                var pixels = new FormatConvertedBitmap(source, PixelFormats.Bgra32, null, 0);
                int width = pixels.PixelWidth, height = pixels.PixelHeight;
                // Output is always 36x28 with the source centre at (18,14); pixels that map
                // outside the source stay transparent.
                byte[] old = new byte[width * height * 4], output = new byte[36 * 28 * 4];
                pixels.CopyPixels(old, width * 4, 0);
                double cosine = Math.Cos(degrees * Math.PI / 180), sine = Math.Sin(degrees * Math.PI / 180);
                for (int y = 0; y < 28; y++)
                    for (int x = 0; x < 36; x++)
                    {
                        double px = x + .5 - 18, py = y + .5 - 14;
                        // The nearest source pixel is found by flooring; at 0 degrees, output x 0
                        // reads source column floor(width/2 - 17.5).
                        int sourceX = (int)Math.Floor(px * cosine + py * sine + width / 2.0);
                        int sourceY = (int)Math.Floor(-px * sine + py * cosine + height / 2.0);
                        if (sourceX >= 0 && sourceX < width && sourceY >= 0 && sourceY < height)
                            Array.Copy(old, (sourceY * width + sourceX) * 4, output, (y * 36 + x) * 4, 4);
                    }
                tilted = BitmapSource.Create(36, 28, 96, 96, PixelFormats.Bgra32, null, output, 36 * 4);
                tilted.Freeze();
                crowns[degrees] = tilted;
            }
            // Drawn centred on (cx, cy).
            Pixels(d, tilted, new Rect(cx - 18, cy - 14, 36, 28));
        }

        /// <summary>
        /// Nearest-neighbour scaling that draws one opaque 1x1 rectangle per covered pixel. Pixels
        /// with alpha under 128 are skipped and partial alpha is dropped; for example, a 38-wide
        /// source in a 19-wide target reads columns 1, 3, 5 and so on.
        /// </summary>
        static void Pixels(DrawingContext d, BitmapSource image, Rect target)
        {
            var bitmap = new FormatConvertedBitmap(image, PixelFormats.Bgra32, null, 0);
            int sourceWidth = bitmap.PixelWidth, sourceHeight = bitmap.PixelHeight;
            // Sizes are rounded and kept at least 1, and the origin is rounded too, so drawing
            // stays on whole pixels.
            int width = Math.Max(1, (int)Math.Round(target.Width)), height = Math.Max(1, (int)Math.Round(target.Height));
            byte[] pixels = new byte[sourceWidth * sourceHeight * 4];
            bitmap.CopyPixels(pixels, sourceWidth * 4, 0);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int p = ((int)((y + .5) * sourceHeight / height) * sourceWidth + (int)((x + .5) * sourceWidth / width)) * 4;
                    if (pixels[p + 3] < 128) continue;
                    var brush = new SolidColorBrush(Color.FromRgb(pixels[p + 2], pixels[p + 1], pixels[p]));
                    brush.Freeze();
                    d.DrawRectangle(brush, null, new Rect(Math.Round(target.X) + x, Math.Round(target.Y) + y, 1, 1));
                }
        }

        /// <summary>
        /// Captures the game that was current at construction and restores it on Dispose.
        /// </summary>
        sealed class Scope : IDisposable
        {
            readonly Game previous;

            internal Scope(Game game)
            {
                previous = current;
                current = game;
            }

            public void Dispose() => current = previous;
        }
    }
}
