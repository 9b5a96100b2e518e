/*
 * Draws a whole bag of Ball lines at a time and checks that no line repeats within a bag and that
 * the next bag never opens with the previous bag's last line.
 */
using Xunit;

namespace JaldeVik;

public class InteractionDialogueTests
{
    [Fact]
    public void EachBagSpeaksEveryLineOnceAndTheNextBagNeverOpensWithTheLastLine()
    {
        var memory = new PetMemory();
        // A fixed seed keeps the draws the same on every run.
        var random = new Random(3);
        var bank = InteractionDialogue.Banks[ItemKind.Ball];
        for (int round = 0; round < 20; round++)
        {
            var bag = Enumerable.Range(0, bank.Length).Select(_ => InteractionDialogue.Next(memory, ItemKind.Ball, random)).ToList();
            Assert.Equal(bank.Length, bag.Distinct().Count());
            Assert.NotEqual(bag[^1], InteractionDialogue.Next(memory, ItemKind.Ball, random));
            memory.InteractionLineBags.Remove(nameof(ItemKind.Ball));   // start the next round on a fresh bag
        }
    }
}
