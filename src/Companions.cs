namespace JaldeVik;

/// <summary>The seven desktop friends, in CompanionKind order (the picker index is the kind).</summary>
internal static class Companions
{
    public static CompanionProfile[] All { get; } =
    [
        new(CompanionKind.Hedgehog, "Hazel", "Hedgehog", "Curious, cozy, and quietly cheering you on"),
        new(CompanionKind.Owl, "Sage", "Owl", "A patient scholar who loves a good question"),
        new(CompanionKind.Axolotl, "Mochi", "Axolotl", "Shy and sweet; cheers very quietly"),
        new(CompanionKind.Otter, "Pebble", "Otter", "Turns every task into a game"),
        new(CompanionKind.Treefrog, "Sprout", "Treefrog", "Sticky toes, big leaps, and fly hunting"),
        new(CompanionKind.Kitty, "Biscuit", "Kitty", "Supervises your cursor from warm spots"),
        new(CompanionKind.Dinosaur, "Rex", "Dinosaur", "Tiny arms, enormous confidence")
    ];
    /// <summary>
    /// Get indexes All by the enum's number, so All must keep one profile per kind in CompanionKind
    /// order. A number outside 0–6 throws.
    /// </summary>
    public static CompanionProfile Get(CompanionKind kind) => All[(int)kind];
}
