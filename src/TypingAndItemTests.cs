/*
 * Runs self-checks on typing detection, fact-answer limits, sponge responses, the version stamp
 * and the trash-lid hitbox, reporting each result through the check callback with a label. It then
 * renders two PNG images into the given directory for visual inspection. Each item scenario builds
 * its own Game, so state does not carry between those checks.
 */
namespace JaldeVik;

internal static class TypingAndItemTests
{
    internal static void Run(Action<bool,string> check, string directory)
    {
        var observer = new ActivityObserver();
        // 400 calls spaced 0.02 apart cover about the first eight time units with only the first
        // flag set, the pattern the check labels as movement.
        for(int i=0;i<400;i++) observer.ObserveKeyboard(i*.02,true,false,false);
        check(!observer.Typing,"Repeated W/A/S/D alone does not trigger typing");
        // The observer keeps its history, so these checks depend on this order: one other key at
        // 9, a movement key 0.2 later keeps typing, and movement alone 0.6 after the keystroke
        // clears it.
        observer.ObserveKeyboard(9,false,true,false); check(observer.Typing,"A brief non-movement keystroke starts typing");
        observer.ObserveKeyboard(9.2,true,false,false); check(observer.Typing,"Movement letters within ordinary mixed typing keep the animation");
        observer.ObserveKeyboard(9.6,true,false,false); check(!observer.Typing,"Switching to movement-only input stops stale typing");
        observer.ObserveKeyboard(10,false,true,false); observer.ObserveKeyboard(10.1,false,true,true); check(!observer.Typing,"Keyboard shortcuts do not trigger typing");
        foreach(string slot in new[]{"nickname","hobby","bestfriend"})
        {
            // The pending question is set by hand with an expiry far ahead so AnswerFact accepts
            // it. A 160-character answer must then be stored cut to 24 characters.
            var game=new Game(9520);game.Companion();game.Pet.Memory.PendingQuestion="Fact";game.Pet.Memory.PendingFact=slot;game.Pet.Memory.PendingQuestionUntil=99999;
            check(game.Conversation.AnswerFact(game,new string('a',160))&&game.Pet.Memory.PlayerFacts[slot].Answer.Length==24,$"Question answer limit is enforced when saving {slot}");
        }
        // A Mop item at the default Variant counts as clean, and the pet must not take it as its
        // target.
        var toy=new Game(9521);toy.Companion();var sponge=new PetItem{Kind=ItemKind.Mop};toy.Room.Items.Add(sponge);toy.Time=10000;toy.Room.Use(sponge,toy);
        check(toy.Message=="That’s for cleaning!"&&toy.Pet.TargetItem!=sponge,"Clean sponge gives cleaning advice instead of a ball interaction");
        // Variant 1 marks the soiled sponge, and Time moves forward before the second Use.
        sponge.Variant=1;toy.Time+=10000;toy.Room.Use(sponge,toy);check(toy.Message=="Ewwwww!","Soiled sponge uses its distinct response");
        check(AppIdentity.InstalledVersion.EndsWith("3.1.2"),"Installed version stamp matches the built assembly");
        // The second lid sits 100 to the right and 80 lower, so its hitbox must shift by exactly
        // those amounts.
        var lid=new PetItem{Kind=ItemKind.TrashLid,X=160,Y=150};var rest=PixelAssets.TrashLidHitBounds(lid,150);var offsetRest=PixelAssets.TrashLidHitBounds(new PetItem{Kind=ItemKind.TrashLid,X=260,Y=230},230);
        check(rest.Width>20&&rest.Height>5&&offsetRest.Top==rest.Top+80&&offsetRest.Left==rest.Left+100,"Lid hitbox follows the sprite as the lid moves");
        // Draws the lid over an Ink background with its hitbox outlined in lime, so the saved
        // image shows whether the two line up.
        var hitImage=new System.Windows.Media.DrawingVisual();using(var dc=hitImage.RenderOpen()){dc.DrawRectangle(Art.Brush(Art.Ink),null,new System.Windows.Rect(0,0,320,200));RoomArt.Draw(dc,lid,150,0);dc.DrawRectangle(null,new System.Windows.Media.Pen(System.Windows.Media.Brushes.Lime,1),rest);}
        Save(hitImage,320,200,"lid-hitbox.png",directory);
        // RenderTargetBitmap draws the visual's current layout, so Measure, Arrange and
        // UpdateLayout must run first or the sheet renders blank.
        var dreamSheet=new DreamStudySheet{Width=1100,Height=650};dreamSheet.Measure(new System.Windows.Size(1100,650));dreamSheet.Arrange(new System.Windows.Rect(0,0,1100,650));dreamSheet.UpdateLayout();Save(dreamSheet,1100,650,"current-dreams.png",directory);
    }
    /// <summary>
    /// Renders at 96 DPI so one unit is one pixel. File.Create overwrites any existing file of the
    /// same name.
    /// </summary>
    static void Save(System.Windows.Media.Visual visual,int width,int height,string name,string directory){var bitmap=new System.Windows.Media.Imaging.RenderTargetBitmap(width,height,96,96,System.Windows.Media.PixelFormats.Pbgra32);bitmap.Render(visual);var encoder=new System.Windows.Media.Imaging.PngBitmapEncoder();encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmap));using var stream=System.IO.File.Create(System.IO.Path.Combine(directory,name));encoder.Save(stream);}
}
