/*
 * Renders each listed sprite-sheet frame three ways through RoyalWearArt: bare, with the dress,
 * and with dress and crown. It then compares the raw BGRA bytes of each result with the bare
 * frame. The Worn flags on the two room items are toggled between calls, so each
 * RoyalWearArt.Frame call sees whatever the flags are at that moment, inside the scope opened by
 * RoyalWearArt.For. Check throws on the first failure, and the catch writes checks.json with ok
 * false, the names that passed and the exception text. Run returns 0 on success and 1 on failure,
 * and writes a gallery of the saved samples.
 */
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Text.Json;

namespace JaldeVik;

// Pixel-level checks for the equipped dress and crown on the front-facing
// poses. With nothing worn a frame comes back unchanged; with the outfit,
// nothing is drawn below the ground line, and the eyes, muzzle, keyboard and
// raised typing paws stay visible. Sample frames are saved as PNG files.
static class FrontWearTests
{
    /// <summary>
    /// The directory is created if it is missing and receives checks.json, the per-frame sample
    /// PNGs and front-poses.png.
    /// </summary>
    internal static int Run(string directory)
    {
        // Converts a 64-pixel frame to raw BGRA bytes.
        static byte[] Bytes(BitmapSource source)
        {
            // Converting to Bgra32 fixes the byte order whatever the source format: index i is
            // blue, i+1 green, i+2 red and i+3 alpha.
            var converted = new FormatConvertedBitmap(source, PixelFormats.Bgra32, null, 0);
            // The buffer assumes a 64×64 frame with a stride of 64 × 4 = 256 bytes per row.
            byte[] data = new byte[64 * 64 * 4];
            converted.CopyPixels(data, 64 * 4, 0);
            return data;
        }

        // A pixel counts as cloth when it has some alpha, red above 150, green above 50 and blue
        // below 210, and either red exceeds green by more than 25 or green exceeds blue by more
        // than 35. For example, B=100, G=80, R=200, A=255 qualifies because 200 > 80 + 25.
        static bool Cloth(byte[] id, int i) =>
            id[i + 3] > 0 && id[i + 2] > 150 && id[i + 1] > 50 && id[i] < 210
            && (id[i + 2] > id[i + 1] + 25 || id[i + 1] > id[i] + 35);

        string output = directory;
        Directory.CreateDirectory(output);
        // Constructing an Application sets Application.Current for the rendering code; the
        // instance itself is discarded.
        _ = new Application();
        var checks = new List<string>();
        try
        {
            Game game = new Game(3112);
            game.Resize(1200, 800, 760);
            game.Companion();
            // Clearing the room leaves the dress and crown as the only items. The crown starts
            // unworn, so the main pass tests the dress alone.
            game.Room.Items.Clear();
            PetItem dress = new PetItem { Kind = ItemKind.PrincessDress, Worn = true };
            PetItem crown = new PetItem { Kind = ItemKind.PrincessCrown, Worn = false };
            game.Room.Items.Add(dress);
            game.Room.Items.Add(crown);

            var sheets = new List<(string file, int row, int frames)> {
                ("hazel-b-wave-v5.png", 0, 8), ("hazel-b-quiet-v1.png", 0, 2),
                ("hazel-b-type-v3.png", 0, 8), ("hazel-b-turn-type-v3.png", 0, 12),
            };
            // Rows 1, 2, 3, 5, 6, 7 and 8 of the interaction sheet are added, with 12 frames each.
            sheets.AddRange(new[] { 1, 2, 3, 5, 6, 7, 8 }.Select(
                row => ("hazel-item-interactions-v4.png", row, 12)));

            var cells = new List<(string label, BitmapSource image)>();
            // The RoyalWearArt.For scope encloses the whole loop and is disposed once every sheet
            // has been processed.
            using (RoyalWearArt.For(game))
            foreach (var (sheet, rowOf, frames) in sheets)
            {
                BitmapSource atlas = PixelAssets.Load(sheet);
                for (int frame = 0; frame < frames; frame++)
                {
                    // Frame n of row r is cut from the atlas at x = n × 64, y = r × 64.
                    CroppedBitmap bareCut = PixelAssets.Frame(atlas, new Int32Rect(frame * 64, rowOf * 64, 64, 64));
                    byte[] bare = Bytes(bareCut);
                    dress.Worn = false;
                    // The comparison uses reference equality, so with nothing worn
                    // RoyalWearArt.Frame must return the same bitmap object, not merely an equal
                    // copy.
                    Check(bareCut == RoyalWearArt.Frame(bareCut, sheet, frame, rowOf),
                        $"No equipped items leaves the original frame intact: {sheet}/{rowOf}/{frame}", checks);

                    dress.Worn = true;
                    BitmapSource dressed = RoyalWearArt.Frame(bareCut, sheet, frame, rowOf);
                    byte[] pixels = Bytes(dressed);
                    // Rows 52 to 63 must keep exactly the bare frame's alpha, so the outfit may
                    // neither add nor remove pixels there.
                    Check(Enumerable.Range(52, 12).All(y =>
                            Enumerable.Range(0, 64).All(x => pixels[(y * 64 + x) * 4 + 3] == bare[(y * 64 + x) * 4 + 3])),
                        $"Outfit adds no pixels below the shared ground: {sheet}/{rowOf}/{frame}", checks);
                    // Frames 0 to 5 of the turn-and-type sheet are expected to face away from the
                    // front; every other frame checked here is expected to face front.
                    bool expectFront = !(sheet == "hazel-b-turn-type-v3.png" && frame < 6);
                    Check(RoyalWearArt.FrontFacing(sheet, frame, rowOf) == expectFront,
                        $"Front perspective follows authored pose: {sheet}/{rowOf}/{frame}", checks);
                    // Same requires all four channels of one pixel to match the bare frame.
                    bool Same(int x, int y) => Enumerable.Range(0, 4).All(
                        c => pixels[(y * 64 + x) * 4 + c] == bare[(y * 64 + x) * 4 + c]);
                    // The turn-and-type sheet is left out of the face and skirt checks even for
                    // its front-facing frames.
                    if (expectFront && sheet != "hazel-b-turn-type-v3.png")
                    {
                        // The first block covers x 22–41 and y 24–33, and the second covers x
                        // 28–35 and y 33–39. Every pixel in both must be byte-for-byte unchanged.
                        Check(Enumerable.Range(24, 10).All(y => Enumerable.Range(22, 20).All(x => Same(x, y)))
                            && Enumerable.Range(33, 7).All(y => Enumerable.Range(28, 8).All(x => Same(x, y))),
                            $"Eyes and muzzle remain unobscured: {sheet}/{rowOf}/{frame}", checks);
                        // Cloth pixels are counted in rows 39–50 and columns 11–52, split at x =
                        // 32. For example, 90 on the left and 105 on the right passes, since both
                        // exceed 80 and differ by 15.
                        int leftSkirt = 0, rightSkirt = 0;
                        for (int y = 39; y < 51; y++)
                            for (int x = 11; x < 53; x++)
                                if (Cloth(pixels, (y * 64 + x) * 4))
                                {
                                    if (x < 32) leftSkirt++; else rightSkirt++;
                                }
                        int skirtMinimum = sheet == "hazel-b-type-v3.png" ? 24 : 80;
                        Check(leftSkirt > skirtMinimum && rightSkirt > skirtMinimum
                            && Math.Abs(leftSkirt - rightSkirt) <= 20,
                            $"Front skirt covers both sides evenly: {sheet}/{rowOf}/{frame}", checks);
                    }
                    if (sheet == "hazel-b-type-v3.png")
                    {
                        // Any pixel in rows 41–51 and columns 18–45 that is opaque in the bare
                        // frame must come through untouched.
                        Check(Enumerable.Range(41, 11).All(y =>
                                Enumerable.Range(18, 28).All(x =>
                                    bare[(y * 64 + x) * 4 + 3] == 0 || Same(x, y))),
                            "Opaque keyboard pixels remain in front: " + frame, checks);
                        // Only pixels whose bare blue, green and red match those three exact
                        // values must stay unchanged; all others may be covered.
                        Check(Enumerable.Range(38, 7).All(y =>
                                Enumerable.Range(18, 28).All(x =>
                                    bare[(y * 64 + x) * 4] != 130 ||
                                    bare[(y * 64 + x) * 4 + 1] != 160 ||
                                    bare[(y * 64 + x) * 4 + 2] != 209 ||
                                    Same(x, y))),
                            "Raised typing paws remain in front: " + frame, checks);
                    }
                    // Samples are taken for every turn frame and for the first and last frame of
                    // each other sheet. The crown is switched back off straight after rendering,
                    // so the remaining frames still test the dress alone.
                    if (sheet == "hazel-b-turn-type-v3.png" || frame == 0 || frame == frames - 1)
                    {
                        crown.Worn = true;
                        BitmapSource both = RoyalWearArt.Frame(bareCut, sheet, frame, rowOf);
                        crown.Worn = false;
                        // For example, sheet hazel-b-type-v3.png, row 0, frame 7 becomes
                        // "type-v3-r0-f7", and row 3, frame 0 of the interaction sheet becomes
                        // "item-r3-f0".
                        string label = sheet.Replace("hazel-b-", "").Replace("hazel-item-interactions-v4.png", "item").Replace(".png", "")
                            + "-r" + rowOf + "-f" + frame;
                        SavePng(dressed, Path.Combine(output, label + "-dress.png"), checks);
                        SavePng(both, Path.Combine(output, label + "-both.png"), checks);
                        cells.Add((label, both));
                    }
                }
            }
            // These sheets are never rendered above; only their orientation answer is checked.
            Check(!RoyalWearArt.FrontFacing("hazel-b-idle-v3.png", 0, 0)
                && !RoyalWearArt.FrontFacing("hazel-b-back-eat-v15.png", 0, 0)
                && !RoyalWearArt.FrontFacing("hazel-rest-v4.png", 0, 1),
                "Side and rear orientations stay separate", checks);
            Gallery(cells, Path.Combine(output, "front-poses.png"));
            File.WriteAllText(Path.Combine(output, "checks.json"), JsonSerializer.Serialize(new { ok = true, checks }, new JsonSerializerOptions { WriteIndented = true }));
            return 0;
        }
        catch (Exception exception)
        {
            File.WriteAllText(Path.Combine(output, "checks.json"), JsonSerializer.Serialize(new { ok = false, checks, exception = exception.ToString() }, new JsonSerializerOptions { WriteIndented = true }));
            return 1;
        }
    }

    private static void Gallery(List<(string label, BitmapSource image)> cells, string file)
    {
        const int Scale = 3, Columns = 6, Cell = 64 * Scale, Label = 24;
        // Cells are 64 × 3 = 192 pixels with a 24-pixel label band, six to a row. For example, 20
        // cells need 4 rows, giving a 1152 × 864 image.
        int rows = (int)Math.Ceiling(cells.Count / (double)Columns);
        int width = Columns * Cell, height = rows * (Cell + Label);
        var visual = new DrawingVisual();
        // Nearest-neighbour scaling keeps the 3× enlarged pixel art sharp instead of blurred.
        RenderOptions.SetBitmapScalingMode(visual, BitmapScalingMode.NearestNeighbor);
        using (var c = visual.RenderOpen())
        {
            c.DrawRectangle(Art.Brush(Color.FromRgb(29, 43, 52), 1), null, new Rect(0, 0, width, height));
            for (int i = 0; i < cells.Count; i++)
            {
                int x = (i % Columns) * Cell, y = (i / Columns) * (Cell + Label);
                Art.Text(c, cells[i].label, x + 4, y + 5, 10, Art.Paper, maxWidth: 2000);
                c.DrawImage(cells[i].image, new Rect(x, y + Label, Cell, Cell));
            }
        }
        // At 96 DPI one drawing unit maps to one pixel, so the bitmap size matches the layout
        // computed above.
        var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
        bitmap.Render(visual);
        var encoder = new PngBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(bitmap));
        using FileStream stream = File.Create(file);
        encoder.Save(stream);
    }

    private static void Check(bool ok, string name, List<string> checks)
    {
        // The check's name becomes the exception message, which Run's catch records in
        // checks.json.
        if (!ok) throw new Exception(name);
        checks.Add(name);
    }

    private static void SavePng(BitmapSource bitmap, string name, List<string> checks)
    {
        var encoder = new PngBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(bitmap));
        using FileStream stream = File.Create(name);
        encoder.Save(stream);
    }
}
