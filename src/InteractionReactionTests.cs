/*
 * Runs a headless regression pass over the pet's manual-item reactions, house exits, falls and
 * cheer odds, recording each passed label in checks.txt inside the given directory. Every scenario
 * starts from Make, advances time through Run in fixed 0.05 s steps, then asserts through Check,
 * which throws on the first false condition. That exception lands in the catch, which writes
 * failure.txt and returns 1, while a full pass returns 0. The scale loop changes the static
 * PixelAssets.UserScale, so the finally block puts it back to 1 whichever way the run ends.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace JaldeVik;

internal static class InteractionReactionTests
{
    internal static int Run(string directory)
    {
        Directory.CreateDirectory(directory);
        // Creates the WPF Application instance before any GameView is built or rendered later in
        // the run.
        new Application();
        var checks=new List<string>();
        try
        {
            foreach(var kind in new[]{ItemKind.Water,ItemKind.FoodBowl,ItemKind.LeafPile,ItemKind.WalkingPad,ItemKind.HideLog,ItemKind.Fountain,ItemKind.Ball,ItemKind.Jingle,ItemKind.Strawberry,ItemKind.Coffee,ItemKind.Plant})
            {
                var game=Make();var item=new PetItem{Kind=kind,X=600,Y=760,Filled=true};game.Room.Items.Add(item);
                // Quiet frequency plus a fresh bubble leave a cooldown active, so a reaction that
                // still appears shows that manual completion gets past it.
                game.BubbleFrequency=CompanionBubbleFrequency.Quiet;game.Say("Earlier bubble",4,false);
                game.Room.Use(item,game);
                // Up to 1000 frames (50 simulated seconds) pass, stopping at the first frame whose
                // message belongs to this kind's dialogue bank.
                var said=false;for(var i=0;i<1000;i++){Run(game,1);if(InteractionDialogue.Banks[kind].Contains(game.Message)){said=true;break;}}
                Check(said,$"Manual completion bypasses quiet cooldown: {kind}",checks);
                Check(game.ShouldShowCompanionBubble("text:"+game.Message,game.MessageUntil),$"Completion has a visible reserved bubble: {kind}",checks);
                // A second completion call must return false, since the first one already spoke.
                Check(!game.Pet.CompleteManualReaction(game,kind),$"Completion consumed exactly once: {kind}",checks);
            }
            var autonomous=Make();autonomous.Say("Earlier bubble",4,false);var earlier=autonomous.Message;
            // Unlike the manual path, this completion must leave the earlier bubble's text in
            // place.
            autonomous.Room.Complete(CareAction.Played,autonomous,ItemKind.Ball,true);
            Check(autonomous.Message==earlier,"Autonomous completion cannot bypass cooldown",checks);
            var cancelled=Make();var ball=new PetItem{Kind=ItemKind.Ball};cancelled.Pet.RequestManualReaction(ball);cancelled.Pet.CancelItem();
            Check(!cancelled.Pet.CompleteManualReaction(cancelled,ItemKind.Ball),"Cancelled requests do not leak a later reaction",checks);
            // The plush is used, then after 55 frames (2.75 s) a drink is placed at the pet's own
            // X; up to 300 frames run until the pet targets the plush again.
            var carried=Make();var plush=new PetItem{Kind=ItemKind.Plush,X=600,Y=760};carried.Room.Items.Add(plush);carried.Room.Use(plush,carried);Run(carried,55);var drink=new PetItem{Kind=ItemKind.Water,X=carried.PetPosition.X,Y=760,Filled=true};carried.Room.Items.Add(drink);carried.Room.Use(drink,carried);for(var i=0;i<300&&carried.Pet.TargetItem!=plush;i++)Run(carried,1);
            Check(carried.Pet.RemoveBackpack(carried)&&InteractionDialogue.Banks[ItemKind.Plush].Contains(carried.Message),"Carried teddy retains its manual completion through a drink break",checks);
            foreach(var scale in new[]{.75,1.0,1.75})
            {
                PixelAssets.UserScale=scale;
                var sleeper=Make();var deed=new PetItem{Kind=ItemKind.House,X=600,Y=760};sleeper.Room.Items.Add(deed);
                sleeper.Pet.Memory.Energy=50;sleeper.Pet.RequestManualReaction(deed);
                // Reflection calls the non-public SettleInBed to put the pet straight into the
                // house, then 24 frames (1.2 s) let it settle.
                typeof(HedgehogBrain).GetMethod("SettleInBed",BindingFlags.Instance|BindingFlags.NonPublic)!.Invoke(sleeper.Pet,new object[]{sleeper,deed,true});Run(sleeper,24);
                sleeper.Pet.Pet(sleeper);Check(sleeper.Pet.Pose==PetPose.Wake,"Click wakes house sleeper",checks);
                // exitX holds the previous frame's X, so longest becomes the largest single-frame
                // horizontal step during the exit.
                var exitX=sleeper.PetPosition.X;var walking=false;var longest=0.0;
                for(var frame=0;frame<70&&sleeper.Pet.Pose==PetPose.Wake;frame++)
                {
                    Run(sleeper,1);walking|=sleeper.Pet.HouseExiting;longest=Math.Max(longest,Math.Abs(sleeper.PetPosition.X-exitX));exitX=sleeper.PetPosition.X;
                    // Snapshots are taken only at scale 1 and only on these frames, named by frame
                    // number, e.g. house-15.png.
                    if(scale==1.0&&new[]{0,15,31,39,47,55,63}.Contains(frame))
                    {
                        var view=new GameView(sleeper){Width=1200,Height=800};view.Measure(new Size(1200,800));view.Arrange(new Rect(0,0,1200,800));view.UpdateLayout();
                        var source=new RenderTargetBitmap(1200,800,96,96,PixelFormats.Pbgra32);source.Render(view);
                        // The crop keeps a 290×150 region starting at (480,630) of the 1200×800
                        // render.
                        var crop=new CroppedBitmap(source,new Int32Rect(480,630,290,150));var encoder=new PngBitmapEncoder();encoder.Frames.Add(BitmapFrame.Create(crop));
                        using var file=File.Create(Path.Combine(directory,$"house-{frame:00}.png"));encoder.Save(file);
                    }
                }
                // A continuous walk means HouseExiting was seen, no frame moved 12 px or more, and
                // the pet ended over 30 px from the house's X.
                Check(walking&&longest<12&&Math.Abs(sleeper.PetPosition.X-deed.X)>30,$"House exit walks continuously at scale {scale}",checks);
                Check(sleeper.Pet.RestingBedForRender==null&&sleeper.Pet.Pose!=PetPose.Wake,"House exit finishes normally",checks);
                Check(InteractionDialogue.Banks[ItemKind.House].Contains(sleeper.Message),"Manual house visit speaks after leaving",checks);
            }
            PixelAssets.UserScale=1;
            // Starting at Y 200 with full joy, 30 frames (1.5 s) allow the fall to land and speak.
            var fall=Make();fall.PetPosition=new Point(600,200);fall.Pet.Memory.Joy=100;fall.Pet.Fall(fall);Run(fall,30);
            Check(fall.Message=="ow"&&fall.Pet.Memory.Joy<100,"Joy-losing fall says ow",checks);
            var roll=Make();var cheerCount=0;var set=typeof(HedgehogBrain).GetMethod("Set",BindingFlags.Instance|BindingFlags.NonPublic)!;var platformField=typeof(HedgehogBrain).GetField("platform",BindingFlags.Instance|BindingFlags.NonPublic)!;
            // Each trial forces a Sniff pose and a platform rect through reflection and resets the
            // message to "baseline", so only this fall can produce "weeee".
            for(var i=0;i<200;i++){set.Invoke(roll.Pet,new object[]{PetPose.Sniff});platformField.SetValue(roll.Pet,new Rect(300,300,400,300));roll.SayReaction("baseline");roll.Pet.Fall(roll);if(roll.Message=="weeee")cheerCount++;}
            // 70–130 of 200 accepts roughly even odds while tolerating random spread.
            Check(cheerCount is>=70 and<=130,$"Window falls roll a half-chance cheer: {cheerCount}/200",checks);
            File.WriteAllLines(Path.Combine(directory,"checks.txt"),checks);return 0;
        }
        catch(Exception ex){File.WriteAllText(Path.Combine(directory,"failure.txt"),ex.ToString());return 1;}
        finally{PixelAssets.UserScale=1;}
    }

    private static void Check(bool condition,string label,List<string> checks)
    {
        // Throwing stops the run at the first failed label, so checks.txt is only written when
        // every check passed.
        if(!condition)throw new Exception(label);checks.Add(label);
    }

    internal static Game Make()
    {
        // Items are cleared and the pet is placed at (600,728) so each scenario starts from an
        // empty room.
        var game=new Game(315);game.Resize(1200,800,760);game.Companion();game.Room.Items.Clear();game.PetPosition=new Point(600,728);
        game.Pet.Memory.BondPoints=PetMemory.Threshold(40);game.Pet.Memory.FriendshipVersion=1;
        // Energy, thirst and hunger start at 100.
        game.Pet.Memory.Energy=game.Pet.Memory.Thirst=game.Pet.Memory.Hunger=100;return game;
    }

    internal static void Run(Game g,int n)
    {
        // Each step advances the game 0.05 s, so n=24 simulates 1.2 s.
        for(var i=0;i<n;i++)g.Update(.05,default);
    }
}
