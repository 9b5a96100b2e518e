/*
 * Checks a seeded Game by stepping Update in fixed 0.05-second frames and passing each expectation
 * to the check callback as a result plus a description. The scenarios cover a worn plush across
 * petting, pickup and drop, sleep, digging, every care item, and a tired pet with a house. They
 * then check autonomous care from 22% meters, the choice between equal hunger and thirst, and the
 * 70% ceiling in PetMemory.Receive. Each block starts from NewGame. Inside a block, the steps
 * share one game and run in order.
 */
using System;
using System.Windows;

namespace JaldeVik;

/// <summary>Focused read-model tests for automatic care ordering and bounded needs.</summary>
internal static class AutoCareTests
{
    /// <summary>
    /// Failures are only reported through check and never stop the run, so later blocks still
    /// execute after an earlier expectation fails.
    /// </summary>
    internal static void Run(Action<bool,string> check)
    {
        // The teddy remains on Hazel's back while she investigates a pat.
        Game game=NewGame();PetItem plush=game.Room.Spawn(ItemKind.Plush,game);plush.X=game.PetPosition.X;game.Room.Use(plush,game);
        // 90 frames are 4.5 simulated seconds. That time must pass before the plush counts as
        // worn, which the following pat relies on.
        for(int i=0;i<90;i++)game.Update(.05,new Point());
        game.Pet.Pet(game);
        check(plush.InUse&&game.Pet.WornTeddy==plush&&game.Room.Diary.Has(CareAction.Petted,CareDiary.Today),
            "A front pat counts as petting while the teddy stays attached");

        // Picking her up carries the worn teddy along; removing it afterwards
        // detaches only the bear.
        game.Pet.PickUp(game);game.Pet.DragTo(game,new Point(game.PetPosition.X+60,game.PetPosition.Y-40));
        check(game.Pet.Held&&plush.InUse&&game.Pet.WornTeddy==plush,"Dragging Hazel after a pat carries her and the attached teddy together");
        // Energy is set to 90 before the landing loop so the sleep branch is not entered. The next
        // check expects her awake and able to shed the backpack.
        game.Pet.Drop(game);game.Pet.Memory.Energy=90;
        // The loop stops on landing or after 100 frames, which is 5 seconds.
        for(int i=0;i<100&&game.Pet.Falling;i++)game.Update(.05,new Point());
        check(game.Pet.RemoveBackpack(game)&&!plush.InUse&&game.Pet.WornTeddy==null,"Removing the teddy detaches the bear without removing Hazel");

        // Falling asleep while wearing the teddy keeps it attached.
        game=NewGame();plush=game.Room.Spawn(ItemKind.Plush,game);plush.X=game.PetPosition.X;game.Room.Use(plush,game);
        for(int i=0;i<90;i++)game.Update(.05,new Point());
        // Emptying energy and advancing one frame is expected to switch straight into sleeping
        // with the backpack.
        game.Pet.Memory.Energy=0;game.Update(.05,new Point());
        check(game.Pet.SleepingWithBackpackForRender,"Sleeping teddy reproduction begins with one separate attached teddy");

        // Dropping while asleep uses the temporary falling-teddy layer, then resumes.
        game.Pet.PickUp(game);game.Pet.DragTo(game,new Point(game.PetPosition.X,game.Ground-110));game.Pet.Drop(game);
        check(game.Pet.BackpackFallingForRender&&!game.Pet.SleepingWithBackpackForRender,"Dropping sleeping Hazel selects only the falling teddy layer");
        // Up to 160 frames (8 s) are allowed for landing and waking back into the carry pose.
        game.Pet.Memory.Energy=80;for(int i=0;i<160&&game.Pet.Pose!=PetPose.PlushCarry;i++)game.Update(.05,new Point());
        check(game.Pet.Pose==PetPose.PlushCarry&&!game.Pet.SleepingWithBackpackForRender&&!game.Pet.BackpackFallingForRender,
            "Landing returns to the one baked-in walking teddy without a duplicate sleeping overlay");

        // Digging a tunnel keeps the teddy attached and resumes the outing afterwards.
        game=NewGame();plush=game.Room.Spawn(ItemKind.Plush,game);plush.X=game.PetPosition.X;game.Room.Use(plush,game);
        for(int i=0;i<90;i++)game.Update(.05,new Point());
        // The outing timer is captured so the check can prove that digging neither restarts nor
        // extends it.
        double originalTeddyTimer=game.Pet.PlushCarryUntilForTest;
        game.Pet.Dig(game);
        bool sawUnderground=false,sawEmergence=false,plushWasUsed=false;
        // The flags are sticky through |=, so a single frame where the plush is not in use is
        // enough to fail. The loop breaks once emergence has been seen and the carry pose is back,
        // within 700 frames (35 s).
        for(int i=0;i<700;i++){game.Update(.05,new Point());sawUnderground|=game.Pet.HiddenUnderground;sawEmergence|=game.Pet.Pose==PetPose.Emerging;plushWasUsed|=!plush.InUse;if(sawEmergence&&game.Pet.Pose==PetPose.PlushCarry)break;}
        check(sawUnderground&&sawEmergence&&!plushWasUsed&&game.Pet.TargetItem==plush&&game.Pet.PlushCarryUntilForTest==originalTeddyTimer,
            "Tunneling preserves the attached teddy and resumes its original outing after emerging");

        // Every care action uses the same carry overlay, but each timer
        // and finish remains the corresponding underlying action.
        foreach(bool clicked in new[]{false,true}) foreach(ItemKind kind in new[]{ItemKind.Water,ItemKind.Coffee,ItemKind.Fountain,ItemKind.FoodBowl,ItemKind.AutoFeeder,ItemKind.Strawberry,ItemKind.Apple,ItemKind.Plant})
        {
            game=NewGame();plush=game.Room.Spawn(ItemKind.Plush,game);plush.X=game.PetPosition.X;game.Room.Use(plush,game);
            for(int i=0;i<90;i++)game.Update(.05,new Point());
            double plushTimer=game.Pet.PlushCarryUntilForTest;
            // Only the tested meter drops to 22; the others stay at NewGame's 90, so no competing
            // need interferes.
            bool drink=PetItem.IsDrink(kind);if(drink)game.Pet.Memory.Thirst=22;else game.Pet.Memory.Hunger=22;
            // The target is placed 100 px away, already filled and resting, so it is usable at
            // once.
            PetItem target=game.Room.Spawn(kind,game);target.X=game.PetPosition.X+100;target.Y=game.Ground;target.Filled=true;target.Falling=false;
            // Without this click, the same item has to be found by the automatic care search.
            if(clicked)game.Room.Use(target,game);
            bool removed=false,overlay=false;
            for(int i=0;i<600;i++){game.Update(.05,new Point());removed|=!plush.InUse;overlay|=game.Pet.CareBackpackForRender==plush;
                // The loop ends when the meter passes 24 and the carry pose has resumed, or after
                // 600 frames (30 s).
                if((drink?game.Pet.Memory.Thirst:game.Pet.Memory.Hunger)>24&&game.Pet.Pose==PetPose.PlushCarry)break;}
            check(overlay&&!removed&&(drink?game.Pet.Memory.Thirst:game.Pet.Memory.Hunger)>24&&game.Pet.Pose==PetPose.PlushCarry&&game.Pet.TargetItem==plush&&game.Pet.PlushCarryUntilForTest==plushTimer,
                $"{(clicked?"Clicked":"Automatic")} {kind} completes with teddy continuously worn and original outing resumed (pose {game.Pet.Pose}, detached {removed})");
        }

        // A tired pet carrying the teddy puts it down before sleeping in the house.
        game=NewGame();plush=game.Room.Spawn(ItemKind.Plush,game);plush.X=game.PetPosition.X;game.Room.Use(plush,game);
        for(int i=0;i<90;i++)game.Update(.05,new Point());
        // The house is placed 70 px to the side. Energy 20 is low enough for the tired path but
        // not zero.
        PetItem house=game.Room.Spawn(ItemKind.House,game);house.X=game.PetPosition.X+70;house.Y=game.Ground;
        game.Pet.Memory.Energy=20;
        for(int i=0;i<300&&!game.Pet.Asleep;i++)game.Update(.05,new Point());
        check(game.Pet.Asleep&&!plush.InUse&&game.Pet.CareBackpackForRender==null&&!game.Pet.SleepingWithBackpackForRender,
            "A tired teddy-carrying Hazel puts the bear down before sleeping in her house");

        // Automatic care must check both meters, then use the same reachable
        // containers and filling fountains as a click and stop at 70 percent.
        foreach(ItemKind kind in new[]{ItemKind.Water,ItemKind.Coffee,ItemKind.Fountain,ItemKind.FoodBowl,ItemKind.AutoFeeder,ItemKind.Strawberry,ItemKind.Apple,ItemKind.Plant})
        {
            game=NewGame();bool drink=PetItem.IsDrink(kind);if(drink)game.Pet.Memory.Thirst=22;else game.Pet.Memory.Hunger=22;
            PetItem target=game.Room.Spawn(kind,game);target.Filled=true;target.X=game.PetPosition.X+180;target.Y=game.Ground;target.Falling=false;
            // The loop exits at 24 or above, but the check demands strictly more than 24, so a
            // meter landing exactly on 24 fails.
            int frames=0;while(frames<600&&(drink?game.Pet.Memory.Thirst:game.Pet.Memory.Hunger)<24){game.Update(.05,new Point());frames++;}
            double value=drink?game.Pet.Memory.Thirst:game.Pet.Memory.Hunger;
            check(value>24&&value<=70,$"At 22 percent, Hazel autonomously reaches and consumes {kind} without a player click (result {value:0.00})");
            // Single-use containers must end empty, while the fountain and feeder must stay
            // filled.
            if(kind is ItemKind.Water or ItemKind.Coffee or ItemKind.FoodBowl) check(!target.Filled,$"Automatic {kind} use leaves an empty container");
            if(kind is ItemKind.Fountain or ItemKind.AutoFeeder) check(target.Filled,$"Automatic {kind} remains available after use");
        }
        game=NewGame();game.Pet.Memory.Thirst=22;game.Pet.Memory.Hunger=22;
        // Only the bowl is marked filled, yet after one frame the water is expected as the target,
        // because drinking is searched first.
        PetItem water=game.Room.Spawn(ItemKind.Water,game),foodBowl=game.Room.Spawn(ItemKind.FoodBowl,game);foodBowl.Filled=true;
        game.Update(.05,new Point());
        check(game.Pet.TargetItem==water,"At equal low hunger and thirst, drinking gets the first search");

        // Care restoration never raises a meter past seventy percent.
        foreach(ItemKind food in new[]{ItemKind.Water,ItemKind.Coffee,ItemKind.Fountain,ItemKind.FoodBowl,ItemKind.AutoFeeder,ItemKind.Strawberry,ItemKind.Apple,ItemKind.Plant})
        {
            // Starting one point under the ceiling means that any restore larger than 1 would
            // cross 70 without clamping. Every kind, drinks included, is fed through
            // CareAction.Fed.
            PetMemory memory=new PetMemory{NeedsVersion=1,Hunger=69,Thirst=69,Energy=90,Joy=90};
            memory.Receive(CareAction.Fed,food);
            check(memory.Hunger<=70&&memory.Thirst<=70,$"Automatic {food} restores no meter past 70 percent");
        }
    }

    /// <summary>
    /// Seed 22022 makes runs repeatable. Setting all four meters to 90 keeps automatic care idle
    /// until a scenario lowers one.
    /// </summary>
    internal static Game NewGame()
    {
        Game game=new Game(22022);game.Resize(1440,900,860);game.Companion();
        game.Pet.Memory.Energy=game.Pet.Memory.Joy=game.Pet.Memory.Thirst=game.Pet.Memory.Hunger=90;
        return game;
    }
}
