/*
 * Checks SetLevel over valid, boundary and invalid levels, along with a JSON round trip of the
 * memory. Each passing label goes into a list. If every check passes, the list is written to
 * checks.txt and 0 is returned. The first failure instead writes the exception to failure.txt and
 * returns 1.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace JaldeVik;

internal static class DeveloperControlsTests
{
    internal static int Run(string directory)
    {
        Directory.CreateDirectory(directory); var checks = new System.Collections.Generic.List<string>();
        try
        {
            var memory = new PetMemory { HumanName = "Test friend", ActiveSeconds = 1234, Hunger = 45 };
            // The list ends at 0, so the invalid-level checks below start from level 0 and can
            // confirm it stays unchanged.
            foreach (int level in new[] { 0, 1, 9, 10, 34, 35, 39, 40, 1000, 0 })
            {
                DeveloperControls.SetLevel(memory, level);
                Verify(memory.Level == level && memory.AnnouncedLevel == level && memory.BondRemainder == 0, "Exact level and announcement state: " + level, checks);
                // A serialize and deserialize round trip checks that the level survives while the
                // name, active time and hunger stay as set.
                var restored = JsonSerializer.Deserialize<PetMemory>(JsonSerializer.Serialize(memory));
                Verify(restored.Level == level && restored.HumanName == "Test friend" && restored.ActiveSeconds == 1234 && restored.Hunger == 45, "Level persists without changing memories or needs: " + level, checks);
            }
            foreach (int invalid in new[] { -1, 1001 })
            {
                bool rejected = false;
                try { DeveloperControls.SetLevel(memory, invalid); } catch (ArgumentOutOfRangeException) { rejected = true; }
                Verify(rejected && memory.Level == 0, "Invalid level rejected: " + invalid, checks);
            }
            DeveloperControls.SetLevel(memory, 50);
            // Level 50 has to meet the required level of every cabinet item.
            Verify(CabinetCatalog.Items.All(item => Friendship.RequiredLevel(item.Kind) <= memory.Level), "Level fifty meets every current cabinet unlock requirement", checks);
            File.WriteAllLines(Path.Combine(directory, "checks.txt"), checks); return 0;
        }
        catch (Exception ex) { File.WriteAllText(Path.Combine(directory, "failure.txt"), ex.ToString()); return 1; }
    }
    /// <summary>
    /// A failed check throws with its label as the message, so failure.txt names the check that
    /// failed.
    /// </summary>
    static void Verify(bool ok, string label, System.Collections.Generic.List<string> checks) { if (!ok) throw new Exception(label); checks.Add(label); }
}
