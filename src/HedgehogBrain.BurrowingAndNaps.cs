/*
 * Moves the companion between spots by burrowing, puts it to sleep, and handles window visits and
 * potty breaks. BeginBurrow records a destination, an optional item and an optional arrival
 * window. BurrowStep, called on each update, then walks the poses Dig, optional HoleWave,
 * Underground, BreakingOut, Emerging and EmergeSettle, and re-resolves the destination from live
 * room state just before surfacing. Monitor visits, window visits and Dig each pick a destination
 * and hand it to BeginBurrow. Pet Y sits 32 px above the floor it stands on, so destinations use
 * floor minus 32 and holes use position plus 32.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
namespace JaldeVik;
public sealed partial class HedgehogBrain
{
    internal double RequestedNapRemainingForTest => requestedNapRemaining;
    /// <summary>
    /// Refuses while climbing or in stage 2, and drops to sniffing if the destination has no ledge
    /// room. Otherwise it clears the platform, bed, emotes and thoughts, and frees the item's InUse
    /// flag for the trip. Water portals use a fixed 2.35 s dig and 1 s underground; earth burrows
    /// dig for 1.5–2.5 s and stay under for 4–10 s.
    /// </summary>
    private void BeginBurrow(Game g, Point destination, PetItem item = null, Rect? arrivalPlatform = null, long arrivalSupportId = 0)
    {
        if (g.Climbing || Pose == PetPose.Climb || stage == 2) return;
        if (!HasLedgeRoom(g, destination.X, destination.Y + 32)) { if (item != null) item.InUse=false; TargetItem=null; Set(PetPose.Sniff); return; }
        if (BackpackLocked(g))
        {
            PauseBackpackForUserAction(g);
            if (pausedBackpack != null)
            {
                backpackDuringCare = true;
                pausedBackpack.InUse = true;
            }
        }
        if (item != null) item.InUse=false;
        burrowDestination=destination; burrowItem=item; TargetItem=item;
        burrowArrivalPlatform=arrivalPlatform; burrowArrivalSupportId=arrivalSupportId; restingBed=null;
        platform=null; supportId=0; g.Climbing=false;
        Emote=PetEmote.None; emoteUntil=0; ThoughtItem=null; thoughtUntil=0;
        digDuration = WaterPortal ? 2.35 : 1.5+random.NextDouble(); undergroundDuration= WaterPortal ? 1 : 4+random.NextDouble()*6;
        // The counter only advances on earth burrows because of the short-circuit, so every fifth
        // earth burrow waves from the hole first.
        waveBeforeBurrow = !WaterPortal && ++earthBurrowCount % 5 == 0;
        // The dig creeps 12 px in the facing direction, clamped with a 35 px margin; the hole sits
        // at that X at foot level and lasts 6 s beyond the dig.
        digStartX=g.PetPosition.X; digTargetX=g.ClampPetX(g.PetPosition.X+(g.FacingRight?12:-12),g.PetPosition.Y,35);
        Hole=new Point(digTargetX,g.PetPosition.Y+32); HoleLife=digDuration+6;
        Set(PetPose.Dig); nextDig=g.Time+120+random.Next(61); followUntil=0;
        g.Say(item == null && WaterPortal ? CompanionVoice.Pick(Kind, "water", voice) : Dialogue.Pick(voice,item==null?Dialogue.Dig:Dialogue.DigToItem),1.8);
        g.Sound(WaterPortal ? "splash" : "dig");
    }
    private void BurrowStep(Game g)
    {
        if (Pose==PetPose.Dig)
        {
            // Smoothstep easing: u=0.25 gives 0.156 and u=0.5 gives 0.5, so the slide starts and
            // ends slowly.
            double u=Math.Clamp(PoseTime/digDuration,0,1), eased=u*u*(3-2*u);
            g.PetPosition=new Point(digStartX+(digTargetX-digStartX)*eased,g.PetPosition.Y);
        }
        if (Pose==PetPose.Dig && PoseTime>=digDuration)
        {
            // The hole life is sized as the 2.1 s wave plus 3 s, matching the 3 it gets again on
            // going underground.
            if (waveBeforeBurrow) { Set(PetPose.HoleWave); HoleLife=2.1+3; g.FacingRight=true; g.Say(Dialogue.Pick(voice,Dialogue.BurrowWave),2.2); g.Sound("chirp"); }
            else { Set(PetPose.Underground); HoleLife=6; g.MessageUntil=0; }
        }
        else if (Pose==PetPose.HoleWave && PoseTime>=2.1)
        { waveBeforeBurrow=false; Set(PetPose.Underground); HoleLife=3; g.MessageUntil=0; }
        else if (Pose==PetPose.Underground && PoseTime>=undergroundDuration)
        {
            // The arrival window is looked up by id when surfacing, so a moved window still
            // receives the pet 72 px in from the side chosen by climbRightSide. A zero Id means no
            // such window was found, and the pet surfaces at its own X on the ground there.
            if (burrowArrivalSupportId!=0)
            {
                WindowPlatform support=g.Room.Platforms.FirstOrDefault(p=>p.Id==burrowArrivalSupportId);
                if (support.Id!=0)
                {
                    burrowArrivalPlatform=support.Bounds;
                    burrowDestination=new Point(climbRightSide?support.Bounds.Right-72:support.Bounds.Left+72,support.Bounds.Top-32);
                }
                else
                {
                    burrowArrivalPlatform=null; burrowArrivalSupportId=0;
                    burrowDestination=new Point(g.PetPosition.X,g.PetGroundAt(g.PetPosition)-32);
                }
            }
                // An item destination overrides a window one. If the item is still in the room,
                // its current position is used; otherwise the target is dropped and only Y snaps
                // to ground level.
                if (burrowItem!=null)
                {
                    if (g.Room.Items.Contains(burrowItem)) burrowDestination=new Point(burrowItem.X,burrowItem.Floor(g.Ground)-32);
                    else { TargetItem = null; burrowDestination.Y = g.Ground - 32; }
                }
                // Fallback when the destination lacks ledge room: every target is released, and
                // the pet surfaces in its current area, at least 80 px from the edges, on the area
                // bottom.
                if (!HasLedgeRoom(g,burrowDestination.X,burrowDestination.Y+32))
                {
                    if (burrowItem!=null) burrowItem.InUse=false;
                    burrowItem=TargetItem=null; burrowArrivalPlatform=null; burrowArrivalSupportId=0;
                    Rect area=g.PetAreaAt(g.PetPosition);
                    burrowDestination=new Point(Game.ClampWithinMargin(g.PetPosition.X,area.Left,area.Right,80),area.Bottom-32);
                }
                // The pet moves while hidden, clamped with a 45 px margin, and the exit hole is
                // placed under its feet.
                g.PetPosition=g.ClampPetPoint(burrowDestination,45);
                ExitHole=new Point(g.PetPosition.X,g.PetPosition.Y+32); Set(PetPose.BreakingOut);
            }
            else if (Pose==PetPose.BreakingOut && PoseTime>=BreakOutDuration) { Set(PetPose.Emerging); ExitHoleLife=EmergeDuration+EmergeSettleDuration+6; }
            else if (Pose==PetPose.Emerging && PoseTime>=EmergeDuration) { Set(PetPose.EmergeSettle); idle=0; nextIdlePerformance=g.Time+12+random.NextDouble()*8; nextFollowAt=g.Time+12; Emote=PetEmote.None; emoteUntil=0;
                // The arrival window becomes the current platform only once emerging ends, and it
                // is marked as not touching the ground.
                if (burrowArrivalPlatform != null)
                { platform=burrowArrivalPlatform; supportId=burrowArrivalSupportId; platformTouchesGround=false; }
                }
            else if (Pose==PetPose.EmergeSettle && PoseTime>=EmergeSettleDuration)
            {
                Set(PetPose.Sniff); burrowItem=null; idle=0;
                if (burrowArrivalPlatform!=null)
                {
                    // Without an item the pet patrols the window top; with one, stage 3 starts
                    // with the exploration counters reset.
                    if (TargetItem == null) StartTopPatrol(g,burrowArrivalPlatform.Value);
                    else { stage=3; explorePasses=0; edgePauseUntil=0; }
                    burrowArrivalPlatform=null; burrowArrivalSupportId=0;
                }
                // A pending post-landing sleep takes over here; the return skips the emerge line,
                // the post-burrow cleanup and the fall check.
                if (sleepAfterLanding)
                {
                    bool exhausted=exhaustedAfterLanding; sleepAfterLanding=exhaustedAfterLanding=false;
                    CollapseAsleep(g,exhausted);
                    return;
                }
                else { g.Say(CompanionVoice.Pick(Kind,"emerge",voice),3); g.Sound(WaterPortal ? "splash" : "chirp"); }
                // While postBurrowItem is set, any item carried through the burrow is released.
                if (postBurrowItem!=null)
                {
                    if (TargetItem != null) TargetItem.InUse=false;
                    TargetItem=null;
                }
                postBurrowInteractionAt=g.Time+0.2;
                // With no platform or target and feet more than 6 px off the ground line, the pet
                // falls; surfacing at Ground-40 is 8 px off, so it falls.
                if (TargetItem==null && platform==null && Math.Abs(g.PetPosition.Y-(g.Ground-32))>6) Fall(g);
            }
    }
    /// <summary>
    /// Returns false when the spot 1 px above the item floor is disallowed or lies in the pet's
    /// current area. The support window matches by SupportId, or by spanning the item's X with its
    /// top within 4 px of the item floor, so the pet surfaces onto it. The 90–150 s cooldown starts
    /// only if the burrow actually began.
    /// </summary>
    private bool TravelToOtherMonitorItem(Game g,PetItem item)
    {
        Point destination=new Point(item.X,item.Floor(g.Ground)-1);
        if (!g.IsPetPointAllowed(destination) || g.PetAreaAt(g.PetPosition)==g.PetAreaAt(destination)) return false;
        WindowPlatform support=g.Room.Platforms.FirstOrDefault(p=>p.Id==item.SupportId || (item.X>=p.Bounds.Left && item.X<=p.Bounds.Right && Math.Abs(item.Floor(g.Ground)-p.Bounds.Top)<4));
        BeginBurrow(g,new Point(item.X,item.Floor(g.Ground)-32),item,support.Id==0?null:support.Bounds,support.Id);
        if (Burrowing) nextMonitorVisit=g.Time+90+random.NextDouble()*60;
        return Burrowing;
    }
    /// <summary>
    /// Runs only for an idle, fed hedgehog: hunger and thirst at least 30, energy at least 35. It
    /// picks another area at random, preferring PetWorkAreas when any exist.
    /// </summary>
    internal bool TryMonitorVisit(Game g)
    {
        if (g.Time<nextMonitorVisit || Kind!=CompanionKind.Hedgehog || TargetItem!=null || WornTeddy!=null || Exploring || Held || Falling || Asleep || Burrowing ||
            SpinDashActive || TogetherActive || Typing || g.Climbing || Memory.Hunger<30 || Memory.Thirst<30 || Memory.Energy<35) return false;
        Rect current=g.PetAreaAt(g.PetPosition);
        Rect[] areas=(g.PetWorkAreas.Count>0?g.PetWorkAreas:g.WorkAreas).Where(a=>a!=current).Distinct().ToArray();
        if (areas.Length==0) return false;
        Rect target=areas[random.Next(areas.Length)];
        // Random X with 55 px margins; Math.Max keeps the range positive for areas under 110 px
        // wide. A width of 300 gives Left+55 up to Left+245.
        double x=target.Left+55+random.NextDouble()*Math.Max(1,target.Width-110);
        BeginBurrow(g,new Point(x,target.Bottom-32));
        if (Burrowing) nextMonitorVisit=g.Time+90+random.NextDouble()*60;
        return Burrowing;
    }
    internal bool TryAutonomousWindowVisit(Game g)
    {
        if (g.Time<nextWindowVisit || Kind!=CompanionKind.Hedgehog || TargetItem!=null || WornTeddy!=null || Exploring || Held || Falling || Asleep || Burrowing || SpinDashActive ||
            TogetherActive || Typing || Memory.Hunger<30 || Memory.Thirst<30 || Memory.Energy<35) return false;
        // The cooldown is set before the search, so a failed search still waits 120–300 s.
        nextWindowVisit=g.Time+120+random.NextDouble()*180;
        Rect area=g.PetAreaAt(g.PetPosition);
        // A window qualifies if it is at least 200 px wide, has ledge room at both 72 px arrival
        // points, has its top over 100 px below the area top and at least 60 px above the ground
        // under the pet, and keeps both arrival points inside the area horizontally.
        WindowPlatform[] targets=g.Room.Platforms.Where(p=>p.Bounds.Width>=200 && HasLedgeRoom(g,p.Bounds.Left+72,p.Bounds.Top) &&
            HasLedgeRoom(g,p.Bounds.Right-72,p.Bounds.Top) && p.Bounds.Top>area.Top+100 && p.Bounds.Top<g.PetGroundAt(g.PetPosition)-60 &&
            p.Bounds.Left+72>=area.Left && p.Bounds.Right-72<=area.Right).ToArray();
        if (targets.Length==0) return false;
        WindowPlatform window=targets[random.Next(targets.Length)];
        // The left arrival point is passed here, but BurrowStep recomputes it from the window id
        // and climbRightSide on surfacing.
        BeginBurrow(g,new Point(window.Bounds.Left+72,window.Bounds.Top-32),null,window.Bounds,window.Id);
        return true;
    }
    /// <summary>
    /// Picks a random spot in the current area at g.Ground level, not at the area bottom.
    /// </summary>
    public void Dig(Game g)
    {
        if (Exploring || Held || Falling || Asleep || Burrowing || SpinDashActive || g.Climbing || Pose==PetPose.Climb || stage==2) return;
        Rect area = g.PetAreaAt(g.PetPosition);
        double x = area.Left+55+random.NextDouble()*Math.Max(1,area.Width-110);
        // A spot closer than 180 px is moved to the far side of the area, so a dig always travels
        // a visible distance; it keeps the random spot's 55 px margins, so a narrow area still has
        // ledge room for it.
        if (Math.Abs(x-g.PetPosition.X)<180) x=Game.ClampWithinMargin(g.PetPosition.X<area.Left+area.Width/2 ? area.Right-70 : area.Left+70,area.Left,area.Right,55);
        BeginBurrow(g,new Point(x,g.Ground-32));
    }
    /// <summary>
    /// openEnded gives a nap of 600 remaining, otherwise -1. Exhausted naps ignore Exploring and
    /// collapse on the spot. Otherwise the pet walks to a random reachable bed via GoTo, and curls
    /// on the floor only when there is none.
    /// </summary>
    public void Nap(Game g, bool exhausted=false, bool openEnded=true)
    {
        if ((!exhausted && Exploring) || Held || Falling || Asleep || Burrowing || SpinDashActive) return;
        requestedNapRemaining=openEnded ? 600 : -1;
        if (BackpackLocked(g))
            PauseBackpackForUserAction(g);
        if (exhausted) { CollapseAsleep(g,true); return; }
        PetItem bed=ChooseSleepSpot(g);
        if (bed!=null) { GoTo(g,bed); return; }
        // Energy is capped one below the floor target, so 90 becomes 74 against the 75 target.
        restingBed=null; floorSleepTarget=exhausted ? 50 : 75; Memory.Energy=Math.Min(Memory.Energy,floorSleepTarget-1);
        Set(PetPose.Curl); nextDreamAt=g.Time+5+random.NextDouble()*8;
        g.Say(exhausted ? Dialogue.Pick(voice,Dialogue.ExhaustedNap) : CompanionVoice.Pick(Kind,"nap",voice),4);
        g.Sound("sleepy");
    }
    /// <summary>
    /// Clears the item, climbing and the run, chase and hyper timers. An exhausted collapse sets
    /// energy to 0 with a target of 50. Otherwise the target is energy+5, kept within 75–100:
    /// energy 40 gives 75, 85 gives 90 and 98 gives 100.
    /// </summary>
    private void CollapseAsleep(Game g,bool exhausted=true)
    {
        if (TargetItem!=null) { TargetItem.InUse=false; TargetItem.BeingDraggedByPet=false; }
        TargetItem=null; restingBed=null; g.Climbing=false;
        runUntil=ballChaseUntil=hyperUntil=0; coffeeCrashPending=false;
        floorSleepTarget=exhausted ? 50 : Math.Min(100,Math.Max(75,Memory.Energy+5));
        if (exhausted) Memory.Energy=0;
        Set(PetPose.Curl); nextDreamAt=g.Time+5+random.NextDouble()*8;
        if (exhausted) g.Say(Dialogue.Pick(voice,Dialogue.ExhaustedNap),4);
        g.Sound("sleepy");
    }
    /// <summary>
    /// Exhausted sleep that keeps the bag: TargetItem stays InUse, not falling, pinned 18 px behind
    /// the pet at foot level.
    /// </summary>
    private void CollapseAsleepWithBackpack(Game g)
    {
        movingWithBackpack=backpackFalling=false; backpackFallLag=0; sleepingWithBackpack=true;
        restingBed=null; g.Climbing=false;
        runUntil=ballChaseUntil=hyperUntil=0; coffeeCrashPending=false;
        floorSleepTarget=50; Memory.Energy=0;
        if (TargetItem!=null)
        {
            TargetItem.InUse=true; TargetItem.Falling=false;
            TargetItem.X=g.PetPosition.X-(g.FacingRight?18:-18);
            TargetItem.Y=g.PetPosition.Y+32;
        }
        Set(PetPose.Curl); nextDreamAt=g.Time+5+random.NextDouble()*8;
        g.Say(Dialogue.Pick(voice,Dialogue.ExhaustedNap),4);
        g.Sound("sleepy");
    }
    /// <summary>
    /// Drops the bag 24 px behind the pet with its motion zeroed, then calls LayoutChanged after
    /// the bag has moved.
    /// </summary>
    private void ReleaseSleepingBackpack(Game g)
    {
        PetItem bag=TargetItem;
        if (bag != null)
        {
            bag.InUse=false; bag.BeingDraggedByPet=false;
            bag.X=g.PetPosition.X-(g.FacingRight?24:-24); bag.Y=g.PetPosition.Y+32;
            bag.Falling=false; bag.VelocityX=bag.FallVelocity=0;
        }
        TargetItem=null; sleepingWithBackpack=false; g.Room.LayoutChanged();
    }
    /// <summary>
    /// Candidates are houses, beds and cushions that are neither falling nor dragged and whose
    /// point 1 px above their floor is allowed.
    /// </summary>
    private PetItem ChooseSleepSpot(Game g)
    {
        List<PetItem> spots = g.Room.Items.Where(i=>i.Kind==ItemKind.House || i.Kind==ItemKind.Bed || i.Kind==ItemKind.Cushion)
            .Where(i=>!i.Falling && !i.Dragging && g.IsPetPointAllowed(new Point(i.X,i.Floor(g.Ground)-1))).ToList();
        return spots.Count==0 ? null : spots[SleepChoiceIndexForTest(random.NextDouble(),spots.Count)];
    }
    /// <summary>
    /// The roll is clamped to [0, 0.999999] and scaled. Roll 0.5 with count 3 gives 1; roll 1.0
    /// gives 2.999997, so 2. A count of 1 or less gives 0.
    /// </summary>
    internal static int SleepChoiceIndexForTest(double roll,int count)
    {
        return count>1 ? Math.Min(count-1,(int)(Math.Clamp(roll,0,.999999)*count)) : 0;
    }
    public void Visit(Rect? rect, Game g, long windowId=0)
    {
        // The Bounce-to-Sprint check relies on the enum order of those poses.
        if (rect==null || Exploring || Held || Falling || Burrowing || SpinDashActive || TargetItem!=null ||
            Pose==PetPose.Type || (Pose>=PetPose.Bounce && Pose<=PetPose.Sprint) || Pose==PetPose.Cuddle) return;
        // Hedgehogs never climb here; they only clear the climbing flag.
        if (Kind==CompanionKind.Hedgehog) { g.Climbing=false; return; }
        Rect r=rect.Value;
        if (!g.IsPetPointAllowed(new Point(r.Left+r.Width/2,r.Top+1))) return;
        double dLeft=Math.Abs(g.PetPosition.X-r.Left), dRight=Math.Abs(g.PetPosition.X-r.Right);
        // The pet climbs the side nearer to it.
        climbRightSide=dRight<dLeft;
        if (Kind==CompanionKind.Axolotl)
        {
            platform=r; supportId=windowId; stage=1; platformTouchesGround=false;
            g.Say(CompanionVoice.Pick(Kind,"window",voice),4);
            return;
        }
        double groundY= g.PetGroundAt(new Point(r.Left+r.Width/2,r.Bottom));
        // A window whose bottom is within 14 px of the ground below its centre can be climbed from
        // the floor. A floating one instead makes the pet target the nearest free item on it,
        // excluding wands and lasers, through ConsiderUnreachableItem.
        platformTouchesGround=r.Bottom>=groundY-14;
        if (!platformTouchesGround)
        {
            PetItem item=g.Room.Items.Where(i=>!i.Dragging && !i.Falling && !i.InUse && i.Kind!=ItemKind.CatWands && i.Kind!=ItemKind.Laser &&
                (i.SupportId==windowId || (i.X>=r.Left && i.X<=r.Right && Math.Abs(i.Floor(g.Ground)-r.Top)<4))).OrderBy(i=>Math.Abs(i.X-g.PetPosition.X)).FirstOrDefault();
            if (item==null) return;
            TargetItem=item; ConsiderUnreachableItem(g,item); return;
        }
        platform=r; supportId=windowId; stage=1; explorePasses=0;
        g.Say(CompanionVoice.Pick(Kind,"window",voice),4);
    }
    /// <summary>
    /// Cancels items, typing and platform state, resets g.Ground to the current area bottom, and
    /// snaps the pet there with 45 px side margins.
    /// </summary>
    public bool BeginPotty(Game g,bool wet=false)
    {
        if (g.Pet.Memory.GraceActive || Held || Falling || Asleep || Burrowing || SpinDashActive || Pose==PetPose.Potty) return false;
        if (BackpackLocked(g)) PauseBackpackForUserAction(g);
        if (TargetItem != null) CancelItem();
        Typing=false;
        Rect area = g.PetAreaAt(g.PetPosition);
        platform = null; supportId = 0; stage = 0; g.Climbing = false;
        g.Ground = area.Bottom; g.PetPosition = new Point(Math.Clamp(g.PetPosition.X,area.Left+45,area.Right-45),area.Bottom-32);
        wetPotty=wet; Set(PetPose.Potty); g.Say(Dialogue.Pick(voice,wet?Dialogue.WetPottySoon:Dialogue.Potty),2.5);
        return true;
    }
}
