/*
 * Lists the cabinet's items and draws them as icons, as a drag preview under the cursor, and as a
 * cabinet panel. The catalogue is sorted by friendship level. LINQ's OrderBy is stable, so items
 * with the same level keep their listed order. The icon view and the preview view draw the item
 * through the same room sprite code, adding a dock under the auto cleaner and a lid on the trash
 * bin. CabinetDragPreview moves a click-through window to follow a screen point. DeploymentPoint
 * shifts that point so the item lands where the preview showed it.
 */
using System.Windows; using System.Windows.Media;
namespace JaldeVik;
/// <summary>Catalogue for the room's cabinet, ordered by the friendship level each item requires.</summary>
internal static class CabinetCatalog{internal static readonly CabinetEntry[] Items=new CabinetEntry[]{
 new("◡","Food bowl",ItemKind.FoodBowl,Art.Cyan),new("●","Kibble",ItemKind.Snack,Art.Gold),
 new("▤","Timed feeder",ItemKind.AutoFeeder,Color.FromRgb(224,190,133)),new("≋","Water fountain",ItemKind.Fountain,Color.FromRgb(113,206,225)),
 new("♥","Strawberry",ItemKind.Strawberry,Art.Coral),new("◒","Apple slice",ItemKind.Apple,Color.FromRgb(143,211,110)),new("≈","Fresh water",ItemKind.Water,Art.Cyan),
 new("☕","Tiny coffee",ItemKind.Coffee,Color.FromRgb(223,151,100)),new("◉","Bouncy ball",ItemKind.Ball,Art.Coral),new("♪","Jingly toy",ItemKind.Jingle,Art.Gold),
 new("♣","Little fern",ItemKind.Plant,Color.FromRgb(111,196,113)),new("♲","Trash bin",ItemKind.TrashBin,Color.FromRgb(166,190,190)),new("▤","Cleaning sponge",ItemKind.Mop,Color.FromRgb(216,205,82)),
 new("⌂","Little house",ItemKind.House,Color.FromRgb(218,151,103)),new("♡","Plush friend",ItemKind.Plush,Color.FromRgb(239,170,187)),new("◉","Auto cleaner",ItemKind.Roomba,Color.FromRgb(104,212,184)),
 new("▰","Hideaway log",ItemKind.HideLog,Color.FromRgb(177,112,61)),new("♣","Leaf pile",ItemKind.LeafPile,Art.Gold),new("▰","Walking pad",ItemKind.WalkingPad,Art.Cyan),
 new("♡","Princess dress",ItemKind.PrincessDress,Art.Coral),new("♛","Princess crown",ItemKind.PrincessCrown,Art.Gold)}
 .OrderBy(e=>Friendship.RequiredLevel(e.Kind)).ToArray();}
/// <summary>Faithful icon using the exact same sprite as its placed room object.</summary>
internal sealed class ItemIconView:FrameworkElement
{
   private readonly ItemKind kind;
   internal ItemIconView(ItemKind kind){this.kind=kind;Width=102;Height=86;IsHitTestVisible=false;}
   protected override void OnRender(DrawingContext d)
   {
      double floor=ActualHeight-8,centre=ActualWidth/2;
      // Only the food bowl is drawn unfilled.
      var item=new PetItem{Kind=kind,X=centre,Y=floor,Filled=kind!=ItemKind.FoodBowl};
      // The dock is drawn first so the cleaner appears on top of it. The trash bin's lid is placed
      // 54 above the floor.
      if(kind==ItemKind.Roomba){RoomArt.Draw(d,new PetItem{Kind=ItemKind.RoombaDock,X=centre,Y=floor},floor,0);RoomArt.Draw(d,item,floor,Environment.TickCount64/1000.0);}
      else{RoomArt.Draw(d,item,floor,Environment.TickCount64/1000.0);if(kind==ItemKind.TrashBin)RoomArt.Draw(d,new PetItem{Kind=ItemKind.TrashLid,X=centre,Y=floor-54,Filled=true},floor,0);}
   }
}
/// <summary>Cursor preview of deployable cabinet items. Room objects synthesize motion from their current state.</summary>
internal sealed class CabinetDragPreviewView:FrameworkElement
{
   internal ItemKind Kind{get;set;}=ItemKind.Ball;
   protected override void OnRender(DrawingContext d)
   {
      // The item's bounds are measured with its floor at 0. Adding half their height to the view's
      // centre centres the item's sprite vertically on the cursor.
      double attachedFloor=ActualHeight/2+RoomArt.Bounds(new PetItem{Kind=Kind,X=0,Y=0},0).Height/2;
      double centre=ActualWidth/2;
      var item=new PetItem{Kind=Kind,X=centre,Y=attachedFloor,Filled=Kind!=ItemKind.FoodBowl};
      // A faint halo with radius 48 is drawn behind the item, centred on the cursor point.
      d.DrawEllipse(Art.Brush(Color.FromRgb(255,239,211),.13),new Pen(Art.Brush(Color.FromRgb(255,220,185),.55),1.3),new Point(centre,ActualHeight/2),48,48);
      if(Kind==ItemKind.Roomba){RoomArt.Draw(d,new PetItem{Kind=ItemKind.RoombaDock,X=centre,Y=attachedFloor},attachedFloor,0);RoomArt.Draw(d,item,attachedFloor,Environment.TickCount64/1000.0);}
      else{RoomArt.Draw(d,item,attachedFloor,Environment.TickCount64/1000.0);if(Kind==ItemKind.TrashBin)RoomArt.Draw(d,new PetItem{Kind=ItemKind.TrashLid,X=centre,Y=attachedFloor-54,Filled=true},attachedFloor,0);}
      // A small dot marks the exact cursor point on top of the item.
      d.DrawEllipse(Art.Brush(Color.FromRgb(255,247,222),.92),new Pen(Art.Brush(Color.FromRgb(111,78,103),1),1),new Point(centre,ActualHeight/2),3.5,3.5);
   }
}
/// <summary>Small floating window following a cursor that has physically crossed the room inset.</summary>
internal sealed class CabinetDragPreview:Window
{
   private readonly Window host;private readonly CabinetDragPreviewView view=new();
   private const double Size=156;
   internal ItemKind Kind=>view.Kind;
   internal CabinetDragPreview(Window host)
   {
      this.host=host;
      Width=Height=Size;
      WindowStyle=WindowStyle.None;
      ResizeMode=ResizeMode.NoResize;
      AllowsTransparency=true;
      Background=Brushes.Transparent;
      ShowInTaskbar=false;
      ShowActivated=false;
      Topmost=true;
      Focusable=false;
      IsHitTestVisible=false;
      Content=view;
      SourceInitialized+=(_,_)=>
      {
         nint h=new System.Windows.Interop.WindowInteropHelper(this).Handle;
         // Flags are ORed into the existing extended window style rather than replacing it. This
         // runs on SourceInitialized because that is when the window handle exists.
         Native.SetWindowLong(h,-20,Native.GetWindowLong(h,-20)|0x20|0x80|0x08000000);
      };
   }
   private void EnsurePassThrough(object? sender,EventArgs e)
   {
      nint h=new System.Windows.Interop.WindowInteropHelper(this).Handle;
      Native.SetWindowLong(h,-20,Native.GetWindowLong(h,-20)|0x20|0x80|0x08000000);
   }
   internal void ShowAt(ItemKind kind,Point physicalScreen)
   {
      view.Kind=kind;
      // The physical screen point is turned into host-local DIPs, then offset by the host's Left
      // and Top to get a DIP position for this window.
      Point local=host.PointFromScreen(physicalScreen);
      Point dip=new(host.Left+local.X,host.Top+local.Y);
      // The 156-square window is centred on the point.
      Left=dip.X-Size/2;Top=dip.Y-Size/2;
      // The owner is set at most once, and only while the host is visible. Show is called only
      // when the window is hidden.
      if(!IsVisible){if(Owner==null&&host.IsVisible)Owner=host;Show();}
      view.InvalidateVisual();
   }
   internal Point DeploymentPoint(Point physicalScreen)
   {
      // The preview centres the item's bounds on the cursor. Moving down by half the bounds height
      // therefore puts the deployment point at the item's floor.
      double floor=RoomArt.Bounds(new PetItem{Kind=view.Kind,X=0,Y=0},0).Height;
      return physicalScreen+new Vector(0,floor/2);
   }
   internal void PutAway(){Hide();}
}
/// <summary>Cabinet panel that shows the closed cabinet, or a short bar to close it when open.</summary>
internal sealed class WardrobeView:FrameworkElement
{
   internal bool Open{get;private set;}
   internal WardrobeView(bool open=false){Open=open;Height=260;MinWidth=250;IsHitTestVisible=false;}
   /// <summary>
   /// Opening shrinks the panel to a 44-high close bar, and closing restores it to 260. The measure
   /// is invalidated so the layout picks up the new height.
   /// </summary>
   internal void SetOpen(bool open){Open=open;Height=open?44:260;InvalidateMeasure();InvalidateVisual();}
   protected override void OnRender(DrawingContext d)
   {
      double width=ActualWidth;
      // When open, only the close bar is drawn and the method returns before drawing the frame.
      if(Open){Art.Box(d,new Rect(8,3,width-16,36),CloudCabinetArt.Dark,1,12,CloudCabinetArt.Edge);CloudCabinetArt.Copy(d,"Close the cabinet doors",new Rect(16,10,width-32,24),14,true);return;}
      CloudCabinetArt.Frame(d,width,Height-26,false);
      CloudCabinetArt.Copy(d,"Open Hazel’s cozy cabinet",new Rect(0,Height-32,width,28),15,true);
   }
}
