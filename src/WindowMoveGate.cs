namespace JaldeVik;

/// <summary>
/// The windows now inside a system move or resize. While any is, the overlay stops sampling
/// platforms, monitors and input, since their geometry is in flux.
/// </summary>
internal sealed class WindowMoveGate
{
    private readonly HashSet<long> moving = [];

    public bool Active => moving.Count > 0;

    /// <summary>False for a window already tracked, so a repeated start changes nothing.</summary>
    public bool Begin(long id) => moving.Add(id);

    /// <summary>True only when the window was tracked; its end calls for a fresh sample.</summary>
    public bool End(long id) => moving.Remove(id);

    public bool Contains(long id) => moving.Contains(id);
}
