namespace JaldeVik
{
    /// <summary>
    /// Describes a companion choice offered to the player.
    /// </summary>
    public readonly record struct CompanionProfile(
        CompanionKind Kind,
        string Name,
        string Animal,
        string Personality);
}
