/*
 * Picks and loads the two embedded eating clips and serializes playback through one exclusive
 * player, queueing eating and leaf cues that arrive while it is busy.
 */
using System.IO;
using System.Media;

namespace JaldeVik;

internal static class EatingSounds
{
    internal static readonly string[] Cues={"eat-1","eat-2"};
    internal static bool IsCue(string cue)=>cue=="eat-1"||cue=="eat-2";

    /// <summary>
    /// Returns the cue the persisted flag selects and flips it, so calls alternate eat-1, eat-2,
    /// eat-1.
    /// </summary>
    internal static string NextCue(PetMemory memory)
    {
        string cue=memory.NextEatingSoundIsSecond?"eat-2":"eat-1";
        memory.NextEatingSoundIsSecond=!memory.NextEatingSoundIsSecond;
        return cue;
    }

    internal static byte[] LoadWave(string cue)
    {
        string resource=cue switch
        {
            "eat-1"=>"PixelPaws.Audio.Eating1.wav",
            "eat-2"=>"PixelPaws.Audio.Eating2.wav",
            _=>throw new ArgumentException("Not an eating cue",nameof(cue))
        };
        using var stream=typeof(EatingSounds).Assembly.GetManifestResourceStream(resource)
            ?? throw new InvalidOperationException("The eating sound is missing from this build.");
        using var memory=new MemoryStream();
        stream.CopyTo(memory);return memory.ToArray();
    }
}

internal sealed class AudioPlaybackGate
{
    readonly Queue<string> pendingEating=new();
    // The cue currently allowed to use the exclusive player.
    internal string? CurrentCue { get; private set; }
    bool busy;

    internal bool TryStart(string cue)
    {
        if(!busy){busy=true;CurrentCue=cue;return true;}
        // Other cues arriving while busy are dropped, not queued.
        if(EatingSounds.IsCue(cue)||LeafSounds.IsCue(cue))pendingEating.Enqueue(cue);
        return false;
    }

    internal string? Complete()
    {
        // Hands the still-busy player straight to the oldest queued cue; only an empty queue makes
        // it idle.
        if(pendingEating.TryDequeue(out string? cue)){CurrentCue=cue;return cue;}
        busy=false;CurrentCue=null;return null;
    }

    internal bool CancelLeaves()
    {
        // Rebuilds the queue without leaf cues, keeping the remaining order; the result tells
        // whether a leaf cue is playing now.
        string[] retained=pendingEating.Where(cue=>!LeafSounds.IsCue(cue)).ToArray();pendingEating.Clear();
        foreach(string cue in retained)pendingEating.Enqueue(cue);
        return CurrentCue!=null&&LeafSounds.IsCue(CurrentCue);
    }

    internal void CancelPending()=>pendingEating.Clear();
}
