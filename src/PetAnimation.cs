namespace JaldeVik;

/// <summary>
/// Hazel's animation clock: the strip of a selected Hazel-B sheet each pose plays, how a pose time,
/// a walked distance or a dig progress picks its frame, and how long a pose change blends. It holds
/// no WPF type, so the rule tests can run it.
/// </summary>
internal static class PetAnimation
{
    internal enum Play { Loop, Once, Back, Gait, Progress, Blink }

    /// <summary>
    /// Columns First to First + Frames - 1 of one 64-pixel row. Rate is frames per second, or for a
    /// gait the native pixels walked per frame.
    /// </summary>
    internal readonly record struct PoseStrip(string File, int Row, int First, int Frames, double Rate, Play Play);

    const string Idle = "hazel-b-idle-v3.png", Walk = "hazel-b-walk-v1.png", Type = "hazel-b-type-v3.png", Wave = "hazel-b-wave-v5.png",
        Quiet = "hazel-b-quiet-v1.png", Items = "hazel-item-interactions-v4.png", BackEat = "hazel-b-back-eat-v15.png", Fern = "hazel-b-fern-v1.png",
        Sleep = "hazel-b-sleep-v5.png", Rest = "hazel-rest-v4.png", Curl = "hazel-b-curl-v1.png", Dig = "hazel-b-dig-v15.png",
        Emerge = "hazel-b-emerge-v12.png", Spin = "hazel-b-spin-dash-v1.png", Climb = "hazel-b-climb-v1.png", Air = "hazel-b-air-v1.png";

    /// <summary>
    /// Hazel's walking pace in pixels per second; it paces the gait when no walked distance is given.
    /// </summary>
    internal const double Pace = 42;

    /// <summary>
    /// The paper turn between a side and a front pose: twelve frames, the last six facing front.
    /// </summary>
    internal static readonly PoseStrip Turn = new("hazel-b-turn-type-v3.png", 0, 0, 12, 20, Play.Once);

    /// <summary>
    /// Rows of the idle sheet: 0 sniff and blink, 1 groom, 2 stretch, 3 yawn, 4 sit. Rows of the
    /// interaction atlas, one per thing in her paws: 0 prop contact, 1 water cup, 2 coffee, 3
    /// strawberry or snack, 4 ball, 5 apple, 6 petting, 7 teddy, 8 cushion, 9 bell. A held snack takes
    /// the snack row; the climb-out poses never take the item's row.
    /// </summary>
    internal static PoseStrip Strip(PetPose pose, ItemKind? item = null) => pose switch
    {
        PetPose.Eat when item == ItemKind.Snack => new(Items, 3, 0, 12, 3, Play.Loop),
        PetPose.Profile or PetPose.ProfileBig => new(Idle, 0, 0, 1, 0, Play.Once),
        PetPose.Groom => new(Idle, 1, 0, 8, 5, Play.Loop),
        PetPose.Stretch => new(Idle, 2, 0, 8, 3, Play.Once),
        PetPose.Yawn => new(Idle, 3, 0, 8, 4, Play.Once),
        PetPose.Sit or PetPose.Potty => new(Idle, 4, 0, 8, 4, Play.Loop),
        PetPose.Walk or PetPose.Follow or PetPose.BlanketDrag or PetPose.PlushCarry or PetPose.Swim => new(Walk, 0, 0, 8, 3.5, Play.Gait),
        PetPose.Run or PetPose.RunLeft or PetPose.RunRight or PetPose.RunFast or PetPose.Sprint or PetPose.Hunt => new(Walk, 1, 0, 8, 6, Play.Gait),
        PetPose.Type => new(Type, 0, 0, 8, 10, Play.Loop),
        PetPose.HoleWave => new(Wave, 0, 0, 8, 8, Play.Loop),
        PetPose.Emote => new(Quiet, 0, 0, 2, 0, Play.Blink),
        PetPose.Front => new(Quiet, 0, 0, 1, 0, Play.Once),
        PetPose.Dig or PetPose.DigPeek or PetPose.HoleRemove or PetPose.PanicHole => new(Dig, 0, 0, 24, 12, Play.Progress),
        PetPose.Underground => new(Dig, 0, 23, 1, 0, Play.Once),
        PetPose.BreakingOut => new(Emerge, 0, 0, 1, 0, Play.Once),
        PetPose.Emerging or PetPose.DigBurst => new(Emerge, 0, 0, 12, 6, Play.Progress),
        PetPose.Curl => new(Curl, 0, 0, 12, 10, Play.Once),
        PetPose.Wake => new(Curl, 0, 0, 12, 8, Play.Back),
        PetPose.Hide => new(Curl, 0, 11, 1, 0, Play.Once),
        PetPose.Sleep => new(Sleep, 0, 0, 8, 3, Play.Loop),
        PetPose.Rest => new(Rest, 0, 0, 8, 3, Play.Loop),
        PetPose.HouseRest => new(Rest, 1, 0, 8, 8, Play.Once),
        PetPose.Climb => new(Climb, 0, 0, 8, 8, Play.Loop),
        PetPose.ClimbSlow => new(Climb, 0, 0, 8, 5, Play.Loop),
        PetPose.ClimbFast => new(Climb, 0, 0, 8, 12, Play.Loop),
        PetPose.Jump => new(Air, 0, 0, 8, 9.3, Play.Once),
        PetPose.Bounce => new(Air, 0, 0, 8, 9.3, Play.Loop),
        PetPose.Fall => new(Air, 1, 0, 8, 10, Play.Loop),
        PetPose.Land or PetPose.EmergeSettle => new(Air, 2, 0, 8, 20, Play.Once),
        PetPose.Held => new(Air, 3, 0, 8, 4, Play.Loop),
        PetPose.Eat => new(BackEat, 0, 0, 8, 6, Play.Loop),
        PetPose.FeederEat => new(BackEat, 1, 0, 8, 6, Play.Loop),
        PetPose.FountainDrink => new(BackEat, 2, 0, 8, 6, Play.Loop),
        PetPose.FernNibble => new(Fern, 0, 0, 8, 5, Play.Loop),
        PetPose.ItemInteract => new(Items, 0, 0, 12, 6, Play.Loop),
        PetPose.Swat => new(Items, 0, 0, 12, 12, Play.Once),
        PetPose.Drink => new(Items, 1, 0, 12, 3, Play.Loop),
        PetPose.Coffee => new(Items, 2, 0, 12, 1.5, Play.Loop),
        PetPose.StrawberryEat => new(Items, 3, 0, 12, 2.7, Play.Once),
        PetPose.Play or PetPose.Chew => new(Items, 4, 0, 12, 6, Play.Loop),
        PetPose.BallPlay => new(Items, 4, 0, 12, 12 / 4.2, Play.Once),
        PetPose.AppleEat => new(Items, 5, 0, 12, 2.7, Play.Once),
        PetPose.Cuddle => new(Items, 6, 0, 12, 6, Play.Once),
        PetPose.Cleaning or PetPose.CleanRub => new(Items, 6, 0, 12, 6, Play.Loop),
        PetPose.PlushPlay => new(Items, 7, 0, 12, 5, Play.Loop),
        PetPose.CushionSit => new(Items, 8, 0, 12, 4, Play.Loop),
        PetPose.BellPlay => new(Items, 9, 0, 12, 3, Play.Once),
        PetPose.SpinDash => new(Spin, 0, 0, 16, 24, Play.Loop),
        // Sniff, peer and the outfit poses share the idle loop.
        _ => new(Idle, 0, 0, 8, 6, Play.Loop)
    };

    /// <summary>
    /// The frame a strip shows at time t. A gait follows the walked distance (or t at Hazel's pace),
    /// a progress strip follows a progress of 0 to 1 when one is given, one-shot strips hold their
    /// last frame, and the blink strip closes her eyes for 0.2 s every 3.2 s.
    /// </summary>
    internal static int Frame(PoseStrip s, double t, double progress = -1, double? steps = null)
    {
        int i = (int)Math.Floor(Math.Max(0, t) * s.Rate);
        return s.Play switch
        {
            Play.Gait => (int)(Math.Abs(steps ?? t * Pace) / s.Rate) % s.Frames,
            Play.Progress when progress >= 0 => At(s, progress),
            Play.Once or Play.Progress => Math.Min(i, s.Frames - 1),
            Play.Back => Math.Max(s.Frames - 1 - i, 0),
            Play.Blink => Math.Max(0, t) % 3.2 >= 3 ? 1 : 0,
            _ => i % s.Frames
        };
    }

    /// <summary>
    /// The frame nearest a progress of 0 to 1; a 24-frame dig gives 0, 6, 12, 17 and 23 at quarters.
    /// </summary>
    internal static int At(PoseStrip s, double progress) => (int)Math.Round(Math.Clamp(progress, 0, 1) * (s.Frames - 1));

    /// <summary>
    /// The turn frame for a blend progress; turning away from the viewer plays the same frames in
    /// exact reverse.
    /// </summary>
    internal static int TurnFrame(double progress, bool toFront) => At(Turn, toFront ? progress : 1 - progress);

    public static int FrameCount(PetPose p) => Strip(p).Frames;

    public static int Frame(PetPose p, double t) => Frame(Strip(p), t);

    /// <summary>
    /// Read from the pose's own strip with the outfit art's rule, so the dress always agrees.
    /// </summary>
    public static bool FrontFacing(PetPose p) => Strip(p) is var s && RoyalWearArt.FrontFacing(s.File, s.First + s.Frames - 1, s.Row);

    /// <summary>
    /// Only turning between a side and a front pose takes time (the paper turn, 0.6 s), and only
    /// while standing: poses in the burrow, the air, the spin or a bed change at once.
    /// </summary>
    public static double TransitionDuration(PetPose from, PetPose to) =>
        from != to && Stands(from) && Stands(to) && FrontFacing(from) != FrontFacing(to) ? Turn.Frames / Turn.Rate : 0;

    static bool Stands(PetPose p) => Strip(p).File is Idle or Walk or Type or Quiet or Items;

    /// <summary>
    /// Every distinct sheet cell a pose or the turn can show.
    /// </summary>
    public static int AuthoredFrameBudget => Enum.GetValues<PetPose>().Select(p => Strip(p)).Append(Turn)
        .SelectMany(s => Enumerable.Range(s.First, s.Frames).Select(c => (s.File, s.Row, c))).Distinct().Count();
}
