/*
 * Runs ball-physics checks across pairs of monitor work areas and writes the outcome into the
 * given directory. Run builds four side-by-side layouts and two stacked layouts, and each one gets
 * a fresh Game with both areas set as work areas and as pet areas. The helpers throw the ball,
 * step the room, and hand each expected condition to Check. The first condition that fails throws,
 * so Run writes the exception to failure.txt and returns 1. If all pass, Run writes every check
 * text to checks.txt and returns 0.
 */
using System.IO;
using System.Windows;

namespace JaldeVik;
internal static class BallMonitorTests
{
   internal static int Run(string directory)
   {
      Directory.CreateDirectory(directory);
      var checks=new List<string>();
      try
      {
         // Gaps of 0 and 150 combined with vertical offsets of 0 and 120 give four horizontal
         // layouts, each with the right area starting at 800 plus the gap.
         foreach(double gap in new[]{0d,150d})
            foreach(double offset in new[]{0d,120d})
               Horizontal(offset, new Rect(0,0,800,760), new Rect(800+gap,offset,800,760), checks);
         foreach(double gap in new[]{0d,150d})
            Vertical(gap, new Rect(0,0,800,700), new Rect(0,700+gap,800,700), checks);
         File.WriteAllLines(Path.Combine(directory,"checks.txt"),checks); return 0;
      }
      catch(Exception e){File.WriteAllText(Path.Combine(directory,"failure.txt"),e.ToString());return 1;}
   }
   private static void Horizontal(double verticalOffset,Rect left,Rect right,List<string> checks)
   {
      var areas=new[]{left,right};var game=new Game(14);game.Resize(2000,1600,1500);game.Companion();game.SetWorkAreas(areas);game.SetPetWorkAreas(areas);game.Room.Items.Clear();
      var ball=new PetItem{Kind=ItemKind.Ball,X=750,Y=400,VelocityX=900,FallVelocity=0,Falling=true};game.Room.Items.Add(ball);
      // Eight steps of 0.025 simulate 0.2 seconds. At 900 per second the ball would move 180 with
      // no other forces, so from X=750 it would reach about 930.
      for(int i=0;i<8;i++)game.Room.Update(.025,game);
      Check(ball.X>right.Left&&ball.VelocityX>0,"Ball crosses horizontal enabled monitor seam with momentum",checks);
      ball.X=right.Left+45;ball.Y=400;ball.VelocityX=-900;ball.FallVelocity=0;ball.Falling=true;
      for(int i=0;i<8;i++)game.Room.Update(.025,game);
      Check(ball.X<left.Right&&ball.VelocityX<0,"Ball crosses back to the left",checks);
      // Only the left area stays a pet area while both remain work areas, so the same throw is
      // expected to rebound before the seam.
      game.SetPetWorkAreas(new[]{left});ball.X=750;ball.Y=400;ball.VelocityX=900;ball.FallVelocity=0;ball.Falling=true;
      for(int i=0;i<8;i++)game.Room.Update(.025,game);
      Check(ball.X<=left.Right-20&&ball.VelocityX<0,"Disabled monitor remains a physical boundary",checks);
   }
   private static void Vertical(double gap,Rect upper,Rect lower,List<string> checks)
   {
      var areas=new[]{upper,lower};var game=new Game(15);game.Resize(1000,1700,1650);game.Companion();game.SetWorkAreas(areas);game.SetPetWorkAreas(areas);game.Room.Items.Clear();
      var ball=new PetItem{Kind=ItemKind.Ball,X=400,Y=660,VelocityX=0,FallVelocity=650,Falling=true};game.Room.Items.Add(ball);
      for(int i=0;i<8;i++)game.Room.Update(.025,game);
      Check(ball.Y-20>lower.Top&&ball.FallVelocity>0,"Ball drops through enabled stacked-monitor boundary",checks);
      ball.Y=lower.Top+65;ball.FallVelocity=-850;ball.Falling=true;
      for(int i=0;i<8;i++)game.Room.Update(.025,game);
      // 700 is the upper area's bottom edge, so this needs the ball back above the seam and still
      // moving upward.
      Check(ball.Y-20<700&&ball.FallVelocity<0,"Ball bounces upward through stacked-monitor boundary",checks);
   }
   private static void Check(bool ok,string text,List<string> checks){if(!ok)throw new Exception(text);checks.Add(text);}
}
