/*
 * Draws a pixel-art icon designed on a 64-unit grid and scaled to fit the element. OnRender scales
 * by the smaller side, then DrawPixelIcon paints back to front: three nested stepped outlines,
 * four rounded blocks from Toe, a layered stepped body with a highlight, then hearts and
 * plus-shaped sparks. Every helper fills with a brush from Art.Brush and no pen, so later shapes
 * simply cover earlier ones.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
namespace JaldeVik;

sealed class IconView : FrameworkElement
{
    protected override void OnRender(DrawingContext dc)
    {
        // A 128-by-96 element gives scale 1.5, so the icon fills 96 by 96 from the top-left
        // corner; Pop balances the PushTransform.
        double scale=Math.Min(ActualWidth,ActualHeight)/64; dc.PushTransform(new ScaleTransform(scale,scale)); DrawPixelIcon(dc); dc.Pop();
    }
    static readonly Color Navy=Color.FromRgb(7,35,59),Cream=Color.FromRgb(255,244,218),Cocoa=Color.FromRgb(72,39,29),
        Coral=Color.FromRgb(255,103,119),CoralLight=Color.FromRgb(255,151,158),Cyan=Color.FromRgb(54,215,239),Gold=Color.FromRgb(255,194,55);
    static void DrawPixelIcon(DrawingContext d)
    {
        PixelShape(d,Cyan,(6,2),(58,2),(58,4),(62,4),(62,58),(60,58),(60,62),(6,62),(6,60),(2,60),(2,6),(4,6),(4,4),(6,4));
        PixelShape(d,Cream,(8,2),(56,2),(56,4),(60,4),(60,8),(62,8),(62,56),(60,56),(60,60),(56,60),(8,60),(8,58),(4,58),(4,54),(2,54),(2,10),(4,10),(4,6),(8,6));
        PixelShape(d,Navy,(10,6),(54,6),(54,8),(58,8),(58,12),(60,12),(60,52),(58,52),(58,56),(54,56),(10,56),(10,54),(6,54),(6,50),(4,50),(4,14),(6,14),(6,10),(10,10));
        Toe(d,14,22,11,13);Toe(d,25,14,12,14);Toe(d,38,16,12,14);Toe(d,48,24,10,13);
        PixelShape(d,Cocoa,(20,34),(24,34),(24,31),(40,31),(40,34),(44,34),(44,38),(47,38),(47,50),(44,50),(44,54),(40,54),(40,56),(24,56),(24,54),(20,54),(20,51),(17,51),(17,39),(20,39));
        PixelShape(d,Cream,(22,35),(26,35),(26,33),(38,33),(38,35),(42,35),(42,39),(45,39),(45,49),(42,49),(42,52),(38,52),(38,54),(26,54),(26,52),(22,52),(22,49),(19,49),(19,40),(22,40));
        PixelShape(d,Coral,(24,41),(27,41),(27,38),(37,38),(37,40),(41,40),(41,44),(43,44),(43,49),(40,49),(40,51),(24,51),(24,49),(21,49),(21,44),(24,44));
        d.DrawRectangle(Art.Brush(CoralLight),null,new Rect(26,40,9,3));
        Heart(d,10,10,Cyan);Spark(d,51,12,Gold,2);Spark(d,10,34,Gold,1);Spark(d,53,31,Coral,1);Heart(d,52,44,Cyan);
    }
    static void Toe(DrawingContext d,int x,int y,int w,int h)
    {
        // Two overlapping rectangles leave 2-unit corners cut off; Toe(14,22,11,13) draws
        // 14,24,11,9 and 16,22,7,13, then the cream inside at 16,24,7,9.
        d.DrawRectangle(Art.Brush(Cocoa),null,new Rect(x,y+2,w,h-4));d.DrawRectangle(Art.Brush(Cocoa),null,new Rect(x+2,y,w-4,h));
        d.DrawRectangle(Art.Brush(Cream),null,new Rect(x+2,y+2,w-4,h-4));
        // The minimums keep the coral fill and its highlight visible on small blocks; for the
        // first block they give a 5-by-6 fill at 17,26 and a highlight 3 wide.
        int innerWidth=Math.Max(3,w-6),innerHeight=Math.Max(4,h-7);
        d.DrawRectangle(Art.Brush(Coral),null,new Rect(x+3,y+4,innerWidth,innerHeight));
        d.DrawRectangle(Art.Brush(CoralLight),null,new Rect(x+4,y+4,Math.Max(2,innerWidth-2),2));
    }

    static void Heart(DrawingContext d,int x,int y,Color color)
    {
        d.DrawRectangle(Art.Brush(color),null,new Rect(x,y,3,3));d.DrawRectangle(Art.Brush(color),null,new Rect(x+5,y,3,3));
        d.DrawRectangle(Art.Brush(color),null,new Rect(x-1,y+2,10,3));d.DrawRectangle(Art.Brush(color),null,new Rect(x+1,y+5,6,2));
        d.DrawRectangle(Art.Brush(color),null,new Rect(x+3,y+7,2,2));
    }
    static void Spark(DrawingContext d,int x,int y,Color color,int arm)
    {
        // Spark(51,12,arm 2) draws 51,10,2,6 and 49,12,6,2, a plus sign reaching two units past
        // its 2-by-2 centre.
        d.DrawRectangle(Art.Brush(color),null,new Rect(x,y-arm,2,2+arm*2));d.DrawRectangle(Art.Brush(color),null,new Rect(x-arm,y,2+arm*2,2));
    }
    static void PixelShape(DrawingContext d,Color color,params (double X,double Y)[] points)
    {
        // Needs at least one point; the figure is filled and closed, so the last point joins back
        // to the first without repeating it.
        var geometry=new StreamGeometry();using(var c=geometry.Open()){c.BeginFigure(new(points[0].X,points[0].Y),true,true);
            c.PolyLineTo(points.Skip(1).Select(p=>new Point(p.X,p.Y)).ToList(),true,false);}
        geometry.Freeze();d.DrawGeometry(Art.Brush(color),null,geometry);
    }
}
