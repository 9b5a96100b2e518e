/*
 * Draws the app's flat pixel-style graphics into a WPF DrawingContext: a fixed palette and skin
 * list, shared frozen brushes, rounded boxes, text, and an animated goblin built from a character
 * sprite. Every helper gets its paint from Brush, so opaque colors reuse cached brushes. Goblin
 * pushes its transforms in a set order and must pop them in reverse.
 */
using System.Globalization;using System.Windows;using System.Windows.Media;using System.Windows.Media.Effects;
namespace JaldeVik;
public static class Art
{
    public static readonly Color Ink=Color.FromRgb(24,31,44),Paper=Color.FromRgb(236,241,235),Muted=Color.FromRgb(183,204,214),Lime=Color.FromRgb(185,221,166),Coral=Color.FromRgb(255,113,112),Cyan=Color.FromRgb(167,217,236),Gold=Color.FromRgb(255,210,118);
    public static readonly Color BondPink=Color.FromRgb(236,151,180);
    /// <summary>
    /// Static fields initialize in textual order, so this must stay below the palette colors or it
    /// would fill with default colors. SkinNames matches it by index.
    /// </summary>
    public static readonly Color[] Skins={Lime,Cyan,Color.FromRgb(212,157,255),Gold};
    public static readonly string[] SkinNames={"MOSS GOBLIN","GLACIER GOBLIN","VOID GOBLIN","GOLDEN MENACE"};
    static readonly Dictionary<Color,SolidColorBrush> palette=new();
    /// <summary>
    /// Opaque brushes are cached per color under a lock and frozen so they are read-only and
    /// shareable. The cache stops growing at 512 entries, and later colors get a new uncached
    /// brush. Any other opacity always builds a fresh frozen brush.
    /// </summary>
    public static SolidColorBrush Brush(Color color,double opacity=1)
    {
        if(opacity==1)lock(palette){if(palette.TryGetValue(color,out var cached))return cached;var created=new SolidColorBrush(color);created.Freeze();if(palette.Count<512)palette.Add(color,created);return created;}
        var brush=new SolidColorBrush(color){Opacity=opacity};brush.Freeze();return brush;
    }
    public static void Box(DrawingContext dc,Rect rect,Color color,double opacity=1,double radius=0,Color? stroke=null,double strokeWidth=1)=>dc.DrawRoundedRectangle(Brush(color,opacity),stroke==null?null:new Pen(Brush(stroke.Value),strokeWidth),rect,radius,radius);
    /// <summary>
    /// MaxTextWidth is clamped to at least 1, so a zero or negative width still gives a valid
    /// layout; text wider than it wraps.
    /// </summary>
    public static void Text(DrawingContext dc,string text,double x,double y,double size,Color color,bool bold=false,bool mono=false,double maxWidth=2000){var formatted=new FormattedText(text,CultureInfo.InvariantCulture,FlowDirection.LeftToRight,new Typeface(new System.Windows.Media.FontFamily(mono?"Consolas":"Segoe UI"),FontStyles.Normal,bold?FontWeights.Bold:FontWeights.Normal,FontStretches.Normal),size,Brush(color),1){MaxTextWidth=Math.Max(1,maxWidth)};dc.DrawText(formatted,new Point(x,y));}
    /// <summary>
    /// Measures the text first, then shifts it left by half its width so cx is the horizontal
    /// middle, while y stays the top edge.
    /// </summary>
    public static void Center(DrawingContext dc,string text,double cx,double y,double size,Color color,bool bold=false){var f=new FormattedText(text,CultureInfo.InvariantCulture,FlowDirection.LeftToRight,new Typeface(new System.Windows.Media.FontFamily("Segoe UI"),FontStyles.Normal,bold?FontWeights.Bold:FontWeights.Normal,FontStretches.Normal),size,Brush(color),1);dc.DrawText(f,new Point(cx-f.Width/2,y));}
    public static void Goblin(DrawingContext dc,Point center,double pixel,Color body,double time,bool facing,bool angry=false,bool flash=false,bool climb=false)
    {
        // The bob has an amplitude of 0.35 pixel and runs faster when climbing (15 against 7
        // radians per time unit). Rounding the anchor keeps sprite cells on whole units.
        var bob=Math.Sin(time*(climb?15:7))*pixel*.35;dc.PushTransform(new TranslateTransform(Math.Round(center.X),Math.Round(center.Y+bob)));
        if(climb)dc.PushTransform(new RotateTransform(-12));
        // The shadow is drawn before the mirror scale, so it never flips.
        dc.DrawEllipse(Brush(Colors.Black,.2),null,new Point(0,8*pixel+3),6.5*pixel,pixel*.8);
        dc.PushTransform(new ScaleTransform(facing?1:-1,1));
        // The shade is 60% of each channel, truncated; for example, Lime 185,221,166 becomes
        // 111,132,99.
        var darkBody=Color.FromRgb((byte)(body.R*.6),(byte)(body.G*.6),(byte)(body.B*.6));
        // This is true only while the sine exceeds 0.994, a short span near each peak, so the eyes
        // close briefly.
        bool blink=Math.Sin(time*1.2)>.994;
        // Dots are transparent, o is outline, w is eye white and n is mouth. Anything else is
        // body, which turns Paper on flash and darker below row 10. Cells are offset by 8.5 and 8
        // to center the grid, and each is oversized by 0.1 to hide seams.
        for(int y=0;y<Sprite.Length;y++)for(int x=0;x<Sprite[y].Length;x++)
        {char c=Sprite[y][x];if(c=='.')continue;var color=c=='o'?Ink:c=='w'?(blink?darkBody:Paper):c=='n'?(angry?Coral:Ink):(flash?Paper:(y>10?darkBody:body));dc.DrawRectangle(Brush(color),null,new Rect((x-8.5)*pixel,(y-8)*pixel,pixel+.1,pixel+.1));}
        // The brows are drawn before the first Pop so they mirror with the body. The pops undo
        // scale, then rotate, then translate, reversing the pushes.
        if(angry){Box(dc,new Rect(-5*pixel,-3*pixel,3*pixel,pixel),Ink);Box(dc,new Rect(2*pixel,-3*pixel,3*pixel,pixel),Ink);}dc.Pop();
        if(climb)dc.Pop();dc.Pop();
    }
    /// <summary>
    /// Each string is one row and each character one cell. Replace strips the spaces, and each row
    /// is drawn at its own length.
    /// </summary>
    static readonly string[] Sprite=[
"...oo.......oo...","..oggo.....oggo..","..og ggoooooggg o..".Replace(" ",""),"..ogggggggggggo..",".ogggggggggggggo.",".ogggggggggggggo.",".oggwwgggggwwggo.",".oggwogggggowggo.",".ogggggggggggggo.",
"..ogggonnnogggo..","...ogggggggggo...","..oogggggggggoo..",".oggogggggggoggo.",".oooogggggggoooo.","....oggoogg o....".Replace(" ",""),"....oooo.oooo...."];
}
