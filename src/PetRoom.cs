/*
 * Manages every object placed in the pet's room and simulates it each frame. Items is the shared
 * list every method searches. Objects link to each other by Id, Label and DockId rather than by
 * reference, so a bin finds its lid through the lid's Label and a cleaner finds its dock through
 * DockId. Spawn and DeployAt create or reuse items. BeginDrag, MoveDragged and Drop carry an item
 * through a drag: BeginDrag sets Dragging, which makes UpdateGravity leave the item alone, and
 * Drop clears it and applies the release velocity. Update runs once per frame, in order: thrown
 * plush, keepsakes, tucked blankets, gravity, the cleaner state machine, needs, bond, feeders and
 * mess timers. Changed is raised after visible state changes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace JaldeVik;
public sealed class PetRoom
{
    /// <summary>
    /// Single random source shared by dialogue picks, cleaner timers and climb rolls, mess
    /// countdowns and keepsake choices.
    /// </summary>
    private readonly Random random=new();
    /// <summary>
    /// Care history. It supplies the first-of-day checks and streaks that scale bond rewards, the
    /// mess counters, and the countdowns that lead to potty breaks.
    /// </summary>
    public CareDiary Diary=new();
    /// <summary>
    /// Every object in the room, including messes, lids and cleaner docks. Gravity, the cleaner and
    /// the care logic all find items here by Kind, Id or Label.
    /// </summary>
    public List<PetItem> Items=new();
    /// <summary>
    /// Window rectangles that items can rest on. An item remembers its support's Id and Bounds, and
    /// a later mismatch in Bounds makes it fall. Lookups treat Id 0 as "no platform", because
    /// FirstOrDefault on this value type yields a default whose Id is 0.
    /// </summary>
    public readonly List<WindowPlatform> Platforms=new();
    /// <summary>
    /// A plush thrown at 30 px/s or faster. Update treats it as clicked once it has landed, while
    /// Use, BeginDrag and removal from Items clear it.
    /// </summary>
    private PetItem? thrownTeddy;
    /// <summary>
    /// Downward acceleration for balls in px/s². Bounce also uses it to derive free-fall speed from
    /// the drop height.
    /// </summary>
    internal const double BallGravity=840;
    /// <summary>
    /// Share of speed kept after hitting a wall, ceiling or platform side. Floor and platform-top
    /// bounces use the height-based restitution inside UpdateBall instead.
    /// </summary>
    internal const double BallRestitution=.74;
    /// <summary>
    /// A ball landing slower than this, in px/s, comes to rest instead of bouncing.
    /// </summary>
    internal const double BallSettleSpeed=95;
    public event Action? Changed;
    /// <summary>
    /// Game time up to which the heart effect lasts. Each rewarding event pushes it 2.5 to 5
    /// seconds ahead.
    /// </summary>
    public double HeartsUntil;
    /// <summary>
    /// Rewards bond only when Diary.Record reports a new Played entry for today. The reward is 50
    /// points times the current streak, with a minimum of 50, so a 3-day streak gives 150.
    /// </summary>
    private void RecordTeddyPlay(Game g)
    {
        if(!Diary.Record(CareAction.Played,CareDiary.Today))return;
        AddBond(50*Math.Max(1,Diary.Streak(CareAction.Played,CareDiary.Today)),g);
        HeartsUntil=g.Time+3;Changed?.Invoke();
    }
    /// <summary>
    /// Because this is false, Use and Update remove any keepsake they meet instead of opening it,
    /// and UpdateBond never schedules new ones.
    /// </summary>
    internal static bool KeepsakesEnabled=>false;
    /// <summary>
    /// Scores the room from 0 to 100 using three inputs: how many distinct cozy kinds are present,
    /// whether a toy is among them, and how many messes lie on the floor. The score also selects a
    /// level phrase and one suggestion. Update passes the score to TickNeeds every frame.
    /// </summary>
    public CozyReport Cozy(Game g)
    {
        bool Has(ItemKind kind)=>Items.Any(i=>i.Kind==kind);
        int messes=Items.Count(i=>i.Kind is ItemKind.Poop or ItemKind.Puddle);
        // Duplicates count once, so two plants add no more than one.
        var variety=Items.Where(i=>AddsCoziness(i.Kind)).Select(i=>i.Kind).Distinct().ToList();
        int count=variety.Count;
        bool comfort=variety.Count(k=>k is ItemKind.Ball or ItemKind.Jingle or ItemKind.Plush)>0;
        // Each distinct kind adds 18, up to 72. A toy adds 12 and its absence subtracts 12. A
        // clean floor adds 6, and each mess subtracts 20, up to 45. Example: a bed, plant and ball
        // with no messes gives 10+54+12+6 = 82. The same three kinds with two messes give
        // 10+54+12-40 = 36.
        double score=Math.Clamp(10+Math.Min(72,count*18)+(comfort?12:-12)+(messes==0?6:-Math.Min(45,messes*20)),0,100);
        // Four or more kinds with a toy and a clean floor score 100 outright, skipping the sum.
        if(count>=4 && comfort && messes==0)score=100;
        // Without a ball, bell or plush the score is capped at 68, so it can never reach the 70
        // needed for the second level phrase.
        if(!comfort)score=Math.Min(score,68);
        string level=score>=85?"a wonderfully snug little home":score>=70?"warm, tidy, and well furnished":score>=45?"comfortable, with room for one more soft touch":"missing some shelter, softness, or tidiness";
        // Suggestions are prioritised in this order: any mess first, then a missing toy, then too
        // few kinds (counting down to four), and finally a missing house once the room is
        // otherwise complete.
        string suggestion=messes>0?"Clean the waiting mess to make the nook fresh again.":
            comfort
            ? (count>=4 ? (!Has(ItemKind.House)?"Add her little house for shelter and sleep.":"She has shelter, greenery, playthings, and a clean floor.") : $"Set out {4-count} more item{(4-count==1?"":"s")} she can use to fill out her cozy nook.")
            : "Set out her ball, bell, or plush so she always has a toy to enjoy.";
        return new CozyReport(score,level,suggestion);
    }
    /// <summary>
    /// Repairs bin and lid pairing. It deletes lids whose Label matches no bin's Id, gives each
    /// lidless bin a new lid, and snaps every closed lid back onto its bin. On a bin, Filled means
    /// the lid is on.
    /// </summary>
    public void NormalizeTrashBin()
    {
        Items.RemoveAll(i=>i.Kind==ItemKind.TrashLid && !Items.Any(b=>b.Kind==ItemKind.TrashBin && b.Id==i.Label));
        foreach(var bin in Items.Where(i=>i.Kind==ItemKind.TrashBin).ToArray())
        { var lid=LidFor(bin); if(lid==null){bin.Filled=true;lid=new PetItem{Kind=ItemKind.TrashLid,Label=bin.Id,X=bin.X,Y=bin.Y};Items.Add(lid);}
          if(bin.Filled)AttachLid(bin,lid);
        }
    }
    /// <summary>
    /// Repairs cleaner and dock pairing in the same way. It drops docks that no cleaner references,
    /// creates a dock at any cleaner's position when its DockId matches nothing, and inserts that
    /// dock just ahead of the cleaner in Items.
    /// </summary>
    public void NormalizeCleaners()
    {
        Items.RemoveAll(i=>i.Kind==ItemKind.RoombaDock && !Items.Any(r=>r.Kind==ItemKind.Roomba && r.DockId==i.Id));
        foreach(var cleaner in Items.Where(i=>i.Kind==ItemKind.Roomba).ToArray())
        {var dock=Items.FirstOrDefault(i=>i.Kind==ItemKind.RoombaDock && i.Id==cleaner.DockId);
         if(dock==null){dock=new PetItem{Kind=ItemKind.RoombaDock,X=cleaner.X,Y=cleaner.Y,Label=cleaner.Id,Filled=false};cleaner.DockId=dock.Id;Items.Insert(Math.Max(0,Items.IndexOf(cleaner)),dock);}
         // Rewrites the dock's Label to its cleaner's Id and replaces a zero PatrolDirection with
         // 1, because a zero direction would make patrol steps go nowhere. It also snaps a docked
         // cleaner onto its dock.
         dock.Label=cleaner.Id;if(cleaner.PatrolDirection==0)cleaner.PatrolDirection=1;if(cleaner.CleanerMode==CleanerMode.Docked)AlignCleanerToDock(cleaner,dock);}
    }

    /// <summary>
    /// Re-applies the allowed pet area to every cleaner that has a dock. If both the cleaner's
    /// centre and the dock are still allowed, only a target outside the area is dropped. Otherwise
    /// the dock moves to the bottom of the area found at its position and the cleaner is reset onto
    /// it. Changed is raised once at the end, even when nothing moved.
    /// </summary>
    public void ApplyCleanerMonitorAccess(Game g)
    {
        foreach(var c in Items.Where(i=>i.Kind==ItemKind.Roomba).ToArray())
        {
            var dock=DockFor(c);if(dock==null)continue;
            var cleanerCenter=CleanerCenter(c,g);var dockPosition=new Point(dock.X,dock.Floor(g.Ground));
            if(g.IsPetPointAllowed(cleanerCenter) && g.IsPetPointAllowed(dockPosition))
            {
                // The cleaner and its dock are still allowed, but a target outside the
                // revised boundary is cancelled.
                if(c.CleanerTargetId is {} monitorTargetId &&
                    Items.FirstOrDefault(i=>i.Id==monitorTargetId) is {} monitorTarget &&
                    !g.IsPetPointAllowed(ItemSurfacePoint(monitorTarget,g)))
                {
                    // Clearing the climb id and stage together stops the climb-return logic from
                    // steering toward a window that no longer matters.
                    c.CleanerTargetId=null;c.CleanerClimbPlatformId=0;c.CleanerClimbStage=0;
                    // A powered cleaner goes back to patrolling, and an unpowered one heads home
                    // to its dock.
                    c.CleanerMode=c.Powered?CleanerMode.Patrolling:CleanerMode.Returning;
                    InitializePatrolDistance(c,g);
                }
                continue;
            }
            // Move the dock onto the floor of its own monitor and put the cleaner back on it.
            var area=g.PetAreaAt(dockPosition);
            // Keeps the dock 58 px inside the area's side edges, with its Y on the area's floor.
            dock.X=Game.ClampWithinMargin(dock.X,area.Left,area.Right,58);dock.Y=area.Bottom;
            dock.SupportId=0;dock.LastSupport=default;dock.Falling=false;dock.FallVelocity=dock.VelocityX=0;
            // Zeroing CleanRemaining skips the self-cleaning pause that would otherwise follow on
            // the dock.
            c.CleanerTargetId=null;c.CleanerClimbPlatformId=0;c.CleanerClimbStage=0;c.CleanRemaining=0;
            c.CleanerMode=c.Powered?CleanerMode.Patrolling:CleanerMode.Docked;
            AlignCleanerToDock(c,dock);
            if(c.Powered)InitializePatrolDistance(c,g);
        }
        Changed?.Invoke();
    }
    /// <summary>
    /// Finds the first lid whose Label equals the bin's Id, or null if there is none.
    /// </summary>
    public PetItem? LidFor(PetItem bin)=>Items.FirstOrDefault(i=>i.Kind==ItemKind.TrashLid && i.Label==bin.Id);
    private PetItem? BinFor(PetItem lid)=>Items.FirstOrDefault(i=>i.Kind==ItemKind.TrashBin && i.Id==lid.Label);
    /// <summary>
    /// Places the lid 54 px above the bin's Y and copies the bin's fall, velocity and support.
    /// While closed, the lid therefore moves exactly with the bin, and UpdateGravity re-attaches it
    /// each frame instead of simulating it. A null bin Y leaves the lid's Y null.
    /// </summary>
    private static void AttachLid(PetItem bin,PetItem lid)
    {
        lid.X=bin.X;lid.Y=bin.Y==null?null:bin.Y.Value-54;lid.Dragging=false;lid.Falling=bin.Falling;
        lid.FallVelocity=bin.FallVelocity;lid.VelocityX=bin.VelocityX;lid.SupportId=bin.SupportId;lid.LastSupport=bin.LastSupport;
    }
    /// <summary>
    /// Creates an item near the pet, or returns one already in the room. It returns null for
    /// wearables above the pet's friendship level and for kinds that only arise in play: messes,
    /// keepsakes, lids and docks. Kind-specific reactions, such as relaunching a ball, run whether
    /// the item is new or reused.
    /// </summary>
    public PetItem? Spawn(ItemKind kind,Game g)
    {
        if(RoyalWear.IsWearable(kind)&&g.Pet.Memory.Level<Friendship.RequiredLevel(kind))return null;
        if(kind is ItemKind.Poop or ItemKind.Keepsake or ItemKind.TrashLid or ItemKind.Puddle or ItemKind.RoombaDock)return null;
        // One cleaner per room; asking again returns the existing one. The dock goes at the sample
        // point nearest the pet with nothing within 120 px, otherwise 125 px to the pet's right.
        if(kind==ItemKind.Roomba){var existing=Items.FirstOrDefault(i=>i.Kind==ItemKind.Roomba);if(existing!=null)return existing;var home=g.PetAreaAt(g.PetPosition);var cx=Enumerable.Range(0,15).Select(i=>home.Left+70+i*Math.Max(1,home.Width-140)/14).OrderBy(x=>Math.Abs(x-g.PetPosition.X));var x=Game.ClampWithinMargin(g.PetPosition.X+125,home.Left,home.Right,70);var dx=cx.FirstOrDefault(x=>Items.All(i=>Math.Abs(i.X-x)>120),x);var dock=new PetItem{Kind=ItemKind.RoombaDock,X=dx,Y=home.Bottom,Label="cleaner",Filled=false};var cleaner=new PetItem{Kind=ItemKind.Roomba,X=dx,Y=home.Bottom,DockId=dock.Id,CleanerMode=CleanerMode.Docked,Powered=false,Filled=false,DirectionChangeIn=NextCleanerDirectionDelay(random.NextDouble())};dock.Label=cleaner.Id;Items.Add(dock);Items.Add(cleaner);AlignCleanerToDock(cleaner,dock);Changed?.Invoke();return cleaner;}
        // Any kind already present is reused rather than duplicated. Reusing water or coffee also
        // refills it and clears InUse.
        var existingSingleton=Items.FirstOrDefault(i=>i.Kind==kind);if(existingSingleton!=null && kind is ItemKind.Water or ItemKind.Coffee)
        {if(!existingSingleton.Filled){existingSingleton.Filled=true;existingSingleton.InUse=false;Changed?.Invoke();}}
        var item=existingSingleton;
        if(item==null)
        {
            // Fifteen candidate X positions run evenly from 55 to Width-55; with Width 1510 they
            // are 100 px apart. The candidate nearest the pet with no item within 105 px wins. If
            // none qualifies, the item goes 110 px to the pet's right, clamped to the same
            // margins.
            var startX=Enumerable.Range(0,15).Select(i=>55+i*(g.Width-110)/14);
            var x=startX.OrderBy(x=>Math.Abs(x-g.PetPosition.X)).FirstOrDefault(x=>Items.All(i=>Math.Abs(i.X-x)>105),Math.Clamp(g.PetPosition.X+110,55,g.Width-55));
            // Food bowls start out empty.
            item=new PetItem{Kind=kind,X=x,Y=g.Ground,Filled=kind!=ItemKind.FoodBowl};
            // A new feeder starts with all of its dispensing counters at zero.
            if(kind==ItemKind.AutoFeeder){item.FeederUses=0;item.Servings=0;item.NextDispenseAt=item.DispenseUntil=0;}
            Items.Add(item);Changed?.Invoke();
        }
        if(kind==ItemKind.TrashBin)
        {
            // A bin is always shown with its lid on. An existing lid is reused so each bin keeps
            // one lid.
            item.Filled=true;var lid=LidFor(item) ?? new PetItem{Kind=ItemKind.TrashLid,Label=item.Id};if(!Items.Contains(lid))Items.Add(lid);AttachLid(item,lid);Changed?.Invoke();
        }
        // A negative FallVelocity moves upward, so the ball pops up at 330 px/s before gravity
        // pulls it back and the pet goes after it.
        if(kind==ItemKind.Ball){item.Falling=true;item.FallVelocity=-330;item.VelocityX=0;g.Pet.GoTo(g,item);g.Sound("bounce");}
        else if(kind==ItemKind.Bed && g.Pet.Memory.Energy<25)g.Pet.GoTo(g,item);
        else if(kind==ItemKind.Apple && Math.Abs(item.X-g.PetPosition.X)<=150)g.Pet.GoTo(g,item);
        else if(kind==ItemKind.Plant && !g.Pet.Asleep)g.Say(Dialogue.Pick(random,Dialogue.Plant),5,false);
        else if(kind==ItemKind.TrashBin)g.Say(Dialogue.Pick(random,Dialogue.Bin),5,false);
        return item;
    }

    /// <summary>
    /// Places an item at a chosen screen point. Most work is delegated to Spawn, after which the
    /// item is repositioned: 30 px inside the area's sides, no higher than 40 px below its top, and
    /// no lower than its bottom. The cleaner uses the pet area and every other item uses the work
    /// area.
    /// </summary>
    public PetItem? DeployAt(ItemKind kind,Game g,Point position)
    {
        if(PetItem.IsRetired(kind))return null;
        if((NewToyArt.IsToy(kind)||RoyalWear.IsWearable(kind))
            && g.Pet.Memory.Level<Friendship.RequiredLevel(kind))return null;
        if(kind is ItemKind.Poop or ItemKind.Keepsake or ItemKind.TrashLid or ItemKind.Puddle or ItemKind.RoombaDock)return null;
        if(kind==ItemKind.Plush)
        {
            // Removing every plush before spawning means Spawn creates a fresh one at the point.
            // If the pet is heading for the old plush and RemoveBackpack reports false, the pet's
            // current action is cancelled first.
            if(g.Pet.TargetItem?.Kind==ItemKind.Plush && !g.Pet.RemoveBackpack(g))g.Pet.CancelItem();
            Items.RemoveAll(i=>i.Kind==ItemKind.Plush);
        }
        if(RoyalWear.IsWearable(kind))
        {
            var old=Items.FirstOrDefault(i=>i.Kind==kind);
            // A wearable already in the room is taken off before Spawn returns that same item for
            // placement.
            if(old!=null)RoyalWear.TakeOff(g,old,false);
        }
        // This is checked before Spawn, because Spawn returns an existing item of the same kind
        // and would hide whether it was new.
        var wasInRoom=Items.Any(i=>i.Kind==kind); var item=Spawn(kind,g); if(item==null)return null;
        if(kind is ItemKind.Water or ItemKind.Coffee)item.Filled=true;
        // Only a newly made item sets its filled state; a reused food bowl keeps its current
        // contents.
        if(!wasInRoom)item.Filled=kind!=ItemKind.FoodBowl;
        if(kind==ItemKind.AutoFeeder&&!wasInRoom){item.FeederUses=0;item.Servings=0;item.NextDispenseAt=item.DispenseUntil=0;}
        // Clears any motion and support left from the item's previous position so it starts at
        // rest at the new point.
        item.InUse=false;item.Dragging=false;item.SupportId=0;item.VelocityX=item.FallVelocity=0;
        var area=kind==ItemKind.Roomba ? g.PetAreaAt(position) : g.WorkAreaAt(position);
        item.X=Math.Clamp(position.X,area.Left+30,area.Right-30);
        item.Y=Math.Clamp(position.Y,area.Top+40,area.Bottom);
        // An item placed above the floor of its area starts falling.
        item.Falling=item.Floor(g.Ground)<area.Bottom-.5;
        if(kind==ItemKind.TrashBin){var lid=LidFor(item);if(lid!=null)AttachLid(item,lid);}
        if(kind==ItemKind.Roomba)
        {
            // The dock follows the placed cleaner, and the cleaner is switched off and docked
            // there.
            var dock=DockFor(item);
            if(dock!=null){dock.X=item.X;dock.Y=item.Y;dock.SupportId=0;dock.LastSupport=default;item.Powered=false;item.CleanerMode=CleanerMode.Docked;AlignCleanerToDock(item,dock);}
        }
        // Setting a small downward speed makes the ball fall and bounce from the drop point
        // instead of hanging in the air.
        if(kind==ItemKind.Ball){item.Falling=true;item.FallVelocity=40;}
        if(kind==ItemKind.Apple)
        {
            if(Math.Abs(item.X-g.PetPosition.X)<=150)g.Pet.GoTo(g,item);
            else if(ReferenceEquals(g.Pet.TargetItem,item))g.Pet.CancelItem();
        }
        if(kind==ItemKind.Snack)
        {
            // A snack placed onto a dish is fed directly. An auto feeder always accepts it, a bowl
            // only when empty, and the nearest by X wins when several contain the point. The snack
            // is moved to the dish's X and floor, so Drop finds the same dish within its 76 px
            // reach.
            var dish=Items.Where(i=>!ReferenceEquals(i,item)
                    && i.Kind is ItemKind.FoodBowl or ItemKind.AutoFeeder
                    && (i.Kind==ItemKind.AutoFeeder || !i.Filled)
                    && SpriteAssets.ItemInteractionBounds(i,g.Ground).Contains(position))
                .OrderBy(i=>Math.Abs(i.X-position.X)).FirstOrDefault();
            if(dish!=null)
            {
                item.X=dish.X;item.Y=dish.Floor(g.Ground);item.Falling=false;
                Drop(item,g);
                return item;
            }
        }
        // PetPosition.Y+32 is the pet's floor line, the same level messes and tucked blankets use.
        if(kind==ItemKind.Coffee && item.Filled && Math.Abs(item.X-g.PetPosition.X)<115 && Math.Abs(item.Floor(g.Ground)-(g.PetPosition.Y+32))<90)g.Pet.SmellCoffee(g,item);
        Changed?.Invoke();return item;
    }
    /// <summary>
    /// Takes an item out of the room. Nothing happens in three cases: the pet has it in a locked
    /// backpack, it is a lid (lids belong to bins), or it is a bin whose lid is off. Removing a bin
    /// also removes its lid, and removing a cleaner also removes its dock.
    /// </summary>
    public void Remove(PetItem item,Game g)
    {
        if(g.Pet.BackpackLocked(g)&&ReferenceEquals(g.Pet.TargetItem,item))return;
        if(item.Kind==ItemKind.TrashLid){g.Say(Dialogue.Pick(random,Dialogue.LidBelongs),4,false);return;}
        if(item.Kind==ItemKind.TrashBin && !item.Filled){g.Say(Dialogue.Pick(random,Dialogue.BinStoreBlocked),5,false);return;}
        if(ReferenceEquals(g.Pet.TargetItem,item))g.Pet.CancelItem();
        if(item.Kind==ItemKind.TrashBin){var l=LidFor(item);if(l!=null)Items.Remove(l);}
        if(item.Kind==ItemKind.Roomba){var dock=DockFor(item);if(dock!=null)Items.Remove(dock);}
        Items.Remove(item);Changed?.Invoke();
    }
    public static bool CanPutAway(PetItem item)=>item.Kind is not(ItemKind.Poop or ItemKind.Keepsake or ItemKind.TrashLid or
        ItemKind.Puddle or ItemKind.RoombaDock);
    /// <summary>
    /// Returns true only if the item really left Items, because Remove can refuse without reporting
    /// it.
    /// </summary>
    public bool TryPutAway(PetItem item,Game g)
    {
        if(!CanPutAway(item)||!Items.Contains(item))return false;
        Remove(item,g);
        return !Items.Contains(item);
    }
    public void LayoutChanged()=>Changed?.Invoke();
    /// <summary>
    /// A sponge's Variant becomes 1 once it has absorbed a puddle, and any positive Variant gives
    /// the disgusted reply.
    /// </summary>
    internal static string SpongeResponse(PetItem item)=>item.Variant>0?"Ewwwww!":"That’s for cleaning!";
    /// <summary>
    /// Handles a click on an item. Early exits come first: worn items are taken off, a toy being
    /// played with is stopped, keepsakes are removed or opened, and a pet that is burrowing or
    /// leaving the fountain queues the click. Each kind then gets its own response, which is either
    /// speech, a ball kick, a cleaner toggle or sending the pet to the item.
    /// </summary>
    public void Use(PetItem item,Game g)
    {
        thrownTeddy=null;
        // The manual reaction registered here is either completed in place by the switch below or
        // discarded at the end when no route to the item was created.
        g.Pet.RequestManualReaction(item);

        if(RoyalWear.Worn(item))
        {RoyalWear.TakeOff(g,item,true);return;}
        // When RequestToyStop reports true, the click is used up and nothing else happens.
        if(g.Pet.RequestToyStop(item))return;
        if(item.Kind==ItemKind.Plush)RecordTeddyPlay(g);
        // Marks drinks and snacks as player-requested care, which shows when the pet later
        // consumes them.
        if(PetItem.IsDrink(item.Kind)||PetItem.IsSolidSnack(item.Kind))item.PlayerRequestedCare=true;
        if(item.Kind==ItemKind.Keepsake && !KeepsakesEnabled)
        {Items.Remove(item);Changed?.Invoke();return;}
        // Opening lasts 3.2 seconds of game time. Update collects the keepsake once g.Time passes
        // OpenUntil, and a second click during that time does nothing.
        if(item.Kind==ItemKind.Keepsake){if(item.OpenUntil<=0){item.OpenStartedAt=g.Time;item.OpenUntil=g.Time+3.2;item.Falling=false;item.VelocityX=item.FallVelocity=0;g.Sound("jingle");Changed?.Invoke();}return;}
        if(g.Pet.Burrowing){g.Pet.QueueAfterBurrow(item);return;}
        if(g.Pet.FountainExitingForTest){g.Pet.QueueAfterFountain(item);return;}
        if(item.Kind==ItemKind.Plush && ReferenceEquals(g.Pet.TargetItem,item) && g.Pet.RemoveBackpack(g))return;
        if(item.Kind==ItemKind.Jingle)Shake(item,g);
        else if(item.Kind==ItemKind.TrashBin)g.Say(Dialogue.Pick(random,item.Filled?Dialogue.BinCloseFull:Dialogue.BinOpen),4,false);
        else if(item.Kind==ItemKind.TrashLid)g.Say(Dialogue.Pick(random,Dialogue.LidBelongs),4,false);
        else if(item.Kind==ItemKind.Poop)g.Say(Dialogue.Pick(random,Dialogue.BinNeedsOpen),4,false);
        else if(item.Kind==ItemKind.Ball)
        {
            // A pet with no energy ignores the ball entirely.
            if(g.Pet.Memory.Energy<=0)return;
            // The ball pops up at 145 px/s, and the chase vector points away from the pet: -80
            // when the ball is to its left, +80 when to its right.
            item.SupportId=0;item.Falling=true;item.FallVelocity=-145;item.VelocityX=0;
            g.Pet.ChaseBall(g,item,new Vector(item.X<g.PetPosition.X?-80:80,-145));g.Sound("bounce");
        }
        else if(item.Kind==ItemKind.Mop)g.Say(SpongeResponse(item),4,false);
        else if(item.Kind==ItemKind.Roomba)ToggleCleaner(item,g);
        else if(item.Kind==ItemKind.Snack)g.Say(Dialogue.Pick(random,Dialogue.KibbleInstructions),4,false);
        else if(item.Kind==ItemKind.FoodBowl && !item.Filled)g.Say(Dialogue.Pick(random,Dialogue.EmptyBowl),4,false);
        else if(PetItem.IsDrink(item.Kind)&&!item.Filled)g.Say(Dialogue.Pick(random,Dialogue.EmptyDrink),5,false);
        else g.Pet.GoTo(g,item);
        switch(item.Kind)
        {
            // These reactions happen in place, so the interaction itself completes them.
            case ItemKind.Snack:case ItemKind.TrashBin:case ItemKind.Poop:
            case ItemKind.TrashLid:case ItemKind.Mop:case ItemKind.Roomba:
                g.Pet.CompleteManualReaction(g,item.Kind);break;
        }

        // Clicks that created no movement route drop the pending reaction.
        if(!g.Pet.HasRequestedDestination(item))g.Pet.DiscardManualReaction(item);
    }
    /// <summary>
    /// Starts a drag by clearing every state that would fight the pointer. It removes worn items,
    /// stops the pet using the item, switches a cleaner off, and opens a bin when its lid is
    /// lifted. It also untucks a blanket and starts a sponge's contact point at its current spot.
    /// Dragging set at the end makes UpdateGravity skip the item until Drop.
    /// </summary>
    public void BeginDrag(PetItem item,Game g,Point? pointer=null)
    {
        RoyalWear.TakeOff(g,item,false);
        if(ReferenceEquals(thrownTeddy,item))thrownTeddy=null;
        if(g.Pet.BackpackLocked(g)&&ReferenceEquals(g.Pet.TargetItem,item))g.Pet.RemoveBackpack(g);
        if(ReferenceEquals(g.Pet.TargetItem,item))g.Pet.CancelItem();
        item.InUse=false;item.BeingDraggedByPet=false;
        if(item.Kind==ItemKind.Roomba){item.Powered=false;item.CleanerMode=CleanerMode.Docked;item.CleanerTargetId=null;}
        // Lifting the lid is what opens the bin: Filled false is the state in which Drop accepts
        // messes into it.
        if(item.Kind==ItemKind.TrashLid){var bin=BinFor(item);if(bin!=null){bin.Filled=false;g.Say(Dialogue.Pick(random,Dialogue.BinOpen),4,false);}}
        if(item.Kind==ItemKind.Blanket)
        {
            item.Variant=0;item.BeingDraggedByPet=false;item.Cloth=null;item.ClothSettleUntil=item.ClothImpact=0;
            item.TuckStartedAt=-1;
        }
        // Resetting the contact point means the first MoveDragged sweeps only from where the
        // sponge was picked up.
        if(item.Kind==ItemKind.Mop){item.MopBody=null;item.MopWetUntil=0;item.MopContactX=item.X;item.MopContactY=item.Floor(g.Ground);}
        item.Dragging=true;item.Falling=false;item.FallVelocity=0;item.VelocityX=0;item.SupportId=0;
    }
    /// <summary>
    /// Moves a dragged item to the pointer and carries linked objects along. A blanket's cloth
    /// anchor follows, a closed lid stays on its bin, and a cleaner's dock stays under it. A sponge
    /// sweeps the segment from its previous contact point to the new one, so fast moves still
    /// absorb puddles they pass over.
    /// </summary>
    public void MoveDragged(PetItem item,double x,double y,Vector? pointerVelocity=null,double time=0,
        Point? pointer=null,Game? g=null)
    {
        item.X=x;item.Y=y;
        if(item.Kind==ItemKind.Blanket && item.Cloth!=null)item.Cloth.MoveAnchor(pointer ?? new Point(x,y));
        if(item.Kind==ItemKind.Mop)
        {
            var from=new Point(item.MopContactX,item.MopContactY);
            if(pointerVelocity is {} v){item.MopMotionX=v.X;item.MopMotionY=v.Y;item.MopLastMoveAt=time;}
            // Without a Game the floor is derived from y, and no puddles are absorbed.
            var to=new Point(item.X,item.Floor(g?.Ground ?? y));
            if(g!=null)AbsorbPuddles(item,g,from,to);
            item.MopContactX=to.X;item.MopContactY=to.Y;
        }
        if(item.Kind==ItemKind.TrashBin && item.Filled){var lid=LidFor(item);if(lid!=null)AttachLid(item,lid);}
        if(item.Kind==ItemKind.Roomba){var dock=DockFor(item);if(dock!=null){dock.X=item.X;dock.Y=item.Y;AlignCleanerToDock(item,dock);}}
    }
    /// <summary>
    /// Ends a drag. A cleaner with a dock is parked on the dock at the drop point and skips all
    /// physics. Other items get the clamped release velocity and fall. The drop point then decides
    /// the outcome by kind: spills, lid closing, feeding a dish, binning messes, sponge cleanup,
    /// blanket tucking and pet reactions.
    /// </summary>
    public void Drop(PetItem item,Game g,Vector? releaseVelocity=null)
    {
        if(item.Kind==ItemKind.Roomba){var dock=DockFor(item);if(dock!=null){item.Dragging=false;dock.X=item.X;dock.Y=item.Y;dock.Falling=false;item.Falling=false;item.Powered=false;item.CleanerMode=CleanerMode.Docked;AlignCleanerToDock(item,dock);Changed?.Invoke();return;}}
        if(item.Kind==ItemKind.Mop){item.MopBody=null;}
        item.Dragging=false;item.Falling=true;item.SupportId=0;
        var release=releaseVelocity ?? default;
        // A plush released at 30 px/s or faster counts as play and is remembered, so Update can
        // treat its landing as a click.
        if(item.Kind==ItemKind.Plush && release.Length>=30){RecordTeddyPlay(g);thrownTeddy=item;}
        // Water or coffee thrown faster than 275 px/s spills. The drink is emptied and a puddle
        // appears below it, variant 1 for coffee and 0 for water.
        if(item.Kind is ItemKind.Water or ItemKind.Coffee && item.Filled && release.Length>275)
        {item.Filled=false;CreatePuddle(g,item.X,item.Floor(g.Ground),item.Kind==ItemKind.Coffee?1:0);g.Say(Dialogue.Pick(random,Dialogue.DrinkSpill),5,false);g.Sound("splash");}
        if(item.Kind==ItemKind.Ball)
        {
            // Height above the ground below the ball, never negative. It raises floor restitution
            // in UpdateBall and the reported impact speed in Bounce.
            item.BallDropHeight=Math.Max(0,g.GroundAt(new Point(item.X,item.Floor(g.Ground)))-item.Floor(g.Ground));
            // A ball may be thrown up to 1450 px/s on each axis, while other items are limited to
            // 650.
            item.VelocityX=Math.Clamp(release.X,-1450,1450);
            item.FallVelocity=Math.Clamp(release.Y,-1450,1450);
            // A gentle windup has no travel direction.  In that case the ball should
            // settle with the same low forward bounce as taking it out of hand, not
            // diagonally toward Hazel's previous position.
            if(Math.Abs(item.VelocityX)<30 && Math.Abs(item.FallVelocity)<30)
                item.FallVelocity=-145;
            g.Pet.ChaseBall(g,item,release.Length<30
                ? new Vector(g.FacingRight?80:-80,-145)
                : release);
        }
        else
        {
        // Components under 18 px/s are zeroed so a shaky release drops straight down.
        item.VelocityX=Math.Clamp(release.X,-650,650);
        item.FallVelocity=Math.Clamp(release.Y,-650,650);
        if(Math.Abs(item.VelocityX)<18)item.VelocityX=0;
        if(Math.Abs(item.FallVelocity)<18)item.FallVelocity=0;
        if(item.Kind==ItemKind.Blanket)item.Cloth=null;
        }
        // The lid closes its bin when dropped within 58 px of it horizontally and no more than 65
        // px below the bin's floor. The closing line depends on whether the bin already holds
        // deposits (Variant above 0).
        if(item.Kind==ItemKind.TrashLid)
        {var bin=BinFor(item);if(bin!=null && Math.Abs(bin.X-item.X)<58 && item.Floor(g.Ground)<=bin.Floor(g.Ground)+65)
        {bin.Filled=true;AttachLid(bin,item);g.Say(Dialogue.Pick(random,bin.Variant>0?Dialogue.BinCloseFull:Dialogue.BinCloseEmpty),4,false);g.Sound("clean");Changed?.Invoke();return;}}
        if(item.Kind==ItemKind.Apple && Math.Abs(item.X-g.PetPosition.X)<=120 && Math.Abs(item.Floor(g.Ground)-(g.PetPosition.Y+32))<90)g.Pet.GoTo(g,item);
        if(item.Kind==ItemKind.Snack)
        {
            // Accepts an auto feeder, or an empty bowl, within 76 px horizontally and 85 px
            // vertically of the snack; the closest by X wins.
            var dish=Items.Where(i=>i.Kind is ItemKind.FoodBowl or ItemKind.AutoFeeder
                    && (i.Kind==ItemKind.AutoFeeder || !i.Filled)
                    && Math.Abs(i.X-item.X)<76 && Math.Abs(i.Floor(g.Ground)-item.Floor(g.Ground))<85)
                .OrderBy(i=>Math.Abs(i.X-item.X)).FirstOrDefault();
            if(dish!=null)
            {
                // The feeder has one shared input slot. Another dropped serving is
                // deliberately consumed even when the button cooldown delays dispense.
                dish.Filled=true;Items.Remove(item);
                // The bowl or feeder is filled and the snack consumed. Bond is awarded only for
                // the first Fed record of the day, scaled by streak like play.
                if(Diary.Record(CareAction.Fed,CareDiary.Today)) AddBond(50*Math.Max(1,Diary.Streak(CareAction.Fed,CareDiary.Today)),g);
                g.Say(Dialogue.Pick(random,dish.Kind==ItemKind.AutoFeeder?Dialogue.FeederLoaded:Dialogue.BowlFilled),4,false);
                g.Sound("land");
                Changed?.Invoke();return;
            }
        }
        if(item.Kind==ItemKind.Poop)
        {
            // Only an open bin (Filled false) within 62 px horizontally and 70 px vertically
            // accepts the mess. Its Variant counts the deposits it holds.
            var empty=Items.FirstOrDefault(i=>i.Kind==ItemKind.TrashBin && !i.Filled && Math.Abs(i.X-item.X)<62 && Math.Abs(i.Floor(g.Ground)-item.Floor(g.Ground))<70);
            if(empty!=null){Items.Remove(item);empty.Variant++;Diary.MessesCleaned++;g.Pet.Memory.CleanUp();HeartsUntil=g.Time+2.5;g.Say(Dialogue.Pick(random,Dialogue.BinDeposit),5,false);g.Sound("clean");Changed?.Invoke();return;}
            // Only a closed bin is close enough, so a hint to open it is given instead.
            if(Items.Any(i=>i.Kind==ItemKind.TrashBin && i.Filled && Math.Abs(i.X-item.X)<62 && Math.Abs(i.Floor(g.Ground)-item.Floor(g.Ground))<70))g.Say(Dialogue.Pick(random,Dialogue.BinNeedsOpen),4,false);
        }
        // A dirty sponge dropped near an open bin is thrown away like a mess and counted as a
        // cleaned mess.
        if(item.Kind==ItemKind.Mop && item.Variant>0)
        {
            var empty=Items.FirstOrDefault(i=>i.Kind==ItemKind.TrashBin && !i.Filled && Math.Abs(i.X-item.X)<62 && Math.Abs(i.Floor(g.Ground)-item.Floor(g.Ground))<70);
            if(empty!=null){Items.Remove(item);empty.Variant++;Diary.MessesCleaned++;g.Say("Dirty sponge disposed of safely.",4,false);g.Sound("clean");Changed?.Invoke();return;}
        }
        if(item.Kind==ItemKind.Mop)
        {
            var contact=new Point(item.X,item.Floor(g.Ground));
            // A sponge dropped on a puddle absorbs it and returns, since AbsorbPuddles already
            // raised Changed.
            if(AbsorbPuddles(item,g,contact,contact))return;
        }
        // Tucking needs the pet asleep, with the blanket within 92 px horizontally and 85 px
        // vertically of the pet's floor line. The blanket is parked there with Variant 1, and
        // Update keeps it on the pet.
        if(item.Kind==ItemKind.Blanket && g.Pet.Asleep && Math.Abs(item.X-g.PetPosition.X)<92 && Math.Abs(item.Floor(g.Ground)-(g.PetPosition.Y+32))<85)
        {
            item.Variant=1;item.BeingDraggedByPet=false;item.Cloth=null;item.TuckStartedAt=g.Time;item.X=g.PetPosition.X;item.Y=g.PetPosition.Y+32;
            item.Falling=false;item.FallVelocity=item.VelocityX=0;item.SupportId=g.Pet.SupportId;
            // Recording the platform's Bounds lets UpdateGravity notice later if that window
            // moves.
            if(item.SupportId!=0){var p=Platforms.FirstOrDefault(p=>p.Id==item.SupportId);if(p.Id!=0)item.LastSupport=p.Bounds;}
            g.Say(Dialogue.Pick(random,Dialogue.BlanketTuck),5,false);g.Sound("purr");HeartsUntil=g.Time+3;Changed?.Invoke();return;
        }
        if(item.Kind==ItemKind.Coffee && item.Filled && Math.Abs(item.X-g.PetPosition.X)<115 && Math.Abs(item.Floor(g.Ground)-(g.PetPosition.Y+32))<90)g.Pet.SmellCoffee(g,item);
        Changed?.Invoke();
    }

    // Removes every puddle within reach of the sponge's path between two contact points.
    private bool AbsorbPuddles(PetItem mop,Game g,Point from,Point to)
    {
        // A puddle counts if its floor point is within 69 px of the swept segment, measured by
        // DistToSegment, which weighs vertical distance double.
        var puddles=Items.Where(i=>i.Kind==ItemKind.Puddle && DistToSegment(new Point(i.X,i.Floor(g.Ground)),from,to)<=69).ToArray();
        if(puddles.Length==0)return false;
        foreach(var puddle in puddles){Items.Remove(puddle);Diary.MessesCleaned++;g.Pet.Memory.CleanUp();}
        // Absorbing makes the sponge dirty (Variant 1), which changes its click reply and lets it
        // be thrown into a bin.
        mop.Variant=1;mop.MopWetUntil=0;HeartsUntil=g.Time+2.5;
        g.Say("The sponge absorbed the puddle. It can keep cleaning wet messes, or you can put it away.",
            6,false);
        g.Sound("clean");Changed?.Invoke();return true;
    }

    /// <summary>
    /// Finds the dock whose Id equals the cleaner's DockId, or null.
    /// </summary>
    public PetItem? DockFor(PetItem cleaner)=>Items.FirstOrDefault(i=>i.Kind==ItemKind.RoombaDock && i.Id==cleaner.DockId);
    /// <summary>
    /// Places the cleaner exactly on its dock, upright and unmirrored, and copies the dock's
    /// support so both move with the same window.
    /// </summary>
    private static void AlignCleanerToDock(PetItem cleaner,PetItem dock)
    {
        cleaner.X=dock.X;cleaner.Y=dock.Y;cleaner.Rotation=0;cleaner.CleanerMirrored=false;cleaner.Falling=false;
        cleaner.FallVelocity=cleaner.VelocityX=0;cleaner.SupportId=dock.SupportId;cleaner.LastSupport=dock.LastSupport;
    }
    /// <summary>
    /// Maps a roll in 0..1 to a delay of 60 to 600 seconds; a roll of 0.5 gives 330.
    /// </summary>
    internal static double NextCleanerDirectionDelay(double roll)=>60+Math.Clamp(roll,0,1)*540;
    /// <summary>
    /// Half of all rolls succeed; rolls outside 0..1 are clamped first.
    /// </summary>
    internal static bool CleanerWillClimb(double roll)=>Math.Clamp(roll,0,1)<.5;
    /// <summary>
    /// Flips the cleaner's power and clears its target. Turning on starts a patrol from the nearest
    /// route point. Turning off sends it home. Without a dock the click does nothing.
    /// </summary>
    private void ToggleCleaner(PetItem cleaner,Game g)
    {
        if(cleaner.Kind!=ItemKind.Roomba||DockFor(cleaner)==null)return;
        cleaner.Powered=!cleaner.Powered;cleaner.CleanerTargetId=null;
        if(cleaner.Powered)
        {
            cleaner.CleanerMode=CleanerMode.Patrolling;
            if(cleaner.DirectionChangeIn<=0)cleaner.DirectionChangeIn=NextCleanerDirectionDelay(random.NextDouble());
            InitializePatrolDistance(cleaner,g);
            g.Say(Dialogue.Pick(random,Dialogue.CleanerOn),5,false);
        }
        else{cleaner.CleanerMode=CleanerMode.Returning;g.Say(Dialogue.Pick(random,Dialogue.CleanerOff),5,false);}
        Changed?.Invoke();
    }
    /// <summary>
    /// Advances each undragged cleaner through its modes. Docked waits for a mess while powered.
    /// SelfCleaning runs down CleanRemaining on the dock. Returning drives home, first back down
    /// any climbed window. Patrolling and SeekingMess pick or keep a mess target, drive or climb to
    /// it and clean it, and otherwise lap the route.
    /// </summary>
    private void UpdateCleaners(double dt,Game g)
    {
        foreach(var cleaner in Items.Where(i=>i.Kind==ItemKind.Roomba && !i.Dragging).ToArray())
        {
            var dock=DockFor(cleaner);
            if(dock==null)continue;
            // With several monitors the cleaner stays on each monitor's floor; with only
            // one it laps that monitor's inset edges.
            bool multiple=CleanerAreas(g).Length>1;
            if(multiple)
            {
                // The motor mount rests 15 px below the mechanical centre. Keep that same
                // relationship on every source and destination surface.
                var cleanerArea=g.PetAreaAt(CleanerCenter(cleaner,g));
                // On several monitors the cleaner always rides a floor, so its Y and rotation are
                // reset to the floor of the monitor it is on.
                cleaner.Y=cleanerArea.Bottom;cleaner.Rotation=0;
                var dockArea=g.PetAreaAt(new Point(dock.X,dock.Floor(g.Ground)-15));
                dock.Y=dockArea.Bottom;
                // Window climbing is not used with several monitors, so any climb in progress is
                // abandoned.
                if(cleaner.CleanerClimbStage!=0)
                {cleaner.CleanerClimbStage=0;cleaner.CleanerClimbPlatformId=0;cleaner.CleanerTargetId=null;
                 cleaner.CleanerMode=cleaner.Powered?CleanerMode.Patrolling:CleanerMode.Docked;}
            }
            // The dock's Variant mirrors the cleaner: 3 while self-cleaning, 2 while patrolling, 1
            // when powered in any other mode, and 0 when off.
            dock.Variant=cleaner.CleanerMode==CleanerMode.SelfCleaning?3:
                cleaner.CleanerMode==CleanerMode.Patrolling?2:cleaner.Powered?1:0;
            // If the user revised its permitted area while it was already charging or
            // patrolling outside it, first release it from the hardware dock. A powered
            // cleaner then resumes using the nearest remaining allowed monitor.
            if(!g.IsPetPointAllowed(CleanerCenter(cleaner,g)) || !g.IsPetPointAllowed(new Point(dock.X,dock.Floor(g.Ground))))
            {
                // ApplyCleanerMonitorAccess repositions every cleaner, so this one skips the rest
                // of its frame.
                ApplyCleanerMonitorAccess(g);
                continue;
            }
            // A powered cleaner resting on its dock leaves as soon as any reachable mess exists.
            if(cleaner.CleanerMode==CleanerMode.Docked){AlignCleanerToDock(cleaner,dock);if(cleaner.Powered && NearestCleanerMess(cleaner,dock,g)!=null){cleaner.CleanerMode=CleanerMode.Patrolling;InitializePatrolDistance(cleaner,g);}}
            else if(cleaner.CleanerMode==CleanerMode.SelfCleaning)
            {AlignCleanerToDock(cleaner,dock);cleaner.CleanRemaining-=dt;if(cleaner.CleanRemaining<=0){cleaner.CleanRemaining=0;cleaner.CleanerMode=CleanerMode.Docked;Changed?.Invoke();}}
            else if(cleaner.CleanerMode==CleanerMode.Returning)
            {
                if(UpdateCleanerClimbReturn(cleaner,g,dt))continue;
                var dockTop=new Point(dock.X,dock.Floor(g.Ground)-15);
                // The dock point is the cleaner's centre height, 15 px above the dock floor. The
                // cleaner drives there at 74 px/s and crosses monitors first when needed.
                if(MoveCleanerBetweenMonitors(cleaner,dockTop,74,dt,g))continue;
                MoveCleanerToward(cleaner,dockTop,74,dt);
                if((CleanerCenter(cleaner,g)-dockTop).Length<3)
                {
                    AlignCleanerToDock(cleaner,dock);
                    // Arriving within 3 px docks the cleaner, starting self-cleaning if time is
                    // left over from a mess.
                    if(cleaner.CleanRemaining>0){cleaner.CleanerMode=CleanerMode.SelfCleaning;g.Say(Dialogue.Pick(random,Dialogue.CleanerDocking),5,false);}
                    else cleaner.CleanerMode=CleanerMode.Docked;
                    Changed?.Invoke();
                }
            }
            else
            {
                // The current target stays valid only while it is a mess in the allowed area. With
                // several monitors it must also lie within 5 px of its monitor's floor.
                var target=Items.FirstOrDefault(i=>i.Id==cleaner.CleanerTargetId && (i.Kind==ItemKind.Poop || i.Kind==ItemKind.Puddle)
                    && g.IsPetPointAllowed(ItemSurfacePoint(i,g))
                    && (!multiple || Math.Abs(i.Floor(g.Ground)-g.PetAreaAt(ItemSurfacePoint(i,g)).Bottom)<5));
                // When the target has vanished or become unreachable, the cleaner drops it and any
                // climb.
                if(cleaner.CleanerTargetId!=null&&target==null){cleaner.CleanerTargetId=null;cleaner.CleanerClimbPlatformId=0;cleaner.CleanerClimbStage=0;cleaner.CleanerMode=cleaner.Powered?CleanerMode.Patrolling:CleanerMode.Docked;}
                if(target==null)
                {
                    target=NearestCleanerMess(cleaner,dock,g);
                    if(target!=null)
                    {
                        var platform=PlatformForMess(target);
                        // A window is climbed only if its bottom edge is within 12 px of the
                        // ground beneath its middle, the retry time has passed, and a 50% roll
                        // succeeds. Otherwise, unless an earlier retry time is still pending, a
                        // retry time 35 to 90 active seconds ahead is set; the cleaner keeps its
                        // current mode.
                        if(platform!=null && (platform.Value.Bounds.Bottom<g.GroundAt(new Point(platform.Value.Bounds.Left+platform.Value.Bounds.Width/2,platform.Value.Bounds.Bottom))-12 || g.Pet.Memory.ActiveSeconds<cleaner.CleanerRetryAt || !CleanerWillClimb(random.NextDouble())))
                        {if(g.Pet.Memory.ActiveSeconds>=cleaner.CleanerRetryAt)cleaner.CleanerRetryAt=g.Pet.Memory.ActiveSeconds+35+random.NextDouble()*55;target=null;}
                        else if(platform!=null)
                        {
                            cleaner.CleanerClimbPlatformId=platform.Value.Id;
                            // The climb happens at whichever side edge of the window is nearer, 20
                            // px outside it.
                            cleaner.CleanerClimbX=Math.Abs(cleaner.X-platform.Value.Bounds.Left)<=Math.Abs(cleaner.X-platform.Value.Bounds.Right)
                                ? platform.Value.Bounds.Left-20 : platform.Value.Bounds.Right+20;
                            cleaner.CleanerClimbStage=1;
                        }
                        if(target!=null)
                        {cleaner.CleanerTargetId=target.Id;cleaner.CleanerMode=CleanerMode.SeekingMess;}
                    }
                    else cleaner.CleanerMode=CleanerMode.Patrolling;
                }
                if(cleaner.CleanerMode==CleanerMode.SeekingMess && target!=null)
                {
                    var platform=PlatformForMess(target);var directStandPoint=new Point(target.X,target.Floor(g.Ground)-15);
                    // While climbing, the monitor check uses the climb column at ground level
                    // instead of the mess itself.
                    var standPoint=platform!=null && cleaner.CleanerClimbStage>0
                        ? new Point(cleaner.CleanerClimbX,g.GroundAt(directStandPoint)-15)
                        : directStandPoint;
                    if(MoveCleanerBetweenMonitors(cleaner,standPoint,62,dt,g))continue;
                    if(platform!=null && cleaner.CleanerClimbStage>0)
                    {
                        // Stage 1 drives to the wall, stage 2 climbs it, stage 3 crosses to the mess.
                        var wallDestination=new Point(cleaner.CleanerClimbX,g.GroundAt(new Point(cleaner.CleanerClimbX,platform.Value.Bounds.Bottom))-15);
                        var dest=cleaner.CleanerClimbStage switch{1=>wallDestination,2=>new Point(cleaner.CleanerClimbX,platform.Value.Bounds.Top-15),_=>directStandPoint};
                        // The wall is climbed at 48 px/s with the sprite rotated 90° toward the
                        // wall; ground and top travel uses 62 px/s.
                        MoveCleanerToward(cleaner,dest,cleaner.CleanerClimbStage==2?48:62,dt,
                            cleaner.CleanerClimbStage==2?CleanerWallRotation(cleaner.CleanerClimbX,platform.Value.Bounds):0);
                        // The stage advances once the cleaner is within 3 px of the stage's goal,
                        // and it stops at 3.
                        if((CleanerCenter(cleaner,g)-dest).Length<3 && cleaner.CleanerClimbStage<3)cleaner.CleanerClimbStage++;
                    }
                    else MoveCleanerToward(cleaner,directStandPoint,62,dt);
                    // Reaching within 25 px of the mess cleans it. This removes the mess, counts
                    // it, and schedules 9 seconds of self-cleaning. A cleaner up on a window sets
                    // stage 4 so it climbs back down before heading home.
                    if((CleanerCenter(cleaner,g)-directStandPoint).Length<25)
                    {
                        Items.Remove(target);Diary.MessesCleaned++;g.Pet.Memory.CleanUp();HeartsUntil=g.Time+2.5;
                        cleaner.CleanerTargetId=null;cleaner.CleanRemaining=9;
                        if(cleaner.CleanerClimbStage>0)cleaner.CleanerClimbStage=4;
                        cleaner.CleanerMode=CleanerMode.Returning;
                        g.Say(Dialogue.Pick(random,Dialogue.CleanerFoundMess),5,false);g.Sound("clean");Changed?.Invoke();
                    }
                }
                else UpdateCleanerPatrol(cleaner,dt,g);
            }
        }
    }
    /// <summary>
    /// Returns the nearest mess by squared distance from the cleaner's centre. It skips messes that
    /// are being dragged, are falling, or lie outside the allowed area. With several monitors it
    /// also skips messes not on their monitor's floor.
    /// </summary>
    private PetItem? NearestCleanerMess(PetItem cleaner,PetItem dock,Game g)
    {
        var center=CleanerCenter(cleaner,g);
        return Items.Where(i=>(i.Kind==ItemKind.Poop || i.Kind==ItemKind.Puddle) && !i.Dragging && !i.Falling
                && g.IsPetPointAllowed(ItemSurfacePoint(i,g)))
            .Where(i=>CleanerAreas(g).Length<=1
                || Math.Abs(i.Floor(g.Ground)-g.PetAreaAt(ItemSurfacePoint(i,g)).Bottom)<5)
            .OrderBy(i=>(ItemSurfacePoint(i,g)-center).LengthSquared).FirstOrDefault();
    }
    private static Point ItemSurfacePoint(PetItem item,Game g)=>new(item.X,item.Floor(g.Ground));
    /// <summary>
    /// Returns the window whose top the mess sits on: within 5 px of the top and at least 4 px
    /// inside its sides, with the highest window winning. It returns null when the mess has no Y or
    /// no window matches.
    /// </summary>
    private WindowPlatform? PlatformForMess(PetItem mess)
    {
        if(mess.Y==null)return null;
        var platform=Platforms.Where(p=>mess.X>=p.Bounds.Left+4 && mess.X<=p.Bounds.Right-4
            && Math.Abs(mess.Y.Value-p.Bounds.Top)<5).OrderBy(p=>p.Bounds.Top).FirstOrDefault();
        return platform.Id==0?null:platform;
    }
    /// <summary>
    /// Drives the descent after cleaning on a window. Stage 4 goes to the window's top at the climb
    /// column, and stage 5 goes down the wall to the ground before clearing the climb. A missing
    /// window ends the climb at once. A true result tells the caller the cleaner moved this frame.
    /// </summary>
    private bool UpdateCleanerClimbReturn(PetItem cleaner,Game g,double dt)
    {
        if(cleaner.CleanerClimbStage<4)return false;
        var platform=Platforms.FirstOrDefault(x=>x.Id==cleaner.CleanerClimbPlatformId);
        if(platform.Id==0){cleaner.CleanerClimbStage=0;return false;}
        double floor=g.GroundAt(new Point(cleaner.CleanerClimbX,platform.Bounds.Bottom));
        var destination=cleaner.CleanerClimbStage==4
            ? new Point(cleaner.CleanerClimbX,platform.Bounds.Top-15)
            : new Point(cleaner.CleanerClimbX,floor-15);
        double rotation=cleaner.CleanerClimbStage==5
            ? CleanerWallRotation(cleaner.CleanerClimbX,platform.Bounds):0;
        MoveCleanerToward(cleaner,destination,cleaner.CleanerClimbStage==5?48:62,dt,rotation);
        if((CleanerCenter(cleaner,g)-destination).Length<3)
        {
            if(cleaner.CleanerClimbStage==4)cleaner.CleanerClimbStage=5;
            else {cleaner.CleanerClimbStage=0;cleaner.CleanerClimbPlatformId=0;}
        }
        return true;
    }
    /// <summary>
    /// The cleaner's centre sits 15 px above its floor contact, and every destination in the
    /// cleaner code uses this same point.
    /// </summary>
    private static Point CleanerCenter(PetItem cleaner,Game g)=>new(cleaner.X,cleaner.Floor(g.Ground)-15);
    /// <summary>
    /// Handles travel to a different monitor. The cleaner drives to a point 16 px inside the
    /// current monitor's wall on the destination side. Within 1 px of it, it jumps to the matching
    /// point 16 px inside the destination. It returns true whenever the monitors differ, so callers
    /// skip their own move that frame.
    /// </summary>
    private static bool MoveCleanerBetweenMonitors(PetItem cleaner,Point destination,double speed,double dt,Game g)
    {
        var current=g.PetAreaAt(CleanerCenter(cleaner,g));
        var target=g.PetAreaAt(destination);
        if(current==target)return false;
        bool goingRight=target.Left+target.Width/2>=current.Left+current.Width/2;
        var wall=new Point(goingRight?current.Right-16:current.Left+16,current.Bottom-15);
        var entry=new Point(goingRight?target.Left+16:target.Right-16,target.Bottom-15);
        MoveCleanerToward(cleaner,wall,speed,dt);
        if((CleanerCenter(cleaner,g)-wall).Length<1)
        {
            // The patrol direction is set to point into the new monitor's interior: 1 means
            // rightwards when entering on its left side.
            cleaner.PatrolDirection=entry.X<target.Left+target.Width/2?1:-1;
            cleaner.X=entry.X;cleaner.Y=entry.Y+15;cleaner.SupportId=0;cleaner.Falling=false;
            InitializePatrolDistance(cleaner,g);
        }
        return true;
    }
    /// <summary>
    /// The sprite turns -90° on a wall left of the surface and +90° on a wall to its right.
    /// </summary>
    private static double CleanerWallRotation(double x,System.Windows.Rect surface)
        =>x<surface.Left?-90:90;
    /// <summary>
    /// Sets rotation to the surface angle and mirrors the sprite when travel runs against that
    /// surface's forward axis. Example: at 0° the axis is (1,0), so travelling left gives a
    /// negative dot product and the sprite mirrors.
    /// </summary>
    private static void OrientCleaner(PetItem cleaner,Vector travel,double surfaceRotation)
    {
        cleaner.Rotation=surfaceRotation;
        // At rest the previous travel direction remains authoritative.
        if(travel.Length<.001)return;
        // Mirror when travelling against the surface's forward axis.
        double radians=surfaceRotation*Math.PI/180;
        var axis=new Vector(Math.Cos(radians),Math.Sin(radians));
        cleaner.CleanerMirrored=Vector.Multiply(travel,axis)<0;
    }
    /// <summary>
    /// Moves the cleaner's centre toward the destination by speed*dt, landing exactly on it when
    /// the remaining distance is within one step. Y stores the floor contact, 15 px below the
    /// centre; a null Y is treated as already level with the destination.
    /// </summary>
    private static void MoveCleanerToward(PetItem cleaner,Point destination,double speed,double dt,double surfaceRotation=0)
    {
        var current=new Point(cleaner.X,(cleaner.Y ?? destination.Y+15)-15);var travel=destination-current;
        OrientCleaner(cleaner,travel,surfaceRotation);
        if(travel.Length<=speed*dt)current=destination;
        else {travel.Normalize();current+=travel*speed*dt;}
        cleaner.X=current.X;cleaner.Y=current.Y+15;cleaner.Falling=false;
    }
    /// <summary>
    /// Uses the pet areas when any exist, otherwise the work areas. Duplicates are removed and the
    /// rest sorted by left, then top, so each monitor keeps a stable index for roaming.
    /// </summary>
    private static System.Windows.Rect[] CleanerAreas(Game g)
        =>(g.PetWorkAreas.Count>0 ? g.PetWorkAreas : g.WorkAreas)
            .Distinct().OrderBy(a=>a.Left).ThenBy(a=>a.Top).ToArray();
    private static System.Windows.Rect CleanerRoute(Game g,PetItem cleaner)
    {
        // The clockwise route follows the Roomba's current monitor. Its motor
        // centre rests 15 px below the mechanical centre, so keep that reference
        // point 15.5 px inside the visible surface while it circles the screen.
        const double inset=15.5;
        var monitor=g.PetAreaAt(CleanerCenter(cleaner,g));
        // Each side keeps at least 40 px, so a tiny area still yields a usable route.
        return new(monitor.Left+inset,monitor.Top+inset,
            Math.Max(40,monitor.Width-inset*2),Math.Max(40,monitor.Height-inset*2));
    }
    internal static System.Windows.Rect CleanerRouteForTest(Game g,PetItem cleaner)=>CleanerRoute(g,cleaner);
    // A clockwise lap of the rectangular exercise surface.
    private static double RouteLength(System.Windows.Rect r)=>2*(r.Width+r.Height);
    /// <summary>
    /// Turns a distance along the lap into a point. Y grows downward, so the lap goes along the top
    /// left to right, down the right side, along the bottom right to left, then up the left side.
    /// Distances wrap both ways: on a 100 by 50 rect the lap is 300, -10 becomes 290, and that
    /// lands on the left side 40 px above the bottom.
    /// </summary>
    private static Point RoutePoint(System.Windows.Rect r,double distance)
    {
        double length=RouteLength(r);
        distance=((distance%length)+length)%length;
        if(distance<=r.Width)return new(r.Left+distance,r.Top);
        distance-=r.Width;if(distance<=r.Height)return new(r.Right,r.Top+distance);
        distance-=r.Height;if(distance<=r.Width)return new(r.Right-distance,r.Bottom);
        distance-=r.Width;return new(r.Left,r.Bottom-distance);
    }
    internal static double CleanerSurfaceRotation(System.Windows.Rect r,double distance)
    {
        // The sprite is authored head-up, floor-facing at 180°.
        // Clockwise from the top edge: right wall, floor, left wall, then roof.
        double length=RouteLength(r);distance=((distance%length)+length)%length;
        if(distance<=r.Width)return 180;distance-=r.Width;
        if(distance<=r.Height)return -90;distance-=r.Height;
        if(distance<=r.Width)return 0;return 90;
    }
    /// <summary>
    /// Returns the unit vector from the cleaner toward its surface: (0,1) at 0°, pointing down to
    /// the floor, and (0,-1) at 180° on the top edge.
    /// </summary>
    internal static Vector CleanerUnderside(PetItem cleaner)
    {
        double radians=cleaner.Rotation*Math.PI/180;
        return new(-Math.Sin(radians),Math.Cos(radians));
    }
    /// <summary>
    /// Projects the point onto each of the four edges and returns the lap distance of the edge it
    /// is perpendicularly closest to. A point just inside the right edge, 30 px below the top, maps
    /// to Width+30.
    /// </summary>
    private static double NearestRouteDistance(System.Windows.Rect r,Point p)
    {
        var candidates=new[]{
            (Distance:Math.Abs(p.Y-r.Top),Along:Math.Clamp(p.X-r.Left,0,r.Width)),
            (Distance:Math.Abs(p.X-r.Right),Along:r.Width+Math.Clamp(p.Y-r.Top,0,r.Height)),
            (Distance:Math.Abs(p.Y-r.Bottom),Along:r.Width+r.Height+Math.Clamp(r.Right-p.X,0,r.Width)),
            (Distance:Math.Abs(p.X-r.Left),Along:r.Width*2+r.Height+Math.Clamp(r.Bottom-p.Y,0,r.Height))};
        return candidates.OrderBy(v=>v.Distance).First().Along;
    }
    /// <summary>
    /// Starts the lap at the route point nearest the cleaner and grants a full perimeter of travel
    /// before it returns home.
    /// </summary>
    private static void InitializePatrolDistance(PetItem cleaner,Game g)
    {
        var route=CleanerRoute(g,cleaner);cleaner.PatrolDistance=NearestRouteDistance(route,CleanerCenter(cleaner,g));
        cleaner.PatrolLapRemaining=RouteLength(route);
    }
    private void UpdateCleanerPatrol(PetItem cleaner,double dt,Game g)
    {
        // The direction timer runs down while it patrols; once it has run out the patrol turns
        // round, a new delay is rolled and a full lap starts from here, so every lap still runs
        // the whole perimeter.
        cleaner.DirectionChangeIn-=dt;
        if(cleaner.DirectionChangeIn<=0){cleaner.PatrolDirection=-cleaner.PatrolDirection;cleaner.DirectionChangeIn=NextCleanerDirectionDelay(random.NextDouble());InitializePatrolDistance(cleaner,g);}
        var areas=CleanerAreas(g);
        if(areas.Length>1)
        {
            // The rectangular route is meaningful within one exercise surface.
            // With several monitors, the cleaner visits each monitor in turn.
            var current=g.PetAreaAt(CleanerCenter(cleaner,g));
            // Array.IndexOf matches by Rect equality against the sorted area list.
            int currentIndex=Array.IndexOf(areas,current);
            // An unset or stale roam index restarts from the monitor the cleaner is on.
            if(cleaner.CleanerRoamDestination<0 || cleaner.CleanerRoamDestination>=areas.Length)
                cleaner.CleanerRoamDestination=currentIndex;
            var area=areas[cleaner.CleanerRoamDestination];
            if(cleaner.PatrolDirection==0)cleaner.PatrolDirection=1;
            // On the monitor it is visiting, the cleaner heads 20 px short of the edge in its
            // patrol direction; for any other monitor it heads for that monitor's middle.
            var destination=new Point(area==current
                ? (cleaner.PatrolDirection>0?area.Right-20:area.Left+20)
                : area.Left+area.Width/2,area.Bottom-15);
            if(MoveCleanerBetweenMonitors(cleaner,destination,42,dt,g))return;
            MoveCleanerToward(cleaner,destination,42,dt);
            // Reaching the point within 1 px moves on to the next monitor in sorted order,
            // wrapping back to the first.
            if((CleanerCenter(cleaner,g)-destination).Length<1)
                cleaner.CleanerRoamDestination=(cleaner.CleanerRoamDestination+1)%areas.Length;
            return;
        }
        // Returning from roaming to a single monitor reseats the lap at the nearest route point so
        // the cleaner does not jump.
        if(cleaner.CleanerRoamDestination>=0)InitializePatrolDistance(cleaner,g);
        cleaner.CleanerRoamDestination=-1;
        var route=CleanerRoute(g,cleaner);if(cleaner.PatrolDirection==0)cleaner.PatrolDirection=1;
        // The lap runs at 42 px/s. The remaining lap budget shrinks by the step length in either
        // direction, so a full perimeter of travel always ends the patrol.
        const double speed=42;double old=cleaner.PatrolDistance,step=speed*dt;
        var oldPoint=RoutePoint(route,old);cleaner.PatrolDistance=old+cleaner.PatrolDirection*step;
        cleaner.PatrolLapRemaining-=step;
        var point=RoutePoint(route,cleaner.PatrolDistance);var travel=point-oldPoint;
        OrientCleaner(cleaner,travel,CleanerSurfaceRotation(route,cleaner.PatrolDistance));
        cleaner.X=point.X;cleaner.Y=point.Y+15;cleaner.Falling=false;
        if(cleaner.PatrolLapRemaining<=0)
        {
            // With the lap used up the cleaner heads home.
            cleaner.PatrolLapRemaining=0;cleaner.CleanerMode=CleanerMode.Returning;
            Changed?.Invoke();
        }
    }

    /// <summary>
    /// Advances the room by dt seconds. The order matters: the thrown plush and keepsakes are
    /// settled first, then tucked blankets are pinned, gravity runs and the cozy score is taken.
    /// After that come the cleaners, grace marking, needs, bond, feeders and finally the mess
    /// countdowns that can start a potty break.
    /// </summary>
    public void Update(double dt,Game g)
    {
        var teddy=thrownTeddy;
        if(teddy!=null)
        {
            // Dragging or deleting the thrown plush cancels its pending click.
            if(!Items.Contains(teddy) || teddy.Dragging)thrownTeddy=null;
            else if(!teddy.Falling)
            {
                // Once a thrown teddy has landed, treat it as clicked.
                thrownTeddy=null;Use(teddy,g);
            }
        }
        if(!KeepsakesEnabled && Items.RemoveAll(i=>i.Kind==ItemKind.Keepsake)>0)Changed?.Invoke();
        else if(KeepsakesEnabled) foreach(var opened in Items.Where(i=>i.Kind==ItemKind.Keepsake && i.OpenUntil>0 && g.Time>=i.OpenUntil).ToArray())
            CollectKeepsake(opened,g);
        // A finished tuck retains the parked blanket. If the sleep nest is moved away
        // while she is awake, release it back to normal gravity rather than leaving it
        // pinned where the nest used to be.
        foreach(var blanket in Items.Where(i=>i.Kind==ItemKind.Blanket && i.Variant==1).ToArray())
            if(g.Pet.Asleep || g.Pet.KeepingTuckedBlanket(blanket))
            {
                // The tucked blanket follows the pet's floor line and support while the pet sleeps
                // or keeps it.
                blanket.X=g.PetPosition.X;blanket.Y=g.PetPosition.Y+32;blanket.Falling=false;
                blanket.FallVelocity=blanket.VelocityX=0;
                blanket.SupportId=g.Pet.SupportId;
            }
            else {blanket.Variant=0;blanket.TuckStartedAt=-1;blanket.Falling=true;blanket.SupportId=0;
                blanket.Cloth=null;}
        UpdateGravity(dt,g);
        bool exercising=g.Pet.ActiveExercise;var cozy=Cozy(g);
        bool graceful=g.Pet.Memory.GraceActive;
        UpdateCleaners(dt,g);
        // Record grace before the pet processes sleep/hunger/mess timers. Otherwise a
        // boundary tick can be charged to the first active day.
        if(graceful)Diary.MarkGrace(CareDiary.Today);
        g.Pet.Memory.TickNeeds(dt,g.Pet.Asleep,g.Pet.SleepingInBed,
            exercising,g.Pet.Hyper,cozy.Score,
            g.Climbing || g.Pet.Pose==PetPose.Climb,graceful,g.Pet.Running);
        UpdateBond(dt,g);
        UpdateFeeders(g);
        // A countdown only runs while positive and outside grace. When it crosses zero, BeginPotty
        // is tried, and Changed is raised if it starts. The countdown then stays at or below zero
        // until Complete schedules a new one.
        if(!graceful && Diary.MealMessCountdown>0 && (Diary.MealMessCountdown-=dt)<=0 && g.Pet.BeginPotty(g))Changed?.Invoke();
        if(!graceful && Diary.DrinkMessCountdown>0 && (Diary.DrinkMessCountdown-=dt)<=0 && g.Pet.BeginPotty(g,true))Changed?.Invoke();
    }

    private void UpdateFeeders(Game g)
    {
        // Automatic feeders always stay full and idle.
        foreach(var feeder in Items.Where(i=>i.Kind==ItemKind.AutoFeeder))
            if(!feeder.Filled || feeder.Servings!=0 || feeder.NextDispenseAt!=0 || feeder.DispenseUntil!=0)
            {feeder.Filled=true;feeder.Servings=0;feeder.NextDispenseAt=feeder.DispenseUntil=0;Changed?.Invoke();}
    }

    /// <summary>
    /// Adds dt to active time and to the passive bond clock, which wraps every 900 seconds. It then
    /// schedules keepsakes: the first arrives 180 to 360 active seconds after it is set, and none
    /// drops while the pet is asleep, burrowing or held, or while one is already in the room.
    /// </summary>
    private void UpdateBond(double dt,Game g)
    {
        var m=g.Pet.Memory;m.Keepsakes??=new();m.ActiveSeconds+=dt;m.PassiveBondSeconds+=dt;
        if(m.PassiveBondSeconds>=900)m.PassiveBondSeconds-=900;
        if(!KeepsakesEnabled)return;
        if(m.NextKeepsakeAt<=0)m.NextKeepsakeAt=m.ActiveSeconds+180+random.Next(181);
        if(m.ActiveSeconds<m.NextKeepsakeAt || g.Pet.Asleep || g.Pet.Burrowing || g.Pet.Held)return;
        if(Items.Any(i=>i.Kind==ItemKind.Keepsake))return; DropKeepsake(g);
    }

    /// <summary>
    /// Schedules the next keepsake 20 to 45 minutes of active time ahead, then drops a random one
    /// the pet has not collected. It lands 48 px ahead of the pet within the screen, at least 80 px
    /// from the top, and falls.
    /// </summary>
    private void DropKeepsake(Game g)
    {
        var m=g.Pet.Memory;
        var remaining=CompanionKeepsakes.For(g.Pet.Kind).Where(x=>!m.Keepsakes.Contains(x)).ToArray();
        m.NextKeepsakeAt=m.ActiveSeconds+20*60+random.Next(25*60+1);
        if(remaining.Length==0)return;
        var s=remaining[random.Next(remaining.Length)];
        var variant=CompanionKeepsakes.VisualIndex(g.Pet.Kind,s);
        double x=Math.Clamp(g.PetPosition.X+(g.FacingRight?48:-48),30,g.Width-30);
        Items.Add(new(){Kind=ItemKind.Keepsake,Label=s,Variant=variant,X=x,Y=Math.Max(80,g.PetPosition.Y+8),Falling=true});
        string foundLine=g.Pet.Kind==CompanionKind.Hedgehog
            ? string.Format(Dialogue.Pick(random,Dialogue.KeepsakeFound),s)
            : CompanionKeepsakes.FoundLine(g.Pet.Kind,s);
        HeartsUntil=g.Time+4;g.Say(foundLine+" Click the tagged parcel to save it in our Friendship Journal.",8,false);g.Sound("chirp");Changed?.Invoke();
    }

    /// <summary>
    /// Saves the keepsake's name once, records a moment and adds 3 bond points. A milestone moment
    /// follows if that raises the level.
    /// </summary>
    private void CollectKeepsake(PetItem item,Game g)
    {
        if(!Items.Contains(item))return;
        string name=item.Label ?? "tiny treasure";Items.Remove(item);
        if(!g.Pet.Memory.Keepsakes.Contains(name))g.Pet.Memory.Keepsakes.Add(name);
        g.Pet.Memory.AddMoment("Keepsake",$"Hazel brought you a {name}","You opened her tagged parcel and chose to keep this tiny treasure in your shared collection.","◆");
        int oldLevel=g.Pet.Memory.Level;
        g.Pet.Memory.BondPoints=Math.Max(0,g.Pet.Memory.BondPoints+3);
        if(g.Pet.Memory.Level>oldLevel)
            g.Pet.Memory.AddMoment("Milestone","Your friendship became "+g.Pet.Memory.BondTitle.ToLowerInvariant(),
                "A collection of ordinary little moments grew into a new chapter of your friendship.","❀");
        g.Sound("jingle");Changed?.Invoke();
    }

    /// <summary>
    /// Adds points without letting the total fall below zero. A level-up gets a milestone moment,
    /// speech and hearts. Otherwise the optional message is spoken.
    /// </summary>
    public void AddBond(int points,Game g,string? ordinaryMessage=null)
    {
        int old=g.Pet.Memory.Level;

        g.Pet.Memory.BondPoints=Math.Max(0,g.Pet.Memory.BondPoints+points);

        if(g.Pet.Memory.Level>old)
        {
            g.Pet.Memory.AddMoment("Milestone","Your friendship became "+g.Pet.Memory.BondTitle.ToLowerInvariant(),
                "A collection of ordinary little moments grew into a new chapter of your friendship.","❀");
            g.Say(string.Format(Dialogue.Pick(random,Dialogue.BondGrowth),g.Pet.Memory.BondTitle),7,false);
            HeartsUntil=g.Time+5;g.Sound("jingle");
        }
        else if(ordinaryMessage!=null)
            g.Say(ordinaryMessage,5,false);

        Changed?.Invoke();
    }
    /// <summary>
    /// Kinds that count toward the cozy score's variety; messes, lids, docks and tools do not.
    /// </summary>
    internal static bool AddsCoziness(ItemKind kind)=>kind is ItemKind.Bed or ItemKind.Snack or ItemKind.Ball or ItemKind.Plant
        or ItemKind.Jingle or ItemKind.Strawberry or ItemKind.Apple or ItemKind.Water or ItemKind.Coffee
        or ItemKind.FoodBowl or ItemKind.Blanket or ItemKind.House or ItemKind.Cushion or ItemKind.Plush
        or ItemKind.AutoFeeder or ItemKind.Fountain;
    /// <summary>
    /// Returns the distance from p to segment ab, with every Y doubled first, so vertical gaps
    /// count twice. Against AbsorbPuddles' 69 px reach, a puddle is caught up to 69 px away
    /// sideways but only 34.5 px away vertically. A segment shorter than 0.1 px is treated as a
    /// point.
    /// </summary>
    internal static double DistToSegment(Point p,Point a,Point b){a=new Point(a.X,a.Y*2);b=new Point(b.X,b.Y*2);p=new Point(p.X,p.Y*2);var v=b-a;if(v.LengthSquared<.01)return(p-a).Length;double t=Math.Clamp(Vector.Multiply(p-a,v)/v.LengthSquared,0,1);return(p-(a+v*t)).Length;}
    // Gravity applies to every dropped object. Dragged items keep their positions;
    // an item whose support moves starts falling.
    private void UpdateGravity(double dt,Game g)
    {
        bool moved=false;
        foreach(var item in Items.ToArray())
        {
            // Cleaners move themselves in UpdateCleaners, and worn items follow their wearer.
            if(item.Kind==ItemKind.Roomba || RoyalWear.Worn(item))continue;
            // A blanket with cloth is simulated by its cloth body rather than by the generic fall
            // below.
            if(item.Kind==ItemKind.Blanket && item.Cloth!=null)
            {
                if(item.SupportId!=0)
                {
                    var current=Platforms.FirstOrDefault(p=>p.Id==item.SupportId);
                    // A vanished, moved or resized support wakes the cloth.
                    if(current.Id==0 || Math.Abs(current.Bounds.Left-item.LastSupport.Left)>.5 || Math.Abs(current.Bounds.Top-item.LastSupport.Top)>.5 || Math.Abs(current.Bounds.Width-item.LastSupport.Width)>.5 || Math.Abs(current.Bounds.Height-item.LastSupport.Height)>.5)
                    {item.SupportId=0;item.Cloth.Wake();}
                }
                item.Cloth.Step(dt,item,g,Platforms);
                continue;
            }
            if(item.Kind==ItemKind.Mop && item.Dragging && item.MopBody!=null)
            {item.MopBody.Step(dt,item,g,Platforms);continue;}
            // Items held by the pointer or the pet keep the positions those handlers give them.
            if(item.Dragging || item.BeingDraggedByPet)continue;
            if(item.Kind==ItemKind.TrashLid)
            {
                var bin=BinFor(item);
                // A closed lid is pinned to its bin; an open one falls like any other item.
                if(bin!=null && bin.Filled){AttachLid(bin,item);continue;}
            }
            bool cloth=false;
            bool mopDry=false;
            if(mopDry)
            {
                if(item.Falling)
                {
                    item.MopPhase+=dt*(7+Math.Min(7,(Math.Abs(item.VelocityX)+Math.Abs(item.FallVelocity))/145));
                    item.MopMotionX=item.MopMotionX*.985+item.VelocityX*.015;
                    item.MopMotionY=item.MopMotionY*.985+item.FallVelocity*.015;
                }
                else
                {
                    double damping=Math.Pow(.72,dt*60);
                    item.MopMotionX*=damping;item.MopMotionY*=damping;
                    if(Math.Abs(item.MopMotionX)<.35)item.MopMotionX=0;
                    if(Math.Abs(item.MopMotionY)<.35)item.MopMotionY=0;
                    // Preserve the release swing briefly after the handle lands.
                    if(item.MopSettleUntil>g.Time)item.MopPhase+=dt*3.2;
                }
            }
            double bottom=item.Floor(g.Ground);
            // A ball whose centre falls outside the allowed area is clamped back into it and made
            // to fall again.
            if(item.Kind==ItemKind.Ball && !g.IsPetPointAllowed(new Point(item.X,bottom-BallBounds.Radius)))
            {
                // A ball can roll to, or be placed at, a floor beyond the selected work
                // area's edge. Rebound it into that workspace despite its wider radius.
                var clamped=BallBounds.Clamp(g,new Point(item.X,bottom));
                item.X=clamped.X;bottom=clamped.Y;item.Y=clamped.Y;item.SupportId=0;item.Falling=true;
            }
            if(item.SupportId!=0)
            {
                var current=Platforms.FirstOrDefault(p=>p.Id==item.SupportId);
                // The item stays on its platform while the platform's left and top are within 0.5
                // px of LastSupport and the item is at least 8 px inside its sides. Any other case
                // drops it with zero speed.
                if(current.Id!=0 && Math.Abs(current.Bounds.Left-item.LastSupport.Left)<=.5 && Math.Abs(current.Bounds.Top-item.LastSupport.Top)<=.5 && item.X>=current.Bounds.Left+8 && item.X<=current.Bounds.Right-8) {item.Y=current.Bounds.Top;continue;}
                item.SupportId=0;item.Falling=true;item.FallVelocity=0;
            }
            if(item.Kind==ItemKind.Ball){UpdateBall(item,dt,g,ref moved);continue;}
            if(cloth && item.Falling){item.VelocityX*=Math.Pow(.985,dt*60);item.VelocityX+=Math.Sin(item.ClothPhase*1.7)*24*dt;}
            var box=RoomArt.Bounds(item,g.Ground);
            double halfWidth=box.Width/2;
            double contactHeight=box.Height;
            var home=g.WorkAreaAt(new Point(item.X,bottom-contactHeight/2));
            // Hitting the area's side walls keeps 18% of the horizontal speed, reversed.
            double nextX=item.X+item.VelocityX*dt;
            // Stay within this item's own screen.
            if(nextX-halfWidth<home.Left){nextX=home.Left+halfWidth;item.VelocityX=Math.Abs(item.VelocityX)*.18;}
            else if(nextX+halfWidth>home.Right){nextX=home.Right-halfWidth;item.VelocityX=-Math.Abs(item.VelocityX)*.18;}
            // A platform blocks sideways movement when the item overlaps its height and would
            // cross its side this frame. The item stops flush against it.
            foreach(var p in Platforms)
            {
                var r=p.Bounds;
                bool beside=bottom>r.Top && bottom-contactHeight<r.Bottom;
                if(beside&&item.VelocityX>0&&item.X+halfWidth<=r.Left&&nextX+halfWidth>=r.Left){nextX=r.Left-halfWidth;item.VelocityX=0;}
                else if(beside&&item.VelocityX<0&&item.X-halfWidth>=r.Right&&nextX-halfWidth<=r.Right){nextX=r.Right+halfWidth;item.VelocityX=0;}
            }
            item.X=nextX;
            double floor=g.GroundAt(new Point(item.X,bottom));
            // An item at or below its floor, and not moving up, lands there. Moving from above or
            // while falling marks the frame as moved.
            if(bottom>=floor-.5 && item.FallVelocity>=0)
            {
                if(Math.Abs(bottom-floor)>.1 || item.Falling)moved=true;
                bool touchingFloor=Math.Abs(bottom-floor)>.1 || Math.Abs(item.FallVelocity)>1;
                if(cloth)SettleCloth(item,g,Math.Abs(item.FallVelocity));
                if(mopDry && touchingFloor)SettleMop(item,g,Math.Abs(item.FallVelocity));
                item.Y=floor;item.FallVelocity=0;
                // Ground friction scales with frame time: 0.7 per 1/60 s, so speed roughly halves
                // in two frames at 60 fps. The item keeps Falling true while it still slides, and
                // stops once below 12 px/s.
                item.VelocityX*=Math.Pow(cloth?.45:.7,dt*60);if(Math.Abs(item.VelocityX)<12)item.VelocityX=0;
                item.Falling=!mopDry && item.VelocityX!=0;
                continue;
            }
            // A resting item already level with a platform top settles on it.
            var platform=Platforms.Where(p=>!item.Falling && item.X>=p.Bounds.Left+8 && item.X<=p.Bounds.Right-8
                && Math.Abs(p.Bounds.Top-bottom)<=2.5)
                .OrderBy(p=>p.Bounds.Top).FirstOrDefault();
            if(platform.Id!=0)
            {
                if(cloth)SettleCloth(item,g,Math.Abs(item.FallVelocity));
                if(mopDry)SettleMop(item,g,Math.Abs(item.FallVelocity));
                item.Y=platform.Bounds.Top;item.SupportId=platform.Id;item.LastSupport=platform.Bounds;item.Falling=false;item.FallVelocity=0;moved=true;continue;
            }
            item.Falling=true;
            // Gravity is 1050 px/s², with fall speed capped at 950 px/s.
            item.FallVelocity=Math.Min(cloth ? 480: 950,item.FallVelocity+(cloth ? 460 : 1050)*dt);
            double next=Math.Min(floor,bottom+item.FallVelocity*dt);
            // The item's top cannot rise past its area's top, and upward speed is cancelled there.
            if(next-contactHeight<home.Top){next=home.Top+contactHeight;item.FallVelocity=Math.Max(0,item.FallVelocity);}
            // A platform of the item's own thickness can be skipped by a single
            // high-speed frame. Check the swept range before committing that move.
            var swept=Platforms.Where(p=>item.X>=p.Bounds.Left+8 && item.X<=p.Bounds.Right-8
                    && p.Bounds.Top>=bottom-1 && p.Bounds.Top<=next)
                .OrderBy(p=>p.Bounds.Top).FirstOrDefault();
            if(swept.Id!=0)
            {
                if(cloth)SettleCloth(item,g,Math.Abs(item.FallVelocity));
                if(mopDry)SettleMop(item,g,Math.Abs(item.FallVelocity));
                item.Y=swept.Bounds.Top;item.SupportId=swept.Id;item.LastSupport=swept.Bounds;item.Falling=false;item.FallVelocity=item.VelocityX=0;
                moved=true;continue;
            }
            item.Y=next;
            if(next>=floor-.1) {
                if(cloth)SettleCloth(item,g,Math.Abs(item.FallVelocity));
                if(mopDry)SettleMop(item,g,Math.Abs(item.FallVelocity));
                // Landing from a fall keeps 30% of the horizontal speed; the same 12 px/s cutoff
                // applies.
                item.Falling=false;item.FallVelocity=0;item.VelocityX*=cloth?.16:.3;
                if(Math.Abs(item.VelocityX)<12)item.VelocityX=0;moved=true;
            }
        }
        // All items that landed this frame share a single sound and a single Changed.
        if(moved){g.Sound("land");Changed?.Invoke();}
    }

    /// <summary>
    /// Creates the cloth body only once, at the blanket's position, and returns the existing one
    /// afterwards.
    /// </summary>
    public ClothBody EnsureCloth(PetItem blanket,Game g)
    {blanket.Cloth??=ClothBody.Create(blanket.X,blanket.Floor(g.Ground));return blanket.Cloth;}
    // Pins the blanket corner nearest the pet's mouth to the mouth.
    public void PinBlanketForPet(PetItem blanket,Game g,Point mouth)
    {
        var cloth=EnsureCloth(blanket,g);cloth.Pin(cloth.ClosestCorner(mouth),mouth);
        blanket.BeingDraggedByPet=true;blanket.Dragging=false;blanket.Variant=0;blanket.SupportId=0;
    }
    public void MovePetBlanket(PetItem blanket,Point mouth)=>blanket.Cloth?.MoveAnchor(mouth);
    /// <summary>
    /// Hands the release velocity to the cloth and lets the blanket fall freely.
    /// </summary>
    public void ReleasePetBlanket(PetItem blanket,Vector velocity)
    {blanket.BeingDraggedByPet=false;blanket.Cloth?.Release(velocity);blanket.Falling=true;blanket.SupportId=0;}
    /// <summary>
    /// Maps landing speed to impact strength: 420 px/s or more gives 1, and anything slower gives
    /// at least 0.18. The settle effect runs for 1.15 seconds.
    /// </summary>
    private static void SettleCloth(PetItem item,Game g,double impact)
    {
        item.ClothImpact=Math.Clamp(impact/420,.18,1);
        item.ClothSettleUntil=g.Time+1.15;
        item.ClothPhase+=.6;
    }

    /// <summary>
    /// Maps landing speed to impact strength: 700 px/s or more gives 1, with a floor of 0.12. The
    /// settle effect lasts 0.9 seconds.
    /// </summary>
    private static void SettleMop(PetItem item,Game g,double impact)
    {
        item.MopImpact=Math.Clamp(impact/700,.12,1);
        item.MopSettleUntil=g.Time+.9;
        // The handle, not the sponge mass, carries the release swing.
        item.MopMotionX*=.28;item.MopMotionY=0;item.MopPhase+=.45;
    }

    /// <summary>
    /// Moves a ball one step. Y is its lowest point, so y-radius is its centre and y-2*radius its
    /// top. Crossing a side, the top or the bottom of the current area moves the ball into an
    /// adjacent area that can hold it; with no such area it bounces off that edge. Window sides,
    /// tops and undersides then act as obstacles, and finally the ball lands, bounces or settles on
    /// the area floor.
    /// </summary>
    private void UpdateBall(PetItem ball,double dt,Game g,ref bool changed)
    {
        double radius=BallBounds.Radius;
        // Floor restitution grows with drop height, from 0.7 up to 0.8 at a 500 px drop.
        double restitution=.7+Math.Min(.1,ball.BallDropHeight/5000);
        double oldFloor=ball.Floor(g.Ground);
        double oldBottom=oldFloor-radius;
        // A resting ball with both speeds under 1 px/s is left untouched.
        if(!ball.Falling && Math.Abs(ball.VelocityX)<1 && Math.Abs(ball.FallVelocity)<1)return;
        ball.Falling=true;
        // Air drag keeps 0.994 of the horizontal speed per 1/60 s.
        ball.VelocityX*=Math.Pow(.994,dt*60);
        ball.FallVelocity=Math.Min(940,ball.FallVelocity+BallGravity*dt);
        double x=ball.X+ball.VelocityX*dt;
        double y=oldFloor+ball.FallVelocity*dt;
        var current=g.PetAreaAt(new Point(ball.X,oldBottom));
        var areas=(g.PetWorkAreas.Count>0 ? g.PetWorkAreas : g.WorkAreas).Distinct().ToArray();
        // Finds the nearest other area that lies beyond the given edge and fully contains the ball
        // across that edge; for example, the monitor to the right that covers the ball's whole
        // height.
        Rect? Spill(Rect from,int dx,int dy,double across)=>areas.Where(a=>a!=from&&
            (dx!=0? across-radius>=a.Top && across+radius<=a.Bottom && (dx>0?a.Left>=from.Right-.5:a.Right<=from.Left+.5)
             : across-radius>=a.Left && across+radius<=a.Right && (dy>0?a.Top>=from.Bottom-.5:a.Bottom<=from.Top+.5)))
            .OrderBy(a=>dx>0?a.Left-from.Right:dx<0?from.Left-a.Right:dy>0?a.Top-from.Bottom:from.Top-a.Bottom).Select(a=>(Rect?)a).FirstOrDefault();
        if(x-radius<current.Left)
        {
            var landing=Spill(current,-1,0,y-radius);
            // The overshoot carries across. A ball 10 px past the left edge appears 10 px inside
            // the right edge of the area on the left.
            if(landing is {} l){if(x<current.Left){x=l.Right-(current.Left-x);current=l;}}
            else {x=current.Left+radius;ball.VelocityX=Math.Abs(ball.VelocityX)*BallRestitution;Bounce(ball,g,ref changed,90);}
        }
        else if(x+radius>current.Right)
        {
            var landing=Spill(current,1,0,y-radius);
            if(landing is {} l){if(x>current.Right){x=l.Left+(x-current.Right);current=l;}}
            else {x=current.Right-radius;ball.VelocityX=-Math.Abs(ball.VelocityX)*BallRestitution;Bounce(ball,g,ref changed,90);}
        }
        if(y-radius*2<current.Top)
        {
            var landing=Spill(current,0,-1,x);
            if(landing is {} l){if(y-radius<current.Top){y=l.Bottom+(y-radius-current.Top)+radius;current=l;}}
            else {y=current.Top+radius*2;ball.FallVelocity=Math.Abs(ball.FallVelocity)*BallRestitution;Bounce(ball,g,ref changed,0);}
        }
        // An area directly below makes the ball fall through the bottom instead of landing on it.
        var below=Spill(current,0,1,x);bool canMoveBelow=below!=null;
        if(below is {} moved && y-radius>current.Bottom)
        {y=moved.Top+(y-radius-current.Bottom)+radius;current=moved;canMoveBelow=Spill(current,0,1,x)!=null;}
        bool supported=false;
        foreach(var p in Platforms)
        {
            var r=p.Bounds;
            // Only windows overlapping the ball's current area can affect it.
            if(!r.IntersectsWith(current))continue;
            double platformBottom=y-radius;
            bool beside=platformBottom+radius>r.Top&& platformBottom-radius<r.Bottom;
            if(beside&&ball.VelocityX>0&&ball.X+radius<=r.Left&&x+radius>=r.Left){x=r.Left-radius;ball.VelocityX=-Math.Abs(ball.VelocityX)*BallRestitution;Bounce(ball,g,ref changed,90);}
            else if(beside&&ball.VelocityX<0&&ball.X-radius>=r.Right&&x-radius<=r.Right){x=r.Right+radius;ball.VelocityX=Math.Abs(ball.VelocityX)*BallRestitution;Bounce(ball,g,ref changed,90);}
            // A falling ball that crosses a window top between frames, horizontally within a
            // radius of it, lands on that window.
            if(ball.FallVelocity>0 && oldFloor<=r.Top && y>=r.Top && x>=r.Left-radius && x<=r.Right+radius)
            {
                double impact=Math.Abs(ball.FallVelocity);
                y=r.Top;
                if(impact<BallSettleSpeed)
                {
                    ball.FallVelocity=0;ball.VelocityX=0;ball.Falling=false;
                    ball.SupportId=p.Id;ball.LastSupport=r;supported=true;changed=true;break;
                }
                ball.FallVelocity=-impact*restitution;ball.VelocityX*=.88;
                Bounce(ball,g,ref changed);break;
            }
            // A rising ball that crosses a window's underside bounces back down.
            if(ball.FallVelocity<0 && oldBottom-radius>=r.Bottom && platformBottom-radius<=r.Bottom && x>=r.Left-radius && x<=r.Right+radius)
            {
                y=r.Bottom+radius*2;ball.FallVelocity=Math.Abs(ball.FallVelocity)*BallRestitution;
                Bounce(ball,g,ref changed);
            }
        }
        // The lower boundary of the entered monitor is its own floor. Accept any
        // horizontal range of that monitor; radius is only a visual inset.
        double floor=current.Bottom;
        // Landing slower than BallSettleSpeed halves the roll, and below 26 px/s the ball stops;
        // faster impacts bounce.
        if(!supported && !canMoveBelow && y>=floor)
        {
            double impact=Math.Abs(ball.FallVelocity);y=floor;
            if(impact<BallSettleSpeed)
            {
                ball.FallVelocity=0;ball.VelocityX*=.5;
                if(Math.Abs(ball.VelocityX)<26)ball.VelocityX=0;
                ball.Falling=ball.VelocityX!=0;changed=true;
            }
            else {ball.FallVelocity=-impact*restitution;ball.VelocityX*=.88;Bounce(ball,g,ref changed);}
        }
        // Rolling without slipping: angle in radians is distance over radius, and 57.2958 converts
        // it to degrees.
        ball.Rotation+=ball.VelocityX/radius*dt*57.2958;
        ball.X=x;ball.Y=y;
    }

    /// <summary>
    /// The square root of twice BallGravity times BallDropHeight is the free-fall speed from that
    /// height. A 100 px drop gives about 410 px/s, and the reported impact speed never goes below
    /// that even when the measured speed is smaller.
    /// </summary>
    private static void Bounce(PetItem ball,Game g,ref bool changed,double impactAngle=0)
    {
        // The reported speed is the larger of the two components, raised to at least the free-fall
        // speed from the drop height.
        double impact=Math.Max(Math.Abs(ball.FallVelocity),Math.Abs(ball.VelocityX));
        ball.BallImpactSpeed=Math.Max(impact,Math.Sqrt(Math.Max(0,2*BallGravity*ball.BallDropHeight)));
        // Suppress fast-frame flutter: only report a real visible impact.
        if(impact>=55 && g.Time-ball.LastBounceAt>.12){g.Sound("bounce");ball.LastBounceAt=g.Time;ball.BallImpactAngle=impactAngle;}
        changed=true;
    }
    /// <summary>
    /// Places a mess behind the pet and resets the mess timers. Nothing happens during grace. A wet
    /// mess is a puddle, variant 2, on the floor below. A dry mess is added only while fewer than 8
    /// are in the room, 44 px behind the pet: 33 px plus a further 11.
    /// </summary>
    public void DepositMess(Game g,bool wet=false)
    {
        if(g.Pet.Memory.GraceActive)return;
        Diary.ActiveSecondsSinceMess=0;
        if(wet)Diary.DrinkMessCountdown=0;
        else Diary.MealMessCountdown=0;
        double messX=Math.Clamp(g.PetPosition.X+(g.FacingRight?-33:33),22,g.Width-22);
        if(wet)
        {
            CreatePuddle(g,messX,g.PetPosition.Y+32,2);g.Say(Dialogue.Pick(random,Dialogue.WetPotty),5,false);
        }
        else if(Items.Count(i=>i.Kind==ItemKind.Poop)<8)
        {
            double partnerX=Math.Clamp(messX+(g.FacingRight?-11:11),22,g.Width-22);
            Items.Add(new(){Kind=ItemKind.Poop,X=partnerX,Y=g.PetPosition.Y+32});
            g.Say(Dialogue.Pick(random,Dialogue.Mess),5,false);
        }
        Changed?.Invoke();
    }

    private void CreatePuddle(Game g,double x,double fromY,int variant)
    {
        // The puddle sits on the ground found below the given point, and takes a window as support
        // when it is within 2.5 px of that window's top and 8 px inside its sides.
        double floor=g.GroundAt(new Point(x,fromY));
        var puddle=new PetItem{Kind=ItemKind.Puddle,X=x,Y=floor,Variant=variant,Filled=false};
        var support=Platforms.Where(p=>x>=p.Bounds.Left+8 && x<=p.Bounds.Right-8 && Math.Abs(p.Bounds.Top-floor)<2.5)
            .OrderBy(p=>p.Bounds.Top).FirstOrDefault();
        if(support.Id!=0){puddle.SupportId=support.Id;puddle.LastSupport=support.Bounds;}
        Items.Add(puddle);
    }

    /// <summary>
    /// Rings the bell and lets the pet hear it. Because JingleUntil is set 1.5 seconds ahead and a
    /// shake is ignored while more than 0.6 of that remains, a bell can be shaken again only after
    /// 0.9 seconds.
    /// </summary>
    public void Shake(PetItem item,Game g)
    {
        if(item.Kind!=ItemKind.Jingle || !Items.Contains(item))return;
        if(item.JingleUntil>g.Time+.6)return;
        item.JingleUntil=g.Time+1.5;
        g.Jingle();g.Pet.HearJingle(g,item);
    }

    // `item` identifies the toy, food, or furnishing involved.
    public void Complete(CareAction action, Game g,ItemKind? item=null,bool playerRequested=true)
    {
        // Applies a finished care action. It updates memory, records play and food moments,
        // schedules mess countdowns, and records the action in the diary. It then speaks and
        // reacts, remembers the day, and awards streak bond the first time each action happens
        // today.
        g.Pet.Memory.Receive(action,item,playerRequested);
        if(action==CareAction.Played && item.HasValue)
        {
            var (title,text)=item.Value switch
            {
                ItemKind.Ball=>("Hazel's first ball game","Hazel chased the bouncy ball and sent it sailing away for another adventure."),
                ItemKind.Jingle=>("The bell became a favorite game","Hazel carefully pushed and pulled the little bell until it jingled."),
                ItemKind.Blanket=>("The blanket went for a walk","Hazel caught its corner in her mouth and carried her cozy feeling along."),
                ItemKind.Plush=>("A tiny friend for Hazel","Hazel carried her plush companion like a little backpack."),
                _=>("A new kind of play","Hazel found another way to make the desktop feel alive.")
            };
            g.Pet.Memory.AddMoment("Discovery",title,text,"★");
        }
        if(action==CareAction.Fed && item==ItemKind.Plant)
            g.Pet.Memory.AddMoment("Discovery","Hazel tasted the fern","One curious nibble turned a leafy houseplant into an unexpected snack.","★");
        // Eating schedules a mess 60 to 120 seconds later.
        if(action==CareAction.Fed && item is ItemKind.Strawberry or ItemKind.Apple or ItemKind.FoodBowl or ItemKind.AutoFeeder)
            Diary.MealMessCountdown=60+random.NextDouble()*60;
        if(action==CareAction.Fed && item is ItemKind.Water or ItemKind.Coffee or ItemKind.Fountain)
            Diary.DrinkMessCountdown=item==ItemKind.Coffee?4+random.NextDouble()*4:30+random.NextDouble()*30;
        bool firstToday=Diary.Record(action,CareDiary.Today);
        HeartsUntil=g.Time+3;
        if(action==CareAction.Fed)
            g.Say(CompanionVoice.Pick(g.Pet.Kind,
                item!=null && PetItem.IsDrink(item.Value)?"drink":"food",random),5,false);
        else if(action==CareAction.Petted)
            g.Say(g.Pet.Kind==CompanionKind.Hedgehog
                ? Dialogue.Pick(random,firstToday?Dialogue.PetFirst:Dialogue.PetAgain)
                : CompanionVoice.Pick(g.Pet.Kind,"pet",random),5,false);
        else g.Say(CompanionVoice.Pick(g.Pet.Kind,"play",random),5,false);
        // A ball rendezvous is one uninterrupted retrieve/play event. Preserve its
        // care latch until the pet later completes the queued act after the drop.
        // A thrown or released ball must recalculate hunger and energy after landing.
        if(item is ItemKind kind and not ItemKind.Fountain
            && (kind!=ItemKind.Ball || g.Pet.TargetItem?.Kind!=ItemKind.Ball))
            g.Pet.CompleteManualReaction(g,kind);
        g.Pet.React(action,g);
        // First throws when no day matches, so today's entry must exist by this point.
        var dayState=Diary.Days.First(d=>d.Date==CareDiary.Today);
        g.Pet.Memory.Remember(CareDiary.Today,g.Pet.Profile.Name,dayState);
        // Only the first action of this kind today earns bond: 50 times the current streak.
        if(firstToday)AddBond(50*Math.Max(1,Diary.Streak(action,CareDiary.Today)),g);
        if(firstToday)Changed?.Invoke();
    }

    public void Greet(Game g)
    {
        // Greets at most once per day.
        if(Diary.LastVisit==CareDiary.Today)return;
        g.Pet.Memory.Moments??=new();
        // Picks the most recent moment before today to recall in the welcome-back line.
        var last=g.Pet.Memory.Moments.Where(m=>m.Date<CareDiary.Today).OrderByDescending(m=>m.Date).FirstOrDefault();
        g.Say(g.Pet.Kind!=CompanionKind.Hedgehog
            ? Diary.LastVisit==null
                ? $"Meet {g.Pet.Profile.Name}, your new {g.Pet.Profile.Animal.ToLowerInvariant()} friend!"
                : last==null?g.Pet.Profile.Name+" missed you. Welcome back!":
                    g.Pet.Profile.Name+" missed you. Last time: "+last.Text
            : Dialogue.Pick(random,Diary.LastVisit==null?Dialogue.Greeting:Dialogue.WelcomeBack),7,true);
        Diary.LastVisit=CareDiary.Today;
        Changed?.Invoke();
    }
}
