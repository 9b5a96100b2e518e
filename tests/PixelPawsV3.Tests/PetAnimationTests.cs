/*
 * Checks how PetAnimation maps time, progress or steps to a frame of each pose's strip, and which
 * pose changes get a timed turn between side and front.
 */
using Xunit;

namespace JaldeVik;

public class PetAnimationTests
{
    [Fact]
    public void EveryPosePicksAFrameOfItsStrip()
    {
        foreach (var pose in Enum.GetValues<PetPose>())
            foreach (double t in new[] { 0, .37, 2.5, 86400 })
                Assert.InRange(PetAnimation.Frame(pose, t), 0, PetAnimation.FrameCount(pose) - 1);
        var dig = PetAnimation.Strip(PetPose.Dig);
        // The dig frame is read from progress: 0, .25, .5, .75 and 1 give 0, 6, 12, 17 and 23.
        Assert.Equal([0, 6, 12, 17, 23], new[] { 0, .25, .5, .75, 1 }.Select(p => PetAnimation.Frame(dig, 99, p)));
        var walk = PetAnimation.Strip(PetPose.Walk);
        // Times 0 and 50 differ but the step counts, 10.5 and 38.5, differ by 28, and the frames
        // match: walk frames follow steps.
        Assert.Equal(PetAnimation.Frame(walk, 0, steps: 3.5 * 3), PetAnimation.Frame(walk, 50, steps: 3.5 * 11));
        Assert.Equal(0, PetAnimation.Frame(PetPose.Curl, 0));
        // Curl holds its last frame once played, and Wake opens on that same frame.
        Assert.Equal(PetAnimation.FrameCount(PetPose.Curl) - 1, PetAnimation.Frame(PetPose.Curl, 30));
        Assert.Equal(PetAnimation.Frame(PetPose.Curl, 30), PetAnimation.Frame(PetPose.Wake, 0));
    }

    [Fact]
    public void OnlyStandingTurnsBetweenSideAndFrontTakeTime()
    {
        Assert.All(new[] { PetPose.StrawberryEat, PetPose.AppleEat, PetPose.Drink, PetPose.Coffee, PetPose.Type }, p => Assert.True(PetAnimation.FrontFacing(p)));
        Assert.All(new[] { PetPose.Eat, PetPose.FeederEat, PetPose.FernNibble, PetPose.FountainDrink, PetPose.Walk }, p => Assert.False(PetAnimation.FrontFacing(p)));
        Assert.True(PetAnimation.TransitionDuration(PetPose.Sniff, PetPose.Type) > 0);
        // The turn takes the same time in both directions.
        Assert.Equal(PetAnimation.TransitionDuration(PetPose.Sniff, PetPose.Type), PetAnimation.TransitionDuration(PetPose.Type, PetPose.Sniff));
        Assert.Equal(0, PetAnimation.TransitionDuration(PetPose.Sniff, PetPose.Walk));
        Assert.Equal(0, PetAnimation.TransitionDuration(PetPose.BreakingOut, PetPose.HoleWave));
        Assert.Equal(0, PetAnimation.TransitionDuration(PetPose.Type, PetPose.Type));
        // The forward turn at fraction p shows the frame the reverse turn shows at 1 - p, sampled
        // at 12 points.
        Assert.All(Enumerable.Range(0, 12), i => Assert.Equal(PetAnimation.TurnFrame(i / 11.0, true), PetAnimation.TurnFrame(1 - i / 11.0, false)));
    }
}
