/*
 * Builds the daily care goals view, runs the pop-out care and cabinet windows, moves items between
 * the cabinet and the desktop overlay, and builds the list of monitors the pet may visit.
 * BuildGoals clears goalsPanel and rebuilds it from data.Care and game.Room on each call. Each
 * show/hide pair keeps a data flag and its button caption in step and saves after every change.
 * The windows are made on first show and reused, and each gets a close callback that resets the
 * same state. DeployFromCabinet and TryStoreInCabinet convert between screen and overlay
 * coordinates in opposite directions, and the monitor list shares its allowed IDs with data and
 * the overlay.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JaldeVik;

public sealed partial class ControlPanel
{
    /// <summary>
    /// Rebuilds every child of goalsPanel from scratch, so calling it again for the same day
    /// replaces the old view rather than adding to it.
    /// </summary>
    private void BuildGoals(DateOnly today)
    {
        goalsPanel.Children.Clear();
        bool fed = data.Care.Has(CareAction.Fed, today);
        bool petted = data.Care.Has(CareAction.Petted, today);
        bool played = data.Care.Has(CareAction.Played, today);
        // Counts today's three care actions, giving 0 to 3; the header, the pips, the stamp count
        // and the badge all branch on this number.
        int completed = (fed ? 1 : 0) + (petted ? 1 : 0) + (played ? 1 : 0);
        int messes = game.Room.Items.Count(i => i.Kind == ItemKind.Poop);
        // Local builder for one goal tile. A done goal shows a check mark, "Paw-stamped!" and
        // accent-tinted colours, while an open goal shows its icon and invitation in muted
        // colours.
        Border Goal(string icon, string title, string invitation, bool done, Color accent)
        {
            var body = new StackPanel { HorizontalAlignment=HorizontalAlignment.Stretch };
            var stamp = new Border
            {
                Width=34, Height=34, CornerRadius=new CornerRadius(17), HorizontalAlignment=HorizontalAlignment.Center,
                Background=Art.Brush(done?accent:Color.FromRgb(56,53,62)), BorderBrush=Art.Brush(done?Color.FromRgb(255,235,218):accent),
                BorderThickness=new Thickness(done?2:1), Child=Label(done?"✓":icon,17,done?Color.FromRgb(255,248,226):accent,true)
            };
            ((TextBlock)stamp.Child).HorizontalAlignment=HorizontalAlignment.Center;
            ((TextBlock)stamp.Child).VerticalAlignment=VerticalAlignment.Center;
            body.Children.Add(stamp);
            var info=Label(title,10,Color.FromRgb(255,237,219),true);
            info.HorizontalAlignment=HorizontalAlignment.Center;
            info.Margin=new Thickness(0,6,0,2);
            body.Children.Add(info);
            var text=Label(done?"Paw-stamped!":invitation,8,done?Color.FromRgb(174,220,156):Color.FromRgb(178,164,179));
            text.TextAlignment=TextAlignment.Center;
            text.TextWrapping=TextWrapping.Wrap;
            text.HorizontalAlignment=HorizontalAlignment.Center;
            body.Children.Add(text);
            return new Border
            {
                Child=body, Background=Art.Brush(done?Color.FromRgb(48,58,53):Color.FromRgb(48,45,55)),
                BorderBrush=Art.Brush(done?Color.FromArgb(125,accent.R,accent.G,accent.B):Color.FromRgb(74,65,78)),
                BorderThickness=new Thickness(1), CornerRadius=new CornerRadius(11), Padding=new Thickness(6,9,6,8),
                Margin=new Thickness(3,0,3,0), MinWidth=0
            };
        }
        var head=new Grid{Margin=new Thickness(1,0,1,11)};
        head.ColumnDefinitions.Add(new ColumnDefinition());
        head.ColumnDefinitions.Add(new ColumnDefinition{Width=GridLength.Auto});
        bool grace=game.Pet.Memory.GraceActive;
        var copy=new StackPanel();
        copy.Children.Add(Label(today.ToString("dddd, MMMM d"),13,Color.FromRgb(255,231,214),true));
        // Grace mode wins over the count. Otherwise, for example, completed 2 gives "1 tiny moment
        // left for today" and completed 0 gives "3 tiny moments left for today".
        string dayNote=grace ? "Grace Mode · "+game.Pet.Memory.GraceLabel+" · your goals are resting safely" :
            completed==3 ? "Every little promise kept today ♡" : $"{3-completed} tiny moment{(3-completed==1?"":"s")} left for today";
        var note=Label(dayNote,9,grace?Color.FromRgb(188,228,139):Color.FromRgb(190,174,187));
        note.Margin=new Thickness(0,3,0,0);
        copy.Children.Add(note);
        head.Children.Add(copy);
        var stars=new Border
        {
            Background=Art.Brush(completed==3?Color.FromRgb(67,103,76):Color.FromRgb(83,62,84)),
            BorderBrush=Art.Brush(completed==3?Color.FromRgb(166,222,127):Color.FromRgb(204,132,174)),
            BorderThickness=new Thickness(1), CornerRadius=new CornerRadius(11), Padding=new Thickness(9,4,9,4),
            VerticalAlignment=VerticalAlignment.Center, Child=Label(completed==3?"ALL COZY!":data.Care.Badge.ToUpperInvariant(),8,
                completed==3?Color.FromRgb(218,251,174):Color.FromRgb(255,210,230),true)
        };
        Grid.SetColumn(stars,1); head.Children.Add(stars);
        goalsPanel.Children.Add(head);
        var row=new Grid{Margin=new Thickness(-3,0,-3,10)};
        for(int c=0;c<3;c++) row.ColumnDefinitions.Add(new ColumnDefinition());
        // Shown XP is 50 times a streak figure. When done it uses the streak with a floor of 1,
        // and when not done it uses streak plus one. So a Streak of 2 on an unfed day reads "150
        // XP", and a Streak of 0 on a fed day reads "50 XP".
        var firstGoal=Goal("●","A little meal","Fill bowl · "+50*(fed?Math.Max(1,data.Care.Streak(CareAction.Fed,today)):data.Care.Streak(CareAction.Fed,today)+1)+" XP",fed,Art.Gold);
        row.Children.Add(firstGoal);
        var secondGoal=Goal("♥","A gentle pat","Cuddle · "+50*(petted?Math.Max(1,data.Care.Streak(CareAction.Petted,today)):data.Care.Streak(CareAction.Petted,today)+1)+" XP",petted,Color.FromRgb(239,137,174));
        Grid.SetColumn(secondGoal,1); row.Children.Add(secondGoal);
        var thirdGoal=Goal("✦","Play together","Play · "+50*(played?Math.Max(1,data.Care.Streak(CareAction.Played,today)):data.Care.Streak(CareAction.Played,today)+1)+" XP",played,Art.Cyan);
        Grid.SetColumn(thirdGoal,2); row.Children.Add(thirdGoal);
        goalsPanel.Children.Add(row);
        var progress=new Grid{Height=8,Margin=new Thickness(3,0,3,5)};
        for(int c=0;c<3;c++)
        {
            progress.ColumnDefinitions.Add(new ColumnDefinition());
            // Pip c is lit when c is below completed. Lit pips are pink until all three are done,
            // then all turn green. The outer side margin of the first and last pip is zero so the
            // bar lines up with the panel edges.
            var pip=new Border{Margin=new Thickness(c==0?0:2,0,c==2?0:2,0),Background=Art.Brush(c<completed?(completed==3?Color.FromRgb(171,224,117):Color.FromRgb(232,139,177)):Color.FromRgb(57,53,62)),CornerRadius=new CornerRadius(4)};
            Grid.SetColumn(pip,c);
            progress.Children.Add(pip);
        }
        goalsPanel.Children.Add(progress);
        var streaks=new Grid{Margin=new Thickness(3,0,3,11)};
        streaks.ColumnDefinitions.Add(new ColumnDefinition()); streaks.ColumnDefinitions.Add(new ColumnDefinition{Width=GridLength.Auto});
        streaks.Children.Add(Label("DAILY PAW PRINTS",8,Color.FromRgb(176,160,178),true));
        var stampCount=Label($"{completed} / 3",9,completed==3?Art.Lime:Color.FromRgb(255,209,224),true);
        Grid.SetColumn(stampCount,1); streaks.Children.Add(stampCount);
        goalsPanel.Children.Add(streaks);
        var cards=new Grid{Margin=new Thickness(0,0,0,9)};
        for(int c=0;c<3;c++) cards.ColumnDefinitions.Add(new ColumnDefinition());
        // The meal card stays in column 0, the grid's default; the other two cards are placed in
        // columns 1 and 2.
        cards.Children.Add(Habit("♨","MEAL STREAK",CareAction.Fed,Art.Gold,today));
        var cuddleCard=Habit("♥","CUDDLE STREAK",CareAction.Petted,Color.FromRgb(239,137,174),today); Grid.SetColumn(cuddleCard,1); cards.Children.Add(cuddleCard);
        var playCard=Habit("★","PLAY STREAK",CareAction.Played,Art.Cyan,today); Grid.SetColumn(playCard,2); cards.Children.Add(playCard);
        goalsPanel.Children.Add(cards);
        var cleanup=new Grid();
        cleanup.ColumnDefinitions.Add(new ColumnDefinition{Width=new GridLength(34)});
        cleanup.ColumnDefinitions.Add(new ColumnDefinition());
        cleanup.ColumnDefinitions.Add(new ColumnDefinition{Width=GridLength.Auto});
        // Any Poop item in the room turns the cleanup row to its warning state, changing the mark,
        // text and border colour. The cleaned total is always shown.
        var mark=new Border{Width=27,Height=27,CornerRadius=new CornerRadius(7),Background=Art.Brush(messes>0?Color.FromRgb(105,71,63):Color.FromRgb(52,78,66)),Child=Label(messes>0?"!":"✓",12,messes>0?Art.Gold:Art.Lime,true)};
        ((TextBlock)mark.Child).HorizontalAlignment=HorizontalAlignment.Center;((TextBlock)mark.Child).VerticalAlignment=VerticalAlignment.Center;
        cleanup.Children.Add(mark);
        var cleanupCopy=new StackPanel{VerticalAlignment=VerticalAlignment.Center};
        cleanupCopy.Children.Add(Label(messes>0?"A tiny cleanup quest is waiting":"Hazel's corner is tidy",9,Color.FromRgb(244,224,207),true));
        cleanupCopy.Children.Add(Label(messes>0?"Open the little bin when you're ready":"Everything feels fresh and cozy",8,Color.FromRgb(171,158,171)));
        Grid.SetColumn(cleanupCopy,1); cleanup.Children.Add(cleanupCopy);
        var cleanedCount=Label($"{data.Care.MessesCleaned} cleaned",8,messes>0?Art.Gold:Art.Lime,true);
        cleanedCount.VerticalAlignment=VerticalAlignment.Center;Grid.SetColumn(cleanedCount,2);cleanup.Children.Add(cleanedCount);
        goalsPanel.Children.Add(new Border{Child=cleanup,Background=Art.Brush(Color.FromRgb(44,46,50)),BorderBrush=Art.Brush(messes>0?Color.FromRgb(121,83,68):Color.FromRgb(61,89,72)),BorderThickness=new Thickness(1),CornerRadius=new CornerRadius(10),Padding=new Thickness(8)});
    }
    /// <summary>
    /// A window that is null or hidden counts as not visible, so the first toggle shows it.
    /// </summary>
    private void ToggleCareWindow() { if (careWindow?.IsVisible == true) HideCareWindow(); else ShowCareWindow(); }
    private void ShowCareWindow()
    {
        if(careWindow==null)
        {
            // Created once and reused. The callback resets the flag and the caption and saves,
            // just as HideCareWindow does, so the state stays right when the window calls it.
            careWindow=new CareCheckWindow(game,data,Save,()=>{ data.CareWindowOpen=false; carePopButton.Content="↗  Pop out"; Save(); });
        }
        // Refresh runs after ShowPinned so a reused window shows the current day's state and not
        // what it held when last hidden.
        data.CareWindowOpen=true; carePopButton.Content="↙  Pop in"; careWindow.ShowPinned(); careWindow.Refresh(); Save();
    }
    private void HideCareWindow()
    {
        careWindow?.Hide(); data.CareWindowOpen=false; carePopButton.Content="↗  Pop out"; Save();
    }
    /// <summary>
    /// Test hook. The result is never null here, because ShowCareWindow has just created the window
    /// if it was missing.
    /// </summary>
    internal CareCheckWindow ShowCareWindowForTest() { ShowCareWindow(); return careWindow!; }
    internal void HideCareWindowForTest() => HideCareWindow();

    private void ToggleCabinetWindow() { if (cabinetWindow?.IsVisible == true) HideCabinetWindow(); else ShowCabinetWindow(); }
    private void ShowCabinetWindow()
    {
        if(cabinetWindow==null)
        {
            // Same lazy pattern as the care window. DeployFromCabinet is passed in as the handler
            // for items dropped out of the cabinet.
            cabinetWindow=new(data,Save,()=>{ data.CabinetWindowOpen=false; cabinetPopButton.Content="↗  Pop out"; Save(); },
                DeployFromCabinet);
        }
        data.CabinetWindowOpen=true; cabinetPopButton.Content="↙  Pop in"; cabinetWindow.ShowPinned(); Save();
    }
    private void HideCabinetWindow()
    {
        cabinetWindow?.Hide(); data.CabinetWindowOpen=false; cabinetPopButton.Content="↗  Pop out"; Save();
    }
    internal CabinetWindow ShowCabinetWindowForTest() { ShowCabinetWindow(); return cabinetWindow!; }
    internal void HideCabinetWindowForTest() => HideCabinetWindow();

    private void DeployFromCabinet(ItemKind kind, Point screen)
    {
        // A locked item only shows its message. It returns before the tutorial step, the save and
        // any deployment.
        if(game.Pet.Memory.Level<Friendship.RequiredLevel(kind))
        {
            Friendship.Show("A little surprise",LockedCabinetItem.Message(kind),null);
            return;
        }
        Friendship.Tutorial(game.Pet.Memory,kind);
        Save();
        // Tries to wake the pet overlay first. If it is still inactive, the drop is dropped,
        // though the tutorial step has already been saved.
        if(!overlay.Active) overlay.ActivatePet();
        if(!overlay.Active) return;
        // The cursor arrives in physical screen pixels; the overlay converts it to its own
        // coordinates, as TryStoreInCabinet converts back, so placement holds at any display scale.
        var desktop=overlay.PointFromScreen(screen);
        game.Room.DeployAt(kind,game,desktop);
        // Balls play "bounce" on landing; every other kind plays "land".
        game.Sound(kind==ItemKind.Ball?"bounce":"land");
    }
    private bool TryStoreInCabinet(PetItem item,Point desktopPoint)
    {
        // Stores the item only if it can be put away and the drop point, converted to screen
        // pixels, lies over the open cabinet window or the visible cabinet expander. The sound
        // plays only when the room accepts the item.
        if(!PetRoom.CanPutAway(item)) return false;
        var screen=overlay.PointToScreen(desktopPoint);
        bool overOpenWindow=cabinetWindow?.ContainsScreenPoint(screen)==true;
        bool overExpander=ContainsVisibleElement(cabinet,screen);
        if(!overOpenWindow && !overExpander) return false;
        bool stored=game.Room.TryPutAway(item,game);
        if(stored) game.Sound("land");
        return stored;
    }
    private static bool ContainsVisibleElement(FrameworkElement element,Point screen)
    {
        // An unloaded, hidden or zero-size element can never hold the point, so those cases end
        // the check at once.
        if(!element.IsLoaded || !element.IsVisible || element.ActualWidth<=0 || element.ActualHeight<=0) return false;
        var window=Window.GetWindow(element);
        // A missing, hidden or minimised host window also rules the point out, before any
        // coordinate work is done.
        if(window==null || !window.IsVisible || window.WindowState==WindowState.Minimized) return false;
        var windowPoint=window.PointFromScreen(screen);
        // The point must first fall inside the host window's bounds, which stops a point off the
        // window from matching an element that extends past it.
        if(windowPoint.X<0 || windowPoint.Y<0 || windowPoint.X>window.ActualWidth || windowPoint.Y>window.ActualHeight)
            return false;
        var point=element.PointFromScreen(screen);
        // Beyond the element's bounds, InputHitTest must find something hit-testable at that
        // point; if it returns null, the drop does not count.
        return point.X>=0 && point.Y>=0 && point.X<=element.ActualWidth && point.Y<=element.ActualHeight &&
            element.InputHitTest(point) is not null;
    }
    /// <summary>
    /// With limiting off, every monitor is allowed. IDs are matched without regard to letter case.
    /// </summary>
    private bool IsMonitorAllowed(MonitorDescriptor monitor)
        => !data.LimitCompanionMonitors || data.AllowedMonitorIds.Contains(monitor.Id,StringComparer.OrdinalIgnoreCase);
    private void ApplyMonitorChoices()
    {
        // The overlay applies the new access first, then the choice is saved, then the panel
        // refreshes.
        overlay.ApplyMonitorAccess();
        Save();
        Refresh();
    }
    private void RefreshMonitorChoices()
    {
        // Before the overlay is loaded it has no monitors to report, so the panel is left as it
        // is.
        if(!overlay.IsLoaded) return;
        var monitors=overlay.ConnectedMonitors();
        // When limiting is on but no connected monitor is allowed, the leftmost one by WorkArea.X
        // becomes the only choice. The Count check keeps First from running on an empty list.
        if(data.LimitCompanionMonitors && !monitors.Any(IsMonitorAllowed) && monitors.Count>0)
        {
            var fallback=monitors.OrderBy(m=>m.WorkArea.X).First();
            data.AllowedMonitorIds=[fallback.Id];
        }
        monitorChoicePanel.Children.Clear();
        foreach(var monitor in monitors)
        {
            var row=new CheckBox
            {
                Content=$"{monitor.Label}{(monitor.Primary?"  ·  Primary":"")}   {(int)Math.Round(monitor.WorkArea.Width)} × {(int)Math.Round(monitor.WorkArea.Height)}",
                IsChecked=!data.LimitCompanionMonitors || IsMonitorAllowed(monitor),
                IsEnabled=data.LimitCompanionMonitors, Foreground=Art.Brush(Color.FromRgb(205,224,219)),
                Margin=new Thickness(12,2,0,4), Tag=monitor.Id
            };
            // Per-row guard so that resetting IsChecked inside Unchecked does not run the Checked
            // handler's update as well.
            bool changing=false;
            row.Checked+=(_,_)=>
            {
                if(changing) return;
                var selected=data.AllowedMonitorIds.ToHashSet(StringComparer.OrdinalIgnoreCase);
                selected.Add((string)row.Tag);
                // The list is rebuilt in the overlay's monitor order and keeps only IDs of
                // monitors that are connected now.
                data.AllowedMonitorIds=monitors.Where(m=>selected.Contains(m.Id)).Select(m=>m.Id).ToList();
                ApplyMonitorChoices();
            };
            row.Unchecked+=(_,_)=>
            {
                if(changing) return;
                var selected=data.AllowedMonitorIds.ToHashSet(StringComparer.OrdinalIgnoreCase);
                // Refuses to remove the last allowed screen. The box is checked again under the
                // guard, and the pet explains why.
                if(selected.Count<=1)
                {
                    changing=true; row.IsChecked=true; changing=false;
                    Speak("Choose another screen first so Hazel can visit one of them.");
                    return;
                }
                selected.Remove((string)row.Tag);
                data.AllowedMonitorIds=monitors.Where(m=>selected.Contains(m.Id)).Select(m=>m.Id).ToList();
                ApplyMonitorChoices();
            };
            monitorChoicePanel.Children.Add(row);
        }
        // With no monitors the panel would be empty, so a short note takes the place of the list.
        if(monitors.Count==0) monitorChoicePanel.Children.Add(Label("No connected monitors detected yet.",10,Art.Muted));
    }
}
