using System;
using System.Linq;

namespace JaldeVik;

/// <summary>
/// The princess dress and crown. HedgehogBrain.WearStep puts one on and sets its Worn flag; from
/// then on it rides with Hazel, skips gravity, tidying and input, and RoyalWearArt draws it on her
/// frames until it is taken off.
/// </summary>
internal static class RoyalWear
{
    static readonly Random random = new();
    static readonly string[] DressOff = ["Dress off! I am still fancy on the inside.", "Back to my everyday prickles. Very elegant ones."];
    static readonly string[] CrownOff = ["Crown off. Royal duties are paused for snacks.", "The crown can have a little nap now."];
    // Remarks are timed per game, so a second Game (tests, previews) starts its own schedule.
    static Game? remarkGame;
    static double nextRemark;

    public static bool IsWearable(ItemKind kind) => kind is ItemKind.PrincessDress or ItemKind.PrincessCrown;
    public static bool Worn(PetItem item) => item.Worn && IsWearable(item.Kind);
    /// <summary>Reads the Worn flag itself, so an outfit counts from the moment it is set.</summary>
    public static bool Has(Game g, ItemKind kind) => g.Room.Items.Any(i => i.Kind == kind && Worn(i));

    /// <summary>
    /// The item comes off and lands at Hazel's feet, where gravity takes it. Items that are not
    /// worn are left alone, since every drag passes through here.
    /// </summary>
    public static void TakeOff(Game g, PetItem item, bool announce)
    {
        if (!Worn(item)) return;
        item.Worn = item.InUse = false;
        item.X = g.PetPosition.X; item.Y = g.PetPosition.Y + 32; item.SupportId = 0; item.Falling = true; item.FallVelocity = item.VelocityX = 0;
        // The menu and a click are answered at once, like other reactions to the user.
        if (announce) g.SayReaction(Dialogue.Pick(random, item.Kind == ItemKind.PrincessDress ? DressOff : CrownOff));
        g.Room.LayoutChanged();
    }

    /// <summary>
    /// Runs every update and on reset. Worn items stay on Hazel's floor line and in use (InUse is
    /// not saved, and a reset clears it), and lose any fall or support left from before she put
    /// them on, since gravity skips them while worn.
    /// </summary>
    public static void Sync(Game g)
    {
        foreach (var item in g.Room.Items.Where(Worn))
        {
            item.X = g.PetPosition.X; item.Y = g.PetPosition.Y + 32; item.InUse = true;
            item.Falling = false; item.FallVelocity = item.VelocityX = 0; item.SupportId = 0;
        }
    }

    /// <summary>
    /// Now and then, while idle, Hazel says something about what she is wearing: the first remark
    /// comes 3–6 minutes after she dresses, later ones 6–10 minutes apart. True when she spoke.
    /// </summary>
    public static bool TryRemark(Game g)
    {
        var worn = g.Room.Items.Where(Worn).ToArray();
        if (worn.Length == 0 || !ReferenceEquals(remarkGame, g)) { remarkGame = g; nextRemark = g.Time + 180 + random.Next(181); return false; }
        if (g.Time < nextRemark || g.Pet.Memory.GraceActive || !g.MeaningBubbleAvailable) return false;
        nextRemark = g.Time + 360 + random.Next(241);
        double shown = g.MessageUntil;
        g.Say(InteractionDialogue.Next(g.Pet.Memory, worn[random.Next(worn.Length)].Kind, random), 6);
        // Say can still decline (a quiet window), and then she did not speak.
        return g.MessageUntil != shown;
    }
}
