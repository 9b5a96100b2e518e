/*
 * Runs a robot vacuum across simulated monitor layouts by calling Room.Update directly. It checks
 * that the vacuum roams onto every enabled monitor while upright, leaves raised messes alone, and
 * patrols all four edges when limited to one monitor. It also checks that the vacuum eventually
 * cleans a window-top mess while a retry is pending. The local checker R throws on the first
 * failure, which leads to failure.txt and a return of 1. Otherwise passes go to checks.txt.
 * MonitorTravelTests also reports through R.
 */
using System.IO;
using System.Windows;

namespace JaldeVik;

internal static class VacuumRoamTests
{
    internal static int Run(string directory)
    {
        Directory.CreateDirectory(directory); var checks = new List<string>();
        void R(bool b, string t){ if(!b)throw new(t); checks.Add(t); }
        // The first layout has three monitors side by side, the middle one lowered by 150 px. The
        // second has two monitors stacked vertically.
        var layouts = new[] { new[]{ new Rect(0,0,800,650), new Rect(900,150,800,600), new Rect(1800,0,800,650) }, new[]{ new Rect(0,0,800,650), new Rect(0,800,800,650) } };
        try
        {
            foreach (var layout in layouts)
            {
                var g=new Game(12); g.Resize(2800,1700,1650);g.Companion();g.SetWorkAreas(layout);g.SetPetWorkAreas(layout);g.Room.Items.Clear();g.PetPosition=new(400,618);
                // Robot and dock are placed together at 300, 650, the floor of the first monitor,
                // before Use starts the robot.
                var robot=g.Room.Spawn(ItemKind.Roomba,g);var dock=g.Room.DockFor(robot);robot.X=dock.X=300;robot.Y=dock.Y=650;g.Room.Use(robot,g);
                var monitors=new HashSet<Rect>(); var upright=true;
                // Room.Update does not advance the clock here, so the loop adds the time itself:
                // 5000 ticks make 250 seconds. A point 15 px above the robot's floor finds its
                // monitor. Being upright means a floor within 1 px of that monitor's bottom and a
                // rotation below 0.01.
                for(var i=0;i<5000;i++){g.Time+=.05;g.Room.Update(.05,g);var a=g.PetAreaAt(new(robot.X,robot.Floor(g.Ground)-15));monitors.Add(a);upright&=Math.Abs(robot.Floor(g.Ground)-a.Bottom)<1&&Math.Abs(robot.Rotation)<.01;}
                R(monitors.Count==layout.Length,$"Free roaming visits every enabled monitor without needing a mess: {monitors.Count}/{layout.Length} mode={robot.CleanerMode} power={robot.Powered} at={robot.X},{robot.Y} next={robot.CleanerRoamDestination}"); R(upright,"Multi-monitor roaming always remains upright on monitor floors");
                // The mess at 400, 200 rests on a platform spanning x 200 to 700, well above every
                // monitor floor.
                var high=new PetItem{Kind=ItemKind.Poop,X=400,Y=200};g.Room.Items.Add(high);g.Room.Platforms.Add(new(9,new(200,200,500,450),"",""));
                for(var i=0;i<300;i++)g.Room.Update(.05,g);R(g.Room.Items.Contains(high)&&robot.CleanerClimbStage==0,"Multi-monitor vacuum leaves elevated messes instead of climbing");
                g.Room.Items.Remove(high);g.Room.Platforms.Clear();
                // Restricting pet areas to the first monitor only takes effect for the cleaner
                // after ApplyCleanerMonitorAccess.
                g.SetPetWorkAreas(new[]{layout[0]});g.Room.ApplyCleanerMonitorAccess(g);
                robot.Powered=false;robot.CleanerMode=CleanerMode.Docked;robot.X=dock.X=300;robot.Y=dock.Y=650;g.Room.Use(robot,g);
                // Rotations are rounded while the robot patrols; seeing 0, 180, 90 and -90 shows
                // it has travelled all four sides.
                var sides=new HashSet<int>();for(var i=0;i<2500&&robot.CleanerMode==CleanerMode.Patrolling;i++){g.Room.Update(.05,g);sides.Add((int)Math.Round(robot.Rotation));}
                R(sides.Contains(0) && sides.Contains(180) && sides.Contains(90) && sides.Contains(-90), "One enabled monitor completes all four perimeter surfaces");
            }
            // A mess on a window top that reaches the floor, while an earlier refused climb's retry
            // time is still pending: the cleaner waits it out and rolls again instead of putting
            // the retry off for ever.
            var retry=new Game(12);retry.Resize(1600,900,860);retry.Companion();retry.SetWorkAreas(new[]{new Rect(0,0,1600,860)});retry.Room.Items.Clear();
            var cleaner=retry.Room.Spawn(ItemKind.Roomba,retry);retry.Room.Use(cleaner,retry);cleaner.CleanerRetryAt=retry.Pet.Memory.ActiveSeconds+40;
            // The platform runs from y 600 down to 860, the ground height, so the window stands on
            // the floor. SupportId 9 ties the mess to that window.
            retry.Room.Platforms.Add(new(9,new(600,600,400,260),"",""));var windowMess=new PetItem{Kind=ItemKind.Poop,X=800,Y=600,SupportId=9};retry.Room.Items.Add(windowMess);
            // Up to 36000 ticks (1800 seconds) leave room to wait out the 40 active seconds set
            // above and then climb.
            for(var i=0;i<36000&&retry.Room.Items.Contains(windowMess);i++){retry.Time+=.05;retry.Room.Update(.05,retry);}
            R(!retry.Room.Items.Contains(windowMess),"A refused climb is retried once its wait is over, so a mess on a floor-standing window gets cleaned");
            MonitorTravelTests.Run(R);
            File.WriteAllLines(Path.Combine(directory,"checks.txt"),checks);return 0;
        }catch(Exception ex){File.WriteAllText(Path.Combine(directory,"failure.txt"),ex.ToString());return 1;}
    }
}
