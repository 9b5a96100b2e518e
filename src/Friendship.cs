/*
 * Runs the companion side of the pet: a fixed list of personal questions, timed recall of stored
 * answers, level gates for items, one-time item tutorials and a level 50 thank-you, small popup
 * windows, and an editor for everything Hazel remembers. Tutorial and the memories editor mark or
 * change a PetMemory and then persist it through a save callback. For Tutorial that is the static
 * SaveCurrent hook; for the editor it is the callback passed in. Recall, the tutorial and the
 * thank-you each change memory state first, so a repeat call is blocked.
 */
using System; using System.IO; using System.Linq; using System.Windows; using System.Windows.Controls; using System.Windows.Threading;
namespace JaldeVik;
static class Friendship
{
 internal static PetMemory CurrentMemory;
 internal static Action SaveCurrent;
 internal const string Level50ThankYouTitle = "A little thank-you from Robin";
 internal const string Level50ThankYouText = "You made it all the way to level 50.\n\nWhen I started making Pixel Paws, I hoped this little hedgehog might make someone's day a little softer. You gave her a place on your screen, cared for her, and kept coming back. That means more to me than I can fit into a little popup.\n\nThank you for spending your time with something I made, and for sticking with Hazel and me through this chapter. I hope she's brought you a smile, a moment of calm, or some company when you needed it.\n\nYou've reached the last unlock, but you haven't reached goodbye. Hazel is still here, and this little corner is still yours.\n\nFrom the bottom of my heart, thank you for playing my game.\n\nLove,\nRobin";
 /// <summary>
 /// Each Key is the shared identifier in PlayerFacts, DisabledSupportTopics and DeclinedQuestions.
 /// The array order sets the row order in the memories window, after the name row.
 /// </summary>
 internal static readonly (string Key,string Question)[] Questions={("nickname","Do you have a nickname you like?"),("color","What is your favorite color?"),("restaurant","What is your favorite place to eat?"),("game","What is your favorite video game?"),("bestfriend","What is your best friend's name? It's okay if you don't have one."),("food","What is your favorite food?"),("animal","What is your favorite animal?"),("season","What is your favorite season?"),("place","Where do you like to relax?"),("cozy","What feels cozy to you?"),("weather","What weather do you enjoy?"),("hobby","What hobby do you enjoy?"),("music","What music do you like?"),("project","Are you working on a creative project this week?"),("pets","Do you have any pets?"),("lookingforward","What are you looking forward to this week?"),("goal","Do you have a small goal this week?"),("book","What is a book you enjoy?"),("movie","What is your favorite movie?"),("show","What show do you like?"),("song","What is a song you love?"),("drink","What is your favorite drink?"),("snack","What snack do you like?"),("dessert","What is your favorite dessert?"),("flower","What flower do you like?"),("holiday","What holiday do you enjoy?"),("morning","Are you a morning person or a night owl?"),("weekend","What is your ideal relaxing weekend?"),("skill","What would you like to learn?"),("travel","Where would you like to visit?"),("proud","What is something you are proud of?"),("laugh","What makes you laugh?"),("comfortgame","Do you have a comfort game?"),("scent","What scent do you find comforting?"),("sound","What sound helps you relax?"),("tradition","Do you have a little tradition you enjoy?")};
 /// <summary>
 /// Returns null while the cooldown runs, when the player prefers quiet company, or inside a
 /// quiet-support window. Otherwise it books the next recall 1200 active seconds ahead before
 /// asking for a fact, so an empty fact pool also waits (ActiveSeconds 3000 gives NextRecallAt
 /// 4200). A used fact is logged as "fact:" plus the fact.
 /// </summary>
 internal static string Recall(PetMemory m)
 { if(m.ActiveSeconds<m.NextRecallAt||m.PreferredCompany=="Quiet company"||m.ActiveSeconds<m.SupportQuietUntil)return null;m.NextRecallAt=m.ActiveSeconds+1200;var f=PersonalSupport.NextFact(m);if(f==null)return null;m.SessionSuggestions.Add("fact:"+f);return PersonalSupport.Line(m,f); }
 /// <summary>
 /// True only when the count crosses from below 10 to 10 or more: 9→10 is true, while 10→11 and
 /// 12→3 are false.
 /// </summary>
 internal static bool ShouldCelebrateAutomation(int previous,int current)=>previous<10&&!(current<10);
 /// <summary>
 /// The flag is set before returning, so this returns true only on the first call made at level 50
 /// or above.
 /// </summary>
 internal static bool TryMarkLevel50ThankYou(PetMemory memory){if(memory.Level<50||memory.Level50ThankYouShown)return false;memory.Level50ThankYouShown=true;return true;}
 /// <summary>
 /// Kinds with no case here map to 0. Roomba, AutoFeeder and Fountain share level 10.
 /// </summary>
 internal static int RequiredLevel(ItemKind kind)=>kind switch{ItemKind.House=>5,ItemKind.Ball=>12,ItemKind.HideLog=>15,ItemKind.Plant=>18,ItemKind.Roomba=>10,ItemKind.Strawberry=>20,ItemKind.Apple=>22,ItemKind.Coffee=>25,ItemKind.Jingle=>30,ItemKind.LeafPile=>35,ItemKind.WalkingPad=>40,ItemKind.PrincessDress=>45,ItemKind.PrincessCrown=>50,ItemKind.AutoFeeder=>10,ItemKind.Fountain=>10,_=>0};
 /// <summary>
 /// Returns false for kinds not in the cabinet catalog, or when Add reports the enum name is
 /// already recorded. The mark is saved before the popup opens, and if SaveCurrent is unset the
 /// mark is only held in memory.
 /// </summary>
 internal static bool Tutorial(PetMemory m,ItemKind kind){ if(!CabinetCatalog.Items.Any(i=>i.Kind==kind)||!m.ItemTutorials.Add(kind.ToString()))return false;SaveCurrent?.Invoke();
  // Kinds with no case get the generic text at the end of the switch.
  var text=kind switch{ItemKind.Snack=>"Drag kibble onto the food bowl or dispenser to fill it.",ItemKind.FoodBowl=>"Fill this bowl with kibble, then click it to feed Hazel.",ItemKind.Water or ItemKind.Coffee=>"Click this drink to offer it to Hazel. Replace the empty cup from the cabinet.",ItemKind.TrashBin=>"Open the lid and drag solid messes into the bin.",ItemKind.Mop=>"Drag the sponge over puddles to clean them up.",ItemKind.Plush=>"Click the teddy to let Hazel play with and carry her little friend.",
  ItemKind.LeafPile=>"Give this pile some open space. Click to invite Hazel to explore, or let her visit on her own. She sometimes settles inside; click her or the pile to wake her.",
  ItemKind.WalkingPad=>"Place this on a roomy surface. Click to invite Hazel for a little walk. Click again while she is using it to slow the belt and let her step off. She can also visit on her own.",
  ItemKind.PrincessDress or ItemKind.PrincessCrown=>"Click to invite Hazel to put this on. It stays on during her activities. Right-click Hazel to take it off, or drag it from the cabinet to set it down. She can wear the dress, crown, and teddy together.",
  ItemKind.House=>"Hazel can sleep in this house and restore her energy.",ItemKind.AutoFeeder=>"Load kibble into this dispenser so Hazel can find food while you are away.",ItemKind.Fountain=>"This fountain gives Hazel water when she needs a drink.",ItemKind.Roomba=>"Click the cleaner's power button to let it help clean Hazel's space.",_=>"Click this item to invite Hazel to interact with it. Drag it to place it on your desktop."};
  Show(PetItem.Name(kind),text);return true; }
 /// <summary>
 /// Opens a non-modal, topmost window and returns at once. With nonActivating it takes no focus and
 /// has no taskbar entry. With no workArea it is centered on the screen; otherwise it is placed
 /// manually.
 /// </summary>
 internal static void Show(string title,string text,Action showBond=null,Rect? workArea=null,bool nonActivating=false)
 {var w=new Window(){Title=title,Width=430,SizeToContent=SizeToContent.Height,WindowStartupLocation=workArea==null?WindowStartupLocation.CenterScreen:WindowStartupLocation.Manual,Topmost=true,ResizeMode=ResizeMode.NoResize,ShowActivated=!nonActivating,ShowInTaskbar=!nonActivating};
  var sp=new StackPanel{Margin=new Thickness(22)};sp.Children.Add(new TextBlock{FontFamily=UiTheme.Body,Text=text,TextWrapping=TextWrapping.Wrap,FontSize=15,Margin=new Thickness(0,0,0,18)});
  // Runs the callback first and then closes the popup.
  if(showBond!=null){var show=new Button{Content="Show my bond",Padding=new Thickness(14,8,14,8),Margin=new Thickness(0,0,0,8)};show.Click+=(_,_)=>{showBond();w.Close();};sp.Children.Add(show);}
  var b=new Button{Content="Dismiss",Padding=new Thickness(14,8,14,8)};b.Click+=(_,_)=>w.Close();sp.Children.Add(b);w.Content=sp;
  // Placement waits for Loaded because the height comes from SizeToContent and ActualHeight is
  // only known after layout.
  if(workArea is Rect r)w.Loaded+=(_,_)=>{var p=PopupLocation(r,w.ActualWidth,w.ActualHeight);w.Left=p.X;w.Top=p.Y;};
  w.Show();}
 /// <summary>
 /// Puts the popup in the top-right corner with 20 units of padding, clamped to stay 12 inside the
 /// area. Math.Max keeps the clamp's upper bound at or above its lower bound, because Math.Clamp
 /// throws otherwise. For a 1920x1040 area and a 430x300 popup: X = clamp(1470, 12, 1478) = 1470
 /// and Y = clamp(20, 12, 728) = 20. A popup 2000 wide gives X = 12.
 /// </summary>
 internal static Point PopupLocation(Rect area,double width,double height)
 {var horizontalPadding=20.0;var verticalPadding=20.0;
  return new(Math.Clamp(area.Right-width-horizontalPadding,area.Left+12,Math.Max(area.Left+12,area.Right-width-12)),
            Math.Clamp(area.Top+verticalPadding,area.Top+12,Math.Max(area.Top+12,area.Bottom-height-12)));}
 /// <summary>
 /// Builds the memory editor. With show false the window is returned unshown. Each control writes
 /// to memory and calls save at once.
 /// </summary>
 internal static Window OpenMemories(PetMemory memory,Action save,bool show=true)
 { var window=new Window{Title="What Hazel remembers",Width=540,Height=650,MinWidth=400,MinHeight=400,Background=Art.Brush(Art.Ink),Foreground=Art.Brush(Art.Paper),FontFamily=UiTheme.Body,WindowStartupLocation=WindowStartupLocation.CenterScreen};
  var panel=new StackPanel{Margin=new Thickness(18)};panel.Children.Add(new TextBlock{FontFamily=UiTheme.Body,Text="Stored only in your local save. Private answers are excluded from Hazel's spoken callbacks.",TextWrapping=TextWrapping.Wrap,Margin=new Thickness(0,0,0,14)});
  // A synthetic "Name" row comes first. It is backed by HumanName and NamePrivate instead of
  // PlayerFacts.
  foreach(var(key,question) in new[]{("Name","What should Hazel call you?")}.Concat(Questions))
  { panel.Children.Add(new TextBlock{FontFamily=UiTheme.Body,Text=question,TextWrapping=TextWrapping.Wrap,Margin=new Thickness(0,10,0,4)});
   // fact stays null for an unanswered question, so the box starts empty and Private starts
   // unchecked.
   var isNameRow=key=="Name";memory.PlayerFacts.TryGetValue(key,out PlayerFact fact);
   var box=new TextBox{Text=isNameRow?memory.HumanName:fact?.Answer ?? "",Padding=new Thickness(8,6,8,6),FontSize=14,Background=Art.Brush(System.Windows.Media.Color.FromRgb(41,55,64)),Foreground=Art.Brush(Art.Paper),BorderBrush=Art.Brush(Art.Cyan),MaxLength=CompanionConversation.AnswerLimit};
   panel.Children.Add(box);
   // On the name row, making the name private also drops the "Hazel learned your name" moment. On
   // a question row only an existing fact is updated; an unanswered row's checkbox is applied when
   // Save creates the fact.
   var row=new WrapPanel();var privacy=new CheckBox{Foreground=Art.Brush(Art.Paper),Content="Private",IsChecked=isNameRow?memory.NamePrivate:(fact?.Private??false),Margin=new Thickness(0,6,10,6)};privacy.Click+=(_,_)=>{if(isNameRow){memory.NamePrivate=privacy.IsChecked==true;if(memory.NamePrivate)memory.Moments.RemoveAll(m=>m.Title=="Hazel learned your name");}else if(memory.PlayerFacts.TryGetValue(key,out var item))item.Private=privacy.IsChecked==true;save();};row.Children.Add(privacy);
   // The check is inverted: checked means the key is absent from DisabledSupportTopics.
   if(!isNameRow){var support=new CheckBox{Content="Use for gentle suggestions",Foreground=Art.Brush(Art.Paper),IsChecked=!memory.DisabledSupportTopics.Contains(key),Margin=new Thickness(4)};support.Click+=(_,_)=>{if(support.IsChecked==true)memory.DisabledSupportTopics.Remove(key);else memory.DisabledSupportTopics.Add(key);save();};row.Children.Add(support);}
   // The text is trimmed and cut to AnswerLimit again, beside the box's MaxLength. An empty answer
   // removes the fact. Otherwise the fact is replaced whole with the current privacy choice.
   // Saving the name always drops the learned-name moment.
   var saveButton=new Button{Content="Save",Padding=new Thickness(12,5,12,5),Background=Art.Brush(System.Windows.Media.Color.FromRgb(64,89,82)),Foreground=Art.Brush(Art.Paper),Margin=new Thickness(4)};saveButton.Click+=(_,_)=>{var value=new string(box.Text.Trim().Take(CompanionConversation.AnswerLimit).ToArray());if(isNameRow){memory.HumanName=value;memory.NamePrivate=privacy.IsChecked==true;memory.Moments.RemoveAll(m=>m.Title=="Hazel learned your name");}else if(value.Length==0)memory.PlayerFacts.Remove(key);else memory.PlayerFacts[key]=new PlayerFact{Answer=value,Private=privacy.IsChecked==true};save();};row.Children.Add(saveButton);
   // Clears the stored value and the box together, so a later Save on this row writes an empty
   // answer.
   var delete=new Button{Content="Delete",Padding=new Thickness(12,5,12,5),Background=Art.Brush(System.Windows.Media.Color.FromRgb(86,58,77)),Foreground=Art.Brush(Art.Paper),Margin=new Thickness(4)};delete.Click+=(_,_)=>{if(isNameRow){memory.HumanName="";memory.Moments.RemoveAll(m=>m.Title=="Hazel learned your name");}else memory.PlayerFacts.Remove(key);box.Text="";save();};row.Children.Add(delete);
   // Works on its own, apart from any answer: it only adds the key to DeclinedQuestions or removes
   // it.
   var skip=new CheckBox{Foreground=Art.Brush(Art.Paper),Content="Don't ask again",IsChecked=memory.DeclinedQuestions.Contains(key),Margin=new Thickness(8,6,0,6)};skip.Click+=(_,_)=>{if(skip.IsChecked==true)memory.DeclinedQuestions.Add(key);else memory.DeclinedQuestions.Remove(key);save();};row.Children.Add(skip);panel.Children.Add(row);}
  // The horizontal scrollbar is disabled so that wrapped text fits the window width.
  window.Content=new ScrollViewer{Content=panel,Background=Art.Brush(Art.Ink),Foreground=Art.Brush(Art.Paper),HorizontalScrollBarVisibility=ScrollBarVisibility.Disabled,VerticalScrollBarVisibility=ScrollBarVisibility.Auto};
  if(show)window.Show();
  return window;}
}
