/*
 * Sets the friendship level directly: it rejects levels outside 0 to 1000, sets bond points to
 * that level's threshold with no remainder, and marks the level as announced.
 */
using System;

namespace JaldeVik;

internal static class DeveloperControls
{
    internal static void SetLevel(PetMemory memory, int level)
    {
        if (level is < 0 or > 1000) throw new ArgumentOutOfRangeException(nameof(level));
        memory.BondPoints = PetMemory.Threshold(level);
        memory.BondRemainder = 0;
        memory.AnnouncedLevel = level;
        memory.FriendshipVersion = 1;
    }
}
