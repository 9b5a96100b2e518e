using Xunit;

namespace JaldeVik;

public class WindowMoveGateTests
{
    [Fact]
    public void OnlyTheFirstStartAndTheMatchingEndCountAndTheGateStaysShutUntilEveryDragEnds()
    {
        var gate = new WindowMoveGate();
        Assert.False(gate.End(7)); // an end without a start forces no resample
        Assert.True(gate.Begin(7));
        Assert.False(gate.Begin(7)); // a repeated start does nothing
        Assert.True(gate.Begin(9));
        Assert.True(gate.End(7));
        Assert.True(gate.Active);
        Assert.True(gate.End(9));
        Assert.False(gate.Active);
        Assert.False(gate.End(9));
    }
}
