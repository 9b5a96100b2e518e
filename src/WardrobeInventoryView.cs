using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace JaldeVik;

/// <summary>
/// Owns the catalogue drag lifecycle (single-pointer).
/// </summary>
internal sealed class WardrobeInventoryView : FrameworkElement
{
    /// <summary>
    /// The host window is the reference for drag distance and for the drop test; deploy receives
    /// the item kind and a screen placement; slots is rebuilt on every render and is the only
    /// hit-test source.
    /// </summary>
    private readonly Window host; private readonly Action<ItemKind,Point> deploy; private readonly List<(Rect r,CabinetEntry e)> slots=new();
    /// <summary>
    /// pressed indexes slots and CabinetCatalog.Items alike, because OnRender adds slots in
    /// catalogue order; -1 means no press is active; start is in host coordinates.
    /// </summary>
    private int pressed=-1; private Point start; private bool dragging; private readonly CabinetDragPreview preview;
    internal static bool UsesPerspectiveDoorsAndRecessedShelves=>true;

    internal int ItemCount=>CabinetCatalog.Items.Length;
    internal double LastScale{get;private set;}
    internal bool PreviewVisible=>preview.IsVisible;
    internal ItemKind PreviewKind=>preview.Kind;

    internal WardrobeInventoryView(Window host,Action<ItemKind,Point> deploy){this.host=host;this.deploy=deploy;preview=new CabinetDragPreview(host);MinWidth=250;MinHeight=220;Cursor=Cursors.Hand;
        PreviewMouseLeftButtonDown += Press; PreviewMouseMove += Move; PreviewMouseLeftButtonUp += Release;
        // Capture lost mid-press (without a normal release) cancels the drag and hides the
        // preview. Release clears pressed before releasing capture, so its own capture loss does
        // not trigger this.
        LostMouseCapture += (_,_)=>{ if(pressed>=0)CancelDrag(); };
        MouseLeave += (_,_)=>ToolTip=null;RenderOptions.SetBitmapScalingMode(this,BitmapScalingMode.NearestNeighbor);}

    /// <summary>
    /// Height does not affect the result. For width 500: 3 columns, scale (330-24)/354 ≈ 0.86. For
    /// width 300: 2 columns, scale (198-24)/236 ≈ 0.74. Scale is kept within 0.45 to 1.
    /// </summary>
    internal static (int Columns,int Rows,double Scale) LayoutFor(double width,double height)
    {
        int cols=width<440?2:3; int rows=(int)Math.Ceiling(CabinetCatalog.Items.Length/(double)cols);
        double scale=Math.Clamp((width*0.66-24)/(cols*118),.45,1);return(cols,rows,scale);
    }
    /// <summary>
    /// Unbounded width falls back to 500. Desired height is 100 per row plus 80, so 3 rows ask for
    /// 380.
    /// </summary>
    protected override Size MeasureOverride(Size available){double w=double.IsInfinity(available.Width)?500:available.Width;return new(w,LayoutFor(w,0).Rows*100+80);}    protected override void OnRender(DrawingContext d)
    {
        // Slots are cleared and refilled here, so hit tests follow the last drawn layout; before
        // the first render every press misses.
        double w=ActualWidth,h=ActualHeight;slots.Clear();var layout=LayoutFor(w,h);LastScale=layout.Scale;var wall=CloudCabinetArt.Frame(d,w,h,true);
        var cell=new Size(wall.Width/layout.Columns,wall.Height/layout.Rows);
        // Starting at row 1 draws shelves only between rows, never above the first.
        for(int row=1;row<layout.Rows;row++){double y=wall.Top+row*cell.Height;Art.Box(d,new Rect(wall.X-3,y,wall.Width+6,7),CloudCabinetArt.Blue,1,2,CloudCabinetArt.Edge);}
        for(int i=0;i<CabinetCatalog.Items.Length;i++)
        {
            var e=CabinetCatalog.Items[i];
            // Items fill left to right: with 3 columns, item 4 lands in column 1, row 1.
            var slot=new Rect(wall.X+(i%layout.Columns)*cell.Width, wall.Y+(i/layout.Columns)*cell.Height, cell.Width, cell.Height);
            // With no current memory nothing is locked.
            slots.Add((slot,e)); bool locked=Friendship.CurrentMemory is{} memory && memory.Level<Friendship.RequiredLevel(e.Kind);
            double cx=slot.X+slot.Width/2,baseY=slot.Bottom-38;
            if(!locked)
            {
                var bounds=RoomArt.Bounds(new PetItem{Kind=e.Kind,X=0,Y=0},0);
                // Fits the item's bounds into the slot, leaving a margin and room for the label
                // below, but never enlarges past 1.2.
                double size=Math.Min(1.2,Math.Min((slot.Width-12)/bounds.Width,(slot.Height-43)/bounds.Height));
                // Scaling about (cx, baseY) keeps the item standing on its base line; the matching
                // Pop follows the draw.
                d.PushTransform(new ScaleTransform(size,size,cx,baseY));
                var item=new PetItem{Kind=e.Kind,X=cx,Y=baseY,Filled=e.Kind!=ItemKind.FoodBowl};
                if(e.Kind==ItemKind.Roomba)RoomArt.Draw(d,new PetItem{Kind=ItemKind.RoombaDock,X=cx,Y=baseY},baseY,0);
                // Elapsed time in seconds lets animated items move between renders.
                RoomArt.Draw(d,item,baseY,Environment.TickCount64/1000.0);
                d.Pop();
            }
            else LockedCabinetItem.Draw(d,e.Kind,new Rect(slot.X+6,slot.Y+5,Math.Max(1,slot.Width-12),Math.Max(1,baseY-slot.Y-5)));
            CloudCabinetArt.Copy(d,locked?$"Level {Friendship.RequiredLevel(e.Kind)}":e.Label,new Rect(slot.X+3,baseY+3,slot.Width-6,34),13);
            // The source slot is highlighted only once the drag threshold is passed.
            if(i==pressed&&dragging)Art.Box(d,new Rect(slot.X+2,slot.Y+2,slot.Width-4,slot.Height-4),CloudCabinetArt.Cream,.13,8);
        }
    }

    private void Press(object sender,MouseButtonEventArgs e)
    {
        // A press outside every slot is ignored and leaves pressed at -1.
        pressed=slots.FindIndex(s=>s.r.Contains(e.GetPosition(this))); if(pressed<0)return;
        if(Friendship.CurrentMemory is{} memory)
        {
            var kind=slots[pressed].e.Kind;
            if(memory.Level<Friendship.RequiredLevel(kind))
            {
                Friendship.Show("A little surprise",LockedCabinetItem.Message(kind));
                pressed=-1;e.Handled=true;return;
            }
            // When the tutorial takes over, the press is consumed and no drag starts.
            if(Friendship.Tutorial(memory,kind))
            {
                pressed=-1;e.Handled=true;return;
            }
        }
        // Capture keeps Move and Release coming to this element while the pointer leaves it.
        start=e.GetPosition(host);dragging=false;CaptureMouse();e.Handled=true;
    }
    private void Move(object sender,MouseEventArgs e)
    {
        if(pressed<0){int i=slots.FindIndex(s=>s.r.Contains(e.GetPosition(this)));
            // The tooltip is reassigned only when its content changes, which avoids resetting it
            // on every move.
            object? tip=i<0?null:LockedCabinetItem.IsLocked(slots[i].e.Kind)?LockedCabinetItem.Message(slots[i].e.Kind):"Drag "+slots[i].e.Label.ToLowerInvariant()+" onto the desktop";if(!Equals(ToolTip,tip))ToolTip=tip;return;}
        // Movement beyond 7 units from the press point turns the press into a drag and triggers a
        // redraw for the highlight.
        if(!dragging&&(e.GetPosition(host)-start).Length>7){dragging=true;Cursor=Cursors.SizeAll;InvalidateVisual();}
        // The preview follows the native cursor in screen pixels, so it can sit outside the
        // window.
        if(dragging&&Native.GetCursorPos(out var p))preview.ShowAt(CabinetCatalog.Items[pressed].Kind,new Point(p.X,p.Y));
    }
    private void Release(object sender,MouseButtonEventArgs e)
    {
        // State is reset before releasing capture, so the capture-loss handler sees no active
        // press.
        if(pressed<0)return;int entryIndex=pressed; bool wasDragging=dragging;pressed=-1;dragging=false;ReleaseMouseCapture();Cursor=Cursors.Hand;InvalidateVisual();e.Handled=true;
        // A plain click, or a failed cursor read, only hides the preview.
        if(!wasDragging||!Native.GetCursorPos(out var native)){preview.PutAway();return;}
        var screen=new Point(native.X,native.Y);
        // The placement is taken from the preview before it is put away.
        var placement=preview.DeploymentPoint(screen);
        preview.PutAway();
        var local=host.PointFromScreen(screen);
        // Items deploy only when dropped outside the host window; a drop inside it does nothing.
        if(local.X<0||local.Y<0||local.X>host.ActualWidth||local.Y>host.ActualHeight)deploy(CabinetCatalog.Items[entryIndex].Kind,placement);
    }
    /// <summary>
    /// Used on capture loss, so it does not release capture itself.
    /// </summary>
    private void CancelDrag(){pressed=-1;dragging=false;preview.PutAway();Cursor=Cursors.Hand;InvalidateVisual();}
    internal Point ShowPreviewForTest(ItemKind kind,Point screen){preview.ShowAt(kind,screen);return preview.DeploymentPoint(screen);}
    internal void HidePreviewForTest()=>preview.PutAway();
}

internal static class CabinetCardFactory
{
    /// <summary>
    /// Each card keeps its own press and drag state in closure locals. It dims instead of showing a
    /// preview, uses an 8-unit threshold, and deploys at the raw screen point.
    /// </summary>
    internal static Border Create(Window host,CabinetEntry entry,Action<ItemKind,Point> deploy,double width=230,double height=106)
    {
        var panel = new Grid();
        panel.ColumnDefinitions.Add(new ColumnDefinition{ Width=new GridLength(112) });
        panel.ColumnDefinitions.Add(new ColumnDefinition());
        panel.Children.Add(new ItemIconView(entry.Kind));
        var info = new StackPanel{ VerticalAlignment=VerticalAlignment.Center };
        info.Children.Add(new TextBlock{ FontFamily=UiTheme.Body, Text=entry.Label, FontSize=13, FontWeight=FontWeights.Bold, Foreground=Art.Brush(Art.Paper), TextWrapping=TextWrapping.Wrap });
        info.Children.Add(new TextBlock{ FontFamily=UiTheme.Body, Text="drag onto desktop", FontSize=12, Foreground=Art.Brush(Art.Muted), Margin=new Thickness(0,5,0,0) });
        Grid.SetColumn(info,1); panel.Children.Add(info);
        var card = new Border{ Child=panel, Width=width, Height=height, Background=Art.Brush(Color.FromRgb(43,51,55)),
            BorderBrush=Art.Brush(entry.Accent,0.8), BorderThickness=new Thickness(1),
            CornerRadius=new CornerRadius(12), Padding=new Thickness(4), Margin=new Thickness(5),
            Cursor=Cursors.Hand,
            ToolTip="Drag "+entry.Label.ToLowerInvariant()+" onto the desktop" };
        Point start=default;bool pressed=false,dragging=false;
        card.PreviewMouseLeftButtonDown += (_,e)=>{pressed=true;dragging=false;start=e.GetPosition(host);card.CaptureMouse();e.Handled=true;};
        card.PreviewMouseMove += (_,e)=>{if(!pressed)return;if(!dragging&&(e.GetPosition(host)-start).Length>8){dragging=true;card.Opacity=.58;card.Cursor=Cursors.SizeAll;}};
        card.PreviewMouseLeftButtonUp += (_,e)=>{if(!pressed)return;pressed=false;card.ReleaseMouseCapture();card.Opacity=1;card.Cursor=Cursors.Hand;e.Handled=true;
            if(!dragging||!Native.GetCursorPos(out var p))return;var screen=new Point(p.X,p.Y);var local=host.PointFromScreen(screen);
            // As in the inventory view, only a drop outside the host window deploys the item.
            if(local.X<0||local.Y<0||local.X>host.ActualWidth||local.Y>host.ActualHeight)deploy(entry.Kind,screen);};
        return card; }
}
