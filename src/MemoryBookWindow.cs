/*
 * A resizable scrapbook window shows the pet's saved moments from a PetMemory and leaves out any
 * of kind Keepsake. It offers filter buttons, a capture button, a revisit button and a note box.
 * Every user action first changes the memory, then calls the changed callback, then calls Refresh.
 * Refresh rebuilds the filter row, the summary line and one card per moment from scratch. Filtered
 * supplies the ordered list both for the cards and for NextRevisit, which rotates through it using
 * a sequence counter and the last revisited id kept on the memory.
 */
namespace JaldeVik;

sealed class MemoryBookWindow:Window
{
 readonly PetMemory memory;
 /// <summary>
 /// Called on each capture to get the text stored as the captured moment's body.
 /// </summary>
 readonly Func<string> currentMoment;
 readonly Action changed;
 /// <summary>
 /// Receives the moment picked by the revisit button or by a card's Recall button, after the
 /// revisit bookkeeping on memory has been updated and changed has run.
 /// </summary>
 readonly Action<PetMoment> revisit;
 readonly StackPanel entries=new();
 /// <summary>
 /// Three columns, so the nine filter names lay out as three rows.
 /// </summary>
 readonly UniformGrid filters=new(){Columns=3};
 readonly TextBlock summary=new();
 readonly TextBox note=new();
 ScrollViewer scroll=null!;
 /// <summary>
 /// Favorites and All moments are handled specially in Filtered; any other value is compared with
 /// PetMoment.Kind.
 /// </summary>
 string selectedFilter="All moments";
 /// <summary>
 /// Keepsake is not listed, which matches its exclusion in Filtered and in the summary count.
 /// </summary>
 static readonly string[] FilterNames={"All moments","Favorites","Daily care","Together","Check-in","Discovery","Milestone","Captured","Note"};
 /// <summary>
 /// Counts the children of the entry list, so an empty shelf reports 1 because of the placeholder
 /// text Refresh adds.
 /// </summary>
 internal int VisibleMomentCount=>entries.Children.Count;
 internal static bool  KeepsakeFilterVisibleForTest =>FilterNames.Contains("Keepsake");
 internal MemoryBookWindow(PetMemory memory,Func<string> currentMoment,Action changed,Action<PetMoment> revisit)
 {
  // Moments are normalized before anything reads them; Filtered normalizes again on every refresh.
  this.memory=memory; this.currentMoment=currentMoment; this.changed=changed; this.revisit=revisit; memory.NormalizeMoments();
  Title="Hazel's Little Scrapbook"; Width=540; Height=720; MinWidth=440; MinHeight=560;
  WindowStartupLocation=WindowStartupLocation.CenterOwner; ResizeMode=ResizeMode.CanResize;
  Background=Art.Brush(Color.FromRgb(22,31,35)); Foreground=Art.Brush(Art.Paper); FontFamily=new FontFamily("Segoe UI");
  var panel=new Grid{Margin=new Thickness(18),Background=Art.Brush(Color.FromRgb(22,31,35))};
  panel.RowDefinitions.Add(new RowDefinition{Height=GridLength.Auto}); panel.RowDefinitions.Add(new RowDefinition{Height=GridLength.Auto});
  // Rows are the heading, the action buttons, the filters, the scrolling card list that takes the
  // remaining height, and an 82-pixel note composer.
  panel.RowDefinitions.Add(new RowDefinition{Height=GridLength.Auto}); panel.RowDefinitions.Add(new RowDefinition()); panel.RowDefinitions.Add(new RowDefinition{Height=new GridLength(82)});
  var heading=new StackPanel{};
  heading.Children.Add(Text("❀  HAZEL'S LITTLE SCRAPBOOK",19,Color.FromRgb(245,177,204),true));
  summary.FontSize=12; summary.Foreground=Art.Brush(Color.FromRgb(183,211,202)); summary.Margin=new Thickness(1,5,0,0);
  heading.Children.Add(summary); panel.Children.Add(heading);
  var actions=new Grid{Margin=new Thickness(0,13,0,9)}; actions.ColumnDefinitions.Add(new ColumnDefinition()); actions.ColumnDefinitions.Add(new ColumnDefinition());
  // The new moment is in memory before the owner is notified and before the list is rebuilt.
  var capture=Button("⌁  Save what Hazel is doing now",()=>{CaptureMoment(); this.changed(); Refresh();}); capture.Margin=new Thickness(0,0,5,0); actions.Children.Add(capture);
  // Does nothing when the current filter shows no moments.
  var revisitButton=Button("♡  Revisit a saved moment",()=>{var next=NextRevisit(); if(next is not null)Revisit(next);}); revisitButton.Margin=new Thickness(5,0,0,0); Grid.SetColumn(revisitButton,1); actions.Children.Add(revisitButton);
  Grid.SetRow(actions,1); panel.Children.Add(actions);
  filters.Margin=new Thickness(0,0,0,8); Grid.SetRow(filters,2); panel.Children.Add(filters);
  scroll=new ScrollViewer{Content=entries,VerticalScrollBarVisibility=ScrollBarVisibility.Auto,HorizontalScrollBarVisibility=ScrollBarVisibility.Disabled,HorizontalContentAlignment=HorizontalAlignment.Stretch};
  // Entry width is pinned to the viewport on load and on every resize, so with horizontal
  // scrolling disabled the cards wrap their text to the visible width.
  scroll.Loaded+=(_,__)=>FitEntriesToViewport();
  scroll.SizeChanged+=(_,__)=>FitEntriesToViewport();
  Grid.SetRow(scroll,3); panel.Children.Add(scroll);
  var composer=new StackPanel{Margin=new Thickness(0,8,0,0)};
  composer.Children.Add(Text("✎  ADD A MEMORY IN YOUR OWN WORDS",9,Color.FromRgb(181,220,170),true));
  var noteRow=new Grid{Margin=new Thickness(0,4,0,0)}; noteRow.ColumnDefinitions.Add(new ColumnDefinition()); noteRow.ColumnDefinitions.Add(new ColumnDefinition{Width=new GridLength(100)});
  note.MaxLength=180; note.Height=34; note.Padding=new Thickness(9,5,9,5); note.TextWrapping=TextWrapping.Wrap;
  note.Background=Art.Brush(Color.FromRgb(35,46,49)); note.Foreground=Art.Brush(Art.Paper); note.BorderBrush=Art.Brush(Color.FromRgb(79,98,94));
  note.ToolTip="Write a short memory in your own words"; noteRow.Children.Add(note);
  var add=Button("✎  Add note",()=>{
   // Whitespace-only input is ignored, and the stored note is trimmed.
   var text=note.Text.Trim(); if(text.Length==0)return;
   memory.AddMoment("Note","A note from you",text,"✎"); note.Clear(); this.changed(); Refresh();
  }); add.Margin=new Thickness(8,0,0,0); Grid.SetColumn(add,1); noteRow.Children.Add(add);
  composer.Children.Add(noteRow); Grid.SetRow(composer,4); panel.Children.Add(composer);
  Content=panel; Refresh();
 }
 /// <summary>
 /// Returns the non-Keepsake moments on the selected shelf, favorites first and then newest first
 /// within each group; for example, an old favorite sorts above a newer moment that is not a
 /// favorite.
 /// </summary>
 IEnumerable<PetMoment> Filtered()
 {
  memory.NormalizeMoments();
  var result=memory.Moments.Where(m=>m.Kind!="Keepsake");
  if(selectedFilter=="Favorites") result=result.Where(m=>m.Favorite);
  else if(selectedFilter!="All moments") result=result.Where(m=>m.Kind==selectedFilter);
  return result.OrderByDescending(m=>m.Favorite).ThenByDescending(m=>m.CreatedAtUtc);
 }
 /// <summary>
 /// Masking with int.MaxValue clears the sign bit, so a sequence that has wrapped to a negative
 /// value still yields a non-negative index. Example: with 5 moments and sequence 7 the index is 2;
 /// if that moment was the last one revisited, index 3 is used instead. With a single moment it is
 /// returned even if it was just revisited.
 /// </summary>
 PetMoment? NextRevisit()
 {
  var list=Filtered().ToList(); if(list.Count==0)return null;
  var index=(memory.RevisitMomentSequence & int.MaxValue)%list.Count; if(list.Count>1 && list[index].Id==memory.LastRevisitedMomentId)index=(index+1)%list.Count;
  return list[index];
 }
 /// <summary>
 /// The id is recorded and the sequence advanced before notifying, so the next NextRevisit starts
 /// one position further on.
 /// </summary>
 void Revisit(PetMoment moment){memory.LastRevisitedMomentId=moment.Id; memory.RevisitMomentSequence++; changed(); revisit(moment);}
 /// <summary>
 /// Unknown names fall back to All moments.
 /// </summary>
 internal void SelectFilterForTest(string name){selectedFilter=FilterNames.Contains(name)?name:"All moments"; Refresh();}
 internal void CaptureForTest(){CaptureMoment(); changed(); Refresh();}
 /// <summary>
 /// Stores the trimmed value directly as a note, without the empty-text check the Add note button
 /// applies, and leaves the box filled.
 /// </summary>
 internal void AddNoteForTest(string value){note.Text=value; memory.AddMoment("Note","A note from you",value.Trim(),"✎"); changed(); Refresh();}
 internal void RevisitFirstForTest(){var moment=NextRevisit(); if(moment is not null)Revisit(moment);}
 /// <summary>
 /// The caption cycles with the number of captured moments already stored; with 7 earlier captures,
 /// 7 % 6 = 1 selects the second caption.
 /// </summary>
 PetMoment CaptureMoment(){
  var frames=new[]{"A moment you chose to keep","A little pause worth saving","Hazel beside you","One ordinary moment, kept","A tiny scene from today","Something soft to remember"};
  var capturedCount=memory.Moments.Count(m=>m.Kind=="Captured");
  return memory.AddMoment("Captured",frames[capturedCount%frames.Length],currentMoment(),"⌁");
 }
 /// <summary>
 /// Rebuilds every filter button and card from current state. Each button's closure captures its
 /// own loop name, so a click selects that shelf.
 /// </summary>
 void Refresh(){
  entries.Children.Clear(); filters.Children.Clear();
  foreach(var name in FilterNames){
   var button=Button(name,()=>{selectedFilter=name; Refresh();}); button.Height=27; button.FontSize=12; button.Padding=new Thickness(8,0,8,0); button.Margin=new Thickness(0,0,6,5);
   button.Background=Art.Brush(name==selectedFilter?Color.FromRgb(105,67,96):Color.FromRgb(37,51,53)); button.BorderBrush=Art.Brush(name==selectedFilter?Color.FromRgb(224,137,173):Color.FromRgb(67,84,84));
   filters.Children.Add(button);
  }
  // The summary counts all non-Keepsake moments regardless of the selected shelf, while the cards
  // below use the filtered list.
  var visible=memory.Moments.Where(m=>m.Kind!="Keepsake").ToList();
  summary.Text=$"{visible.Count} saved moment{(visible.Count==1?"":"s")}  ·  {visible.Count(m=>m.Favorite)} kept close  ·  {visible.Select(m=>m.Kind).Distinct().Count()} kinds of memories";
  var visibleFiltered=Filtered().ToList();
  if(visibleFiltered.Count==0)
   entries.Children.Add(Text("No memories match this shelf yet. New little moments will appear here.",11,Art.Muted));
  foreach(var moment in visibleFiltered) entries.Children.Add(Card(moment));
 }
 /// <summary>
 /// Builds one card with an icon column, a column holding title, date with kind and body, and a
 /// column with Keep and Recall buttons. Keep flips Favorite on the moment object itself, and the
 /// following Refresh moves it, since favorites sort first.
 /// </summary>
 Border Card(PetMoment moment){
  var content=new Grid();
  content.ColumnDefinitions.Add(new ColumnDefinition{Width=new GridLength(42)}); content.ColumnDefinitions.Add(new ColumnDefinition());
  content.ColumnDefinitions.Add(new ColumnDefinition{Width=new GridLength(82)});
  var icon=new Border{Width=34,Height=34,CornerRadius=new CornerRadius(17),Background=Art.Brush(Color.FromRgb(72,55,72)),VerticalAlignment=VerticalAlignment.Top,Child=Text(moment.Icon,16,Color.FromRgb(255,210,223),true)};
  ((TextBlock)icon.Child).TextAlignment=TextAlignment.Center; content.Children.Add(icon);
  var text=new StackPanel(); text.Children.Add(Text(moment.Title,12,Art.Paper,true));
  text.Children.Add(Text($"{moment.Date:MMM d, yyyy}  ·  {moment.Kind}",9,Color.FromRgb(137,196,195),true,3));
  text.Children.Add(Text(moment.Text,10,Color.FromRgb(218,219,208),false,5)); Grid.SetColumn(text,1); content.Children.Add(text);
  var actions=new StackPanel{Margin=new Thickness(6,0,0,0)};
  var favorite=Button(moment.Favorite?"★  Kept":"☆  Keep",()=>{
   moment.Favorite=!moment.Favorite; changed(); Refresh();
  }); favorite.ToolTip=moment.Favorite?"Remove from kept-close memories":"Keep this memory close"; favorite.Height=28; favorite.FontSize=12; actions.Children.Add(favorite);
  var recall=Button("♡  Recall",()=>Revisit(moment)); recall.ToolTip="Revisit this memory with Hazel"; recall.Height=28; recall.FontSize=12; recall.Margin=new Thickness(0,6,0,0); actions.Children.Add(recall);
  Grid.SetColumn(actions,2); content.Children.Add(actions);
  return new Border{Child=content,Background=Art.Brush(moment.Favorite?Color.FromRgb(55,45,57):Color.FromRgb(38,49,52)),BorderBrush=Art.Brush(moment.Favorite?Color.FromRgb(133,86,118):Color.FromRgb(58,75,76)),BorderThickness=new Thickness(1),CornerRadius=new CornerRadius(11),Padding=new Thickness(10),Margin=new Thickness(0,0,4,8)};
 }
 void FitEntriesToViewport()
 {
  // ViewportWidth is zero before layout, so the width is left unchanged until it is known;
  // otherwise it is one pixel less than the viewport, never below zero.
  if(scroll.ViewportWidth>0)
   entries.Width=Math.Max(0,scroll.ViewportWidth-1);
 }
 /// <summary>
 /// Font size is raised to at least 13, so requested sizes of 9, 10 or 12 all render at 13.
 /// </summary>
 static TextBlock Text(string value,double size,Color color,bool bold=false,double top=0)=>new(){
  Text=value,FontFamily=UiTheme.Body,FontSize=Math.Max(13,size),Foreground=Art.Brush(color),FontWeight=bold?FontWeights.Bold:FontWeights.Normal,TextWrapping=TextWrapping.Wrap,Margin=new Thickness(0,top,0,0),VerticalAlignment=VerticalAlignment.Center};
 /// <summary>
 /// The label sits in a centered, wrapping TextBlock, and the action runs on Click; callers adjust
 /// height, size and margins afterwards.
 /// </summary>
 static Button Button(string value,Action action)
 {
  var text=new TextBlock{Text=value,FontFamily=UiTheme.Body,TextWrapping=TextWrapping.Wrap,TextAlignment=TextAlignment.Center};
  var button=new Button{Content=text,Height=40,Background=Art.Brush(Color.FromRgb(61,50,65)),Foreground=Art.Brush(Art.Paper),BorderBrush=Art.Brush(Color.FromRgb(106,76,101)),BorderThickness=new Thickness(1),FontSize=12,FontWeight=FontWeights.SemiBold,Cursor=Cursors.Hand};
  button.Click+=(_,__)=>action(); return button;
 }
}
