/*
 * Draws one Game's state into a WPF element on each OnRender call. In Companion and Paused modes
 * it draws the pet and its room items, holes, portals, held items and at most one speech, thought,
 * dream or emote bubble. In the other modes it draws the boss-battle arena, HUD, shots, the cursor
 * player and the result card. Rectangles passed to SetHiddenRegions are cut out of the companion
 * drawing by a cached clip geometry, which is rebuilt when the regions or the element size change.
 * Static helpers work out bubble and dream rectangles and item visibility, so layout can be
 * checked without rendering.
 */
using System; using System.Collections.Generic; using System.Linq;
using System.Windows; using System.Windows.Media;
namespace JaldeVik;
/// <summary>
/// The bubble section of OnRender uses an else-if chain after choosing by priority, so a frame
/// draws no more than one companion bubble; this constant reports that to callers.
/// </summary>
public sealed class GameView:FrameworkElement { internal const bool CompanionBubblesUseSingleDrawBranchForTest=true;
/// <summary>
/// The hedgehog body is drawn at 0.7 of its art size times PixelAssets.UserScale. Its ground line
/// sits 32 pixels below PetPosition, and items, holes and held foregrounds are anchored there.
/// </summary>
internal const double HazelRenderScale=.7, HazelGroundAnchorOffset=32d;
 public readonly Game Game; public bool PreviewBackground; public GameView(Game g){Game=g;hiddenRegions=Array.Empty<Rect>();}
 /// <summary>
 /// Holds a private array copy of the caller's list, so later changes to that list have no effect
 /// until SetHiddenRegions is called again.
 /// </summary>
 private IReadOnlyList<Rect> hiddenRegions=Array.Empty<Rect>();
 /// <summary>
 /// Cached exclusion clip, valid only for visibilityMaskSize; it is set back to null whenever the
 /// regions change.
 /// </summary>
 private Geometry? visibilityMask;
 private Size visibilityMaskSize;
 public void SetHiddenRegions(IReadOnlyList<Rect> regions)
 { if(hiddenRegions.SequenceEqual(regions))return; hiddenRegions=regions.ToArray(); visibilityMask=null; InvalidateVisual(); }
 /// <summary>
 /// True when any region overlaps the bounds; an empty list always gives false.
 /// </summary>
 internal static bool RegionCovered(Rect bounds,IReadOnlyList<Rect> regions)=>regions.Any(r=>r.IntersectsWith(bounds));
 /// <summary>
 /// The two 182×46 buttons sit side by side below centre, with Back ending 8 pixels left of centre
 /// and Retry starting 8 pixels right of it. Result draws them at these same rectangles.
 /// </summary>
 public Rect BackButton => new(Game.Width/2-190,Game.Height/2+145,182,46);
 public Rect RetryButton => new(Game.Width/2+8,Game.Height/2+145,182,46);
 protected override void OnRender(DrawingContext dc){ double w=ActualWidth,h=ActualHeight;
  // Only companion and paused frames are masked; battle frames ignore the hidden regions.
  bool maskHiddenRegions=(Game.Mode==Mode.Companion||Game.Mode==Mode.Paused)&&hiddenRegions.Count>0;
  // Starts from the full element rectangle and subtracts each hidden rectangle in turn. The result
  // is frozen and reused until the size or the regions change. The pushed clip is popped at the
  // end of OnRender.
  if(maskHiddenRegions){ if(visibilityMask==null||visibilityMaskSize!=new Size(w,h)){ Geometry g=new RectangleGeometry(new Rect(0,0,w,h)); foreach(Rect r in hiddenRegions)g=new CombinedGeometry(GeometryCombineMode.Exclude,g,new RectangleGeometry(r)); g.Freeze(); visibilityMask=g; visibilityMaskSize=new Size(w,h);} dc.PushClip(visibilityMask); }
  // The preview backdrop adds faint vertical grid lines every 40 pixels.
  if(PreviewBackground){Art.Box(dc,new Rect(0,0,w,h),Color.FromRgb(34,47,57));for(int x=0;x<w;x+=40)dc.DrawLine(new Pen(Art.Brush(Art.Cyan,.04),1),new Point(x,0),new Point(x,h));}
  // Rest-scene art applies only to a hedgehog, so other kinds always get a null bed here.
  if(Game.Mode==Mode.Companion||Game.Mode==Mode.Paused){ if(Game.UsesPetBrain){ PetItem? pokeBed=Game.Pet.Kind==CompanionKind.Hedgehog ? Game.Pet.RestingBedForRender : null;
    // A tuck needs a sleeping pet and a blanket with Variant 1. tuckAge stays -1 when no start
    // time was recorded or it is negative.
    var tuckBlanket=Game.Pet.Asleep ? Game.Room.Items.FirstOrDefault(i=>i.Kind==ItemKind.Blanket && i.Variant==1) : null;
    bool tuckActive=tuckBlanket!=null; double tuckAge=tuckBlanket?.TuckStartedAt is double tucked && tucked>=0 ? Game.Time-tucked : -1;
    // Items filtered out by ShouldDrawCompanionItem are skipped. Each remaining item is scaled
    // about its own x and floor, so a user scale grows it in place on the ground.
    foreach(var it in Game.Room.Items) if(ShouldDrawCompanionItem(it,Game.Pet,pokeBed,Game.Room.Items)){ var itemAnchor=Game.PetPosition+new Vector(0,HazelGroundAnchorOffset);
      var hedgehogItemScale=PixelAssets.UserScale;
      if(Math.Abs(hedgehogItemScale-1)>.001)dc.PushTransform(new ScaleTransform(hedgehogItemScale,hedgehogItemScale,it.X,it.Floor(Game.Ground)));
      bool drewItem=PixelAssets.DrawInteractiveItem(dc,it,Game.Ground,Game.Pet,itemAnchor,Game.FacingRight);
      // RoomArt is the fallback when PixelAssets has no interactive art for the item.
      if(!drewItem)RoomArt.Draw(dc,it,Game.Ground,Game.Time);
      if(Math.Abs(hedgehogItemScale-1)>.001)dc.Pop(); }
    foreach(var f in Game.Flies) CompanionArt.Fly(dc,f.P,Game.Time);
    // A hedgehog's entry hole opens with dig progress: PoseTime over DigDuration while digging,
    // full size otherwise. Other kinds get a portal sized by HoleLife.
    if(Game.Pet.HoleLife>0){ if(Game.Pet.Kind==CompanionKind.Hedgehog)PixelAssets.DrawHole(dc,Game.Pet.Hole,Game.Pet.Pose==PetPose.Dig?Game.Pet.PoseTime/Game.Pet.DigDuration:1,Game.FacingRight); else CompanionArt.Portal(dc,Game.Pet.Hole,Game.Pet.HoleLife,Game.Pet.WaterPortal); }
    // While the hedgehog settles after emerging, the exit hole shrinks from 1 to 0.65. For
    // example, halfway through EmergeSettleDuration it is drawn at 0.825.
    if(Game.Pet.ExitHoleLife>0){ if(Game.Pet.Kind==CompanionKind.Hedgehog&&Game.Pet.Pose==PetPose.Emerging)PixelAssets.DrawHole(dc,Game.Pet.ExitHole,1,Game.FacingRight); else if(Game.Pet.Kind==CompanionKind.Hedgehog&&Game.Pet.Pose==PetPose.EmergeSettle)PixelAssets.DrawHole(dc,Game.Pet.ExitHole,1-Game.Pet.PoseTime/Game.Pet.EmergeSettleDuration*.35,Game.FacingRight); else if(Game.Pet.Kind==CompanionKind.Hedgehog)PixelAssets.DrawHole(dc,Game.Pet.ExitHole,1,Game.FacingRight); else CompanionArt.Portal(dc,Game.Pet.ExitHole,Game.Pet.ExitHoleLife,Game.Pet.WaterPortal); }
    // Breaking out shows a fixed-life water portal, or a hole that grows with PoseTime over
    // BreakOutDuration. The royalWear scope is disposed when the not-underground block ends.
    if(Game.Pet.Pose==PetPose.BreakingOut){ if(Game.Pet.WaterPortal)CompanionArt.Portal(dc,Game.Pet.ExitHole,3,true);else PixelAssets.DrawHole(dc,Game.Pet.ExitHole,Game.Pet.PoseTime/Game.Pet.BreakOutDuration,Game.FacingRight); } if(!Game.Pet.HiddenUnderground){ using var royalWear=RoyalWearArt.For(Game);
      // With UserScale 1.5 a hedgehog renders at 1.05. digT and emergeT are clamped to 0..1 and
      // are 0 outside their poses.
      bool hedgehog=Game.Pet.Kind==CompanionKind.Hedgehog; double renderScale=hedgehog ? HazelRenderScale*PixelAssets.UserScale : 1d,pivotY=hedgehog ? HazelGroundAnchorOffset : 0; double digT=Game.Pet.Pose==PetPose.Dig?Math.Clamp(Game.Pet.PoseTime/Game.Pet.DigDuration,0,1):0, emergeT=Game.Pet.Pose==PetPose.Emerging? Math.Clamp(Game.Pet.PoseTime/Game.Pet.EmergeDuration,0,1):0;
      bool scaleRestScene=pokeBed!=null&&Math.Abs(PixelAssets.UserScale-1)>.001;
      // The rest scene is scaled about the bed's x and floor, like room items, and popped right
      // after drawing.
      if(scaleRestScene)dc.PushTransform(new ScaleTransform(PixelAssets.UserScale,PixelAssets.UserScale,pokeBed!.X,pokeBed.Floor(Game.Ground)));
      bool drewRestScene=pokeBed!=null&&PixelAssets.DrawRestScene(dc,pokeBed,Game.Ground,Game.Pet.Pose,Game.Pet.PoseTime,Game.FacingRight);
      if(scaleRestScene)dc.Pop();
      // The clip cuts the hedgehog off at the ground line (PetPosition.Y plus the 32 pixel anchor offset)
      // so it appears to sink into the hole; the height is kept at least 1 so the clip rectangle
      // is never empty. This clip is popped by the kind check after the body is drawn.
      if(!drewRestScene){ if(hedgehog)dc.PushClip(new RectangleGeometry(new Rect(0,0,w,Math.Max(1,Game.PetPosition.Y+HazelGroundAnchorOffset))));
      // Layer carries hole progress into CompanionArt.Draw. It is the dig or emerge fraction, 1
      // while settling, and -1 for every other pose.
      double layer=Game.Pet.Pose==PetPose.Dig?digT:Game.Pet.Pose==PetPose.Emerging?emergeT:Game.Pet.Pose==PetPose.EmergeSettle?1:-1;
      // Leaving the house is drawn as emerging, and sleeping while held is drawn as sleep,
      // whatever the brain's pose is.
      var drawPose=Game.Pet.HouseExiting?PetPose.Emerging:Game.Pet.SleepingWhileHeld?PetPose.Sleep:Game.Pet.Pose;
      var bodyPivot=Game.PetPosition+new Vector(0,pivotY);
      // A backpack flagged as behind the pet is drawn before the body so the body covers it.
      // Otherwise it is drawn after the body.
      if(Game.Pet.CareBackpackBehindForRender){ if(Game.Pet.CareBackpackForRender is {} backpack)PixelAssets.DrawHeldItemForeground(dc,backpack,Game.Ground,Game.Pet,bodyPivot,false); }
      // Spin dash, toy play, quiet-together and the normal body are mutually exclusive. Only the
      // normal body gets the together scale, pushed about the body pivot.
      if(Game.Pet.SpinDashActive)
        PixelAssets.DrawSpinDash(dc,bodyPivot,renderScale,Game.Pet.SpinDashStageForRender,Game.Pet.SpinDashStageProgressForRender,Game.Pet.PoseTime,Game.FacingRight,Game.Pet.SpinDashVelocityForRender);
      else if(Game.Pet.ToyActive)NewToyArt.DrawHazel(dc,Game);
      else if(Game.Pet.QuietTogetherActive)PixelAssets.DrawTogetherQuiet(dc,bodyPivot,renderScale,Game.Pet.PoseTime,Game.FacingRight);
      else{var scale=Game.Pet.TogetherScaleForRender;bool scaleBody=Math.Abs(scale.X-1)>.001||Math.Abs(scale.Y-1)>.001;if(scaleBody)dc.PushTransform(new ScaleTransform(scale.X,scale.Y,bodyPivot.X,bodyPivot.Y));CompanionArt.Draw(dc,Game.Pet.Kind,bodyPivot,renderScale,drawPose,Game.Time,Game.Pet.PoseTime,Game.FacingRight,Game.Pet.StepDistance,Game.Pet.Emote,Game.Pet.CareBackpackForRender!=null||Game.Pet.SleepingWithBackpackForRender||Game.Pet.BackpackFallingForRender?drawPose:Game.Pet.PreviousPose,Game.Pet.TransitionProgress,layer,Game.Pet.Running||Game.Pet.TogetherDeskResetActive,Game.Pet.TargetItem?.Kind??Game.Pet.TogetherRenderItemForRender);if(scaleBody)dc.Pop();}
      if(Game.Pet.Kind==CompanionKind.Hedgehog)dc.Pop(); }
      // The rest foreground is drawn after the body so the bed's front parts overlap it.
      if(drewRestScene&&pokeBed!=null)PixelAssets.DrawRestForeground(dc,pokeBed,Game.Ground);
      if(!Game.Pet.CareBackpackBehindForRender){var backpack=Game.Pet.CareBackpackForRender;if(backpack!=null)PixelAssets.DrawHeldItemForeground(dc,backpack,Game.Ground,Game.Pet,Game.PetPosition+new Vector(0,HazelGroundAnchorOffset),false);}
      // No held item is drawn during a spin dash.
      if(!Game.Pet.SpinDashActive){var heldItem=Game.Pet.TargetItem;if(heldItem!=null)PixelAssets.DrawHeldItemForeground(dc,heldItem,Game.Ground,Game.Pet,Game.PetPosition+new Vector(0,HazelGroundAnchorOffset),false);}
      // A together water moment creates a temporary filled water item at the pet's ground point;
      // it is not added to the room. Snooze bubbles follow when the pose calls for them.
      if(Game.Pet.TogetherRenderItemForRender==ItemKind.Water){var water=new PetItem{Kind=ItemKind.Water,InUse=true,Filled=true,X=Game.PetPosition.X,Y=Game.PetPosition.Y+HazelGroundAnchorOffset};PixelAssets.DrawHeldItemForeground(dc,water,Game.Ground,Game.Pet,Game.PetPosition+new Vector(0,HazelGroundAnchorOffset),true);}      if(PixelAssets.ShouldDrawSnoozeBubbles(Game.Pet.Pose))PixelAssets.DrawSnoozeBubbles(dc,Game.PetPosition+new Vector(0,HazelGroundAnchorOffset),renderScale,Game.Time,Game.FacingRight); }
    // The tucked blanket is drawn outside the not-underground block, so it appears whenever the
    // pet is asleep with a Variant 1 blanket.
    if(tuckActive)RoomArt.DrawTuckedBlanket(dc,Game.PetPosition,tuckAge,Game.FacingRight);
    // Priority runs speech, then thought, then dream, then emote, and each flag is false if an
    // earlier one is true. Each key string combines the kind, the content and the expiry written
    // with the "R" round-trip format, so a new message or a new expiry is a separate bubble for
    // ShouldShowCompanionBubble. Sleep blocks speech and thought, while a dream requires sleep.
    bool speech=!Game.Pet.Asleep && Game.ShouldShowCompanionBubble($"text:{Game.MessageUntil:R}",Game.MessageUntil), thought=!speech && !Game.Pet.Asleep && Game.Pet.ThoughtItem!=null &&
      Game.ShouldShowCompanionBubble($"thought:{Game.Pet.ThoughtItem}:{Game.Pet.ThoughtUntilForRender:R}",Game.Pet.ThoughtUntilForRender), dream=!speech && !thought && ShouldRenderDreamBubble(Game.Pet.Asleep,Game.Pet.DreamText) &&
      Game.ShouldShowCompanionBubble($"dream:{Game.Pet.DreamText}:{Game.Pet.DreamUntilForRender:R}",Game.Pet.DreamUntilForRender), emote=!speech && !thought && !dream && Game.Pet.Emote!=PetEmote.None && !Game.Pet.Burrowing && Game.ShouldShowCompanionBubble($"emote:{Game.Pet.Emote}:{Game.Pet.EmoteUntilForRender:R}",Game.Pet.EmoteUntilForRender);
      if(speech)Bubble(dc,Game.VisibleCompanionBubbleMessage,CompanionFaceAnchor(),280);else if(thought)WantedItemBubble(dc,Game.Pet.ThoughtItem!.Value,Game.PetPosition);else if(dream)DreamBubble(dc,Game.Pet.DreamText,Game.Pet.DreamNeedsCare,Game.PetPosition);else if(emote)HedgehogArt.DrawEmote(dc,Game.PetPosition,Game.Pet.Emote,Game.Time,new Size(w,h));
      // The achievement card stays up until the brain's achievement time passes.
      if(Game.Time<Game.Pet.SpinDashAchievementUntilForRender)SpinDashAchievement(dc,w,h);
      }else Art.Goblin(dc,Game.PetPosition,4,Art.Skins[Game.Skin],Game.Time,Game.FacingRight,climb:Game.Climbing); if(Game.Mode==Mode.Paused)Bubble(dc,"Paused · Ctrl + Shift + P to resume",CompanionFaceAnchor(),290); }
  else { Art.Box(dc,new Rect(0,0,w,h),Art.Ink,.78); var a=Game.Arena; for(double x=a.Left;x<a.Right;x+=44)for(double y=a.Top;y<a.Bottom;y+=44)Art.Box(dc,new Rect(x,y,2,2),Art.Paper,.09); Art.Box(dc,a,Art.Ink,.05,strokeWidth:8,stroke:Color.FromRgb(65,80,85)); Hud(dc,w);
   // The boss ring's radius swings between 72 and 84 pixels, with a period of 2π/3 seconds. Its
   // colour goes gold in phase 2 and coral in phase 3.
   if(Game.Mode!= Mode.Victory){ var c=Game.Phase==3?Art.Coral:Game.Phase==2?Art.Gold:Art.Skins[Game.Skin]; dc.DrawEllipse(null,new Pen(Art.Brush(c,.15),2),Game.PetPosition,78+Math.Sin(Game.Time*3)*6,78+Math.Sin(Game.Time*3)*6); Art.Goblin(dc,Game.PetPosition,7,c,Game.Time,Game.FacingRight,true,Game.HitFlash>0); }
   // Friendly shots trail a line back by 0.015 s of their velocity. Enemy shots get a small
   // paper-coloured core instead.
   foreach(var s in Game.Shots){ var c=s.Friendly?Art.Cyan:Game.Phase==3?Art.Coral:Art.Gold; dc.DrawEllipse(Art.Brush(c,.1),null,s.P,s.Radius+6,s.Radius+6); if(s.Friendly)dc.DrawLine(new Pen(Art.Brush(c,.6),3),s.P-s.V*.015,s.P); Art.Box(dc,new Rect(s.P.X-s.Radius,s.P.Y-s.Radius,s.Radius*2,s.Radius*2),c); if(!s.Friendly)Art.Box(dc,new Rect(s.P.X-2,s.P.Y-2,4,4),Art.Paper); }
   if(Game.Mode is Mode.Battle or Mode.Countdown)DrawPlayer(dc);
   if(Game.Time<Game.MessageUntil&&Game.Mode==Mode.Battle)Bubble(dc,Game.Message,new Point(w/2,h-42),450);
   // The count shows 3 for StateTime below 1, 2 for StateTime below 2, and then stays at 1 instead
   // of reaching zero.
   if(Game.Mode==Mode.Countdown){Art.Center(dc,"READY, CURSOR?",w/2,h/2-60,16,Art.Lime,true);Art.Center(dc,Math.Max(1,3-(int)Game.StateTime).ToString(),w/2,h/2-44,76,Art.Paper,true);Art.Center(dc,"Hold left click to fire  •  Right click for a shield",w/2,h/2+65,17,Art.Paper,false);Art.Center(dc,"RETURN TO HAZEL FROM THE CONTROL PANEL",w/2,h/2+100,14,Art.Coral,true);}
   if(Game.Mode is Mode.Defeat or Mode.Victory)Result(dc,w,h);
   if(Game.Mode==Mode.Paused){Art.Box(dc,new Rect(0,0,w,h),Art.Ink,.7);Art.Center(dc,"PAWS ON BREAK",w/2,h/2-30,36,Art.Lime,true);Art.Center(dc,"Ctrl + Shift + P to resume  /  Esc to return to companion",w/2,h/2+30,17,Art.Paper,false);} }
  // Sparks fade with their remaining life fraction, clamped to 0..1. Colour codes 1 to 3 select
  // coral, cyan or gold, and any other value gives lime.
  foreach(var s in Game.Sparks)Art.Box(dc,new Rect(s.P.X,s.P.Y,4,4),s.Color==1?Art.Coral:s.Color==2?Art.Cyan:s.Color==3?Art.Gold:Art.Lime,Math.Clamp(s.Life/s.MaxLife,0,1));
  if(maskHiddenRegions)dc.Pop(); }
 private void SpinDashAchievement(DrawingContext dc,double width,double height){
   const double cardWidth=212,cardHeight=48;
   // The card is centred 112 pixels above the pet and kept 10 pixels inside the element. The
   // Math.Max keeps the clamp's upper bound from falling below its lower bound in a small window.
   // For example, with width 800 and pet X 790, x becomes min(684, 578) = 578.
   double x=Math.Clamp(Game.PetPosition.X-cardWidth/2,10,Math.Max(10,width-cardWidth-10));
   double y=Math.Clamp(Game.PetPosition.Y-112,10,Math.Max(10,height-cardHeight-10));
   Art.Box(dc,new Rect(x,y,cardWidth,cardHeight),Color.FromRgb(8,27,44),.97,10,Color.FromRgb(75,219,247));
   Art.Text(dc,"SECRET ACHIEVEMENT",x+14,y+7,10,Color.FromRgb(111,225,255),true,true,2000);
   Art.Text(dc,"⚡  SPIN DASH",x+14,y+22,17,Color.FromRgb(255,211,83),true,true,2000);
 }
 /// <summary>
 /// A trash lid is hidden while the bin whose Id equals the lid's Label is filled. A plush in use
 /// is hidden while it is the pet's target, because the pet draws it as held. With no items list,
 /// the lid rule is skipped.
 /// </summary>
 internal static bool ShouldDrawCompanionItem(PetItem item,HedgehogBrain pet,PetItem? illustratedRest,IReadOnlyList<PetItem>? items=null)
   =>!(item.Kind==ItemKind.TrashLid&&items!=null&&items.Any(bin=>bin.Kind==ItemKind.TrashBin&&bin.Id==item.Label&&bin.Filled))&&!(item.Kind==ItemKind.Plush&&item.InUse&&item==pet.TargetItem);
 /// <summary>
 /// During invulnerability without a shield, the reticle switches to coral on alternate 1/18-second
 /// slots. Four tick marks sit 16 to 22 pixels out, and the shield adds a 32-pixel ring.
 /// </summary>
 private void DrawPlayer(DrawingContext dc){Point p=Game.Player;Color c=Game.Invulnerable>0&&!Game.Shielding&&(int)(Game.Time*18)%2==0?Art.Coral:Art.Cyan;dc.DrawEllipse(Art.Brush(c,.12),new Pen(Art.Brush(c),2),p,13,13);Art.Box(dc,new Rect(p.X-3,p.Y-3,6,6),Art.Paper);dc.DrawLine(new Pen(Art.Brush(c),2),p+new Vector(-22,0),p+new Vector(-16,0));dc.DrawLine(new Pen(Art.Brush(c),2),p+new Vector(16,0),p+new Vector(22,0));dc.DrawLine(new Pen(Art.Brush(c),2),p+new Vector(0,-22),p+new Vector(0,-16));if(Game.Shielding)dc.DrawEllipse(Art.Brush(Art.Cyan,.13),new Pen(Art.Brush(Art.Cyan),3),p,32,32);}
 /// <summary>
 /// The HP bar is the element width minus 385, but at least 150. The fill is BossHp over MaxHp
 /// clamped to 0..1; for example, w = 1000 and half HP gives 307.5 of 615 pixels. Five heart slots
 /// are drawn and the first Hearts of them are coral.
 /// </summary>
 private void Hud(DrawingContext dc,double w){Art.Box(dc,new Rect(30,24,w-60,110),Art.Ink,.97,10,Color.FromRgb(58,76,78));Art.Text(dc,"PIXEL / PAWS",52,39,12,Art.Lime,true,true,2000);Art.Text(dc,Game.Phase switch{1=>"MINOR INCONVENIENCE",2=>"UNSCHEDULED UPDATE",_=>"ADMINISTRATOR OF CHAOS"},52,61,21,Art.Paper,true,false,2000);double hpBarWidth=Math.Max(150,w-385);Art.Box(dc,new Rect(52,104,hpBarWidth,8),Color.FromRgb(44,56,59),1,2);Art.Box(dc,new Rect(52,104,hpBarWidth*Math.Clamp(Game.BossHp/Game.MaxHp,0,1),8),Game.Phase==3?Art.Coral:Art.Lime,1,2);for(int i=0;i<5;i++)Art.Text(dc,"♥",w-270+i*27,38,23,i<Game.Hearts?Art.Coral:Color.FromRgb(56,64,70),false,false,2000);Art.Text(dc,Game.ShieldCooldown<=0?"SHIELD READY / RMB":$"SHIELD  {Game.ShieldCooldown:0.0}s",w-270,77,12,Game.ShieldCooldown<=0?Art.Cyan:Art.Muted,false,true,2000);Art.Text(dc,"PIXEL PAWS COMPANION",w-220,103,11,Art.Coral,false,true,2000);}
 /// <summary>
 /// Typing, waving from a hole and cleaning poses anchor the bubble on the centre line. Climbing
 /// anchors 45 pixels up. Other poses use a per-kind side offset in the facing direction, placed
 /// below the origin for a hedgehog and above it for other kinds.
 /// </summary>
 private Point CompanionFaceAnchor(){ if(Game.Pet.Pose is PetPose.Type or PetPose.HoleWave or PetPose.Cleaning or PetPose.CleanRub) return Game.PetPosition+new Vector(0,Game.Pet.Kind==CompanionKind.Hedgehog?5:-28); if(Game.Pet.Pose==PetPose.Climb)return Game.PetPosition+new Vector(0,-45); double side=Game.Pet.Kind switch{CompanionKind.Hedgehog=>27,CompanionKind.Dinosaur=>25,CompanionKind.Otter=>22,_=>18}; double y=Game.Pet.Kind==CompanionKind.Hedgehog?3:-34; return Game.PetPosition+new Vector(Game.FacingRight?side:-side,y); }
 /// <summary>
 /// Measures a single unwrapped line, then limits the width to the allowance minus 28 pixels of
 /// padding. Setting MaxTextWidth afterwards lets Height include wrapping. For example, a natural
 /// width of 100.4 with a 280 allowance gives 102 and a bubble 130 wide. The minimum bubble is
 /// 54×36.
 /// </summary>
 internal static Size MeasureBubble(string message,double maximumWidth)
 { var formatted=new FormattedText(message,System.Globalization.CultureInfo.InvariantCulture,FlowDirection.LeftToRight,new Typeface(new FontFamily("Segoe UI"),FontStyles.Normal,FontWeights.Normal,FontStretches.Normal),13,Art.Brush(Color.FromRgb(57,43,53)),1); double textWidth=Math.Min(Math.Max(26,maximumWidth-28),Math.Ceiling(formatted.WidthIncludingTrailingWhitespace+1)); formatted.MaxTextWidth=Math.Max(1,textWidth); return new Size(Math.Max(54,textWidth+28),Math.Max(36,Math.Ceiling(formatted.Height)+18)); }
 internal static bool ShouldRenderDreamBubble(bool asleep,string? dream)=>asleep && !string.IsNullOrWhiteSpace(dream);
 /// <summary>
 /// Companion bubbles are fitted to the work area under the pet, and others to this element. The
 /// bubble is shifted 34 pixels opposite the facing direction. The tail is a dark outer triangle
 /// overlaid by a smaller triangle in the fill colour, drawn before the box. It points at the face
 /// from below or above, using the same test as BubbleRectForTest.
 /// </summary>
 private void Bubble(DrawingContext dc,string message,Point face,double maximumWidth){ var monitor=Game.Mode==Mode.Companion?Game.WorkAreaAt(Game.PetPosition):new Rect(0,0,ActualWidth,ActualHeight); maximumWidth=Math.Max(54,Math.Min(maximumWidth,monitor.Width-24)); var measured=MeasureBubble(message,maximumWidth); double centerBias=Game.Mode==Mode.Companion?(Game.FacingRight?-34:34):0; Rect rect=BubbleRectForTest(face,measured,monitor,centerBias); double left=rect.X,top=rect.Y,width=rect.Width,height=rect.Height; bool below=face.Y<monitor.Top+height+38; double edge=below?top:top+height; double tailX=Math.Clamp(face.X,left+18,left+width-18); Point target=face+new Vector(0,below?12:-11); var tail=new StreamGeometry(); using(var c=tail.Open()){c.BeginFigure(new Point(tailX-11,edge),true,true);c.LineTo(new Point(tailX+9,edge),true,false);c.LineTo(target,true,false);} tail.Freeze(); Color bg=Color.FromRgb(255,246,226),tc=Color.FromRgb(104,72,91); dc.DrawGeometry(Art.Brush(tc),null,tail); var innerTail=new StreamGeometry(); using(var c=innerTail.Open()){c.BeginFigure(new Point(tailX-7,edge+(below?2:-2)),true,true);c.LineTo(new Point(tailX+6,edge+(below?2:-2)),true,false);c.LineTo(target+new Vector(0,below?3:-3),true,false);} innerTail.Freeze(); dc.DrawGeometry(Art.Brush(bg),null,innerTail); Art.Box(dc,new Rect(left,top,width,height),bg,.99,12,tc); Art.Text(dc,message,left+14,top+8,13,Color.FromRgb(57,43,53),false,false,width-28); }
 /// <summary>
 /// The bubble goes below the face when fewer than height + 38 pixels lie above it, and otherwise
 /// 28 pixels above it. It is clamped to 8-pixel vertical and 12-pixel horizontal margins, and the
 /// Math.Max bounds keep Math.Clamp valid when the bubble is larger than the monitor. For example,
 /// a face at (100,50) with a 130×36 bubble and bias -34 gives top 77 and x clamped to 12.
 /// </summary>
 internal static Rect BubbleRectForTest(Point face,Size measured,Rect monitor,double centerBias){ double width=Math.Min(measured.Width,Math.Max(54,monitor.Width-24)); double height=Math.Min(measured.Height,Math.Max(36,monitor.Height-16)); double top=face.Y<monitor.Top+height+38?face.Y+27:face.Y-height-28; top=Math.Clamp(top,monitor.Top+8,Math.Max(monitor.Top+8,monitor.Bottom-height-8)); return new Rect(Math.Clamp(face.X-width/2+centerBias,monitor.Left+12,Math.Max(monitor.Left+12,monitor.Right-width-12)),top,width,height); }
 /// <summary>
 /// Thirteen dream words map to an item kind; any other word gives null and falls back to text.
 /// </summary>
 internal static ItemKind? DreamItemFor(string dream)=>dream switch{"kibble"=>ItemKind.FoodBowl,"water"=>ItemKind.Water,"coffee"=>ItemKind.Coffee,"bed"=>ItemKind.Bed,"ball"=>ItemKind.Ball,"fern"=>ItemKind.Plant,"strawberry"=>ItemKind.Strawberry,"apple"=>ItemKind.Apple,"jingle"=>ItemKind.Jingle,"blanket"=>ItemKind.Blanket,"house"=>ItemKind.House,"cushion"=>ItemKind.Cushion,"plush"=>ItemKind.Plush,_=>null};
 private void DreamBubble(DrawingContext dc,string dream,bool needsCare,Point pet){
   var bubble=DreamBubbleRectForTest(pet,new Size(ActualWidth,ActualHeight));
   double width=bubble.Width,height=bubble.Height,x=bubble.X,y=bubble.Y;
   var fill=Color.FromRgb(250,244,235);
   // A dream that needs care is outlined in a reddish colour instead of the usual purple.
   var edge=needsCare ? Color.FromRgb(201,104,117) : Color.FromRgb(113,87,117);
   var center=new Point(x+width/2,y+height/2);
   dc.DrawEllipse(Art.Brush(fill),new Pen(Art.Brush(edge),1.7),center,width/2,height/2);
   // The two thought dots trail from the pet toward the bubble. Their x is kept 22 pixels inside
   // the bubble's sides, and the larger dot is shifted 6 pixels back toward the centre.
   double tailX=Math.Clamp(pet.X+(Game.FacingRight?22:-22),x+22,x+width-22),inward=Game.FacingRight?-6:6;
   dc.DrawEllipse(Art.Brush(fill),new Pen(Art.Brush(edge),1.3),new Point(tailX+inward,pet.Y-58),6,6);
   dc.DrawEllipse(Art.Brush(fill),new Pen(Art.Brush(edge),1),new Point(tailX,pet.Y-42),3,3);
   var imageBounds=DreamImageRectForTest(bubble);
   // The dream art is clipped to the bubble's ellipse inset by 7 pixels, so scaled item art cannot
   // spill over the outline.
   dc.PushClip(new EllipseGeometry(center,width/2-7,height/2-7));
   DrawDreamFallback(dc,dream,imageBounds);
   dc.Pop();
 }
 private static void DrawDreamFallback(DrawingContext dc,string dream,Rect target){
   // An item is first recorded at the origin into a DrawingGroup so its real bounds can be
   // measured. It is then scaled to fit the target less 12 pixels and centred. In a 176×100 bubble
   // the target is 144×78, so 40×20 art scales by 3.3.
   var item=DreamItemFor(dream) is {} kind ? new PetItem{Kind=kind,X=0,Y=0,Filled=true} : null;
   if(item!=null){
     var drawing=new DrawingGroup();using(var draw=drawing.Open())RoomArt.Draw(draw,item,0,0);
     var bounds=drawing.Bounds;double scale=Math.Min((target.Width-12)/bounds.Width,(target.Height-12)/bounds.Height);
     // The translate is pushed before the scale, so the art's bounds.Left × scale offset is
     // removed and its left and top edges land at the centred position.
     dc.PushTransform(new TranslateTransform(target.Left+(target.Width-bounds.Width*scale)/2-bounds.Left*scale,
       target.Top+(target.Height-bounds.Height*scale)/2-bounds.Top*scale));
     dc.PushTransform(new ScaleTransform(scale,scale));dc.DrawDrawing(drawing);dc.Pop();dc.Pop();
   }else Art.Center(dc,dream=="cuddle" ? "♥ cozy cuddle" : "☀ warm sunbeam",target.Left+target.Width/2,
     target.Top+target.Height/2-8,13,Color.FromRgb(126,83,105),true);
 }
 /// <summary>
 /// True only if every one of the thirteen dream words resolves to an item kind.
 /// </summary>
 internal static bool DreamFallbackReadyForTest=>new[]{"kibble","water","coffee","bed","ball","fern","strawberry","apple","jingle","blanket","house","cushion","plush"}.All(d=>DreamItemFor(d)!=null);
 /// <summary>
 /// A fixed 176×100 bubble centred 166 pixels above the pet, kept 10 pixels from the sides and 8
 /// from the top and bottom.
 /// </summary>
 internal static Rect DreamBubbleRectForTest(Point pet,Size canvas){ double width=176,height=100; double x=Math.Clamp(pet.X-width/2,10,Math.Max(10,canvas.Width-width-10)), y=Math.Clamp(pet.Y-166,8,Math.Max(8,canvas.Height-height-8)); return new Rect(x,y,width,height); }
 internal static Rect DreamImageRectForTest(Rect bubble)=>new(bubble.Left+16,bubble.Top+11,bubble.Width-32,bubble.Height-22);
 internal void DrawDreamPreview(DrawingContext dc,string dream,bool needsCare,Point pet)=>DreamBubble(dc,dream,needsCare,pet);
 /// <summary>
 /// A 102×82 ellipse placed 142 pixels above the pet, with trailing dots on the pet's left whatever
 /// the facing. The item icon is drawn with its floor at y + 69 and scaled to 0.58 about that
 /// point.
 /// </summary>
 private void WantedItemBubble(DrawingContext dc,ItemKind kind,Point pet){double width=102,height=82,x=Math.Clamp(pet.X-width/2,10,Math.Max(10,ActualWidth-width-10)),y=Math.Clamp(pet.Y-142,8,Math.Max(8,ActualHeight-height-8));Color fill=Color.FromRgb(255,248,235),edge=Color.FromRgb(113,87,117);Point center=new(x+width/2,y+height/2);dc.DrawEllipse(Art.Brush(fill,.98),new Pen(Art.Brush(edge),1.8),center,width/2,height/2);dc.DrawEllipse(Art.Brush(fill),new Pen(Art.Brush(edge),1.2),new Point(pet.X-18,pet.Y-57),7,7);dc.DrawEllipse(Art.Brush(fill),new Pen(Art.Brush(edge),1),new Point(pet.X-7,pet.Y-41),3.5,3.5);double iconCenter=y+69;dc.PushTransform(new ScaleTransform(.58,.58,center.X,iconCenter));RoomArt.Draw(dc,new PetItem{Kind=kind,X=center.X,Y=iconCenter,Filled=true},iconCenter,Game.Time);dc.Pop();}
 /// <summary>
 /// A win shows skin index Wins capped at 3. Up to three wins name the unlocked skin, and later
 /// wins show the gold line. The buttons reuse BackButton and RetryButton.
 /// </summary>
 private void Result(DrawingContext dc,double w,double h){bool win=Game.Mode==Mode.Victory;var card=new Rect(w/2-255,h/2-205,510,420);Art.Box(dc,card,Art.Ink,.99,14,win?Art.Lime:Art.Coral);Art.Center(dc,win?"THREAT SUCCESSFULLY BEFRIENDED":"A MINOR CURSOR CASUALTY",w/2,card.Top+25,12,win?Art.Lime:Art.Coral,true);Art.Center(dc,win?"DESKTOP DEFENDED.":"THE GOBLIN WINS.",w/2,card.Top+51,31,Art.Paper,true);Art.Goblin(dc,new Point(w/2,h/2-44),4,Art.Skins[win?Math.Min(Game.Wins,3):Game.Skin],Game.Time,true);Art.Center(dc,Game.Message,w/2,h/2+9,15,Art.Muted,false);string line = win? (Game.Wins<=3?"LOOT UNLOCKED / "+Art.SkinNames[Math.Min(Game.Wins,3)]:"+100 GOLD / LEGEND STATUS MAINTAINED") : "Try short shield bursts through dense patterns.";Art.Center(dc,line,w/2,h/2+48,13,win?Art.Gold:Art.Cyan,true);Art.Center(dc,$"TIME {Game.BattleTime:0.0}s     •     WINS {Game.Wins:00}",w/2,h/2+82,12,Art.Muted,false);Art.Box(dc,BackButton,Color.FromRgb(37,47,53),1,5);Art.Center(dc,"Companion mode",BackButton.X+BackButton.Width/2,BackButton.Y+12,14,Art.Paper,true);Art.Box(dc,RetryButton,Art.Lime,1,5);Art.Center(dc,"Fight again",RetryButton.X+RetryButton.Width/2,RetryButton.Y+12,14,Art.Ink,true);}
}
