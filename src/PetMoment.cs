namespace JaldeVik;

/// <summary>
/// One scrapbook entry. Kind is one of the scrapbook filters ("Daily care", "Together", "Check-in",
/// "Discovery", "Milestone", "Captured", "Note") or "Keepsake", which stays stored but hidden.
/// Personal marks what the player shared, erased by PetMemory.ForgetHumanDetails.
/// </summary>
public sealed class PetMoment
{
    public string Id { get; set; } = "";
    public string Kind { get; set; } = "";
    public string Title { get; set; } = "";
    public string Text { get; set; } = "";
    public string Icon { get; set; } = "";
    public DateOnly Date { get; set; }
    public DateTime CreatedAtUtc { get; set; }
    public bool Favorite { get; set; }
    public bool Personal { get; set; }
}
