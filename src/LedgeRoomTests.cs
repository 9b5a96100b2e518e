/*
 * Checks that the pet only takes window ledges with enough room above them for its sprite, across
 * sprite scales and monitor layouts. Each case builds a fresh two-monitor scene, then probes the
 * headroom rule directly, drops the pet, seeks a drink, changes a visit target mid-travel, or
 * plays with a bell on a narrow window. The global sprite scale is saved first and restored in the
 * finally block. Passing labels go to checks.txt; the first failure writes its exception to
 * failure.txt instead.
 */
using System.IO;
using System.Text.Json;
namespace JaldeVik;

internal static class LedgeRoomTests
{
    internal static int Run(string directory)
    {
        Directory.CreateDirectory(directory);
        var checks=new List<string>();
        var scale=PixelAssets.UserScale;
        try
        {
            // Every option and a representative monitor top both use the exact same rule for Hazel's sprite.
            foreach(var modelScale in new[]{.75,1.0,1.5,2.0})
            foreach(var top in new[]{0.0,180.0})
            {
                PixelAssets.UserScale=modelScale;
                var scene=HedgeScene(top);
                // Required headroom is 54.6 px per unit of scale plus 8, floored at 100; so 0.75,
                // 1.0 and 1.5 all need 100 px, while 2.0 needs 117.2.
                var required=Math.Max(100,54.599999999999994*modelScale+8);
                // X 1500 lies on the second monitor, whose top varies, and the probe heights sit 1
                // px on either side of the limit.
                Assert(!HedgehogBrain.HasLedgeRoom(scene,1500,top+required-1),$"Scale {modelScale}, monitor top {top}: insufficient headroom rejected",checks);
                Assert(HedgehogBrain.HasLedgeRoom(scene,1500,top+required+1),$"Scale {modelScale}, monitor top {top}: sufficient headroom accepted",checks);
            }
            PixelAssets.UserScale=1.0;
            var tooHigh=HedgeScene();
            // This window's top at 70 leaves less than the 100 px needed at scale 1.0 on the first
            // monitor, whose top is 0.
            tooHigh.Room.Platforms.Add(new WindowPlatform(1,new System.Windows.Rect(200,70,500,400),"",""));
            tooHigh.PetPosition=new System.Windows.Point(400,20);tooHigh.Pet.Fall(tooHigh);
            // 40 frames (2 s) let the pet fall past the window top to wherever it lands.
            for(var i=0;i<40;i++)tooHigh.Update(.05,new());
            Assert(tooHigh.Pet.SupportId!=1,"Dropping Hazel above a cramped restored window never catches its ledge",checks);

            var offMonitor=HedgeScene();
            // The second monitor's top is 0 here, so this window's top at 70 is too cramped as
            // well.
            var platform=new WindowPlatform(2,new System.Windows.Rect(1200,70,600,400),"","");
            offMonitor.Room.Platforms.Add(platform);
            var offMonitorWater=new PetItem{Kind=ItemKind.Water,X=1500,Y=70,Filled=true,SupportId=2,LastSupport=platform.Bounds};
            offMonitor.Room.Items.Add(offMonitorWater);
            offMonitor.Pet.Memory.Thirst=10;offMonitor.Pet.TrySeekDrinkForTest(offMonitor);
            Assert(!offMonitor.Pet.Burrowing,"A drink on another monitor cannot bypass headroom checks",checks);

            var roomy=HedgeScene();
            roomy.Room.Platforms.Add(new WindowPlatform(3,new System.Windows.Rect(200,300,600,400),"",""));
            // Time is set to 1000 before the visit request.
            roomy.Time=1000;
            Assert(roomy.Pet.TryAutonomousWindowVisit(roomy),"A roomy restored window remains available for visits",checks);
            // The first platform entry is replaced under the same id with a top at 50, inside the
            // 100 px limit, while the pet is still travelling.
            roomy.Room.Platforms[0]=new WindowPlatform(3,new System.Windows.Rect(200,50,600,400),"","");
            for(var frames=0;frames<600&&roomy.Pet.Burrowing;frames++)roomy.Update(.05,new System.Windows.Point());
            Assert(roomy.Pet.SupportId==0&&roomy.PetPosition.Y>600,
                "Moving the destination near the ceiling during travel returns Hazel to the floor",checks);
            // A window narrower than 92 px has overlapping 46 px margins; bell play there must
            // still keep Hazel on it.
            var narrow=HedgeScene();
            var slim=new WindowPlatform(4,new System.Windows.Rect(500,500,60,300),"","");
            narrow.Room.Platforms.Add(slim);
            narrow.PetPosition=new System.Windows.Point(530,300);narrow.Pet.Fall(narrow);
            for(var i=0;i<60&&narrow.Pet.SupportId!=4;i++)narrow.Update(.05,new());
            var bell=new PetItem{Kind=ItemKind.Jingle,X=535,Y=500,SupportId=4,LastSupport=slim.Bounds};
            narrow.Room.Items.Add(bell);narrow.Room.Use(bell,narrow);
            var rang=false;
            // BellPlay only has to appear on one of the 200 frames (10 s); the pet must still be
            // on the window afterwards.
            for(var i=0;i<200;i++){narrow.Update(.05,new());rang|=narrow.Pet.Pose==PetPose.BellPlay;}
            Assert(rang&&narrow.Pet.SupportId==4,"Hazel plays with a bell on a window narrower than her ledge margins",checks);
            File.WriteAllLines(Path.Combine(directory,"checks.txt"),checks);
            return 0;
        }
        catch(Exception ex)
        {
            File.WriteAllText(Path.Combine(directory,"failure.txt"),ex.ToString());
            return 1;
        }
        finally{PixelAssets.UserScale=scale;}
    }
    private static void Assert(bool ok,string text,List<string> checks)
    {
        if(!ok)throw new Exception(text);
        checks.Add(text);
    }

    /// <summary>
    /// Builds two 1000×800 work areas separated by a 100 px gap, with the second's top set by the
    /// argument, and places the pet on the first one above a ground line at 800.
    /// </summary>
    internal static Game HedgeScene(double top=0)
    {
        var g=new Game(9901);g.Resize(2200,1400,1360);g.Companion();g.Room.Items.Clear();
        g.SetWorkAreas(new[]{new System.Windows.Rect(0,0,1000,800),new System.Windows.Rect(1100,top,1000,800)});
        g.SetPetWorkAreas(g.WorkAreas.ToArray());
        g.PetPosition=new System.Windows.Point(400,768);g.Ground=800;return g;
    }
}
