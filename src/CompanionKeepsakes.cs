namespace JaldeVik;

/// <summary>
/// The little gifts a companion can find. Keepsakes are switched off for now
/// (PetRoom.KeepsakesEnabled), so every companion shares one short list.
/// </summary>
internal static class CompanionKeepsakes
{
    static readonly string[] Names = ["golden leaf", "smooth pebble", "tiny feather", "shiny button"];
    public static string[] For(CompanionKind k) => Names;
    /// <summary>The parcel's art variant is the keepsake's place in the list.</summary>
    public static int VisualIndex(CompanionKind k, string s) => Math.Max(0, Array.IndexOf(Names, s));
    public static string FoundLine(CompanionKind k, string s) => $"{Companions.Get(k).Name} found a {s}!";
}
