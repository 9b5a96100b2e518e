/*
 * Runs the leaf-pile audio checks in a temporary WPF application and writes a JSON report to the
 * given directory. It first checks the embedded recording and each rendered clip's length,
 * endpoints, sample bytes and volume handling. It then drives fresh seeded scenes frame by frame
 * to count the cues the game raises during normal, resting, interrupted and non-leaf visits.
 * Finally it exercises the playback gate's queue directly. Each check's label is appended only
 * after it passes, and the first failure throws, so the report lists exactly the checks reached.
 */
using System.IO;
using System.Text.Json;
namespace JaldeVik;
internal static class LeafSoundTests
{
    internal static int Run(string directory)
    {
        Directory.CreateDirectory(directory);
        var checks=new List<string>();
        try
        {
            var app=new System.Windows.Application();
            var source=LeafSounds.LoadSource();
            // These offsets are the standard 44-byte WAV header fields for sample rate (24),
            // channel count (22) and bits per sample (34).
            Assert(BitConverter.ToInt32(source,24)==48000&&BitConverter.ToInt16(source,22)==2&&BitConverter.ToInt16(source,34)==16,"The embedded recording retains stereo 48 kHz 16-bit PCM.",checks);
            foreach(var expected in new[]{("leaf-play",7.5),("leaf-enter",3.1),("leaf-exit",4.0)})
            {
                var wav=Audio.RenderWave(expected.Item1);
                // Duration is the data bytes after the 44-byte header divided by 4 bytes per
                // stereo 16-bit frame, then by 48,000 frames per second; for example, a 7.5 s clip
                // is 1,440,044 bytes.
                Assert(Math.Abs((wav.Length-44)/4/48_000.0-expected.Item2)<.0001,$"{expected.Item1} fits its animation phase.",checks);
                // The first and last 4-byte frames must both be zero, so the fade reaches silence
                // at each end.
                Assert(wav.Skip(44).Take(4).All(b=>b==0)&&wav.TakeLast(4).All(b=>b==0),$"{expected.Item1} has silent faded endpoints.",checks);
                // 96,044 is the 44-byte header plus 96,000 data bytes, which is 24,000 frames, or
                // half a second in.
                const int start=96_044;
                // The exit clip is compared with the recording's tail, so its offset is counted
                // back from the end of the source by the clip length.
                var sourceStart=expected.Item1=="leaf-exit"?source.Length-wav.Length+start:start;
                Assert(wav.AsSpan(start,400).SequenceEqual(source.AsSpan(sourceStart,400)),$"{expected.Item1} uses the supplied recording at its original pitch and speed.",checks);
                using var stream=new MemoryStream(Audio.WithVolume(wav,50));
                // Load is synchronous on a stream, so IsLoadCompleted is meaningful right after
                // it.
                using var player=new System.Media.SoundPlayer(stream);player.Load();
                Assert(player.IsLoadCompleted,$"Windows can load {expected.Item1} at the selected volume.",checks);
                Assert(Audio.WithVolume(wav,0).Skip(44).All(b=>b==0),$"Zero volume completely silences {expected.Item1}.",checks);
            }

            // This covers all four combinations of approach side and trigger mode, each in a fresh
            // scene so cue counts don't carry over.
            foreach(var fromRight in new[]{false,true})
            foreach(var manual in new[]{false,true})
            {
                var scene=Scene(fromRight);
                var game=scene.game;var item=scene.item;var cues=scene.cues;
                SatisfyLeafWants(game,item,manual,checks);
                // The 250-frame cap is 12.5 s of game time, which comfortably exceeds the 7.5 s
                // play clip.
                for(var frames=0;frames<250&&game.Pet.ToyActive;frames++)Tick(game);
                Assert(cues.Count(c=>c=="leaf-play")==1&&cues.Count(c=>c=="leaf-stop")==1,$"{(manual?"Manual":"Autonomous")} entry from {(fromRight?"right":"left")} emits one rustle and one stop, never a sound every frame."
                    ,checks);
                Assert(!game.Pet.ToyActive,"The normal interaction still completes and exits.",checks);
            }

            var sleep=Scene(false);
            var asleepGame=sleep.game;var food=sleep.item;var asleepCues=sleep.cues;
            // Three manual visits run back to back; the first two run to completion and the third
            // stays active so its resting phase can be observed.
            for(var second=1;second<=3;second++)
            {
                asleepGame.Pet.CancelItem();
                asleepGame.PetPosition=new System.Windows.Point(420,728);
                SatisfyLeafWants(asleepGame,food,true,checks);
                if(second<3)for(var frames=0;frames<250&&asleepGame.Pet.ToyActive;frames++)Tick(asleepGame);
            }
            // Across all three visits exactly one enter cue is allowed.
            Assert(asleepCues.Count(c=>c=="leaf-enter")==1,"The resting visit rustles as Hazel enters.",checks);
            while(asleepGame.Pet.ToyAge<4)Tick(asleepGame);
            // The last leaf cue or stop raised must be a stop, meaning no rustle is still open
            // when the pet sleeps.
            Assert(asleepGame.Pet.Asleep&&asleepCues.Last(c=>LeafSounds.IsCue(c)||c=="leaf-stop")=="leaf-stop","Rustling stops before the quiet sleep phase.",checks);
            var asleepCount=asleepCues.Count;
            // 100 frames is 5 s of sleep; only cues raised after the recorded count are inspected.
            Tick(asleepGame,100);
            Assert(!asleepCues.Skip(asleepCount).Any(LeafSounds.IsCue),"Sleeping in the leaves does not repeatedly trigger rustling.",checks);
            asleepGame.Pet.RequestToyStop(food);
            Tick(asleepGame);
            Assert(asleepCues.Count(c=>c=="leaf-exit")==1,"Waking the nesting Hazel starts the exit rustle.",checks);
            // Up to 6 s are allowed for the 4 s exit phase to finish.
            for(var frames=0;frames<120&&asleepGame.Pet.ToyActive;frames++)Tick(asleepGame);
            Assert(!asleepGame.Pet.ToyActive&&asleepCues.Last(c=>LeafSounds.IsCue(c)||c=="leaf-stop")=="leaf-stop","Leaving the resting visit ends its sound.",checks);

            foreach(var action in new[]{"pickup","drag","remove","cancel"})
            {
                var cancel=Scene(false);
                var game=cancel.game;var item=cancel.item;var cues=cancel.cues;
                // Each interruption runs 2 s into the visit before it is applied.
                SatisfyLeafWants(game,item,true,checks);
                while(game.Pet.ToyAge<2)Tick(game);
                switch(action)
                {
                    case "pickup":game.Pet.PickUp(game);break;
                    case "drag":item.Dragging=true;break;
                    case "remove":game.Room.Items.Remove(item);break;
                    default:game.Pet.CancelItem();break;
                }
                // One frame must be enough for the stop cue to follow the interruption.
                Tick(game);
                Assert(cues.Last(c=>LeafSounds.IsCue(c)||c=="leaf-stop")=="leaf-stop",$"{action} stops leaf audio immediately.",checks);
            }

            var walking=Scene(false,ItemKind.WalkingPad);
            var deviceScene=walking.game;var device=walking.item;var deviceCues=walking.cues;
            SatisfyLeafWants(deviceScene,device,true,checks);
            // 320 frames is 16 s of device use, during which no leaf cue may appear.
            Tick(deviceScene,320);
            Assert(!deviceCues.Any(LeafSounds.IsCue),"The walking pad cannot trigger leaf rustling.",checks);

            var gate=new AudioPlaybackGate();
            // With step queued first, the leaf clip and the first meal wait behind it.
            gate.TryStart("step");gate.TryStart("leaf-play");gate.TryStart("eat-1");
            // CancelLeaves must report false here while the next completion still yields eat-1 and
            // skips the queued rustle.
            Assert(!gate.CancelLeaves()&&gate.Complete()=="eat-1","Cancellation removes a queued rustle without interrupting other audio or losing a queued meal."
                ,checks);
            // This drains eat-1 so the gate is idle before the next sequence.
            gate.Complete();
            gate.TryStart("leaf-enter");gate.TryStart("leaf-exit");gate.TryStart("eat-2");
            Assert(gate.CancelLeaves()&&gate.Complete()=="eat-2"&&gate.Complete()==null,
                "Stopping active rustling clears stale leaf phases and preserves the eating sequence.",checks);
            // CancelPending must empty the queue even with a meal waiting behind a leaf clip.
            gate.TryStart("leaf-play");gate.TryStart("eat-1");gate.CancelPending();
            Assert(gate.Complete()==null,"Mute/stop clears queued sounds after a leaf clip.",checks);
            File.WriteAllText(Path.Combine(directory,"checks.json"),JsonSerializer.Serialize(new{all_passed=true,passed=checks},new JsonSerializerOptions{WriteIndented=true}));
            return 0;
        }
        catch(Exception ex)
        {
            // On failure the passed list holds only the checks that succeeded before the
            // exception, and the failing label travels in the exception message.
            File.WriteAllText(Path.Combine(directory,"checks.json"),JsonSerializer.Serialize(new{all_passed=false,passed=checks,error=ex.ToString()},
                new JsonSerializerOptions{WriteIndented=true}));
            return 1;
        }
    }
    private static void Assert(bool ok,string label,List<string> checks)
    {
        if(!ok)throw new InvalidOperationException(label);
        checks.Add(label);
    }
    internal static void Tick(Game g,int count=1)
    {
        // Each call advances one 0.05 s frame with the pointer at the origin.
        for(var i=0;i<count;i++)g.Update(.05,new System.Windows.Point());
    }
    /// <summary>
    /// Uses a fixed seed and clears the room, so each scene starts identically: full stats, the
    /// bond points from Threshold(50), and one item at X 600 with the pet 180 px to its left or
    /// right.
    /// </summary>
    internal static (Game game,PetItem item,List<string> cues) Scene(bool right=false,ItemKind kind=ItemKind.LeafPile)
    {
        var g=new Game(482_874);g.Resize(1200,800,760);g.Companion();
        g.Room.Items.Clear();g.PetPosition=new System.Windows.Point(right?780:420,728);
        g.Pet.Memory.BondPoints=PetMemory.Threshold(50);g.Pet.Memory.FriendshipVersion=1;
        g.Pet.Memory.Hunger=g.Pet.Memory.Thirst=g.Pet.Memory.Energy=g.Pet.Memory.Joy=100;
        var item=new PetItem{Kind=kind,X=600,Y=760};g.Room.Items.Add(item);
        // Every cue the game raises is recorded in order for the assertions to count.
        var cues=new List<string>();g.Cue+=cues.Add;return (g,item,cues);
    }
    private static void SatisfyLeafWants(Game g,PetItem item,bool manual,List<string> checks)
    {
        // Hunger, thirst and energy are refilled so those needs don't pull the pet away from the
        // toy.
        g.Pet.Memory.Hunger=g.Pet.Memory.Thirst=g.Pet.Memory.Energy=100;
        if(manual)g.Room.Use(item,g);
        else Assert(g.Pet.TryNewToyVisit(g),"Autonomous toy selection chooses the available leaf pile.",checks);
        // The pet gets up to 600 frames (30 s) to walk over and start the interaction.
        for(var frames=0;frames<600&&!g.Pet.ToyActive;frames++)Tick(g);
        Assert(g.Pet.ToyActive,"Hazel reaches and begins the requested toy interaction.",checks);
    }
}
