/*
 * Chooses a leaf sound cue from an action's age and whether it is nesting, and builds that cue as
 * a WAV trimmed from one embedded recording. Play and enter cues take audio from the start of the
 * recording, while the exit cue takes its audio from the end. The header's size fields are
 * rewritten to fit the trimmed length, and the first and last 60 ms are faded. The code reads a
 * 44-byte header with 16-bit samples.
 */
using System.IO;
using System.Text;

namespace JaldeVik;

internal static class LeafSounds
{
    internal const string StopCue="leaf-stop";
    internal static bool IsCue(string cue)=>cue is "leaf-play" or "leaf-enter" or "leaf-exit";

    internal static string? CueAt(double age,bool nesting)
    {
        // Outside nesting, play covers ages 1 up to 8.5; while nesting, ages from 3.1 up to 24
        // return no cue.
        if(!nesting)return age is>=1 and<8.5?"leaf-play":null;
        if(age is>=0 and<3.1)return "leaf-enter";
        return age is>=24 and<28?"leaf-exit":null;
    }

    internal static byte[] LoadSource()
    {
        using var resource=typeof(LeafSounds).Assembly.GetManifestResourceStream(
            "PixelPaws.Audio.Leaves.wav")??throw new InvalidOperationException("The leaf sound is missing from this build.");
        using var buffer=new MemoryStream();resource.CopyTo(buffer);return buffer.ToArray();
    }

    internal static byte[] RenderWave(string cue)
    {
        var seconds=cue switch
        {
            "leaf-play"=>7.5,
            "leaf-enter"=>3.1,
            "leaf-exit"=>4.0,
            _=>throw new ArgumentException("Not a leaf cue",nameof(cue))
        };
        var source=LoadSource();
        // Offsets 24 and 32 of the header hold the sample rate and the bytes per frame.
        var rate=BitConverter.ToInt32(source,24);var block=BitConverter.ToInt16(source,32);
        var media=(source.Length-44)/block;
        // At 44100 Hz, leaf-play asks for 330750 frames, capped at the frames the recording holds.
        int count=Math.Min(media,(int)Math.Round(seconds*rate));
        int start=cue=="leaf-exit"?media-count:0;
        var data=new byte[44+count*block];Array.Copy(source,0,data,0,44);
        Array.Copy(source,44+start*block,data,44,count*block);
        // The RIFF size at offset 4 excludes its first 8 bytes, and the data size at offset 40
        // excludes the 44-byte header.
        BitConverter.GetBytes(data.Length-8).CopyTo(data,4);
        BitConverter.GetBytes(data.Length-44).CopyTo(data,40);
        int fade=(int)(rate*.06);
        for(int i=0;i<count;i++)
        {
            // Gain climbs from 0 at the first frame to 1 after fade frames and falls back to 0 at
            // the last; at 44100 Hz, fade is 2646 frames, so frame 1323 plays at half volume.
            double gain=Math.Min(1,Math.Min((double)i/fade,(double)(count-1-i)/fade));
            if(gain>=1)continue;
            // block/2 counts 16-bit channels per frame.
            for(int channel=0;channel<block/2;channel++)
            {
                int offset=44+i*block+channel*2;
                BitConverter.GetBytes((short)Math.Round(BitConverter.ToInt16(data,offset)*gain)).CopyTo(data,offset);
            }
        }
        return data;
    }
}
