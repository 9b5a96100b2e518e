/*
 * Renders and checks how a carried teddy behaves while the pet drinks water or coffee. For each
 * drink and facing, a fresh game has the pet carry a plush, uses the drink, waits for the Drink or
 * Eat pose and checks the plush moves to the rear layer. Each case draws one frame into a 2×2
 * sheet saved as a PNG, then checks that the pet goes back to the same plush with its carry
 * deadline unchanged. A last check does the same for the shared "Water break" activity. Run
 * returns 0 and writes the passed messages, or returns 1 and writes the exception text.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace JaldeVik;

internal static class TeddyCupTests
{
    internal static int Run(string directory)
    {
        Directory.CreateDirectory(directory);
        var checks = new List<string>();
        // The first failed check throws, which skips all later checks; the catch below records its
        // message.
        void Check(bool pass, string message) { if (!pass) throw new Exception(message); checks.Add(message); }
        // WPF allows only one Application per AppDomain, so Run can succeed once per process.
        UiTheme.Install(new Application());
        try
        {
            var sheet = new DrawingVisual();
            using (var d = sheet.RenderOpen())
            {
                d.DrawRectangle(Art.Brush(Art.Ink), null, new Rect(0, 0, 800, 600));
                int index = 0;
                foreach (var kind in new[] { ItemKind.Water, ItemKind.Coffee })
                foreach (bool facingRight in new[] { false, true })
                {
                    // The same seed in every case keeps the four frames comparable.
                    var game = new Game(96030);
                    game.Resize(400, 300, 260);
                    game.Companion();
                    game.Room.Items.Clear();
                    game.PetPosition = new Point(200, 228);
                    game.Pet.Memory.Hunger = game.Pet.Memory.Thirst = game.Pet.Memory.Energy = 80;
                    var plush = game.Room.Spawn(ItemKind.Plush, game);
                    // Using the plush where the pet stands starts carrying it; one update then
                    // sets the carry deadline that is saved as a baseline.
                    plush.X = game.PetPosition.X; game.Room.Use(plush, game);
                    game.Update(.05, default);
                    double expiresAt = game.Pet.PlushCarryUntilForTest;
                    var item = game.Room.Spawn(kind, game);
                    // The drink starts on the ground, not falling, at the third value passed to
                    // Resize.
                    item.X = game.PetPosition.X; item.Falling = false; item.Y = 260;
                    game.Room.Use(item, game);
                    // Waits at most 100 × 0.05 s = 5 simulated seconds for the pose.
                    for (int step = 0; step < 100 && game.Pet.Pose != PetPose.Drink && game.Pet.Pose != PetPose.Eat; step++)
                        game.Update(.05, default);
                    Check(game.Pet.CareBackpackBehindForRender && ReferenceEquals(game.Pet.CareBackpackForRender, plush),
                        $"{kind}, facing {facingRight}: bear enters rear layer while drinking");
                    game.FacingRight = facingRight;
                    // Facing is changed after drinking begins, then 0.75 s passes before the
                    // snapshot.
                    for (int step = 0; step < 15; step++) game.Update(.05, default);
                    game.MessageUntil = 0;
                    var view = new GameView(game) { Width = 400, Height = 300 };
                    view.Measure(new Size(400, 300)); view.Arrange(new Rect(0, 0, 400, 300)); view.UpdateLayout();
                    var bitmap = new RenderTargetBitmap(400, 300, 96, 96, PixelFormats.Pbgra32);
                    bitmap.Render(view);
                    // Tiles fill left to right, then down: index 2 (coffee, left) lands at x 0, y
                    // 300.
                    d.DrawImage(bitmap, new Rect((index % 2) * 400, (index / 2) * 300, 400, 300));
                    Art.Text(d, $"{kind} · facing {(facingRight ? "right" : "left")}",
                        (index % 2) * 400 + 20, (index / 2) * 300 + 20, 16, Art.Paper);
                    index++;
                    // Waits at most 15 simulated seconds for the pet to target the plush again.
                    for (int step = 0; step < 300 && !ReferenceEquals(game.Pet.TargetItem, plush); step++)
                        game.Update(.05, default);
                    // The equal deadline shows that drinking neither reset nor extended the carry
                    // time.
                    Check(ReferenceEquals(game.Pet.TargetItem, plush) && item.InUse
                        && game.Pet.PlushCarryUntilForTest == expiresAt && !game.Pet.CareBackpackBehindForRender,
                        $"{kind}: drinking ends with the same bear and original wear timer");
                }
            }
            var target = new RenderTargetBitmap(800, 600, 96, 96, PixelFormats.Pbgra32);
            target.Render(sheet);
            var png = new PngBitmapEncoder();
            png.Frames.Add(BitmapFrame.Create(target));
            using (var stream = File.Create(Path.Combine(directory, "teddy-cups.png"))) png.Save(stream);
            // A separate seed and a full-size room, with the plush carried as before.
            var fresh = new Game(96031);
            fresh.Resize(1440, 900, 860); fresh.Companion();
            var freshPlush = fresh.Room.Spawn(ItemKind.Plush, fresh);
            freshPlush.X = fresh.PetPosition.X; fresh.Room.Use(freshPlush, fresh); fresh.Update(.05, default);
            Check(fresh.Pet.BeginTogether("Water break", fresh) && fresh.Pet.CareBackpackBehindForRender &&
                ReferenceEquals(fresh.Pet.CareBackpackForRender, freshPlush),
                "Shared Water Break uses the same rear teddy layer");
            File.WriteAllLines(Path.Combine(directory, "checks.txt"), checks);
            return 0;
        }
        catch (Exception error) { File.WriteAllText(Path.Combine(directory, "failure.txt"), error.ToString()); return 1; }
    }
}
