/*
 * Declares the shared enumerations for care actions, robot cleaner states, companion speech
 * frequency and question kinds, companion species, placeable items, game modes and pet emotes. All
 * are plain named values with default numbering.
 */
namespace JaldeVik;

public enum CareAction { Fed, Petted, Played }

public enum CleanerMode { Docked, Patrolling, SeekingMess, Returning, SelfCleaning }

public enum CompanionBubbleFrequency { Frequent, Balanced, Quiet }

public enum CompanionKind { Hedgehog, Owl, Axolotl, Otter, Treefrog, Kitty, Dinosaur }

public enum CompanionQuestionKind { None, Name, Mood, Company, Fact }

/// <summary>
/// Members get values counting from zero in the order listed, so inserting one mid-list shifts the
/// number of every member after it.
/// </summary>
public enum ItemKind
{
    Bed, Snack, Ball, Plant, Jingle, TrashBin, Poop, Keepsake, Strawberry, Apple, Water, Coffee, FoodBowl, TrashLid, Mop, Puddle,
    Blanket, House, Cushion, Plush, AutoFeeder, Fountain, Roomba, RoombaDock, HideLog, MushroomPerch, LeafPile, PlayTunnel, NightLight,
    WalkingPad, PrincessDress, PrincessCrown, CatWands, Laser
}

public enum Mode { Companion, Countdown, Battle, Victory, Defeat, Paused }

public enum PetEmote { None, Heart, Sparkles, Happy, Sleepy, Snack, Play, Curious, Proud, Idea, Music, Leaf, Grumpy, Squeak }
