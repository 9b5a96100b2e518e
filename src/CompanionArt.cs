/*
 * Draws the companion pets, their water portal and a fly with WPF `DrawingContext` shapes, and
 * lays them out on a roster sheet. `Draw` sends hedgehogs to `HedgehogArt`. For the other kinds it
 * stacks transforms: position, facing flip, an optional pose squash or tilt, then a walking bob.
 * It then calls one per-kind painter that draws in local units with the feet near y=0, and pops
 * the transforms in reverse order. The small `O`, `B` and `L` helpers and the roster card grid all
 * feed into that one entry point.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace JaldeVik;

public static class CompanionArt
{
    /// <summary>
    /// Filled ellipse with no outline, centred on (x,y) with radii rx and ry; the per-kind painters
    /// draw most of their shapes with it.
    /// </summary>
    static void O(DrawingContext d,double x,double y,double rx,double ry,Color c)=>d.DrawEllipse(Art.Brush(c),null,new Point(x,y),rx,ry);
    static void B(DrawingContext d,double x,double y,double w,double h,Color c,double r=0)=>Art.Box(d,new Rect(x,y,w,h),c,1,r);
    static void L(DrawingContext d,Point a,Point b,Color c,double w=2)=>d.DrawLine(new Pen(Art.Brush(c),w),a,b);
    /// <summary>
    /// Dark pupil with a small white highlight offset one unit up and left, so every eye reads as
    /// glossy at any size.
    /// </summary>
    static void Eye(DrawingContext d,double x,double y,double size=4){O(d,x,y,size,size,Color.FromRgb(39,35,42));O(d,x-1,y-1,1.2,1.2,Colors.White);}
    /// <summary>
    /// Only the hedgehog path uses emote, previousPose, transitionProgress, actionProgress, running
    /// and interactionItem; the other kinds are drawn from pose, time, poseTime, steps and facing
    /// alone.
    /// </summary>
    public static void Draw(DrawingContext d,CompanionKind kind,Point p,double scale,PetPose pose,double time,double poseTime,bool right,double steps=0,PetEmote emote=PetEmote.None,PetPose? previousPose=null,double transitionProgress=1,double actionProgress=-1,bool running=false,ItemKind? interactionItem=null)
    {
        // When no previous pose is given, the current pose is passed as both ends of the
        // transition.
        if(kind==CompanionKind.Hedgehog){HedgehogArt.DrawAnimated(d,p,scale,pose,previousPose??pose,transitionProgress,time,poseTime,right,steps,emote,actionProgress,running,interactionItem);return;}
        // A negative X scale mirrors the sprite when right is false, so each painter only draws
        // the right-facing view.
        d.PushTransform(new TranslateTransform(p.X,p.Y));d.PushTransform(new ScaleTransform(right?scale:-scale,scale));
        // Records whether a pose transform was pushed, so the pops in the last line of Draw stay
        // balanced.
        bool pushed=false;
        // For Jump, u follows a sine hump over 0.86 time units and peaks at poseTime 0.43 with a
        // stretch of X 0.92, Y 1.16. Landing starts at a squash of X 1.2, Y 0.82 and eases back to
        // normal by 0.32. Both scale about the origin, so the feet stay put.
        if(pose==PetPose.Jump){double u=Math.Sin(Math.Clamp(poseTime/0.86,0,1)*Math.PI);d.PushTransform(new ScaleTransform(1-u*.08,1+u*.16,0,0));pushed=true;}
        else if(pose==PetPose.Land){double u=Math.Max(0,1-poseTime/.32);d.PushTransform(new ScaleTransform(1+u*.2,1-u*.18,0,0));pushed=true;}
        else if(pose==PetPose.Fall||pose==PetPose.Swim){d.PushTransform(new RotateTransform(Math.Sin(time*(pose==PetPose.Fall?7:4))*10,0,-12));pushed=true;}
        // Turns walked distance into one of six bob frames; 3.5 units of steps move one frame, so
        // steps=10 gives floor(2.857)=2 and an offset of -1. Math.Abs maps negative steps onto the
        // same cycle.
        int stride=Math.Abs((int)Math.Floor(steps/42*12))%6;
        double[] offsets={0,-2,-1,0,-2,-1};
        // Running and hunting use the stepped offsets; sleeping breathes with a ±1 sine; every
        // other pose stays level.
        double bob=pose is PetPose.RunLeft or PetPose.RunRight or PetPose.Hunt?offsets[stride]:pose==PetPose.Sleep?Math.Sin(time*2):0;
        d.PushTransform(new TranslateTransform(0,bob));
        // Kinds without a case here, including Hedgehog (which already returned), draw no body.
        switch(kind){case CompanionKind.Owl:Owl(d,pose,time);break;case CompanionKind.Axolotl:Axolotl(d,pose,time);break;case CompanionKind.Otter:Otter(d,pose,time);break;case CompanionKind.Treefrog:Frog(d,pose,time);break;case CompanionKind.Kitty:Kitty(d,pose,time);break;case CompanionKind.Dinosaur:Dinosaur(d,pose,time);break;}
        if(pose==PetPose.Type)Keyboard(d,time);if(pose==PetPose.Sleep){Art.Text(d,"z",25,-62,15,Art.Cyan,bold:false);Art.Text(d,"z",37,-76,11,Art.Cyan,bold:false);}
        // Pops the bob, then the optional pose transform, then the scale and translate, in the
        // reverse order of the pushes.
        d.Pop();if(pushed)d.Pop();d.Pop();d.Pop();
    }
    /// <summary>
    /// While falling or jumping, the wings move up and down in opposite directions by up to 7
    /// units. Cuddle paints body-coloured lids over both eyes.
    /// </summary>
    static void Owl(DrawingContext d,PetPose pose,double t){var body=Color.FromRgb(76,57,51);var tan=Color.FromRgb(135,92,61);var face=Color.FromRgb(229,190,128);var beak=Color.FromRgb(246,188,61);double flap=pose is PetPose.Fall or PetPose.Jump?Math.Sin(t*18)*7:0;O(d,0,-27,30,32,body);O(d,0,-25,24,29,tan);O(d,-20,-27+flap,12,23,body);O(d,20,-27-flap,12,23,body);B(d,-24,-58,14,16,body,2);B(d,10,-58,14,16,body,2);O(d,-12,-40,13,14,face);O(d,12,-40,13,14,face);Eye(d,-12,-41,6);Eye(d,12,-41,6);B(d,-3,-34,7,8,beak,1);B(d,-13,1,8,5,beak,2);B(d,6,1,8,5,beak,2);if(pose==PetPose.Cuddle){O(d,-12,-41,7,3,body);O(d,12,-41,7,3,body);}}
    /// <summary>
    /// In Hide pose, the clip keeps only x from -60 to -22, so mostly the tail shows. The clip is
    /// popped at the end of the method so it cannot leak into later drawing.
    /// </summary>
    static void Axolotl(DrawingContext d,PetPose pose,double t){var pink=Color.FromRgb(244,151,177);var gills=Color.FromRgb(255,207,217);var glow=Color.FromRgb(214,85,137);var dark=Color.FromRgb(62,47,66);if(pose==PetPose.Hide)d.PushClip(new RectangleGeometry(new Rect(-60,-80,38,90)));O(d,-2,-20,30,18,pink);O(d,22,-22,18,15,gills);Eye(d,28,-27,3.2);B(d,36,-21,4,2,dark,1);double spark=Math.Sin(t*5)*3;for(int i=-1;i<=1;i++){L(d,new Point(13,-31+i*7),new Point(5+spark,-43+i*10),glow,4);L(d,new Point(14,-31+i*7),new Point(20+spark,-44+i*10),glow,3);}O(d,-27,-18+Math.Sin(t*4)*2,18,9,pink);B(d,-18,-7,9,7,gills,3);B(d,8,-7,9,7,gills,3);if(pose==PetPose.Hide)d.Pop();}
    /// <summary>
    /// The tail is a thick line whose tip swings ±7 units; Play adds a cyan ball held by a paw
    /// line.
    /// </summary>
    static void Otter(DrawingContext d,PetPose pose,double t){var fur=Color.FromRgb(119,76,54);var burned=Color.FromRgb(64,48,43);var face=Color.FromRgb(232,196,153);O(d,-7,-19,34,19,fur);O(d,22,-30,20,20,fur);O(d,20,-26,13,11,face);O(d,10,-45,6,6,fur);O(d,32,-45,6,6,fur);Eye(d,28,-34,3.4);O(d,40,-27,4,3,burned);L(d,new Point(-34,-18),new Point(-49,-7+Math.Sin(t*5)*7),fur,10);B(d,-22,-6,10,7,burned,3);B(d,8,-7,10,7,burned,3);if(pose==PetPose.Play){O(d,0,-18,9,9,Art.Cyan);L(d,new Point(-8,-25),new Point(8,-12),face,4);}}
    /// <summary>
    /// Jump and Hunt push the feet 9 units outward and upward. Hunt also draws a tongue line from
    /// the mouth out to x=43, with a dark tip.
    /// </summary>
    static void Frog(DrawingContext d,PetPose pose,double t){var green=Color.FromRgb(92,190,91);var spots=Color.FromRgb(168,224,102);var dark=Color.FromRgb(38,67,53);O(d,0,-18,27,18,green);O(d,-15,-37,12,13,green);O(d,15,-37,12,13,green);Eye(d,-15,-39,5);Eye(d,15,-39,5);O(d,0,-18,15,10,spots);double leap=pose is PetPose.Jump or PetPose.Hunt?9:0;L(d,new Point(-19,-14),new Point(-35-leap,-3-leap),green,7);L(d,new Point(19,-14),new Point(35+leap,-3-leap),green,7);O(d,-37-leap,-2-leap,7,3,spots);O(d,37+leap,-2-leap,7,3,spots);B(d,-7,-26,14,2,dark,1);if(pose==PetPose.Hunt){L(d,new Point(6,-25),new Point(43,-31),Color.FromRgb(224,91,113),3);O(d,45,-31,3,3,dark);}}
    /// <summary>
    /// Swat adds a thick reaching forearm ending in a cream paw at (51,-5).
    /// </summary>
    static void Kitty(DrawingContext d,PetPose pose,double t){var orange=Color.FromRgb(224,177,123);var cream=Color.FromRgb(255,224,181);var dark=Color.FromRgb(64,51,49);var pink=Color.FromRgb(235,139,151);O(d,-8,-20,31,19,orange);O(d,20,-32,20,20,orange);B(d,5,-57,14,18,orange,2);B(d,24,-57,14,18,orange,2);B(d,10,-53,7,10,pink,1);B(d,27,-53,7,10,pink,1);O(d,24,-27,13,10,cream);Eye(d,16,-35,3.5);Eye(d,30,-35,3.5);O(d,39,-27,3,2,pink);L(d,new Point(38,-26),new Point(51,-29),dark,2);L(d,new Point(38,-23),new Point(52,-20),dark,2);L(d,new Point(-37,-22),new Point(-45,-41+Math.Sin(t*4)*10),orange,7);B(d,-22,-6,10,7,dark,3);B(d,9,-6,10,7,dark,3);if(pose==PetPose.Swat){L(d,new Point(27,-18),new Point(49,-7),orange,9);O(d,51,-5,6,5,cream);}}
    /// <summary>
    /// Teeth grow from 4 to 7 units tall while chewing. The three back spikes are closed filled
    /// triangles spaced 12 units apart.
    /// </summary>
    static void Dinosaur(DrawingContext d,PetPose pose,double t){var green=Color.FromRgb(99,178,104);var belly=Color.FromRgb(176,216,111);var dark=Color.FromRgb(45,64,52);var teeth=Color.FromRgb(255,240,207);O(d,-8,-21,30,20,green);O(d,22,-35,23,20,green);L(d,new Point(-34,-20),new Point(-51,-8+Math.Sin(t*4)*6),green,13);B(d,-20,-6,11,8,dark,2);B(d,6,-6,11,8,dark,2);Eye(d,29,-43,4);B(d,36,-31,12,4,dark,1);O(d,7,-20,12,11,belly);L(d,new Point(8,-25),new Point(18,-18),dark,5);for(int i=0;i<3;i++)B(d,36+i*5,-28,3,pose==PetPose.Chew?7:4,teeth,1);for(int i=0;i<3;i++){var tri=new StreamGeometry();using(var c=tri.Open()){c.BeginFigure(new Point(-28+i*12,-37),true,true);c.LineTo(new Point(-22+i*12,-49),true,false);c.LineTo(new Point(-16+i*12,-36),true,false);}d.DrawGeometry(Art.Brush(belly),null,tri);}}
    /// <summary>
    /// Seven keys 8 units apart; the even-indexed ones dip by 1 unit whenever sin(t*18) is
    /// positive, so the keys appear to be tapped.
    /// </summary>
    static void Keyboard(DrawingContext d,double t){B(d,-31,-6,62,15,Color.FromRgb(54,68,74),3);B(d,-26,-3,52,7,Color.FromRgb(211,229,220),2);for(int i=0;i<7;i++)B(d,-23+i*8,-1+(i%2==0&&Math.Sin(t*18)>0?1:0),5,3,Color.FromRgb(93,125,126),1);} 
    public static void Portal(DrawingContext d,Point p,double life,bool water)
    {
        // Only the water portal is drawn here; any other portal is the hedgehog's hole.
        if(!water){HedgehogArt.Hole(d,p,life);return;}
        // Opacity a ramps linearly over the first 3 units of life; at life=1.5 the fill alpha is
        // 0.21. Five droplets sit 13 units apart from x-26 to x+26 and hop up to 12 units out of
        // phase with each other.
        double a=Math.Clamp(life/3,0,1);d.DrawEllipse(Art.Brush(Color.FromRgb(48,145,188),.42*a),new Pen(Art.Brush(Art.Cyan,.8*a),3),p,34,8);for(int i=0;i<5;i++){double x=p.X-26+i*13;O(d,x,p.Y-7-Math.Abs(Math.Sin(life*7+i))*12,3,5,Color.FromRgb(120,220,240));}
    }
    /// <summary>
    /// Dark body with two translucent wings (alpha 150) on either side.
    /// </summary>
    public static void Fly(DrawingContext d,Point p,double t){O(d,p.X,p.Y,3,4,Color.FromRgb(35,37,39));O(d,p.X-4,p.Y-3,4,2,Color.FromArgb(150,210,240,245));O(d,p.X+4,p.Y-3,4,2,Color.FromArgb(150,210,240,245));}
}
public sealed class CompanionRosterSheet:FrameworkElement
{
    protected override void OnRender(DrawingContext dc)
    {
        Art.Box(dc,new Rect(0,0,ActualWidth,ActualHeight),Color.FromRgb(25,36,42));Art.Text(dc,"PIXEL PAWS · COMPANION ROSTER",34,24,22,Art.Paper);Art.Text(dc,"Seven little desktop friends, each with their own instincts and voice",34,58,13,Art.Muted,bold:false);
        // Four columns and two rows: 28-unit side margins plus three 10-unit gaps account for 86.
        // The top starts at 96, with one 10-unit row gap and a 24-unit bottom margin. Entries past
        // the eighth would fall below the second row.
        double cardW=(ActualWidth-86)/4,cardH=(ActualHeight-130)/2;
        for(int i=0;i<Companions.All.Length;i++)
        {
            int col=i%4,row=i/4;double x=28+col*(cardW+10),y=96+row*(cardH+10);var profile=Companions.All[i];
            // The first card gets a gold border; all the others are cyan.
            Art.Box(dc,new Rect(x,y,cardW,cardH),Color.FromRgb(31,45,50),1,10,i==0?Art.Gold:Art.Cyan);
            // Each companion sniffs with its animation time offset by 0.4 per card, so
            // neighbouring cards are not drawn in the same phase.
            CompanionArt.Draw(dc,profile.Kind,new Point(x+cardW/2,y+92),1.32,PetPose.Sniff,i*.4,0,true);
            Art.Center(dc,profile.Name.ToUpperInvariant(),x+cardW/2,y+139,15,Art.Lime);Art.Center(dc,profile.Animal,x+cardW/2,y+163,11,Art.Paper);
            Art.Text(dc,profile.Personality,x+15,y+187,10,Art.Muted,bold:false,maxWidth:cardW-30);
        }
    }
}
