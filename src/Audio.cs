using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.IO;
using System.Media;
using System.Threading;

namespace JaldeVik;

/// <summary>
/// The single sound player behind Game.Cue. The eating and leaf cues play the embedded clips;
/// every other cue is synthesised.
/// </summary>
internal static class Audio
{
    const int Rate = 44100;

    /// <summary>
    /// Each cue is a run of notes: a pitch sweep over the note's length, mixed with a share of
    /// noise for rustling and scratching. A note of pitch 0 without noise is a rest.
    /// </summary>
    static readonly Dictionary<string, (double From, double To, double Seconds, double Noise)[]> Voices = new()
    {
        ["chirp"] = [(2400, 3400, .06, 0), (0, 0, .03, 0), (2600, 3600, .07, 0)],
        ["land"] = [(160, 70, .1, .5)],
        ["play"] = [(660, 990, .09, 0), (990, 1320, .11, 0)],
        ["sleepy"] = [(520, 260, .6, .1)],
        ["jingle"] = [(1568, 1568, .12, 0), (2093, 2093, .12, 0), (2637, 2637, .2, 0)],
        ["clean"] = [(3000, 2000, .3, .85)],
        ["bounce"] = [(220, 520, .1, 0)],
        ["purr"] = [(55, 60, .7, .35)],
        ["snuffle"] = [(800, 600, .07, .9), (0, 0, .05, 0), (800, 600, .07, .9)],
        ["sip"] = [(600, 1000, .08, .3), (0, 0, .06, 0), (650, 1050, .08, .3)],
        ["splash"] = [(900, 300, .4, .95)],
        ["dig"] = [(300, 150, .1, .8), (0, 0, .06, 0), (300, 150, .1, .8)],
        ["pickup"] = [(520, 880, .12, 0)],
        ["nibble"] = [(1500, 1300, .035, .7), (0, 0, .04, 0), (1400, 1200, .035, .7), (0, 0, .04, 0), (1500, 1300, .035, .7)],
        ["hoot"] = [(440, 400, .22, 0), (0, 0, .08, 0), (420, 370, .32, 0)],
        ["step-1"] = [(180, 120, .05, .6)],
        ["step-2"] = [(210, 140, .05, .6)],
        ["step-3"] = [(160, 110, .05, .6)],
        ["start"] = [(523, 523, .1, 0), (659, 659, .1, 0), (784, 784, .18, 0)],
        ["shield"] = [(400, 1200, .2, .1)],
        ["phase"] = [(300, 900, .25, 0), (900, 300, .25, 0)],
        ["hurt"] = [(300, 120, .2, .4)],
        ["win"] = [(523, 523, .12, 0), (659, 659, .12, 0), (784, 784, .12, 0), (1047, 1047, .3, 0)],
        ["lose"] = [(392, 392, .2, 0), (330, 330, .2, 0), (262, 262, .4, 0)],
    };

    /// <summary>The synthesised cues the companions raise ("step" plays step-1 to step-3).</summary>
    public static IReadOnlyList<string> CompanionCues { get; } =
        ["chirp", "land", "play", "sleepy", "jingle", "clean", "bounce", "purr", "snuffle", "sip", "splash", "dig", "pickup", "nibble", "hoot"];

    /// <summary>Output level 0–100; the sound settings set 0 while sound is off.</summary>
    public static int Volume { get; private set; } = 100;

    public static void SetVolume(int percent) => Volume = Math.Clamp(percent, 0, 100);

    public static void Play(string cue) => Player.Play(cue);

    public static void Stop() => Player.Stop();

    public static void Dispose() => Player.Dispose();

    public static byte[] RenderWave(string cue) =>
        EatingSounds.IsCue(cue) ? EatingSounds.LoadWave(cue) : LeafSounds.IsCue(cue) ? LeafSounds.RenderWave(cue) : Synthesise(Voices[cue]);

    /// <summary>Scales every 16-bit sample after the 44-byte header; 100 % returns the wave itself.</summary>
    public static byte[] WithVolume(byte[] wave, int percent)
    {
        if (percent >= 100) return wave;
        byte[] scaled = (byte[])wave.Clone();
        double gain = Math.Max(0, percent) / 100.0;
        for (int offset = 44; offset + 1 < scaled.Length; offset += 2)
        {
            Span<byte> sample = scaled.AsSpan(offset, 2);
            BinaryPrimitives.WriteInt16LittleEndian(sample, (short)Math.Round(BinaryPrimitives.ReadInt16LittleEndian(sample) * gain));
        }
        return scaled;
    }

    static byte[] Synthesise((double From, double To, double Seconds, double Noise)[] notes)
    {
        int frames = notes.Sum(note => (int)(note.Seconds * Rate));
        byte[] wave = new byte[44 + frames * 2];
        // The canonical 44-byte header: RIFF, a 16-byte PCM format chunk (mono, 16-bit), data.
        using (BinaryWriter header = new(new MemoryStream(wave)))
        {
            header.Write("RIFF"u8); header.Write(wave.Length - 8); header.Write("WAVEfmt "u8); header.Write(16);
            header.Write((short)1); header.Write((short)1); header.Write(Rate); header.Write(Rate * 2);
            header.Write((short)2); header.Write((short)16); header.Write("data"u8); header.Write(frames * 2);
        }
        Random noise = new(7);
        int offset = 44;
        foreach (var (from, to, seconds, share) in notes)
        {
            // Each note starts its own phase, so a rest, whose phase never moves, stays silent.
            double phase = 0;
            int count = (int)(seconds * Rate);
            for (int i = 0; i < count; i++, offset += 2)
            {
                double t = (double)i / count;
                phase += 2 * Math.PI * (from + (to - from) * t) / Rate;
                // A 5 ms attack and a linear decay to silence keep every note free of clicks.
                double envelope = Math.Min(1, i / (Rate * .005)) * (1 - t);
                double sample = (1 - share) * Math.Sin(phase) + share * (noise.NextDouble() * 2 - 1);
                BinaryPrimitives.WriteInt16LittleEndian(wave.AsSpan(offset, 2), (short)(sample * envelope * 9000));
            }
        }
        return wave;
    }

    /// <summary>
    /// Everything that touches System.Media lives here, so rendering and volume work where the
    /// Windows sound player is not available. One clip plays at a time on a background thread,
    /// through the gate: eating and leaf cues queue behind it, other cues are dropped.
    /// </summary>
    static class Player
    {
        static readonly AudioPlaybackGate gate = new();
        static readonly ConcurrentDictionary<string, byte[]> waves = new();
        static SoundPlayer? current;
        static bool cut, disposed;
        static int step;

        internal static void Play(string cue)
        {
            if (cue == LeafSounds.StopCue)
            {
                lock (gate) if (gate.CancelLeaves()) Cut();
                return;
            }
            // Footsteps rotate through their variants so a walk does not tick like a metronome.
            if (cue == "step") cue = $"step-{step++ % 3 + 1}";
            lock (gate) if (disposed || !gate.TryStart(cue)) return;
            new Thread(() => Run(cue)) { IsBackground = true, Name = "Sound" }.Start();
        }

        internal static void Stop()
        {
            lock (gate) { gate.CancelPending(); Cut(); }
        }

        internal static void Dispose()
        {
            lock (gate) { disposed = true; gate.CancelPending(); Cut(); }
        }

        // Ends the clip now playing; a clip still being prepared is skipped instead.
        static void Cut()
        {
            cut = gate.CurrentCue != null;
            current?.Stop();
        }

        // Plays each clip to its end, then whatever the gate queued meanwhile.
        static void Run(string? cue)
        {
            while (cue != null)
            {
                try
                {
                    using SoundPlayer player = new(new MemoryStream(WithVolume(waves.GetOrAdd(cue, RenderWave), Volume)));
                    player.Load();
                    bool play;
                    lock (gate) { play = !cut; if (play) current = player; }
                    if (play) player.PlaySync();
                }
                // A missing or unplayable clip is skipped, so sound never takes the program down
                // and the gate still moves on.
                catch (Exception) { }
                lock (gate) { current = null; cut = false; cue = disposed ? null : gate.Complete(); }
            }
        }
    }
}
