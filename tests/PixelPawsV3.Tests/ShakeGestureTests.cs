using Xunit;

namespace JaldeVik;

public class ShakeGestureTests
{
    [Fact]
    public void ThreeReversalsJingleAfterAPauseRestartsAndTheNextJingleWaits()
    {
        var shake = new ShakeGesture();
        shake.Start(100, 0);
        Assert.False(shake.Move(130, 0.1));
        Assert.False(shake.Move(125, 0.2)); // under 10 px: ignored
        Assert.False(shake.Move(100, 0.2));
        Assert.False(shake.Move(130, 0.3));
        Assert.True(shake.Move(100, 0.4));

        // Three more reversals inside the 1.2 s hold-off stay silent.
        Assert.False(shake.Move(130, 0.5));
        Assert.False(shake.Move(100, 0.6));
        Assert.False(shake.Move(130, 0.7));

        // A pause over 1.2 s restarts the count: the reversal after it does not count.
        shake.Start(100, 3);
        Assert.False(shake.Move(130, 3.1));
        Assert.False(shake.Move(100, 4.5));
        Assert.False(shake.Move(130, 4.6));
        Assert.False(shake.Move(100, 4.7));
        Assert.True(shake.Move(130, 4.8));
    }
}
