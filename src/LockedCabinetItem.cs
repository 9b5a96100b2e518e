/*
 * Builds and draws the hidden "locked" form of cabinet items, along with the teaser text shown
 * until the bond level is high enough. Silhouette renders the item's normal artwork once, flattens
 * it to solid black with hard-edged transparency, and caches the frozen bitmap per kind. Draw fits
 * that cached bitmap into a layout rectangle. IsLocked and Message take their level rule from
 * Friendship, so locking and the unlock text stay consistent.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;
namespace JaldeVik;

internal static class LockedCabinetItem
{
    private static readonly Dictionary<ItemKind,BitmapSource> images=new();
    /// <summary>
    /// An item counts as locked only when a current memory exists; with no memory loaded, nothing
    /// is locked.
    /// </summary>
    internal static bool IsLocked(ItemKind kind)=>
        Friendship.CurrentMemory is {} memory && memory.Level<Friendship.RequiredLevel(kind);
    /// <summary>
    /// The hints avoid naming the item, and kinds without their own entry fall back to a generic
    /// line.
    /// </summary>
    internal static string Hint(ItemKind kind)=>kind switch
    {
        ItemKind.House=>"A snug little place to dream.",
        ItemKind.AutoFeeder=>"A helping hand when little tummies rumble.",
        ItemKind.Fountain=>"A gentle ripple for thirsty moments.",
        ItemKind.Roomba=>"A tiny helper to keep things tidy.",
        ItemKind.Ball=>"A little fun that never stays still.",
        ItemKind.HideLog=>"A woodland nook for quiet adventures.",
        ItemKind.Plant=>"A leafy surprise with room to grow.",
        ItemKind.Strawberry=>"A sweet red treat with tiny freckles.",
        ItemKind.Apple=>"A crisp little treat for snack time.",
        ItemKind.Coffee=>"A warm little pick-me-up.",
        ItemKind.Jingle=>"A playful surprise with a cheerful sound.",
        ItemKind.LeafPile=>"A crunchy little hide-and-seek surprise.",
        ItemKind.WalkingPad=>"Tiny steps on a journey that stays close to home.",
        ItemKind.PrincessDress=>"Something lovely for a very special little occasion.",
        ItemKind.PrincessCrown=>"A little sparkle fit for someone very important.",
        _=>"Something cozy is waiting for you."
    };
    internal static string Message(ItemKind kind)=>$"{Hint(kind)}\n\nUnlocks at Bond Level {Friendship.RequiredLevel(kind)}.";

    internal static BitmapSource Silhouette(ItemKind kind)
    {
        if(images.TryGetValue(kind,out var cached))return cached;
        var group=new DrawingGroup();
        using(var d=group.Open())
        {
            // Every kind except the food bowl is drawn in its filled state.
            var item=new PetItem{Kind=kind,X=0,Y=0,Filled=kind!=ItemKind.FoodBowl};
            // Roombas are drawn over their dock, and trash bins get their lid 54 px higher, so
            // each silhouette includes those parts.
            if(kind==ItemKind.Roomba)RoomArt.Draw(d,new PetItem{Kind=ItemKind.RoombaDock,X=0,Y=0},0,0);
            RoomArt.Draw(d,item,0,0);
            if(kind==ItemKind.TrashBin)RoomArt.Draw(d,new PetItem{Kind=ItemKind.TrashLid,X=0,Y=-54,Filled=true},0,0);
        }
        var b=group.Bounds;
        // An empty drawing would produce a zero-sized bitmap, so missing artwork fails loudly
        // instead.
        if(b.IsEmpty||b.Width<=0||b.Height<=0)throw new InvalidOperationException("Missing cabinet artwork");
        // A 1 px border is added to each side after rounding up; for example, bounds 40.3 wide
        // become 41 + 2 = 43 px.
        const int pad=1;var width=(int)Math.Ceiling(b.Width)+pad*2;var height=(int)Math.Ceiling(b.Height)+pad*2;
        var visual=new DrawingVisual();
        using(var d=visual.RenderOpen())
        {
            // The translation moves the drawing's possibly negative top-left corner to (1,1), so
            // nothing is clipped.
            d.PushTransform(new TranslateTransform(pad-b.X,pad-b.Y));
            d.DrawDrawing(group);
            d.Pop();
        }
        // Rendering at 96 DPI makes one device-independent unit one pixel.
        var target=new RenderTargetBitmap(width,height,96,96,PixelFormats.Pbgra32);target.Render(visual);
        var pixels=new byte[width*height*4];target.CopyPixels(pixels,width*4,0);
        // Colour is zeroed and alpha becomes 255 at 32 or above and 0 below, which is valid
        // premultiplied black-or-clear for every pixel.
        for(var i=0;i<pixels.Length;i+=4){pixels[i]=pixels[i+1]=pixels[i+2]=0;pixels[i+3]=pixels[i+3]>=32?(byte)255:(byte)0;}
        var result=BitmapSource.Create(width,height,96,96,PixelFormats.Pbgra32,null,pixels,width*4);
        result.Freeze();images[kind]=result;return result;
    }

    internal static void Draw(DrawingContext d,ItemKind kind,System.Windows.Rect area)
    {
        var silhouette=Silhouette(kind);
        // The uniform scale fits the tighter dimension; for example, 43×30 into 130×115 takes
        // min(3.02, 3.83) ≈ 3.02, giving about 130×90.7.
        var scale=Math.Min(area.Width/silhouette.PixelWidth,area.Height/silhouette.PixelHeight);
        var width=silhouette.PixelWidth*scale;var height=silhouette.PixelHeight*scale;
        // The image is centred horizontally and aligned to the bottom of the area.
        d.DrawImage(silhouette,new System.Windows.Rect(area.X+(area.Width-width)/2,area.Bottom-height,width,height));
    }
}
