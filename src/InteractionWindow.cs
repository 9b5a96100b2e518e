/*
 * Provides a borderless, topmost, non-activating window placed over part of an Overlay that turns
 * pointer input into tap or drag callbacks. Press records the start point and captures the mouse.
 * MovePointer starts a drag once the pointer moves past 5 px, and ReleasePointer then calls either
 * release or tap. PollDrag recovers a release that never arrived. Cancel ends the gesture without
 * a tap, calling release only if a drag was in progress. The ForTest entry points drive the same
 * state without mouse capture or real pointer reads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

namespace JaldeVik;

internal sealed class InteractionWindow:Window
{
    private readonly Overlay overlay;
    private readonly Action tap;
    private readonly Action<Point> beginDrag;
    private readonly Action<Point> drag;
    private readonly Action release;
    private bool pressed,dragging,simulatedGesture;private Point down;
    internal bool DragActive=>pressed&&dragging;
    internal bool HasPutAway=>ContextMenu is not null;
    internal void TapForTest()=>tap();

    internal InteractionWindow(Overlay owner,string hint,Action tap,Action<Point> beginDrag,
        Action<Point> drag,Action release,Action? remove=null)
    {
        overlay=owner;this.tap=tap;this.beginDrag=beginDrag;this.drag=drag;this.release=release;
        WindowStyle=WindowStyle.None;ResizeMode=ResizeMode.NoResize;AllowsTransparency=true;
        ShowInTaskbar=false;ShowActivated=false;Topmost=true;
        // An alpha of 1 keeps the background almost invisible but non-zero, so WPF still hit-tests
        // the window's pixels.
        Background=new SolidColorBrush(Color.FromArgb(1,0,0,0));Cursor=Cursors.Hand;
        var label=new ToolTip{Content=hint,Placement=System.Windows.Controls.Primitives.PlacementMode.Mouse};
        // When the tooltip opens, its own popup window is lifted to the topmost z-order the same
        // way Raise lifts this one.
        label.Opened+=(_,_)=>label.Dispatcher.BeginInvoke(() =>
        {
            if(PresentationSource.FromVisual(label) is HwndSource host)
                Native.SetWindowPos(host.Handle,new IntPtr(-1),0,0,0,0,0x0013);
        });
        ToolTip=label;ToolTipService.SetShowDuration(this,12000);
        // The window handle exists only from SourceInitialized onward; the extra extended-style
        // bits are OR-ed onto the existing ones.
        SourceInitialized+=(_,_)=>{var h=new WindowInteropHelper(this).Handle;
            Native.SetWindowLong(h,-20,Native.GetWindowLong(h,-20)|
                0x08000000|0x80);};
        if(remove is not null)
        {
            var menu=new ContextMenu();var item=new MenuItem{Header="Put away"};
            item.Click+=(_,_)=>remove();menu.Items.Add(item);ContextMenu=menu;
        }
        MouseLeftButtonDown+=(_,e)=>{Press(Pointer());e.Handled=true;};
        // During a simulated gesture, real mouse moves are ignored so they can't disturb the
        // test's points.
        MouseMove+=(_,_)=>{if(!simulatedGesture)MovePointer(Pointer());};
        MouseLeftButtonUp+=(_,e)=>{ReleasePointer();e.Handled=true;};
        // Losing capture, for example to another window, ends the gesture through Cancel.
        LostMouseCapture+=(_,_)=>Cancel();
    }

    private Point Pointer()
    {
        Native.GetCursorPos(out var p);
        return overlay.PointFromScreen(new Point(p.X,p.Y));
    }

    // A capture from press onward keeps pointer input here until release.
    internal void Press(Point p)
    {
        simulatedGesture=false;pressed=true;dragging=false;down=p;
        CaptureMouse();
    }

    internal void PressForTest(Point p)
    {
        // No capture is taken, which is why ReleasePointer skips releasing it for simulated
        // gestures.
        simulatedGesture=true;pressed=true;dragging=false;down=p;
    }

    internal void MovePointer(Point current)
    {
        if(!pressed)return;
        // A move from (0,0) to (3,4) has length 5 and stays a tap; (4,4) is about 5.66 and starts
        // a drag, with beginDrag getting the original down point.
        if(!dragging&&(current-down).Length>5)
        {
            dragging=true;Cursor=Cursors.SizeAll;beginDrag(down);
        }
        if(dragging)drag(current);
    }

    internal void ReleasePointer()
    {
        if(!pressed)return;
        // State is cleared before capture is released, so the LostMouseCapture that follows runs
        // Cancel with nothing pressed and no second release fires.
        bool wasDragging=dragging;pressed=dragging=false;
        if(!simulatedGesture)ReleaseMouseCapture();
        Cursor=Cursors.Hand;
        if(wasDragging)release();else tap();
        simulatedGesture=false;
    }

    // Recovers a missed button release by polling the OS button state.
    internal void PollDrag()
    {
        if(!pressed||simulatedGesture)return;
        // A clear high bit means the button is already up, so the gesture is finished as a normal
        // release.
        if((Native.GetAsyncKeyState(1)&0x8000)==0)ReleasePointer();
        else MovePointer(Pointer());
    }

    internal void Place(Rect bounds)
    {
        // bounds is relative to the overlay, so the overlay's own position is added.
        Left=overlay.Left+bounds.Left;Top=overlay.Top+bounds.Top;
        Width=bounds.Width;Height=bounds.Height;
        if(!IsVisible)Show();Raise();
    }

    internal void Cancel()
    {
        var wasDragging=dragging;
        pressed=dragging=false;simulatedGesture=false;if(IsMouseCaptured)ReleaseMouseCapture();
        Cursor=Cursors.Hand;if(wasDragging)release();
    }

    internal void Suspend()
    {
        // Hiding the window also closes an open context menu; a later Place shows it again.
        Cancel();if(ContextMenu is not null)ContextMenu.IsOpen=false;if(IsVisible)Hide();
    }

    internal void Raise()
    {
        Native.SetWindowPos(new WindowInteropHelper(this).Handle,new IntPtr(-1),0,0,0,0,
            0x0013);
    }

    internal bool IndependentTopLevelForTest=>Owner is null&&Topmost&&!ShowActivated;
}
