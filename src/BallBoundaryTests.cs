/*
 * Runs ball-boundary scenarios that throw on the first failed assertion. On success it writes the
 * distinct passed descriptions to checks.txt and returns 0. On failure it writes the exception
 * text to failure.txt and returns 1. The static PixelAssets.UserScale is changed per case and
 * reset to 1 in finally, because BallBounds.Radius reads it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace JaldeVik;

/// <summary>Legitimate seams between selected monitors stay visitable while neighbours outside the preference set become ordinary walls.</summary>
internal static class BallBoundaryTests
{
    internal static int Run(string directory)
    {
        Directory.CreateDirectory(directory);
        List<string> checks=[];
        try
        {
            // Three scales times two sides gives six runs.
            foreach(double scale in new[]{.75,1,1.75})foreach(bool left in new[]{false,true})
            {
                PixelAssets.UserScale=scale;Game game=new Game(314);game.Resize(1600,800,760);game.Companion();game.Room.Items.Clear();
                // Two 800-wide screens sit side by side, but only the left one is allowed for the
                // pet.
                game.SetWorkAreas([new Rect(0,0,800,760),new Rect(800,0,800,760)]);
                game.SetPetWorkAreas([new Rect(0,0,800,760)]);
                // The ball starts at x=23 near the outer edge or at x=777 near the seam. At scale
                // 1.75 the radius is 35, so a ball at 777 would span 742–812 and cross into the
                // excluded screen.
                game.PetPosition=new Point(left?45:755,728);PetItem ball=new PetItem{Kind=ItemKind.Ball,X=left?23:777,Y=760};game.Room.Items.Add(ball);
                // The private BallPlayStep is invoked once by reflection with a 0.05 s step. If
                // the method is not found, Invoke throws and the run reports failure.
                game.Pet.GoTo(game,ball);typeof(HedgehogBrain).GetMethod("BallPlayStep",System.Reflection.BindingFlags.Instance|System.Reflection.BindingFlags.NonPublic)!.Invoke(game.Pet,[game,.05,ball]);
                // The box matches BallBounds.Radius: 20*scale on each side of centre and two radii
                // tall above the floor.
                Assert(BallBounds.Fits(new Rect(ball.X-20*scale,ball.Floor(game.Ground)-40*scale,40*scale,40*scale),game.PetWorkAreas),
                    $"Held ball stays inside selected monitor at {scale} left={left}");
                // Over 300 frames (15 s), the ball's centre point, one radius above its floor,
                // must stay on an allowed screen.
                for(int step=0;step<300;step++){game.Update(.05,new Point());Assert(game.IsPetPointAllowed(new Point(ball.X,ball.Floor(game.Ground)-20*scale)),"Play and release remain on selected screen");}
            }
            PixelAssets.UserScale=1;
            // A box spanning 780–820 crosses the x=800 seam, and two touching areas cover it.
            Assert(BallBounds.Fits(new Rect(780,100,40,40),[new Rect(0,0,800,760),new Rect(800,0,800,760)]),"Contiguous selected monitor seam remains open");
            Assert(!BallBounds.Fits(new Rect(780,100,40,40),[new Rect(0,0,800,760)]),"Disabled neighbor does not count as allowed space");
            // A 20 px gap from 790 to 810 breaks the coverage.
            Assert(!BallBounds.Fits(new Rect(780,100,40,40),[new Rect(0,0,790,760),new Rect(810,0,800,760)]),"A gap between enabled monitors is not a held-ball surface");
            Assert(BallBounds.Fits(new Rect(100,740,40,40),[new Rect(0,0,800,760),new Rect(0,760,800,760)]),"Stacked selected monitor seam remains open");
            // A selected-screen change should recover an ordinary stationary ball
            // without requiring Hazel to tap it first.
            Game settingsGame=new Game(315);settingsGame.Resize(1600,800,760);settingsGame.Companion();settingsGame.Room.Items.Clear();
            settingsGame.SetWorkAreas([new Rect(0,0,800,760),new Rect(800,0,800,760)]);settingsGame.SetPetWorkAreas([new Rect(0,0,800,760)]);
            // The ball rests at x=1200, inside the excluded right screen.
            PetItem stationary=new PetItem{Kind=ItemKind.Ball,X=1200,Y=760,Falling=false};settingsGame.Room.Items.Add(stationary);
            // A single room update is expected to bring it back without any interaction.
            settingsGame.Room.Update(.05,settingsGame);
            Assert(settingsGame.IsPetPointAllowed(new Point(stationary.X,stationary.Floor(settingsGame.Ground)-20)),"Stationary ball from an excluded screen is recovered");
            File.WriteAllLines(Path.Combine(directory,"checks.txt"),checks.Distinct());return 0;
        }
        catch(Exception ex){File.WriteAllText(Path.Combine(directory,"failure.txt"),ex.ToString());return 1;}
        finally{PixelAssets.UserScale=1;}
        // Text is recorded only after its condition passes.
        void Assert(bool condition,string text){if(!condition)throw new Exception(text);checks.Add(text);}
    }
}
