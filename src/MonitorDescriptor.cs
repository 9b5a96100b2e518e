namespace JaldeVik;

/// <summary>
/// One connected display. Id is stored in SaveData.AllowedMonitorIds, so it stays the same across
/// runs; WorkArea is in overlay-local DIPs.
/// </summary>
public sealed record MonitorDescriptor(string Id, string Label, Rect WorkArea, bool Primary);
