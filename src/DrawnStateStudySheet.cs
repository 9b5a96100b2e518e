/*
 * Draws a fixed reference sheet of pet sprites: sixteen walking frames in two rows, eight bed rest
 * frames and four house scenes, each in a rounded panel whose position and frame number come only
 * from the loop index.
 */
using System.Windows;
using System.Windows.Media;

namespace JaldeVik;

internal sealed class DrawnStateStudySheet : FrameworkElement
{
    protected override void OnRender(DrawingContext d)
    {
        Art.Box(d, new Rect(0,0,ActualWidth,ActualHeight), Color.FromRgb(18,26,31));
        Art.Text(d,"DRAWN STATE CONTINUITY",25,16,12,Art.Cyan,true);
        Art.Text(d,"Sixteen locomotion phases · eight bed contacts · four house contacts",25,40,21,Art.Paper,true);
        Art.Text(d,"WALK RIGHT",25,82,11,Art.Gold,true);
        for (int i=0;i<16;i++)
        {
            // Rows hold eight cells 133 apart; cell 9 sits in column 1, row 1, giving x=162 and
            // anchor y=247.
            double x=29+(i%8)*133,y=142.0+(i/8)*105.0;
            Art.Box(d,new Rect(x,100.0+(i/8)*105,118,94),Color.FromRgb(29,42,48),1,8);
            SpriteAssets.TryDrawWalk(d,new Point(x+59,y+42),.74,i*4.2,true);
        }
        Art.Text(d,"BED: APPROACH → STEP IN → TURN → TUCK → SLEEP",25,320,11,Art.Gold,true);
        for (int i=0;i<8;i++)
        {
            double x=28+i*133,y=440;Art.Box(d,new Rect(x,344,119,112),Color.FromRgb(29,42,48),1,8);
            SpriteAssets.TryDrawRestFrame(d,new PetItem{Kind=ItemKind.Bed,X=x+59,Y=y},y,i);
        }
        Art.Text(d,"HOUSE: EMPTY DOORWAY → ENTER → SETTLE → SLEEP",25,482,11,Art.Gold,true);
        for (int i=0;i<4;i++)
        {
            double x=28+i*264,y=626;Art.Box(d,new Rect(x,506,250,132),Color.FromRgb(29,42,48),1,8);
            var item=new PetItem{Kind=ItemKind.House,X=x+125,Y=y};RoomArt.Draw(d,item,y);
            // The first house panel shows the empty room; panel 1 adds a curled pet, and panels 2
            // and 3 a sleeping one.
            if(i>0)PixelAssets.DrawRestScene(d,item,y,i==1?PetPose.Curl:PetPose.Sleep,i==1?.58:1.2,true);
        }
    }
}
