/*
 * Draws a contact sheet of ten panels for the burrow sequence. For each panel it builds a small
 * Game posed at a given state and time, renders it through a GameView that is never shown, and
 * paints that view into the panel with a VisualBrush. The states, times and labels arrays are
 * parallel and are indexed by the same i.
 */
using System.Windows;
using System.Windows.Media;
namespace JaldeVik;
/// <summary>Static contact sheet for the burrow, emergence, under-room rest, and exit shapes.</summary>
internal sealed class BurrowSheet:FrameworkElement
{
   protected override void OnRender(DrawingContext d)
   {
      Art.Box(d,new Rect(0,0,1100,350),Color.FromRgb(22,31,35),1,0,null);
      Art.Text(d,"HAZEL'S UNDERGROUND SHORTCUT",30,20,13,Art.Cyan);
      Art.Text(d,"Brace, dig, dive, crack the exit, then reveal nose, paws, hips, and a steady little stance.",30,46,22,Art.Paper);
      var states=new[]{PetPose.Dig,PetPose.Dig,PetPose.Dig,PetPose.HoleWave,PetPose.Underground,PetPose.BreakingOut,PetPose.Emerging,PetPose.Emerging,PetPose.Emerging,PetPose.EmergeSettle};
      double[] times={.35,1.55,3.65,.75,4.5,.85,.45,1.85,3.15,.55};
      var labels=new[]{"BRACE","RAKE + KICK","TURN DOWN","1 IN 5: WAVE","HIDDEN 4–10","CRACK EXIT","NOSE FIRST","PAWS BRACE","HIPS PULL","SHAKE + STEADY"};
      for(int i=0;i<states.Length;i++)
      {
         double x=10+i*108;Art.Box(d,new Rect(x,100,100,180),Color.FromRgb(31,44,47),1,8,null);
         // The first six panels give the entry hole a life of 3. The last four give the exit hole
         // a life of 3. Both holes sit at the ground point (50,152).
         var game=new Game(1){ Width=100,Height=180,Ground=152,PetPosition=new(50,120),MessageUntil=-1,Pet={Pose=states[i],PoseTime=times[i],Hole=new(50,152),ExitHole=new(50,152),HoleLife=i<6?3:0,ExitHoleLife=i>=6?3:0}};
         var view=new GameView(game){Width=100,Height=180,PreviewBackground=true};
         // The off-screen view is measured, arranged and laid out so the VisualBrush has rendered
         // content to paint.
         view.Measure(new(100,180));view.Arrange(new Rect(0,0,100,180));view.UpdateLayout();
         d.DrawRectangle(new VisualBrush(view),null,new Rect(x,100,100,180));
         Art.Center(d,$"{i+1}. {labels[i]}",x+50,294,8.1,Art.Cyan,true);
      }
   }
}
