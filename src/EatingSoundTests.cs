/*
 * Runs a scripted self-check of the eating sounds and writes the result to checks.json, alongside
 * three WPF study sheets for food, drinks and fountain phases, and a small player-fact record. Run
 * builds fresh games through Game(), advances them with Tick, and asserts on the cues each game
 * raises, on the eating-sound flag in pet memory, and on an AudioPlaybackGate.
 */
using System.IO;
using System.Media;
using System.Security.Cryptography;
using System.Text.Json;
using System.Windows;
using System.Windows.Media;

namespace JaldeVik;

internal static class EatingSoundTests
{
    /// <summary>
    /// Returns 0 after writing ok=true with every passed label, or 1 after writing ok=false, the
    /// labels passed so far and the exception text; the first failing check throws and ends the
    /// run.
    /// </summary>
    internal static int Run(string directory)
    {
        Directory.CreateDirectory(directory);var checks=new List<string>();
        try
        {
            new Application();
            // Expected SHA-256 digests of each rendered clip, in the uppercase hex that
            // Convert.ToHexString produces.
            string[] hashes={"0A34977D96FC9810278D1F74EF0FE92C2B0794802F4B123591FD88EA2C0A3578","F60D3AE56C78D9F52D4AE7F253EC972601FA80EB519182296CAE93CFEB5A3F69"};
            // Expected frame counts: data bytes after the 44-byte header divided by 4 bytes per
            // stereo 16-bit frame, so 45437 frames is about 1.89 s at 24000 Hz.
            int[] durations={45437,48881};
            for(int i=0;i<2;i++)
            {
                byte[] wave=Audio.RenderWave(EatingSounds.Cues[i]);
                check(Convert.ToHexString(SHA256.HashData(wave))==hashes[i],$"Eating clip {i+1} is embedded byte-for-byte as approved by Robin.",checks);
                // Offsets 22, 24 and 34 are the channel count, sample rate and bits per sample of
                // a standard 44-byte WAV header.
                check(BitConverter.ToInt32(wave,24)==24000&&BitConverter.ToInt16(wave,22)==2&&BitConverter.ToInt16(wave,34)==16&&(wave.Length-44)/4==durations[i],$"Eating clip {i+1} retains its stereo format, rate, and full edited duration.",checks);
                using var stream=new MemoryStream(Audio.WithVolume(wave,50));using var player=new SoundPlayer(stream);player.Load();check(player.IsLoadCompleted,$"The Windows sound player accepts eating clip {i+1} at the selected volume.",checks);
            }
            // Only eating cues are recorded, so the sip and land cues raised below never appear.
            var emitted=new List<string>();var meal=Game();meal.Cue+=cue=>{if(EatingSounds.IsCue(cue))emitted.Add(cue);};
            for(int i=0;i<6;i++){meal.EatingSound();meal.Sound("sip");meal.Sound("land");}
            check(emitted.SequenceEqual(["eat-1","eat-2","eat-1","eat-2","eat-1","eat-2"]),"Meals strictly alternate first/second; drinking and placement sounds cannot advance the sequence.",checks);
            // Six calls leave the flag false; this seventh returns eat-1 and sets it, so the JSON
            // round-tripped copy must answer eat-2, then eat-1.
            meal.EatingSound();
            var changedMemory=JsonSerializer.Deserialize<PetMemory>(JsonSerializer.Serialize(meal.Pet.Memory))!;
            check(EatingSounds.NextCue(changedMemory)=="eat-2"&&EatingSounds.NextCue(changedMemory)=="eat-1","The next eating clip is retained across save and reload.",checks);
            check(EatingSounds.NextCue(JsonSerializer.Deserialize<PetMemory>("{}")!)=="eat-1","Older saves without an eating-sound state start with the first clip.",checks);

            // Ten runs: each of five kinds, first left to the pet, then used by the player.
            foreach(bool playerRequested in new[]{false,true})
            foreach(var kind in new[]{ItemKind.FoodBowl,ItemKind.AutoFeeder,ItemKind.Strawberry,ItemKind.Apple,ItemKind.Plant})
            {
                var food=Game();food.Pet.Memory.Hunger=22;var cues=new List<string>();food.Cue+=cue=>cues.Add(cue);
                var item=new PetItem{Kind=kind,X=650,Y=760,Filled=true};food.Room.Items.Add(item);
                if(playerRequested)food.Room.Use(item,food);
                // Up to 700 frames of 0.05 s, 35 simulated seconds, stopping at the first eating
                // cue.
                for(int frame=0;frame<700&&!cues.Any(EatingSounds.IsCue);frame++)Tick(food,1);
                check(cues.Count(EatingSounds.IsCue)==1&&cues.Contains("eat-1"),$"{(playerRequested?"Player-requested":"Autonomous")} {kind} starts the first recorded eating sound.",checks);
                // 35 further frames must add no second eating cue, and the flag being true shows
                // exactly one turn was taken.
                Tick(food,35);check(cues.Count(EatingSounds.IsCue)==1&&food.Pet.Memory.NextEatingSoundIsSecond,$"{kind} continues chewing without restarting or advancing the sound every frame.",checks);
            }
            foreach(var kind in new[]{ItemKind.Water,ItemKind.Coffee,ItemKind.Fountain})
            {
                var drink=Game();var cues=new List<string>();drink.Cue+=cues.Add;
                var item=new PetItem{Kind=kind,X=600,Y=760,Filled=true};drink.Room.Items.Add(item);drink.Room.Use(item,drink);Tick(drink,70);
                check(cues.Contains("sip")&&!cues.Any(EatingSounds.IsCue)&&!drink.Pet.Memory.NextEatingSoundIsSecond,$"{kind} keeps its drinking cue without consuming an eating turn.",checks);
            }
            var empty=Game();var emptyCues=new List<string>();empty.Cue+=emptyCues.Add;
            var emptyBowl=new PetItem{Kind=ItemKind.FoodBowl,X=600,Y=760,Filled=false};empty.Room.Items.Add(emptyBowl);empty.Room.Use(emptyBowl,empty);Tick(empty,30);
            check(!emptyCues.Any(EatingSounds.IsCue)&&!empty.Pet.Memory.NextEatingSoundIsSecond,"An empty bowl does not play chewing or advance the sequence.",checks);
            var refill=Game();var refillCues=new List<string>();refill.Cue+=refillCues.Add;
            // The snack is dropped at the bowl's own position, which is expected to refill the
            // bowl.
            var refillBowl=new PetItem{Kind=ItemKind.FoodBowl,X=600,Y=760,Filled=false};var snack=new PetItem{Kind=ItemKind.Snack,X=600,Y=760};
            refill.Room.Items.AddRange([refillBowl,snack]);refill.Room.Drop(snack,refill);
            check(refillBowl.Filled&&!refillCues.Any(EatingSounds.IsCue)&&!refill.Pet.Memory.NextEatingSoundIsSecond,"Refilling a bowl uses placement feedback and does not advance eating sounds.",checks);

            var gate=new AudioPlaybackGate();
            // The step cue takes the idle gate; eat-1 and eat-2 are queued while snuffle is
            // discarded.
            check(gate.TryStart("step")&&!gate.TryStart("eat-1")&&!gate.TryStart("snuffle")&&!gate.TryStart("eat-2"),"Eating cues wait behind active audio while incidental ambient cues are skipped.",checks);
            check(gate.Complete()=="eat-1"&&gate.Complete()=="eat-2"&&gate.Complete()==null&&gate.TryStart("step"),"Queued eating clips drain in order and return the player to an idle state.",checks);
            // The step cue started above still holds the gate, so eat-1 is queued; after
            // CancelPending, Complete finds nothing and frees the gate for eat-2.
            gate.TryStart("eat-1");gate.CancelPending();
            check(gate.Complete()==null&&gate.TryStart("eat-2"),"Muting or stopping clears pending chewing sounds so they cannot leak into later playback.",checks);
            File.WriteAllText(Path.Combine(directory,"checks.json"),JsonSerializer.Serialize(new{ok=true,checks},new JsonSerializerOptions{WriteIndented=true}));return 0;
        }
        catch(Exception ex){File.WriteAllText(Path.Combine(directory,"checks.json"),JsonSerializer.Serialize(new{ok=false,checks,error=ex.ToString()},new JsonSerializerOptions{WriteIndented=true}));return 1;}
        // Throws with the label as the message so the catch reports which check failed; passing
        // labels are appended in order.
        static void check(bool value,string label,List<string> checks){if(!value)throw new InvalidOperationException(label);checks.Add(label);}
    }

    /// <summary>
    /// Fixture: seed 3111, a 1200 by 800 area with ground at 760, companion set up, room emptied,
    /// pet at (600,728), bond at the level-50 threshold and all four needs at 100.
    /// </summary>
    internal static Game Game()
    {
        var game=new Game(3111);game.Resize(1200,800,760);game.Companion();game.Room.Items.Clear();game.PetPosition=new(600,728);game.Pet.Memory.BondPoints=PetMemory.Threshold(50);game.Pet.Memory.FriendshipVersion=1;
        game.Pet.Memory.Energy=game.Pet.Memory.Joy=game.Pet.Memory.Thirst=game.Pet.Memory.Hunger=100;return game;
    }
    /// <summary>
    /// Advances the game in fixed 0.05 s steps with a default second argument.
    /// </summary>
    internal static void Tick(Game g,int frames)
    {for(int i=0;i<frames;i++)g.Update(.05,default);}
}

/// <summary>
/// Draws six filled items scaled 2.2 along a shelf, 179 apart from x=102, then two panels showing
/// the drink and coffee poses.
/// </summary>
internal sealed class FoodStudySheet : FrameworkElement
{
    protected override void OnRender(DrawingContext d)
    {
        Art.Box(d,new Rect(0,0,ActualWidth,ActualHeight),Color.FromRgb(22,31,35));Art.Text(d,"HAZEL'S TINY CAFÉ",34,24,13,Art.Cyan,true);
        Art.Text(d,"Food she nibbles. Drinks she holds and sips.",34,52,28,Art.Paper,true);
        Art.Box(d,new Rect(34,112,1032,172),Color.FromRgb(31,44,47),1,12);
        double floor=246;ItemKind[] kinds={ItemKind.FoodBowl,ItemKind.Snack,ItemKind.Strawberry,ItemKind.Apple,ItemKind.Water,ItemKind.Coffee};string[] labels={"FOOD BOWL","KIBBLE","STRAWBERRY","APPLE SLICE","WATER","TINY COFFEE"};
        for(int i=0;i<kinds.Length;i++)
        {
            double x=102+i*179;var item=new PetItem{Kind=kinds[i],X=x,Y=floor,Filled=true};RoomArt.Draw(d,item,floor,2.2);
            Art.Center(d,labels[i],x,260,11,Art.Cyan,true);
        }
        Art.Box(d,new Rect(34,310,501,125),Color.FromRgb(31,44,47),1,12);HedgehogArt.Draw(d,new(175,400),1.15,PetPose.Drink,1.4,1.4);Art.Text(d,"WATER",275,330,12,Art.Cyan,true);Art.Text(d,"Two paws · careful sips",275,356,17,Art.Paper,true);
        Art.Box(d,new Rect(565,310,501,125),Color.FromRgb(31,44,47),1,12);HedgehogArt.Draw(d,new(705,400),1.15,PetPose.Coffee,1.4,1.4);Art.Text(d,"COFFEE",805,330,12,Art.Gold,true);Art.Text(d,"Zoomies · crash · one-minute nap",805,356,17,Art.Paper,true);
    }
}

internal sealed class FountainStudySheet : FrameworkElement
{
    protected override void OnRender(DrawingContext d)
    {
        Art.Box(d,new Rect(0,0,ActualWidth,ActualHeight),Art.Ink);Art.Text(d,"WATER FOUNTAIN · LOW JET ANIMATION",28,22,22,Art.Cyan,true);
        Art.Text(d,"A short central spray rises, arcs outward, and trickles back into the fixed basin.",28,54,14,Art.Paper);
        // Eight equal cells between 24-pixel margins; a 1048-wide sheet gives cells of 125.
        double cell=(ActualWidth-48)/8;
        for(int i=0;i<8;i++)
        {
            double x=24+i*cell,y=92,floor=210,cx=x+cell/2;
            Art.Box(d,new Rect(x+4,y,cell-8,140),Color.FromRgb(29,46,52),1,10);
            var item=new PetItem{Kind=ItemKind.Fountain,X=cx,Y=floor,Filled=true};RoomArt.Draw(d,item,floor,i*.29);
            Art.Center(d,$"PHASE {i+1}",cx,y+116,9,Art.Cyan,true);
        }
    }
}

/// <summary>
/// Stored answer with a privacy flag; UpdatedUtc defaults to the UTC time the object is created and
/// Answer to empty.
/// </summary>
public sealed class PlayerFact
{
    public string Answer { get; set; } = "";
    public bool Private { get; set; }
    public DateTime UpdatedUtc { get; set; } = DateTime.UtcNow;
}
