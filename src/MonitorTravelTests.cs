/*
 * Self-checks for multi-monitor movement run against three two-monitor layouts: side by side,
 * offset with a gap, and stacked vertically. For each layout they test idle roaming, thirst-driven
 * travel to a drink, and a vacuum crossing over to clean messes. Using the first layout, they then
 * check that a single selected monitor excludes remote targets, that deselecting the destination
 * mid-travel still ends on an allowed monitor, and that a nap blocks roaming. Setup builds each
 * fresh Game, and every result goes to the check callback as a pass flag plus a message.
 */
namespace JaldeVik;

static class MonitorTravelTests
{
 internal static void Run(Action<bool,string> check)
 {
  // In each layout the second area is the destination monitor.
  Rect[][] layouts={new[]{new Rect(0,0,1000,800),new Rect(1000,0,1000,800)},new[]{new Rect(0,0,1000,760),new Rect(1100,180,800,600)},new[]{new Rect(0,0,1000,700),new Rect(0,800,1000,700)}};
  foreach(var areas in layouts)
  {
   var game=Setup(areas); game.Time=61;
   check(game.Pet.TryMonitorVisit(game),$"Idle roaming selects another monitor: {areas[1]}");
   // Simulates at most 800 steps of 0.05 seconds and stops as soon as burrowing ends.
   for(int i=0;i<800 && game.Pet.Burrowing;i++) game.Update(.05,default);
   check(!game.Pet.Burrowing && game.PetAreaAt(game.PetPosition)==areas[1],"Roaming finishes on the other selected monitor");
   check(!game.Pet.TryMonitorVisit(game),"A cooldown prevents repeated immediate monitor hopping");

   // The cup sits 350 pixels into the second monitor on its bottom edge, settled and filled, and
   // is the only item since Setup cleared the room.
   var thirstGame=Setup(areas); var cup=thirstGame.Room.Spawn(ItemKind.Water,thirstGame); cup.X=areas[1].Left+350; cup.Y=areas[1].Bottom; cup.Falling=false; cup.Filled=true;
   thirstGame.Pet.Memory.Thirst=10; check(thirstGame.Pet.TrySeekDrinkForTest(thirstGame) && thirstGame.Pet.Burrowing,"Thirst autonomously routes to a drink on another selected monitor");
   // Runs all 1100 steps without an early exit, leaving time both to travel and to drink.
   for(int i=0;i<1100;i++) thirstGame.Update(.05,default);
   check(thirstGame.PetAreaAt(thirstGame.PetPosition)==areas[1] && thirstGame.Pet.Memory.Thirst>10,"Hazel arrives and drinks across monitor boundaries");

   // Robot and dock share one position on the first monitor, so the final check compares the robot
   // against that dock.
   var vacuum=Setup(areas); var robot=vacuum.Room.Spawn(ItemKind.Roomba,vacuum); var dock=vacuum.Room.DockFor(robot); robot.X=dock.X=areas[0].Left+300; robot.Y=dock.Y=areas[0].Bottom;
   var poop=new PetItem{Kind=ItemKind.Poop,X=areas[1].Left+300,Y=areas[1].Bottom}; var puddle=new PetItem{Kind=ItemKind.Puddle,X=areas[1].Left+500,Y=areas[1].Bottom}; vacuum.Room.Items.Add(poop); vacuum.Room.Items.Add(puddle);
   vacuum.Room.Use(robot,vacuum); bool allowed=true; bool onTarget=false;
   // allowed must hold at every sampled point and onTarget at least once. The point sampled is 15
   // pixels above the robot's floor. The loop stops early only when both messes are gone and the
   // robot is docked.
   for(int step=0;step<10000;step++){vacuum.Time+=.05; vacuum.Room.Update(.05,vacuum); var point=new Point(robot.X,robot.Floor(vacuum.Ground)-15); allowed&=vacuum.IsPetPointAllowed(point); onTarget|=vacuum.PetAreaAt(point)==areas[1]; if(!vacuum.Room.Items.Contains(poop) && !vacuum.Room.Items.Contains(puddle) && robot.CleanerMode==CleanerMode.Docked)break;}
   check(onTarget && allowed,"Vacuum travels to the other selected monitor without crossing forbidden desktop space");
   check(!vacuum.Room.Items.Contains(poop) && !vacuum.Room.Items.Contains(puddle),"Vacuum cleans both solid and wet messes on another monitor");
   check(robot.CleanerMode==CleanerMode.Docked && Math.Abs(robot.X-dock.X)<1,"Vacuum returns to its original dock after cross-monitor cleanup");
  }

  // Both work areas stay set while the pet is restricted to the first one.
  var local=Setup(layouts[0]); local.SetPetWorkAreas(new[]{layouts[0][0]}); local.Time=61; check(!local.Pet.TryMonitorVisit(local),"One selected monitor never initiates inter-monitor roaming");
  var remoteBowl=local.Room.Spawn(ItemKind.Water,local); remoteBowl.X=1500; remoteBowl.Y=800; remoteBowl.Falling=false; remoteBowl.Filled=true;
  check(!local.Pet.TrySeekDrinkForTest(local),"Items on deselected monitors are excluded from autonomous care");
  // The vacuum and its dock are on the selected monitor at x 300, and the mess is at x 1500 on the
  // deselected one.
  var remoteMess=new PetItem{Kind=ItemKind.Poop,X=1500,Y=800}; local.Room.Items.Add(remoteMess); var remoteVacuum=local.Room.Spawn(ItemKind.Roomba,local); var remoteDock=local.Room.DockFor(remoteVacuum); remoteVacuum.X=remoteDock.X=300; remoteVacuum.Y=remoteDock.Y=800;
  local.Room.Use(remoteVacuum,local); for(int step=0;step<200;step++) local.Room.Update(.05,local);
  check(local.Room.Items.Contains(remoteMess) && remoteVacuum.CleanerTargetId!=remoteMess.Id,"Vacuum leaves messes on deselected monitors alone");

  // The pet is restricted to the first area only after travel toward the second has begun.
  var decisionDuringTravel=Setup(layouts[0]); decisionDuringTravel.Time=61; decisionDuringTravel.Pet.TryMonitorVisit(decisionDuringTravel); decisionDuringTravel.SetPetWorkAreas(new[]{layouts[0][0]});
  for(int i=0;i<800 && decisionDuringTravel.Pet.Burrowing;i++) decisionDuringTravel.Update(.05,default);
  check(decisionDuringTravel.IsPetPointAllowed(decisionDuringTravel.PetPosition) && decisionDuringTravel.PetAreaAt(decisionDuringTravel.PetPosition)==layouts[0][0],"Deselecting the destination during travel keeps arrival on an allowed monitor");

  var napPriority=Setup(layouts[0]); napPriority.Pet.Nap(napPriority,false,true); napPriority.Time=61;
  check(!napPriority.Pet.TryMonitorVisit(napPriority) && napPriority.Pet.Asleep,"Monitor roaming does not interrupt requested naps");
 }
 internal static Game Setup(Rect[] areas)
 {
  // Starting items are cleared. The pet begins 400 pixels into the first area and 32 above its
  // bottom, with hunger, thirst and energy at 90 and mouse following off.
  var game=new Game(9471); game.Resize(3000,2200,2160); game.Companion(); game.Room.Items.Clear(); game.SetWorkAreas(areas); game.SetPetWorkAreas(areas);
  game.PetPosition=new Point(areas[0].Left+400,areas[0].Bottom-32); game.Ground=areas[0].Bottom; game.Pet.Memory.Hunger=game.Pet.Memory.Thirst=game.Pet.Memory.Energy=90; game.Pet.FollowMouse=false; return game;
 }
}
