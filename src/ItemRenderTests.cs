/*
 * Renders game visuals offscreen into Pbgra32 pixel buffers and checks pixel-level properties:
 * visible cyan in the Water break scene beside the pet, a bell whose lowest opaque row is narrow,
 * yellow puddle variants, and a cabinet catalog ordered by unlock level. Run reports each result
 * through a caller-supplied check callback, so the caller decides whether a failure throws or is
 * recorded. Preview sets a shared output directory that makes later Run calls also save PNG files
 * and render the cabinet panel, and it throws on the first failed check.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace JaldeVik;

internal static class ItemRenderTests
{
    /// <summary>
    /// Null means Run saves no images and skips the cabinet render; once Preview sets it, every
    /// later Run call in the process writes PNGs into that directory.
    /// </summary>
    private static string? preview;
    internal static void Preview(string directory)
    {
        Directory.CreateDirectory(directory);
        preview = directory;
        Run((ok, label) => { if (!ok) throw new Exception(label); });
    }

    private static byte[] Pixels(Visual view, int w, int h, string? file = null)
    {
        // At 96 DPI one device-independent unit is one pixel, so item and scene coordinates can be
        // used directly as pixel coordinates in the checks below.
        var bitmap = new RenderTargetBitmap(w, h, 96, 96, PixelFormats.Pbgra32);
        bitmap.Render(view);
        if (file is not null)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using var stream = File.Create(file);
            encoder.Save(stream);
        }
        // Rows are packed with a stride of w * 4 bytes, so pixel (x, y) starts at (y * w + x) * 4
        // and its bytes are blue, green, red, alpha.
        var bytes = new byte[w * h * 4];
        bitmap.CopyPixels(bytes, w * 4, 0);
        return bytes;
    }

    internal static void Run(Action<bool, string> check)
    {
        var game = new Game(1414);
        game.Resize(400, 180, 180);
        game.Companion();
        game.PetPosition = new(200, 148);
        game.Pet.BeginTogether("Water break", game);
        // 40 updates of 0.05 each (2.0 in total) let the together activity progress before the
        // frame is captured.
        for (int i = 0; i < 40; i++) game.Update(0.05, default);
        var view = new GameView(game) { Width = 400, Height = 180 };
        // The view is not hosted in a window, so Measure, Arrange and UpdateLayout must run first
        // or the bitmap would render an unlaid-out view.
        view.Measure(new(400, 180));
        view.Arrange(new(0, 0, 400, 180));
        view.UpdateLayout();
        var bytes = Pixels(view, 400, 180, preview is null ? null : Path.Combine(preview, "water.png"));
        int cyan = 0;
        // Scans a 70 by 60 pixel box (x 165 to 234, y 120 to 179) around the pet at (200, 148) and
        // counts pixels with alpha over 100, blue over 150, green over 140 and red under 145.
        for (int y = 120; y < 180; y++)
            for (int x = 165; x < 235; x++)
            {
                int p = (y * 400 + x) * 4;
                if (bytes[p + 3] > 100 && bytes[p + 0] > 150 && bytes[p + 1] > 140 && bytes[p + 2] < 145) cyan++;
            }
        check(cyan > 20, "The actual shared Water Break scene renders visible cyan cup pixels beside Hazel without a deployed water item");

        var bellView = new DrawingVisual();
        using (var dc = bellView.RenderOpen())
            PixelAssets.DrawItem(dc, new PetItem { Kind = ItemKind.Jingle, X = 80, Y = 120 }, 120, 0);
        var bell = Pixels(bellView, 160, 160, preview is null ? null : Path.Combine(preview, "bell.png"));
        int low = -1, pixels = 0;
        // Keeps overwriting low and pixels for each row that has an opaque pixel, so they end as
        // the bottommost such row and its width; for example, a final opaque row 119 with 3 pixels
        // passes, while a wide rim on that row fails.
        for (int y = 0; y < 160; y++)
        {
            int opaqueInRow = 0;
            for (int x = 0; x < 160; x++) if (bell[(y * 160 + x) * 4 + 3] > 100) opaqueInRow++;
            if (opaqueInRow > 0) { low = y; pixels = opaqueInRow; }
        }
        check(low == 119 && pixels <= 4, "The bell's bottommost rendered pixels belong to its narrow clapper, not its rim");

        foreach (int variant in new[] { 0, 1 })
        {
            var puddleVisual = new DrawingVisual();
            using (var dc = puddleVisual.RenderOpen())
                PixelAssets.DrawItem(dc, new PetItem { Kind = ItemKind.Puddle, X = 80, Y = 120, Variant = variant }, 120, 0);
            var puddle = Pixels(puddleVisual, 160, 160);
            // Samples pixel (80, 115), five rows above the item's Y of 120, in each puddle
            // variant.
            int offset = (115 * 160 + 80) * 4;
            // Pbgra32 bytes in memory are Blue, Green, Red, Alpha.
            check(
                puddle[offset + 2] > 220 && puddle[offset + 1] > 180 && puddle[offset] < 100,
                $"Puddle variant {variant} renders yellow liquid instead of brown");
        }

        // Order returns an ascending copy, so SequenceEqual holds only when levels are already
        // non-decreasing; for example [0, 0, 2, 1] fails.
        int[] levels = CabinetCatalog.Items.Select(e => Friendship.RequiredLevel(e.Kind)).ToArray();
        check(levels.SequenceEqual(levels.Order()), "Cabinet inventory is ordered by unlock level with stable starter ordering");

        if (preview is not null)
        {
            // A fresh memory is assigned before building the inventory panel, which is only
            // rendered to a PNG and not checked.
            Friendship.CurrentMemory = new();
            var owner = new Window();
            var panel = new WardrobeInventoryView(owner, (_, _) => { }) { Width = 570, Height = 600 };
            panel.Measure(new(570, 600));
            panel.Arrange(new(0, 0, 570, 600));
            panel.UpdateLayout();
            Pixels(panel, 570, 600, Path.Combine(preview, "cabinet.png"));
            owner.Close();
        }
    }
}
