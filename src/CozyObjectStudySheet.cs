/*
 * Renders a sheet of three room items, each shown as a small live game scene with Hazel posed for
 * that item. OnRender paints the background and headings, then calls Scene for each panel at x 25,
 * 385 and 745. Scene builds a separate Game holding one item and a posed pet. It lays out a
 * GameView of that game off-screen and paints it through a VisualBrush into a framed panel, with a
 * coloured title and a caption below.
 */
using System.Windows;
using System.Windows.Media;
namespace JaldeVik;

internal sealed class CozyObjectStudySheet : FrameworkElement
{
    protected override void OnRender(DrawingContext d)
    {
        Art.Box(d, new Rect(0, 0, ActualWidth, ActualHeight), Color.FromRgb(18, 25, 31), 1, 0, null);
        Art.Text(d, "THREE NEW PIECES FOR HAZEL'S NOOK", 28, 18, 13, Art.Cyan, true, false, 2000);
        Art.Text(d, "Shelter, a soft seat, and a familiar friend each invite a different little moment.", 28, 45, 23, Art.Paper, true, false, 2000);
        Scene(d, 25, ItemKind.House, PetPose.HouseRest, "SAFE HIDEAWAY", "Hazel peeks inside · low energy turns this into a full nap");
        Scene(d, 385, ItemKind.Cushion, PetPose.CushionSit, "CUSHION LOAF", "She turns forward and settles onto the stitched center tuft");
        Scene(d, 745, ItemKind.Plush, PetPose.PlushCarry, "TEDDY BACKPACK", "She wears a thirty-percent teddy and carries it for five to fifteen minutes");
    }
    static void Scene(DrawingContext d, double left, ItemKind kind, PetPose pose, string title, string caption)
    {
        const double width = 330, height = 270, ground = 220;
        // The item sits at the panel centre, x 165. The pet uses that centre too, except with the
        // plush, where she sits at 137. Her height above the ground line depends on the item: 38
        // for the cushion, 31 for the house and 32 otherwise.
        double cx = width / 2, bx = kind == ItemKind.Plush ? 137 : cx;
        double by = kind == ItemKind.Cushion ? ground - 38 : kind == ItemKind.House ? ground - 31 : ground - 32;
        // Setting Time and PoseTime to 1.35 fixes the animation moment, so the panel looks the
        // same on every render.
        var g = new Game((int) left) { Width = width, Height = height, Ground = ground, PetPosition = new Point(bx, by), FacingRight = true, Time = 1.35 };
        g.Pet.Pose = pose; g.Pet.PoseTime = 1.35;
        // Only the plush is marked in use, which matches the carrying pose.
        g.Room.Items.Add(new PetItem { Kind = kind, X = cx, Y = ground, InUse = kind == ItemKind.Plush });
        var view = new GameView(g) { Width = width, Height = height, PreviewBackground = true };
        // The view is not in the visual tree, so it has to be measured, arranged and laid out by
        // hand before the VisualBrush has anything to paint.
        view.Measure(new Size(width, height)); view.Arrange(new Rect(0, 0, width, height)); view.UpdateLayout();
        Art.Box(d, new Rect(left, 95, width, height), Color.FromRgb(29, 42, 48), 1, 12, Color.FromRgb(57, 78, 84));
        d.DrawRectangle(new VisualBrush(view), null, new Rect(left, 95, width, height));
        // The title colour follows the item: lilac for the cushion, gold for the house and coral
        // for the plush.
        Art.Center(d, title, left + cx, 380, 11, kind == ItemKind.Cushion ? Color.FromRgb(202,167,231) : kind == ItemKind.House ? Art.Gold : Art.Coral, true);
        Art.Center(d, caption, left + cx, 404, 9, Art.Muted, true);
    }
}
