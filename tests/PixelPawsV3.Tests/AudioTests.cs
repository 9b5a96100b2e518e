/*
 * Renders sound cues through Audio and reads the bytes back as a WAV file: the 44-byte header
 * layout, a rest that must be silent, and volume scaling that leaves the header alone. The last
 * test covers the eating cues, whose alternation is kept in PetMemory and must survive JSON.
 */
using System.Text;
using System.Text.Json;
using Xunit;

namespace JaldeVik;

public class AudioTests
{
    [Fact]
    public void SynthesisedCuesAreCanonicalSixteenBitPcm()
    {
        // Every companion cue plus the extra named cues must pass the same header checks.
        foreach (string cue in Audio.CompanionCues.Concat(["step-1", "step-2", "step-3", "start", "shield", "phase", "hurt", "win", "lose"]))
        {
            byte[] wave = Audio.RenderWave(cue);
            Assert.Equal("RIFF", Encoding.ASCII.GetString(wave, 0, 4));
            // The RIFF size excludes the 8 bytes of the "RIFF" tag and the size field itself.
            Assert.Equal(wave.Length - 8, BitConverter.ToInt32(wave, 4));
            Assert.Equal("WAVEfmt ", Encoding.ASCII.GetString(wave, 8, 8));
            Assert.Equal(16, BitConverter.ToInt32(wave, 16));
            Assert.Equal(1, BitConverter.ToInt16(wave, 20)); // PCM
            int channels = BitConverter.ToInt16(wave, 22), rate = BitConverter.ToInt32(wave, 24);
            // Byte rate and block align follow from 16-bit samples: 2 bytes per sample per
            // channel.
            Assert.Equal(rate * channels * 2, BitConverter.ToInt32(wave, 28));
            Assert.Equal(channels * 2, BitConverter.ToInt16(wave, 32));
            Assert.Equal(16, BitConverter.ToInt16(wave, 34));
            Assert.Equal("data", Encoding.ASCII.GetString(wave, 36, 4));
            Assert.Equal(wave.Length - 44, BitConverter.ToInt32(wave, 40));
            // At least one nonzero data byte, so a cue never renders as pure silence.
            Assert.Contains(wave.Skip(44), b => b != 0);
        }
    }

    [Fact]
    public void ARestIsSilent()
    {
        // "hoot" rests for 0.08 s after its first note of 0.22 s, at 44,100 16-bit samples a second.
        byte[] wave = Audio.RenderWave("hoot");
        // The note takes 9,702 samples, so the rest starts at byte 44 + 19,404 = 19,448 and runs
        // 7,056 bytes to 26,504; the 2-byte step lines up only for a single channel.
        int start = 44 + (int)(.22 * 44100) * 2, end = start + (int)(.08 * 44100) * 2;
        Assert.All(wave[start..end], b => Assert.Equal(0, b));
    }

    [Fact]
    public void VolumeKeepsTheHeaderAndScalesEverySample()
    {
        byte[] wave = Audio.RenderWave("chirp");
        // At 100 the output equals the input byte for byte.
        Assert.Equal(wave, Audio.WithVolume(wave, 100));
        byte[] half = Audio.WithVolume(wave, 50), silent = Audio.WithVolume(wave, 0);
        Assert.Equal(wave.Take(44), half.Take(44));
        Assert.Equal(wave.Take(44), silent.Take(44));
        for (int offset = 44; offset < wave.Length; offset += 2)
            Assert.InRange(BitConverter.ToInt16(half, offset) - BitConverter.ToInt16(wave, offset) * 0.5, -0.5, 0.5);
        Assert.All(silent.Skip(44), b => Assert.Equal(0, b));
    }

    [Fact]
    public void EatingCuesAlternateAndTheTurnSurvivesASave()
    {
        var memory = new PetMemory();
        // The third call wraps back to "eat-1".
        Assert.Equal(["eat-1", "eat-2", "eat-1"], new[] { EatingSounds.NextCue(memory), EatingSounds.NextCue(memory), EatingSounds.NextCue(memory) });
        var reloaded = JsonSerializer.Deserialize<PetMemory>(JsonSerializer.Serialize(memory))!;
        Assert.Equal("eat-2", EatingSounds.NextCue(reloaded));
        // An empty save starts the turn at "eat-1".
        Assert.Equal("eat-1", EatingSounds.NextCue(JsonSerializer.Deserialize<PetMemory>("{}")!));
    }
}
