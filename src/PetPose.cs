using System;
using System.Text.Json;

namespace JaldeVik;

/// <summary>
/// Each pose's value comes from its position, so inserting or reordering members shifts the number
/// of every later pose; add new poses at the end.
/// </summary>
public enum PetPose
{
    Sniff,
    Walk,
    Follow,
    Type,
    Dig,
    HoleWave,
    Curl,
    Sleep,
    Wake,
    Climb,
    Held,
    Fall,
    Eat,
    Play,
    BallPlay,
    BellPlay,
    Cuddle,
    Potty,
    Underground,
    BreakingOut,
    Emerging,
    EmergeSettle,
    Hide,
    Jump,
    Land,
    Hunt,
    Swat,
    Chew,
    Stretch,
    Groom,
    Yawn,
    Emote,
    Drink,
    Coffee,
    Peer,
    BlanketDrag,
    FernNibble,
    HouseRest,
    CushionSit,
    PlushPlay,
    PlushCarry,
    FountainDrink,
    StrawberryEat,
    AppleEat,
    FeederEat,
    ItemInteract,
    Rest,
    SpinDash,
}
