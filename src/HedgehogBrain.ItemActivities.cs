/*
 * Per-frame step routines for the pet's activities with room items (hide log, blanket, fern, bell,
 * ball, backpack plush and generic toys), plus helpers for reachability, unreachable items,
 * settling into a bed and leaving it. Each step method detects its first frame by the pose not yet
 * matching, sets up shared brain fields such as actionTarget, TargetItem and the pose, and then
 * advances on later calls using PoseTime, g.Time and dt. Finishing usually releases the item,
 * reports the care action to the room, clears TargetItem and returns to the Sniff pose. Every step
 * method shown here returns true.
 */
using System;
using System.Linq;
using System.Windows;

namespace JaldeVik;

public sealed partial class HedgehogBrain
{
    /// <summary>
    /// On the first call it marks the item in use and snaps the pet 16 px to the near side of it,
    /// e.g. item X 200 with the pet at 150 gives facing right and pet X 184. After 1.6 s in the
    /// pose it releases the item and reports Played.
    /// </summary>
    private bool GenericItemInteractionStep(Game g,PetItem item){
        if(Pose!=PetPose.ItemInteract){
            item.InUse=true;g.FacingRight=item.X>=g.PetPosition.X;
            g.PetPosition=new(item.X+(g.FacingRight?-16:16),item.Floor(g.Ground)-32);
            Set(PetPose.ItemInteract);g.Sound("play");return true;
        }
        if(PoseTime>1.6){item.InUse=false;FinishItem(g);g.Room.Complete(CareAction.Played,g,item.Kind,true);}
        return true;
    }
    /// <summary>
    /// Walks the pet through a hide log at 48 px/s while hideLogOccluded stays set, lifting it
    /// along the HideLogLiftForTest profile. Setup happens once per crossing, guarded by
    /// crossingLog.
    /// </summary>
    private bool HideLogStep(Game g,double dt,PetItem log){
        if(!crossingLog){
            double direction=g.PetPosition.X<=log.X?1:-1;double s=PixelAssets.UserScale;
            var area=g.PetAreaAt(new Point(log.X,log.Floor(g.Ground)-1));
            var exit=HideLogExitOffset*s;
            // Both exit points, log.X plus or minus the scaled exit offset, must sit at least 45
            // px inside the pet area and, on a ledge, inside the platform too, or the crossing is
            // refused.
            bool reachable=log.X-exit>=area.Left+45&&log.X+exit<=area.Right-45
                &&(platform==null||(log.X-exit>=platform.Value.Left+45&&log.X+exit<=platform.Value.Right-45));
            if(!reachable){
                CancelItem();Set(PetPose.Sniff);
                g.Say("Could we give this a little more room?",4,false);return true;
            }
            crossingLog=hideLogOccluded=true;g.FacingRight=direction>0;
            actionTarget=new(log.X+direction*exit,log.Floor(g.Ground)-32);
            log.InUse=false;Set(PetPose.Walk);
            // The counter is incremented before the modulo, so passes 3, 6, 9 and so on set -1,
            // meaning pause mid-log, but only when a speech bubble slot is free; other passes set
            // 0.
            logPauseUntil=++logPassCount%3==0&&g.BubbleSlotAvailable?-1:0;
        }
        // The -1 marker fires once the pet is within 2 px of the log centre. It snaps there and
        // turns into a 1.8 s pause; pass 3 (odd) says the "can't see me" line and pass 6 (even)
        // says the dark line.
        if(logPauseUntil<0&&Math.Abs(g.PetPosition.X-log.X)<2){
            g.PetPosition=new(log.X,log.Floor(g.Ground)-32-HideLogLiftForTest(log.X,log.X)*PixelAssets.UserScale);logPauseUntil=g.Time+1.8;Set(PetPose.Sniff);
            g.Say(logPassCount%2==0?"It's dark in here.":"Haha, you can't see me!",3.5,false);return true;
        }
        if(g.Time<logPauseUntil){Set(PetPose.Sniff);return true;}
        // After the pause ends the positive deadline is cleared to 0, so neither this check nor
        // the -1 check fires again during this crossing.
        if(logPauseUntil>0)logPauseUntil=0;
        double dx=Math.Clamp(actionTarget.X-g.PetPosition.X,-48*dt,48*dt);g.FacingRight=dx>=0;Set(PetPose.Walk);
        // The lift profile takes an unscaled offset from the log centre, (nextX - log.X) /
        // UserScale, and its result is scaled back, so the arch keeps its shape at any user scale.
        double nextX=g.PetPosition.X+dx;g.PetPosition=new(nextX,log.Floor(g.Ground)-32-HideLogLiftForTest(log.X+(nextX-log.X)/PixelAssets.UserScale,log.X)*PixelAssets.UserScale);StepDistance+=Math.Abs(dx);
        hideLogOccluded=true;
        // Arrival within 2 px of the exit ends the crossing and records a Played memory for the
        // hide log.
        if(Math.Abs(actionTarget.X-g.PetPosition.X)<2){crossingLog=hideLogOccluded=false;CompleteManualReaction(g,ItemKind.HideLog);TargetItem=null;Set(PetPose.Sniff);Memory.Receive(CareAction.Played,ItemKind.HideLog,true);}
        return true;
    }
    /// <summary>
    /// Maps a roll to 7 to just under 9 s; roll 0.5 gives 8 s.
    /// </summary>
    internal static double CoffeeSipSeconds(double roll)=>7+Math.Clamp(roll,0,0.999999)*2;
    /// <summary>
    /// Drags the blanket toward actionTarget at up to 50 px/s, starting a 5 s drag if one is not
    /// already running. The blanket is pinned 31 px ahead of the pet and 7 px lower.
    /// </summary>
    private bool BlanketDragStep(Game g,double dt,PetItem blanket){
        if(Pose!=PetPose.BlanketDrag) BeginBlanketDrag(g,blanket,false,5);
        double dx=Math.Clamp(actionTarget.X-g.PetPosition.X,-50*dt,50*dt);
        if(Math.Abs(dx)>.01) g.FacingRight=dx>0;
        g.PetPosition+=new Vector(dx,0);StepDistance+=Math.Abs(dx);
        // Cloth flutter speeds up with walking speed: at full 50 px/s the phase advances 5.5 + 50
        // * 0.045 = 7.75 per second.
        blanket.ClothPhase+=dt*(5.5+Math.Abs(dx)/Math.Max(dt,.001)*.045);
        blanket.Rotation=g.FacingRight?1:-1;
        g.Room.MovePetBlanket(blanket,new(g.PetPosition.X+(g.FacingRight?31:-31),g.PetPosition.Y+7));
        bool arrived=Math.Abs(actionTarget.X-g.PetPosition.X)<2;
        // A long carry (after waking) turns back on arrival and picks a new end 115 to 220 px
        // away, capped by the usable width. If that lands within 12 px, as at an edge, it takes
        // the opposite end instead. The 0.01 s margin avoids retargeting on the final frame.
        if(longBlanketCarry&&arrived&&g.Time<blanketCarryUntil-.01){
            double left=platform?.Left+62??g.PetAreaAt(g.PetPosition).Left+62;
            double right=platform?.Right-62??g.PetAreaAt(g.PetPosition).Right-62;
            double walk=Math.Min(Math.Max(0,right-left),115+random.NextDouble()*105);
            double target=g.FacingRight?Math.Max(left,g.PetPosition.X-walk):Math.Min(right,g.PetPosition.X+walk);
            if(Math.Abs(target-g.PetPosition.X)<12)target=g.FacingRight?left:right;
            actionTarget=new(target,g.PetPosition.Y);g.FacingRight=target>g.PetPosition.X;
        }
        // A drag ends at its deadline, or, for a short carry, on arrival. The blanket is thrown
        // with 55 % of the current walking speed sideways and 18 as its second component. The next
        // blanket play is scheduled 120 to 300 s later.
        if(g.Time>=blanketCarryUntil||(!longBlanketCarry&&arrived)){
            longBlanketCarry=false;
            g.Room.ReleasePetBlanket(blanket,new(dx/Math.Max(dt,.001)*.55,18));
            TargetItem=null;nextBlanketPlay=g.Time+120+random.Next(181);Set(PetPose.Sniff);
            g.Room.Complete(CareAction.Played,g,ItemKind.Blanket,true);
            g.Say(Dialogue.Pick(voice,Dialogue.BlanketDone),5,false);
        }
        return true;
    }
    /// <summary>
    /// Starts a blanket drag: it drops any pending wake blanket and resting bed, then heads toward
    /// the far half of the usable span, which is the area or platform shrunk by 62 px each side.
    /// </summary>
    private void BeginBlanketDrag(Game g,PetItem blanket,bool afterWake,double duration){
        pendingWakeBlanket=null;
        pendingWakeBlanketDuration=0;
        restingBed=null;
        TargetItem=blanket;
        double left=platform?.Left+62??g.PetAreaAt(g.PetPosition).Left+62;
        double right=platform?.Right-62??g.PetAreaAt(g.PetPosition).Right-62;
        bool towardLeft=g.PetPosition.X<(left+right)/2;
        // towardLeft is true when the pet is in the left half; the pet then faces right and walks
        // the positive distance.
        g.FacingRight=towardLeft;
        // After waking, the walk is the usable width bounded to 80 to 210 px; otherwise it is a
        // fixed 155 px. Either way the target is clamped inside the span.
        double walk=afterWake?Math.Min(210,Math.Max(80,right-left)):155;
        actionTarget=new(Math.Clamp(g.PetPosition.X+(towardLeft?walk:-walk),left,right),g.PetPosition.Y);
        longBlanketCarry=afterWake;
        // Duration is clamped to 10 to 30 s after waking and to 1 to 5 s otherwise.
        blanketCarryUntil=g.Time+Math.Clamp(duration,afterWake?10:1,afterWake?30:5);
        blanket.BeingDraggedByPet=true;
        blanket.Variant=0;
        blanket.Rotation=g.FacingRight?1:-1;
        // Any falling or settling motion on the blanket is reset before it is pinned, so the drag
        // starts from rest.
        blanket.Falling=false;blanket.VelocityX=blanket.FallVelocity=0;
        blanket.ClothImpact=0;blanket.ClothSettleUntil=0;
        g.Room.PinBlanketForPet(blanket,g,new(g.PetPosition.X+(g.FacingRight?31:-31),g.PetPosition.Y+7));
        Set(PetPose.BlanketDrag);
        Emote=afterWake?PetEmote.Heart:PetEmote.Sparkles;emoteUntil=g.Time+4;
        g.Say(Dialogue.Pick(voice,afterWake?Dialogue.WakeBlanketPlay:Dialogue.BlanketPlay),5,false);
        g.Sound("play");
        g.Room.LayoutChanged();
    }
    private void PrepareWakeBlanketCarry(Game g)
    {
        pendingWakeBlanket = null;
        pendingWakeBlanketDuration = 0;
    }
    /// <summary>
    /// Variant counts nibbles taken from the fern; at 11 the fern is bare and the pet refuses it
    /// grumpily.
    /// </summary>
    private bool FernNibbleStep(Game g,PetItem fern){
        if(fern.Variant>=11){
            FinishItem(g);Emote=PetEmote.Grumpy;emoteUntil=g.Time+4;
            g.Say(Dialogue.Pick(voice,Dialogue.FernBare),5,false);return true;
        }
        if(Pose!=PetPose.FernNibble){
            fern.InUse=true;g.FacingRight=fern.X>=g.PetPosition.X;Set(PetPose.FernNibble);g.EatingSound();
            g.Say(Dialogue.Pick(voice,Dialogue.FernNibble),5,false);
        }
        g.PetPosition=new(fern.X,fern.Floor(g.Ground)-32);
        // Each nibble lasts 3.6 s and adds one to Variant, capped at 11, and resets regrowth. It
        // reports Fed with the player-request flag, which is then cleared, and schedules the next
        // snack search 45 to 90 s later.
        if(PoseTime>3.6){
            fern.Variant=Math.Min(11,fern.Variant+1);fern.RegrowIn=0;fern.InUse=false;
            g.Room.Complete(CareAction.Fed,g,ItemKind.Plant,fern.PlayerRequestedCare);fern.PlayerRequestedCare=false;
            FinishItem(g);nextSnackSeekAt=g.Time+45+random.Next(46);
            // The nibble that strips the fern costs 10 joy, floored at 0.
            if(fern.Variant>=11){
                Memory.Joy=Math.Max(0,Memory.Joy-10);
                Emote=PetEmote.Grumpy;emoteUntil=g.Time+5;
                g.Say(Dialogue.Pick(voice,Dialogue.FernEmpty),6,false);g.Sound("sleepy");
            }else g.Say(Dialogue.Pick(voice,Dialogue.FernTasty),5,false);
            g.Room.LayoutChanged();
        }
        return true;
    }
    /// <summary>
    /// Maps a roll to 3 to just under 7 s.
    /// </summary>
    internal static double BellMotionSeconds(double roll)=>3+Math.Clamp(roll,0,0.999999)*4;
    private bool BellPlayStep(Game g,double dt,PetItem bell){
        if(Pose!=PetPose.BellPlay){
            // Bell play remembers which ledge it started on: the bell's own support, or else the
            // pet's current one, with 0 meaning ground.
            g.FacingRight=bell.X>=g.PetPosition.X;bellPlaySupportId=bell.SupportId!=0?bell.SupportId:supportId;
            bellPushes=0;bell.InUse=true;bell.VelocityX=bell.FallVelocity=0;
            bellMotionDuration=4;bellMotionStartX=bell.X;
            // The motion covers 38 to 72 px; pull and push are equally likely.
            bellMotionDistance=38+random.NextDouble()*34;bellPull=random.Next(2)==0;
            Set(PetPose.BellPlay);bell.JingleUntil=g.Time+1;g.Sound("jingle");
            g.Say(Dialogue.Pick(voice,Dialogue.BellStart),4,false);return true;
        }
        if(bell.Falling){
            // A bell that started on a ledge but now has no support was pushed off it; that costs
            // 10 joy and a grumpy line.
            bool ledgeDragged=bellPlaySupportId!=0&&bell.SupportId==0;
            bell.InUse=false;RestoreBellLedgeOrFall(g);TargetItem=null;bellPlaySupportId=0;
            if(!Falling)Set(PetPose.Sniff);
            if(ledgeDragged){
                Memory.Joy=Math.Max(0,Memory.Joy-10);
                Emote=PetEmote.Grumpy;emoteUntil=g.Time+5;
                g.Say(Dialogue.Pick(voice,Dialogue.BellFall),6,false);g.Sound("sleepy");
            }
            return true;
        }
        // Pull moves the bell opposite to the pet's facing and push moves it along the facing.
        double facing=g.FacingRight?1:-1;double sign=bellPull?-facing:facing;
        double progress=Math.Clamp(PoseTime/bellMotionDuration,0,1);
        // Smoothstep easing: progress 0.25 gives 0.15625 and 0.5 gives 0.5, so the bell starts and
        // stops gently.
        double eased=progress*progress*(3-2*progress);
        bell.X=bellMotionStartX+sign*bellMotionDistance*eased;
        bell.Rotation=sign*(3+Math.Sin(progress*Math.PI)*11);
        // Pushes count whole 1.35 s intervals, so new jingles start at 1.35, 2.7 and 4.05 s, each
        // ringing for 0.85 s.
        int push=(int)(PoseTime/1.35);
        if(push>bellPushes){
            bellPushes=push;bell.JingleUntil=g.Time+.85;g.Sound("jingle");
        }
        // The pet trails 29 px behind the bell. On a ledge it stays 46 px inside the ledge edges;
        // otherwise it uses the ground clamp with a 45 px margin.
        if(bellPlaySupportId!=0){
            var ledge=g.Room.Platforms.FirstOrDefault(p=>p.Id==bellPlaySupportId);
            if(ledge.Id!=0){
                g.PetPosition=new(Game.ClampWithinMargin(bell.X-facing*29,ledge.Bounds.Left,ledge.Bounds.Right,46),ledge.Bounds.Top-32);
            }else g.PetPosition=new(g.ClampPetX(bell.X-facing*29,g.PetPosition.Y,45),bell.Floor(g.Ground)-32);
        }else g.PetPosition=new(g.ClampPetX(bell.X-facing*29,g.PetPosition.Y,45),bell.Floor(g.Ground)-32);
        if(PoseTime>bellMotionDuration){
            bell.InUse=false;RestoreBellLedgeOrFall(g);TargetItem=null;bellPlaySupportId=0;if(!Falling)Set(PetPose.Sniff);
            g.Room.Complete(CareAction.Played,g,ItemKind.Jingle,true);
            g.Say(Dialogue.Pick(voice,Dialogue.Jingle),4,false);
        }
        return true;
    }
    // Dropping the player's ball has bounded side and upward speed.
    internal static Vector BallRelease(double directionRoll,double speedRoll,double liftRoll)=>new((directionRoll<.5?-1:1)*(120+Math.Clamp(speedRoll,0,1)*260),-(185+Math.Clamp(liftRoll,0,1)*210));
    /// <summary>
    /// True for 30 % of rolls.
    /// </summary>
    internal static bool RepeatBallKick(double roll)=>Math.Clamp(roll,0,.999999)<.3;
    /// <summary>
    /// Puts the pet back onto the ledge the bell play began on, or makes it fall if that ledge is
    /// gone; it does nothing when play began on the ground.
    /// </summary>
    private void RestoreBellLedgeOrFall(Game g){
        if(bellPlaySupportId==0)return;
        var ledge=g.Room.Platforms.FirstOrDefault(p=>p.Id==bellPlaySupportId);
        if(ledge.Id==0){Fall(g);return;}
        // The ledge counts as touching ground when its bottom is within 14 px of the ground below
        // its centre.
        platform=ledge.Bounds;supportId=ledge.Id;platformTouchesGround=ledge.Bounds.Bottom>=g.PetGroundAt(new(ledge.Bounds.Left+ledge.Bounds.Width/2,ledge.Bounds.Bottom))-14;stage=3;
        // Exploring continues for at least 8 more seconds from here, keeping any longer existing
        // deadline.
        explorePasses=0;edgePauseUntil=0;exploreUntil=Math.Max(exploreUntil,g.Time+8);
        exploreTargetX=Game.ClampWithinMargin(g.PetPosition.X,ledge.Bounds.Left,ledge.Bounds.Right,46);
        g.PetPosition=new(exploreTargetX,ledge.Bounds.Top-32);fallVelocity=tossVelocityX=0;
    }
    /// <summary>
    /// Dribbles the ball in front of the pet for 4.2 s and then kicks it loose with a random
    /// BallRelease velocity.
    /// </summary>
    private bool BallPlayStep(Game g,double dt,PetItem item){
        if(Pose!=PetPose.BallPlay){
            g.FacingRight=item.X>=g.PetPosition.X;item.InUse=true;item.Falling=false;item.VelocityX=item.FallVelocity=0;
            Set(PetPose.BallPlay);g.Sound("play");
        }
        double direction=g.FacingRight?1:-1;double progress=Math.Clamp(PoseTime/4.2,0,1);
        // The ball's lead shrinks from 58 to 44 px over the first 30 %, bounces between 44 and 52
        // px in the middle, then grows to 56 px. For example, progress 0.15 gives 51 and progress
        // 0.84 gives 50.
        double forward=progress<.3?58-(14*(progress/.3)):progress<.68?44+Math.Abs(Math.Sin(PoseTime*8))*8:44+12*((progress-.68)/.32);
        var position=BallBounds.Clamp(g,new(g.PetPosition.X+direction*forward,g.PetPosition.Y+32-Math.Max(0,Math.Sin(PoseTime*8))*12));
        item.X=position.X;item.Y=position.Y;item.Rotation+=direction*dt*150;
        if(PoseTime>4.2){
            var release=BallRelease(random.NextDouble(),random.NextDouble(),random.NextDouble());
            item.InUse=false;item.Falling=true;item.FallVelocity=release.Y;item.VelocityX=release.X;
            // On a repeat kick the pet keeps the ball as its target and chases it; runUntil is
            // only extended, never shortened.
            if(RepeatBallKick(random.NextDouble())){
                TargetItem=item;double runSeconds=RunSeconds(random.NextDouble());ballChaseUntil=g.Time+runSeconds;runUntil=Math.Max(runUntil,ballChaseUntil);Set(PetPose.Walk);
            } else {
                TargetItem=null;ballChaseUntil=0;Set(PetPose.Sniff);
            }
            g.Room.Complete(CareAction.Played,g,ItemKind.Ball,true);
        }
        return true;
    }
    /// <summary>
    /// Carries the plush as a backpack: during the put-on time it is held 30 px in front of the
    /// pet, and afterwards it sits 18 px behind while the pet wanders between random destinations
    /// until plushCarryUntil.
    /// </summary>
    private bool PlushCarryStep(Game g,double dt,PetItem plush){
        if(Pose!=PetPose.PlushCarry){
            movingWithBackpack=backpackFalling=false;backpackFallLag=0;
            g.FacingRight=plush.X>=g.PetPosition.X;
            plush.InUse=true;
            // A resumed backpack keeps its paused end time, while that pause is still running, but
            // lasts at least the put-on time; a fresh carry lasts the put-on time plus 300 to 900 s.
            plushCarryUntil=resumingBackpack&&g.Time<pausedBackpackUntil?Math.Max(g.Time+BackpackPutOnSeconds,pausedBackpackUntil):g.Time+BackpackPutOnSeconds+PlushCarrySeconds(random.NextDouble());
            resumingBackpack=false;
            Set(PetPose.PlushCarry);Emote=PetEmote.Heart;emoteUntil=g.Time+4;
            ChoosePlushDestination(g);
            g.Say(Dialogue.Pick(voice,Dialogue.PlushVisit),5,false);g.Sound("play");
        }
        if(PoseTime<BackpackPutOnSeconds){
            plush.X=g.PetPosition.X-(g.FacingRight?-30:30);plush.Y=g.PetPosition.Y+32;
            plush.Falling=false;return true;
        }
        // Below 25 energy the pet heads at 44 px/s for the nearest house on its own level, within
        // 6 px of its height. On reaching it, the pet leaves the backpack 61 px beside the house
        // and settles in quietly.
        if(Memory.Energy<25){
            var home=g.Room.Items.Where(i=>i.Kind==ItemKind.House&&!i.Falling&&!i.Dragging
                &&g.IsPetPointAllowed(new(i.X,i.Floor(g.Ground)-1))&&Math.Abs(g.PetPosition.Y-(i.Floor(g.Ground)-32))<=6)
                .OrderBy(i=>Math.Abs(i.X-g.PetPosition.X)).FirstOrDefault();
            if(home!=null){
                double dx=Math.Clamp(home.X-g.PetPosition.X,-44*dt,44*dt);
                if(Math.Abs(dx)>.01)g.FacingRight=dx>0;
                g.PetPosition+=new Vector(dx,0);StepDistance+=Math.Abs(dx);
                plush.X=g.PetPosition.X-(g.FacingRight?18:-18);plush.Y=g.PetPosition.Y+32;plush.Falling=false;
                if(Math.Abs(home.X-g.PetPosition.X)<2){
                    plush.InUse=false;plush.BeingDraggedByPet=false;
                    plush.X=home.X+(g.FacingRight?-61:61);plush.Y=home.Floor(g.Ground);
                    plush.VelocityX=plush.FallVelocity=0;plush.Falling=false;TargetItem=null;
                    sleepingWithBackpack=false;
                    g.Room.LayoutChanged();
                    SettleInBed(g,home,true);
                }
                return true;
            }
        }
        double target=Math.Clamp(actionTarget.X-g.PetPosition.X,-44*dt,44*dt);
        if(Math.Abs(target)>.01)g.FacingRight=target>0;
        g.PetPosition+=new Vector(target,0);StepDistance+=Math.Abs(target);
        plush.X=g.PetPosition.X-(g.FacingRight?18:-18);plush.Y=g.PetPosition.Y+32;plush.Falling=false;
        // Arriving with carry time left picks a new destination, so the pet keeps pacing.
        if(Math.Abs(actionTarget.X-g.PetPosition.X)<2&&g.Time<plushCarryUntil)ChoosePlushDestination(g);
        if(g.Time>=plushCarryUntil){
            plush.InUse=false;plush.X=g.PetPosition.X-(g.FacingRight?22:-22);plush.Y=g.PetPosition.Y+32;
            plush.VelocityX=plush.FallVelocity=0;TargetItem=null;Set(PetPose.Sniff);
            g.Room.Complete(CareAction.Played,g,ItemKind.Plush,true);
            g.Room.LayoutChanged();
        }
        return true;
    }
    /// <summary>
    /// Picks a random X within the area or platform shrunk by 55 px. Any pick within 80 px of the
    /// pet is replaced by the far end. With left 100, right 500 and the pet at 300, a pick of 330
    /// becomes 100.
    /// </summary>
    private void ChoosePlushDestination(Game g){
        double left=platform?.Left+55??g.PetAreaAt(g.PetPosition).Left+55;
        double right=platform?.Right-55??g.PetAreaAt(g.PetPosition).Right-55;
        double width=Math.Max(1,right-left);
        double target=left+random.NextDouble()*width;
        if(Math.Abs(target-g.PetPosition.X)<80)target=g.PetPosition.X<(left+right)/2?right:left;
        actionTarget=new(target,g.PetPosition.Y);
    }
    /// <summary>
    /// Maps a roll to 300 to 900 s.
    /// </summary>
    internal static double PlushCarrySeconds(double roll)=>300+Math.Clamp(roll,0,1)*600;
    /// <summary>
    /// Releases the current item and records the reaction. A pet more than 6 px off the ground line
    /// is made to fall; otherwise it resumes a paused backpack if there is one, and sniffs if not.
    /// </summary>
    private void FinishItem(Game g){
        if(TargetItem!=null){TargetItem.InUse=false;CompleteManualReaction(g,TargetItem.Kind);}
        TargetItem=null;
        if(Math.Abs(g.PetPosition.Y-(g.Ground-32))>6){Fall(g);return;}
        if(!ResumePausedBackpack(g))Set(PetPose.Sniff);
    }
    /// <summary>
    /// Reachable means the same pet area and the same level within 6 px. On the ground the item
    /// must also be unsupported; on a ledge it must lie within the ledge's x span and share its
    /// support or sit within 4 px of its top.
    /// </summary>
    private bool ItemIsReachable(Game g,PetItem item){
        if(g.PetAreaAt(g.PetPosition)!=g.PetAreaAt(new(item.X,item.Floor(g.Ground)-1)))return false;
        if(Math.Abs(g.PetPosition.Y-(item.Floor(g.Ground)-32))>6)return false;
        if(supportId==0)return item.SupportId==0;
        if(platform is not Rect top)return false;
        return item.X>=top.Left&&item.X<=top.Right&&(item.SupportId==supportId||Math.Abs(item.Floor(g.Ground)-top.Top)<4);
    }
    internal bool ItemIsReachableForTest(Game g,PetItem item)=>ItemIsReachable(g,item);
    /// <summary>
    /// Cycles 0 to 4 in turn: 0 burrows toward the item, 1 asks for a lift, and 2 to 4 only show a
    /// thought.
    /// </summary>
    private int NextUnreachableDecision()=>unreachableDecisions++%5;
    private void ConsiderUnreachableItem(Game g,PetItem item){
        if(TravelToOtherMonitorItem(g,item))return;
        int choice=NextUnreachableDecision();
        if(choice==0){
            ThoughtItem=null;thoughtUntil=0;
            // The item's platform is found by id, or by spanning the item within 4 px of its top;
            // none found means a ground burrow.
            var support=g.Room.Platforms.FirstOrDefault(p=>p.Id==item.SupportId||(item.X>=p.Bounds.Left&&item.X<=p.Bounds.Right&&Math.Abs(item.Floor(g.Ground)-p.Bounds.Top)<4));
            if(support.Id!=0)BeginBurrow(g,new(item.X,item.Floor(g.Ground)-32),item,support.Bounds,support.Id);
            else BeginBurrow(g,new(item.X,item.Floor(g.Ground)-32),item,null,0);
            return;
        }
        ThoughtItem=item.Kind;thoughtUntil=g.Time+6+random.NextDouble()*3;
        item.InUse=false;TargetItem=null;
        if(choice==1){
            liftRequestedItem=item;
            // The lowercased item name fills the format placeholder in the lift request line.
            string itemName=PetItem.Name(item.Kind).ToLowerInvariant();
            g.Say(string.Format(Dialogue.Pick(voice,Dialogue.ItemLiftRequest),itemName),6,false);
        }
        Set(PetPose.Sniff);
    }
    /// <summary>
    /// Curls the pet up in a bed after checking there is room on that level, and falls instead if
    /// not. A paused backpack is laid 61 px left of the bed, and all ledge and sleep-carry state is
    /// cleared. quiet skips the greeting and sound.
    /// </summary>
    private void SettleInBed(Game g,PetItem bed,bool quiet=false){
        if(!HasLedgeRoom(g,bed.X,bed.Floor(g.Ground))){TargetItem=null;Fall(g);return;}
        var backpack=pausedBackpack;
        if(backpack!=null){backpack.InUse=false;backpack.Falling=false;backpack.X=bed.X-61;backpack.Y=bed.Floor(g.Ground);backpack.VelocityX=backpack.FallVelocity=0;}
        backpackDuringCare=false;
        bed.InUse=false;pausedBackpack=null;resumingBackpack=false;TargetItem=null;restingBed=bed;houseExitSide=0;platform=null;supportId=0;carriedAsleep=sleepCarryTooFast=sleepAfterLanding=exhaustedAfterLanding=false;floorSleepTarget=75;bedPosition=new(bed.X,bed.Floor(g.Ground));g.PetPosition=new(bed.X,bedPosition.Y-32);Set(PetPose.Curl);
        // The first dream comes 5 to 13 s after settling.
        nextDreamAt=g.Time+5+random.NextDouble()*8;
        if(!quiet){
            g.Say(Dialogue.Pick(voice,bed.Kind==ItemKind.House?Dialogue.HouseVisit:bed.Kind==ItemKind.Cushion?Dialogue.CushionVisit:Dialogue.Bed),4,false);
            g.Sound("sleepy");
        }
    }
    /// <summary>
    /// Returns false only when leaving the bed makes the pet fall. A bed on a ledge puts the pet
    /// back on that ledge, exploring toward its farther end for 14 to 22 s.
    /// </summary>
    private bool LeaveRestingSpot(Game g){
        var bed=restingBed;restingBed=null;
        if(bed==null)return true;
        CompleteManualReaction(g,bed.Kind);
        houseExitSide=0;
        double bedFloor=bed.Floor(g.Ground);
        var ledge=g.Room.Platforms.FirstOrDefault(p=>p.Id==bed.SupportId||(bed.X>=p.Bounds.Left&&bed.X<=p.Bounds.Right&&Math.Abs(bedFloor-p.Bounds.Top)<4));
        if(ledge.Id!=0){
            platform=ledge.Bounds;supportId=ledge.Id;platformTouchesGround=ledge.Bounds.Bottom>=g.PetGroundAt(new(ledge.Bounds.Left+ledge.Bounds.Width/2,ledge.Bounds.Bottom))-14;stage=3;
            // The min and max keep the range valid on ledges narrower than 92 px; a 60 px ledge at
            // 0 gives 14 to 46.
            double safeLeft=Math.Min(ledge.Bounds.Right-46,ledge.Bounds.Left+46);
            double safeRight=Math.Max(ledge.Bounds.Left+46,ledge.Bounds.Right-46);
            g.PetPosition=new(Math.Clamp(g.PetPosition.X,safeLeft,safeRight),ledge.Bounds.Top-32);
            
            exploreTargetX=g.PetPosition.X<ledge.Bounds.Left+ledge.Bounds.Width/2?safeRight:safeLeft;
            exploreUntil=g.Time+14+random.NextDouble()*8;explorePasses=0;edgePauseUntil=0;
            return true;
        }
        platform=null;
        supportId=0;
        stage=0;
        double ground=g.PetGroundAt(new(bed.X,bedFloor));
        // A bed floor more than 4 px above the ground below it means the bed is hanging, so the
        // pet drops from there.
        if(bedFloor<ground-4){
            g.PetPosition=new(bed.X,bedFloor-32);
            Fall(g);
            return false;
        }
        g.Ground=ground;
        var area=g.PetAreaAt(new(bed.X,ground));
        // A house lets the pet out where it already stands; other beds put it at the bed's X.
        // Either way it stays 45 px inside the area edges.
        double exitX=bed.Kind==ItemKind.House?g.PetPosition.X:bed.X;
        g.PetPosition=new(Math.Clamp(exitX,area.Left+45,area.Right-45),ground-32);
        return true;
    }
}
