namespace JaldeVik;

/// <summary>One calendar day of the care diary: the care given that day, and whether Grace Mode protected it.</summary>
public sealed class CareDay
{
    public DateOnly Date { get; set; }
    public HashSet<CareAction> Done { get; set; } = new();
    public bool Grace { get; set; }
}
