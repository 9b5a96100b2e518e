/*
 * Renders a catalog sheet of 24 room objects in a six-column grid, each shown in a framed card
 * with its drawing and an upper-case caption. CatalogKinds and CatalogNames are paired by index,
 * so an object added to one array must be added at the same position in the other. Each card
 * builds a temporary PetItem anchored at the card's centre and passes it to the shared room
 * renderer.
 */
using System.Windows;
using System.Windows.Media;

namespace JaldeVik;

internal sealed class ObjectStudySheet : FrameworkElement
{
    internal static readonly ItemKind[] CatalogKinds =
    [
        ItemKind.Bed, ItemKind.House, ItemKind.Cushion, ItemKind.Plush, ItemKind.Blanket,
        ItemKind.Ball, ItemKind.Jingle, ItemKind.Plant, ItemKind.FoodBowl, ItemKind.Snack,
        ItemKind.Strawberry, ItemKind.Apple, ItemKind.Water, ItemKind.Coffee, ItemKind.AutoFeeder,
        ItemKind.Fountain, ItemKind.Roomba, ItemKind.RoombaDock, ItemKind.Mop, ItemKind.TrashBin,
        ItemKind.TrashLid, ItemKind.Puddle, ItemKind.Poop, ItemKind.Keepsake
    ];

    private static readonly string[] CatalogNames =
    [
        "PLUSH BED", "WOODLAND HOUSE", "TUFTED CUSHION", "FLOPPY PLUSH", "COZY BLANKET",
        "BOUNCY RUBBER BALL", "JINGLE BELL", "POTTED FERN", "CERAMIC BOWL", "KIBBLE BAG",
        "STRAWBERRY", "APPLE SLICE", "WATER GLASS", "COFFEE MUG", "TIMED FEEDER",
        "WATER FOUNTAIN", "AUTO CLEANER", "CHARGING DOCK", "CLEANING SPONGE", "METAL BIN",
        "FITTED LID", "LIQUID SPILL", "LITTLE MESS", "KEEPSAKE GIFT"
    ];

    protected override void OnRender(DrawingContext d)
    {
        Art.Box(d, new Rect(0, 0, ActualWidth, ActualHeight), Color.FromRgb(18, 25, 31), 1);
        Art.Text(d, "DESKTOP OBJECT CATALOG", 30, 20, 13, Art.Cyan, true, false, 2000);
        Art.Text(d, "Soft illustrated objects with readable materials and real-world construction.",
            30, 48, 26, Art.Paper, true, false, 2000);
        for (var i = 0; i < CatalogKinds.Length; i++)
        {
            // Index i maps to column i%6 and row i/6. For example, i = 13 (Coffee) lands in column
            // 1, row 2, at x = 198 and top = 420.
            var col = i % 6;
            var row = i / 6;
            var x = 18 + col * 180.0;
            var top = 94 + row * 163.0;
            var cy = top + 115;
            var cx = x + 81;
            Art.Box(d, new Rect(x, top, 162, 150), Color.FromRgb(30, 42, 48), 1, 10, Color.FromRgb(54, 73, 80));
            var item = new PetItem { Kind = CatalogKinds[i], X = cx, Y = cy };
            // The feeder is given 9 servings and the bin is set unfilled, so those two cards
            // always show the same state.
            if (item.Kind == ItemKind.AutoFeeder) item.Servings = 9;
            if (item.Kind == ItemKind.TrashBin) item.Filled = false;
            // Scaling by 1.05 around the anchor point enlarges each drawing slightly without
            // moving the anchor.
            d.PushTransform(new ScaleTransform(1.05, 1.05, cx, cy));
            RoomArt.Draw(d, item, cy, 2.3);
            d.Pop();
            // Food kinds get gold captions; all others get cyan.
            Art.Center(d, CatalogNames[i], cx, top + 128, 9.5,
                PetItem.IsFood(CatalogKinds[i]) ? Art.Gold : Art.Cyan, true);
        }
    }
}
