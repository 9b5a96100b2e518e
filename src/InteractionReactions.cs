/*
 * Self-checks the interaction line banks and the shuffled line bags kept in PetMemory, then
 * exposes a fixed-line lookup. Check throws on the first failure. The catch then writes that
 * exception to failure.txt and returns 1, while a full pass writes every recorded message to
 * checks.txt and returns 0. Later checks reuse the same memory and random, so their order matters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace JaldeVik;

internal static class InteractionDialogueTests
{
    static void Check(bool value, string message, List<string> checks) { if (!value) throw new Exception(message); checks.Add(message); }

    internal static int Run(string directory)
    {
        Directory.CreateDirectory(directory);
        var checks = new List<string>();
        try
        {
            foreach (var (kind, bank) in InteractionDialogue.Banks)
                Check(bank.Length > 1 && bank.All(line => line.Length > 0) && bank.Distinct().Count() == bank.Length, $"{kind} has its own bank of distinct lines", checks);
            // A fixed seed keeps the shuffles, and so the checks, the same on every run.
            var random = new Random(41);
            var memory = new PetMemory();
            var ballBank = InteractionDialogue.Banks[ItemKind.Ball];
            // This draws exactly one bank's worth of lines from fresh memory, so a full bag must
            // yield each line once.
            var first = Enumerable.Range(0, ballBank.Length).Select(_ => InteractionDialogue.Next(memory, ItemKind.Ball, random)).ToList();
            Check(first.Distinct().Count() == ballBank.Length, "One bag speaks every ball line once before any line repeats", checks);
            var second = InteractionDialogue.Next(memory, ItemKind.Ball, random);
            Check(second != first[^1], "A new bag never opens with the line just spoken", checks);
            // This plants a saved bag with a duplicated index and one index past the end. Once it
            // is rebuilt and has served one line, the bag should hold one fewer index than the
            // bank has lines.
            memory.InteractionLineBags[nameof(ItemKind.Ball)] = [0, 0, ballBank.Length + 3];
            Check(ballBank.Contains(InteractionDialogue.Next(memory, ItemKind.Ball, random)) && memory.InteractionLineBags[nameof(ItemKind.Ball)].Count == ballBank.Length - 1,
                "A saved bag with duplicates or an index outside the bank is rebuilt", checks);
            // Nulls both maps, as a save without them would leave them.
            memory.InteractionLineBags = null!; memory.LastInteractionLines = null!;
            Check(InteractionDialogue.Banks[ItemKind.Plush].Contains(InteractionDialogue.Next(memory, ItemKind.Plush, random)), "Missing line maps are recreated", checks);
            // After a JSON round trip, the reloaded bag must map to the same lines in the same
            // order, and its next line must be the first one remaining.
            var loaded = JsonSerializer.Deserialize<PetMemory>(JsonSerializer.Serialize(memory))!;
            var remaining = loaded.InteractionLineBags[nameof(ItemKind.Plush)].Select(i => InteractionDialogue.Banks[ItemKind.Plush][i]).ToList();
            Check(remaining.SequenceEqual(memory.InteractionLineBags[nameof(ItemKind.Plush)].Select(i => InteractionDialogue.Banks[ItemKind.Plush][i])) &&
                  loaded.LastInteractionLines[nameof(ItemKind.Plush)] == memory.LastInteractionLines[nameof(ItemKind.Plush)] &&
                  InteractionDialogue.Next(loaded, ItemKind.Plush, random) == remaining[0], "The bag and last line survive a save and continue in order", checks);
            Check(InteractionReactions.Line(ItemKind.House, -7) == InteractionReactions.Line(ItemKind.House, 7) && InteractionReactions.Line(ItemKind.House, 0) != InteractionReactions.Line(ItemKind.House, 1),
                "A fixed reaction line is picked by its variant, and a negative variant reads as its positive", checks);
            File.WriteAllLines(Path.Combine(directory, "checks.txt"), checks);
            return 0;
        }
        catch (Exception ex) { File.WriteAllText(Path.Combine(directory, "failure.txt"), ex.ToString()); return 1; }
    }
}

/// <summary>
/// Wraps the variant into the bank by absolute value modulo its length; with a five-line bank, -7
/// and 7 both pick index 2.
/// </summary>
static class InteractionReactions
{
    /// <summary>Fixed line for the item, picked by the variant number.</summary>
    internal static string Line(ItemKind kind, int variant) => InteractionDialogue.Banks[kind][Math.Abs(variant) % InteractionDialogue.Banks[kind].Length];
}
