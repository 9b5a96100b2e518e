using System;
using System.Collections.Generic;

namespace JaldeVik;

internal static class InteractionDialogueTests
{
    /// <summary>
    /// Throws on the first false check, and adds the message to checks only when the check passes.
    /// </summary>
    static void Check(bool value, string message, List<string> checks) { if (!value) throw new Exception(message); checks.Add(message); }
}

/// <summary>
/// Unlike Next, this keeps no state, so the same variant always gives the same line.
/// </summary>
static class InteractionReactions
{
    /// <summary>Fixed line for the item, picked by the variant number.</summary>
    internal static string Line(ItemKind kind, int variant) => InteractionDialogue.Banks[kind][Math.Abs(variant) % InteractionDialogue.Banks[kind].Length];
}
