/*
 * Draws a contact sheet of five labelled panels that sample the hedgehog's ball-play pose at fixed
 * times. Each panel draws the ball and the hedgehog for the same time value. Under each panel it
 * shows a coloured bar and the animation frame number for that time.
 */
using System.Windows;
using System.Windows.Media;
namespace JaldeVik;
/// <summary>Renders the Hazel ball-play state progression.</summary>
internal sealed class BallPlaySheet:FrameworkElement
{
   protected override void OnRender(DrawingContext d)
   {
      Art.Box(d,new Rect(0,0,ActualWidth,ActualHeight),Color.FromRgb(18,25,31),1,0,null);
      Art.Text(d,"A REAL LITTLE BALL GAME",30,20,14,Art.Cyan);
      Art.Text(d,"Hazel approaches, pounces, bats, catches, and nose-boops the same physical ball.",30,48,23,Art.Paper);
      string[] names={"SPOT","POUNCE","BAT","CATCH","NOSE-BOOP"};double[] times={.08,.95,1.65,2.45,3.72};
      for(int i=0;i<names.Length;i++)
      {
         double x=30+i*212;Art.Box(d,new Rect(x,104,194,225),Color.FromRgb(31,44,48),1,11,Color.FromRgb(65,89,94));
         Art.Center(d,names[i],x+97,121,11,i==4?Art.Gold:Art.Cyan,true);Point hog=new(x+83,245);
         // travel maps time onto 0..1 over 4.2 seconds. lead shrinks from 58 to 44 in the first
         // 0.30, wobbles between 44 and 52 until 0.68, then grows to 56. For example, at t=0.95,
         // travel is about 0.226, so lead is 58−14×0.754, about 47.4.
         double travel=Math.Clamp(times[i]/4.2,0,1);double lead=travel<.30?58-14*(travel/.30):travel<.68?44+Math.Abs(Math.Sin(times[i]*8))*8:44+12*((travel-.68)/.32);
         // lead is scaled by 1.25 to match the hedgehog's drawing scale. The ball's Y rises by up
         // to 15 only while the sine is positive.
         RoomArt.Draw(d,new PetItem{Kind=ItemKind.Ball,X=hog.X+lead*1.25,Y=277-Math.Max(0,Math.Sin(times[i]*8))*15,Filled=true},277,times[i]);
         HedgehogArt.Draw(d,hog,1.25,PetPose.BallPlay,times[i],times[i]);
         // The first three panels get a coral bar and the last two get a lime bar.
         Art.Box(d,new Rect(x+22,292,150,2),i<=2?Art.Coral:Art.Lime,.72);
         Art.Center(d,$"FRAME {PetAnimation.Frame(PetPose.BallPlay,times[i])+1:000} / {PetAnimation.FrameCount(PetPose.BallPlay)}",x+97,303,9,Art.Muted,false);
      }
   }
}
