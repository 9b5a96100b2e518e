using System.IO;
using System.Windows.Media.Imaging;

namespace JaldeVik;

/// <summary>
/// Hazel's production renderer. It loads the selected Hazel-B pixel sheets (64x64 cells, column =
/// frame, row = row, support line at y 52) and the pixel props, crops and caches their frames, draws
/// Hazel and the scenes around her, and audits what loaded for --pixel-v3-test. It also owns the
/// desktop scale.
/// </summary>
internal static class PixelAssets
{
    internal const string Emoji = "hazel-b-emoji-v1.png";
    // Props, one 64x64 cell each: 0 the house, 1 the house front, 2 the apple slice.
    const string Props = "hazel-b-props-v1.png";
    static readonly Dictionary<string, (BitmapSource? Image, string Error)> sheets = new();
    static readonly Dictionary<(BitmapSource, Int32Rect), CroppedBitmap> frames = new();
    static readonly Queue<(BitmapSource, Int32Rect)> order = new();

    /// <summary>
    /// The desktop-size setting, 0.75 to 1.75, saved as SaveData.DesktopScale.
    /// </summary>
    public static double UserScale { get; set; } = 1;

    internal static int CachedFrames => frames.Count;

    /// <summary>
    /// One frozen instance per file, cleaned once if it is the sleep sheet. A sheet that fails to load
    /// is remembered as missing with its error, so drawing falls back and the audits report it.
    /// </summary>
    static BitmapSource? Sheet(string file)
    {
        if (!sheets.TryGetValue(file, out var entry))
        {
            try
            {
                var image = NewToyArt.Load(file);
                if (file == PetAnimation.Strip(PetPose.Sleep).File) image = CleanSleepUnderline(image);
                image.Freeze();
                entry = (image, "");
            }
            catch (Exception error) { entry = (null, error.Message); }
            sheets[file] = entry;
        }
        return entry.Image;
    }

    public static BitmapSource Load(string file) => Sheet(file) ?? throw new IOException(sheets[file].Error);

    /// <summary>
    /// Crops are cached first in, first out at 512 entries, like the outfit frames.
    /// </summary>
    public static CroppedBitmap Frame(BitmapSource atlas, Int32Rect cell)
    {
        var key = (atlas, cell);
        if (frames.TryGetValue(key, out var cut)) return cut;
        cut = new CroppedBitmap(atlas, cell);
        cut.Freeze();
        if (frames.Count >= 512) frames.Remove(order.Dequeue());
        frames[key] = cut;
        order.Enqueue(key);
        return cut;
    }

    /// <summary>
    /// The sleep frames carry a detached pale stripe under the face: row 51, x 34 to 49 of every
    /// frame. Only those pixels become transparent, so a second pass changes nothing.
    /// </summary>
    public static BitmapSource CleanSleepUnderline(BitmapSource s)
    {
        int stride = s.PixelWidth * 4;
        var pixels = new byte[stride * s.PixelHeight];
        new FormatConvertedBitmap(s, PixelFormats.Bgra32, null, 0).CopyPixels(pixels, stride, 0);
        for (int frame = 0; frame < s.PixelWidth / 64; frame++) Array.Clear(pixels, 51 * stride + (frame * 64 + 34) * 4, 16 * 4);
        var clean = BitmapSource.Create(s.PixelWidth, s.PixelHeight, s.DpiX, s.DpiY, PixelFormats.Bgra32, null, pixels, stride);
        clean.Freeze();
        return clean;
    }

    /// <summary>
    /// Draws one frame of a strip, dressed by the outfit art. One sheet pixel is scale / 0.7 screen
    /// pixels, and the cell's support line (y 52) sits on the pivot; facing left mirrors it there.
    /// </summary>
    internal static bool DrawFrame(DrawingContext d, Point pivot, double scale, PetAnimation.PoseStrip s, int frame, bool right)
    {
        if (Sheet(s.File) is not { } sheet) return false;
        int column = s.First + frame;
        double k = scale / GameView.HazelRenderScale;
        var image = RoyalWearArt.Frame(Frame(sheet, new Int32Rect(column * 64, s.Row * 64, 64, 64)), s.File, column, s.Row);
        if (!right) d.PushTransform(new ScaleTransform(-1, 1, pivot.X, pivot.Y));
        d.DrawImage(image, new Rect(pivot.X - 32 * k, pivot.Y - 52 * k, 64 * k, 64 * k));
        if (!right) d.Pop();
        return true;
    }

    internal static bool DrawCell(DrawingContext d, string file, int column, int row, Rect target)
    {
        if (Sheet(file) is not { } sheet) return false;
        d.DrawImage(Frame(sheet, new Int32Rect(column * 64, row * 64, 64, 64)), target);
        return true;
    }

    /// <summary>
    /// Loops and blinks run on the game clock, so a blend does not restart them; one-shot and
    /// progress strips run on the pose time. Without a walked distance the gait follows the clock.
    /// </summary>
    public static bool DrawHazel(DrawingContext d, Point pivot, double scale, PetPose pose, double time = 0, double poseTime = 0, bool right = true,
        double actionProgress = -1, double? steps = null, ItemKind? item = null)
    {
        var s = PetAnimation.Strip(pose, item);
        double clock = s.Play is PetAnimation.Play.Loop or PetAnimation.Play.Blink ? time : poseTime;
        return DrawFrame(d, pivot, scale, s, PetAnimation.Frame(s, clock, actionProgress, steps ?? time * PetAnimation.Pace), right);
    }

    /// <summary>
    /// The dashboard portrait: the front-facing quiet frame, its support line 22 sheet pixels below
    /// the face centre.
    /// </summary>
    public static void DrawPortrait(DrawingContext d, Point center, double scale)
    {
        if (!DrawHazel(d, new Point(center.X, center.Y + 22 * scale / GameView.HazelRenderScale), scale, PetPose.Front))
            SpriteAssets.TryDrawStaticMascotPortrait(d, center, scale);
    }

    /// <summary>
    /// The pixel props and the items whose current look the illustrated sheets lack. Drawn unscaled,
    /// bottom-centred on the item; false hands the item on.
    /// </summary>
    public static bool DrawItem(DrawingContext d, PetItem item, double ground, double time)
    {
        double x = item.X, floor = item.Floor(ground);
        switch (item.Kind)
        {
            case ItemKind.Jingle: Bell(d, x, floor, time, item.JingleUntil > time); return true;
            case ItemKind.Puddle: Puddle(d, x, floor, item.Variant); return true;
            case ItemKind.Water: Cup(d, x, floor, item.Filled ? 1 : 0); return true;
            case ItemKind.FoodBowl: Bowl(d, item, ground, time, item.Filled ? 1 : 0); return true;
            case ItemKind.Fountain: SpriteAssets.TryDrawItem(d, item, ground, time); Jet(d, x, floor, time); return true;
            case ItemKind.House: return DrawCell(d, Props, 0, 0, new Rect(x - 48, floor - 96, 96, 96));
            case ItemKind.Apple: return DrawCell(d, Props, 2, 0, new Rect(x - 16, floor - 32, 32, 32));
            default: return false;
        }
    }

    /// <summary>
    /// The bowl Hazel is eating from empties from the top of its heap over the 3.5 s meal; every
    /// other item draws as usual.
    /// </summary>
    public static bool DrawInteractiveItem(DrawingContext d, PetItem item, double ground, HedgehogBrain pet, Point anchor, bool facingRight)
    {
        if (item.Kind != ItemKind.FoodBowl || !item.Filled || pet.TargetItem != item || pet.Pose != PetPose.Eat) return false;
        Bowl(d, item, ground, pet.PoseTime, 1 - Math.Clamp(pet.PoseTime / 3.5, 0, 1));
        return true;
    }

    /// <summary>
    /// The worn teddy rides on top of her back. A held cup or snack travels from where it lay to her
    /// low front paws; cups bob there while they drain, snacks rise on to her mouth and lose a bite at
    /// a time. Drawn outside the item scale, so it applies the user scale itself.
    /// </summary>
    public static void DrawHeldItemForeground(DrawingContext d, PetItem item, double ground, HedgehogBrain pet, Point anchor, bool sharedCup)
    {
        double s = UserScale;
        if (item == pet.WornTeddy)
        {
            d.PushTransform(new TranslateTransform(anchor.X + 17 * s, anchor.Y - 34 * s));
            d.PushTransform(new ScaleTransform(.7 * s, .7 * s));
            SpriteAssets.TryDrawBackpack(d, pet.PoseTime);
            d.Pop(); d.Pop();
            return;
        }
        if (!RoomArt.HidesWhileInUse(item)) return;
        double t = Math.Clamp(pet.PoseTime / (item.Kind == ItemKind.Coffee ? 8 : item.Kind is ItemKind.Apple or ItemKind.Strawberry ? 4.4 : 4), 0, 1);
        var at = Lerp(new Point(item.X, item.Floor(ground)), new Point(anchor.X, anchor.Y - 9 * s), HeldPickupProgress(t));
        bool cup = item.Kind is ItemKind.Water or ItemKind.Coffee;
        if (cup) at.Y += CupBobForTest(t) * s;
        else at = Lerp(at, new Point(anchor.X, anchor.Y - 20 * s), HeldLiftProgress(t));
        d.PushTransform(new ScaleTransform(s, s, at.X, at.Y));
        if (item.Kind == ItemKind.Water) Cup(d, at.X, at.Y, CupFluidForTest(t));
        else
        {
            var held = new PetItem { Kind = item.Kind, X = at.X, Y = at.Y, Filled = item.Filled, Variant = item.Variant };
            double height = RoomArt.Bounds(held, at.Y).Height / s, left = height * (cup ? 1 : 1 - SnackBiteFraction(t));
            d.PushClip(new RectangleGeometry(new Rect(at.X - 60, at.Y - left, 120, left + 1)));
            RoomArt.Draw(d, held, at.Y, pet.PoseTime);
            d.Pop();
        }
        d.Pop();
    }

    /// <summary>
    /// The burrow opening grows with the dig, and the dirt she flings back heaps up behind her.
    /// </summary>
    public static void DrawHole(DrawingContext d, Point hole, double progress, bool facingRight)
    {
        double s = UserScale, open = Math.Clamp(progress, 0, 1), back = facingRight ? -1 : 1;
        d.DrawEllipse(Art.Brush(Color.FromRgb(121, 70, 31)), null, new Point(hole.X + back * 21 * s, hole.Y - 2 * s * open), 9 * s * open, 4 * s * open);
        d.DrawEllipse(Art.Brush(Color.FromRgb(84, 52, 31)), null, hole, (6 + 16 * open) * s, (2 + 4 * open) * s);
        d.DrawEllipse(Art.Brush(Color.FromRgb(28, 18, 13)), null, new Point(hole.X, hole.Y + .5 * s), (4 + 13 * open) * s, (1.5 + 3 * open) * s);
    }

    /// <summary>
    /// Hazel settling in: on a bed or cushion she curls and sleeps on its top; in the house she is
    /// seen from behind, at her ordinary scale, inside the doorway, and only her feet draw in.
    /// </summary>
    public static bool DrawRestScene(DrawingContext d, PetItem bed, double ground, PetPose pose, double poseTime, bool right)
    {
        double floor = bed.Floor(ground), scale = GameView.HazelRenderScale;
        bool drawn;
        if (bed.Kind == ItemKind.House)
        {
            var rear = PetAnimation.Strip(PetPose.HouseRest);
            var door = HouseDoorOpeningForTest;
            door.Offset(bed.X, floor);
            d.PushClip(new RectangleGeometry(door));
            drawn = DrawFrame(d, new Point(bed.X, floor), scale, rear, pose == PetPose.Curl ? PetAnimation.Frame(rear, poseTime) : rear.Frames - 1, true);
            d.Pop();
        }
        else drawn = DrawHazel(d, new Point(bed.X, floor - (bed.Kind == ItemKind.Cushion ? 21 : 18)), scale, pose, poseTime, poseTime, right);
        return drawn || SpriteAssets.TryDrawRestScene(d, bed, ground, pose, poseTime, false, -1);
    }

    public static void DrawRestForeground(DrawingContext d, PetItem bed, double ground)
    {
        double floor = bed.Floor(ground), s = UserScale;
        d.PushTransform(new ScaleTransform(s, s, bed.X, floor));
        if (bed.Kind == ItemKind.House) DrawCell(d, Props, 1, 0, new Rect(bed.X - 48, floor - 96, 96, 96));
        else if (bed.Kind == ItemKind.Bed) RoomArt.DrawBedFront(d, bed.X, floor, true);
        d.Pop();
    }

    /// <summary>
    /// Stage 1 coils her through the curl, stage 2 rolls the blue shell (faster as she speeds up, one
    /// turn per 30 px a second), stage 3 wobbles her dizzily.
    /// </summary>
    public static void DrawSpinDash(DrawingContext d, Point pivot, double scale, int stage, double stageProgress, double poseTime, bool right, Vector velocity)
    {
        if (stage == 1) { var curl = PetAnimation.Strip(PetPose.Curl); DrawFrame(d, pivot, scale, curl, PetAnimation.At(curl, stageProgress), right); return; }
        if (stage == 2)
        {
            var shell = PetAnimation.Strip(PetPose.SpinDash);
            DrawFrame(d, pivot, scale, shell, (int)(poseTime * Math.Max(1.5, velocity.Length / 30) * shell.Frames) % shell.Frames, velocity.X == 0 ? right : velocity.X > 0);
            return;
        }
        d.PushTransform(new RotateTransform(Math.Sin(poseTime * 9) * 8, pivot.X, pivot.Y));
        DrawHazel(d, pivot, scale, PetPose.Sniff, poseTime, poseTime, right);
        d.Pop();
    }

    /// <summary>
    /// She turns to the viewer over the paper turn, then holds the quiet strip and blinks now and then.
    /// </summary>
    public static void DrawTogetherQuiet(DrawingContext d, Point pivot, double scale, double poseTime, bool right)
    {
        double turning = PetAnimation.Turn.Frames / PetAnimation.Turn.Rate;
        bool drawn = poseTime < turning ? DrawFrame(d, pivot, scale, PetAnimation.Turn, PetAnimation.TurnFrame(poseTime / turning, true), right)
            : DrawHazel(d, pivot, scale, PetPose.Emote, poseTime, poseTime, right);
        // The illustrated sprites hang from a body point 34 units above the feet.
        if (!drawn) SpriteAssets.TryDrawFrontEmoteHazel(d, new Point(pivot.X, pivot.Y - 34 * scale), scale, poseTime);
    }

    public static bool ShouldDrawSnoozeBubbles(PetPose p) => p == PetPose.Sleep;

    /// <summary>
    /// Three bubbles leave her nose a third of a 2.2 s cycle apart, drifting up and ahead and swelling
    /// as they fade.
    /// </summary>
    public static void DrawSnoozeBubbles(DrawingContext d, Point anchor, double scale, double time, bool right)
    {
        double k = scale / GameView.HazelRenderScale, face = right ? 1 : -1;
        for (int i = 0; i < 3; i++)
        {
            double age = (Math.Abs(time) / 2.2 + i / 3.0) % 1, r = SnoozeBubbleSizeForTest(age, i) * k;
            var centre = new Point(anchor.X + face * (18 + age * 10) * k, anchor.Y - (14 + age * 26) * k);
            d.DrawEllipse(Art.Brush(Color.FromRgb(196, 236, 248), .28 * (1 - age)), new Pen(Art.Brush(Color.FromRgb(226, 248, 255), .75 * (1 - age)), .8 * k), centre, r, r);
        }
    }

    /// <summary>
    /// The thin lid gets a few pixels of grace on every side.
    /// </summary>
    public static Rect TrashLidHitBounds(PetItem lid, double ground)
    {
        var bounds = RoomArt.Bounds(lid, ground);
        bounds.Inflate(4, 6);
        return bounds;
    }

    /// <summary>
    /// The sponge, cup, apple slice, mug and bell are drawn, and collide, at half size.
    /// </summary>
    public static double FloorItemScale(ItemKind k) => k is ItemKind.Mop or ItemKind.Water or ItemKind.Apple or ItemKind.Coffee or ItemKind.Jingle ? .5 : 1;

    // The held-item clock runs 0 to 1: pickup to the paws by 0.25, lift to the mouth by 0.7, then
    // four bites.
    public static double HeldPickupProgress(double t) => Ease(t / .25);
    public static double HeldLiftProgress(double t) => Ease((t - .25) / .45);
    public static double SnackBiteFraction(double t) => t < .7 ? 0 : Math.Min(1, Math.Floor((t - .7) / .3 * 4) / 4);
    public static double CupBobForTest(double t) => Math.Round(Math.Sin(t * Math.PI * 10));
    public static double CupFluidForTest(double t) => 1 - .7 * Ease(t);
    public static bool CoffeeSteamVisibleForTest(PetItem i) => i.Kind == ItemKind.Coffee && i.Filled;
    public static double FountainJetHeightForTest(double t) => Math.Round(11 + 4 * Math.Sin(t * 5.3) + 2 * Math.Sin(t * 12.1));
    public static bool FountainSplashForTest(double t) => Math.Abs(t * 1.9) % 1 > .6;
    public static double SnoozeBubbleSizeForTest(double age, double index) => 1.2 + 3.6 * Math.Clamp(age, 0, 1) - index * .2;
    public static int DigFrameForTest(double p) => PetAnimation.Frame(PetAnimation.Strip(PetPose.Dig), 0, p);

    /// <summary>
    /// The kibble heap overlaps the bowl rim: 38 x 19 pixels whose bottom sits 8 above the floor.
    /// </summary>
    public static Rect FullBowlKibbleMoundBoundsForTest(double x, double floor) => new(x - 19, floor - 27, 38, 19);

    /// <summary>
    /// Eight rows of 4 x 3 pellets, eight at the bottom narrowing to one on top.
    /// </summary>
    public static Rect[] FullBowlKibblePelletsForTest(double x, double floor)
    {
        var heap = FullBowlKibbleMoundBoundsForTest(x, floor);
        return Enumerable.Range(0, 8).SelectMany(row => Enumerable.Range(0, 8 - row).Select(i =>
        {
            double half = 17 - row * 2, left = row == 7 ? x - 2 : x - half + i * (2 * half - 4) / (7 - row);
            return new Rect(left, heap.Bottom - 3 - row * 16 / 7.0, 4, 3);
        })).ToArray();
    }

    /// <summary>
    /// The doorway, relative to the house's bottom centre: 32 x 26 sheet pixels drawn at 1.5.
    /// </summary>
    public static Rect HouseDoorOpeningForTest => new(-24, -39, 48, 39);

    /// <summary>
    /// Screen pixels left on each side of her rear view in the doorway at the ordinary scale.
    /// </summary>
    public static int HouseDoorSideClearancePixelsForTest => (48 - Widest(RearCell)) / 2;

    static readonly PetPose[] core = [PetPose.Sniff, PetPose.Walk, PetPose.Type, PetPose.Front];
    static readonly PetPose[] interactions = [PetPose.ItemInteract, PetPose.Drink, PetPose.Coffee, PetPose.StrawberryEat, PetPose.AppleEat, PetPose.BallPlay,
        PetPose.BellPlay, PetPose.Cuddle, PetPose.PlushPlay, PetPose.CushionSit, PetPose.Eat, PetPose.FeederEat, PetPose.FountainDrink, PetPose.FernNibble];
    static readonly PetPose[] rear = [PetPose.Eat, PetPose.FeederEat, PetPose.FernNibble, PetPose.FountainDrink];

    public static bool SelectedHazelBWalkReady => Fits(PetPose.Walk) && Fits(PetPose.Run);
    public static bool SelectedHazelBCoreReady => core.All(Fits) && Fits(PetAnimation.Turn);
    public static bool SelectedHazelBExpressionsReady => new[] { PetPose.HoleWave, PetPose.Emote, PetPose.Cuddle, PetPose.PlushPlay }.All(Fits)
        && Sheet(Emoji)?.PixelWidth >= Enum.GetValues<PetEmote>().Length * 64;
    public static bool CompleteInteractionAssetsReady => interactions.All(Fits) && Cell(Props, 2, 0) != null;
    public static bool HazelCoreUsesSelectedBOnly => core.Select(p => PetAnimation.Strip(p)).Append(PetAnimation.Turn).All(s => s.File.StartsWith("hazel-b-"));

    /// <summary>
    /// The portrait's eyes (x 22 to 41, y 24 to 33) mirror each other pixel for pixel.
    /// </summary>
    public static bool FrontEyesMatchForTest
    {
        get
        {
            var face = Cell(PetAnimation.Strip(PetPose.Front).File, 0, 0);
            if (face == null) return false;
            var eye = (from y in Enumerable.Range(24, 10) from x in Enumerable.Range(22, 10) select (Dark(face, x, y), Dark(face, 63 - x, y))).ToArray();
            return eye.All(e => e.Item1 == e.Item2) && eye.Count(e => e.Item1) >= 2;
        }
    }

    public static bool TogetherQuietAssetReady => Fits(PetPose.Emote);
    public static bool SpinDashAssetReady => Fits(PetPose.SpinDash);
    public static bool EveryPoseUsesHazelBSheets => Strips.All(s => s.File.StartsWith("hazel-b-") || s.File is "hazel-rest-v4.png" or "hazel-item-interactions-v4.png");
    public static bool EveryPoseAssetLoads => Strips.All(Fits);

    public static bool EveryNonDigHazelSheetStaysAboveGround => Strips
        .Where(s => s.File != PetAnimation.Strip(PetPose.Dig).File && s.File != PetAnimation.Strip(PetPose.Emerging).File).SelectMany(Cells)
        .All(b => b != null && Enumerable.Range(52, 12).All(y => Runs(b, y).Count == 0));

    /// <summary>
    /// Every rear bowl, feeder, fern and fountain frame has the house-door butt (rows 36 to 47 of the
    /// first rear house frame) and two feet two pixels wide on the support line.
    /// </summary>
    public static bool RearInteractionUsesHouseButtWithFeetForTest
    {
        get
        {
            var butt = RearCell;
            return butt != null && Runs(butt, 45).Count > 0 && rear.Select(p => PetAnimation.Strip(p)).SelectMany(Cells).All(b => b != null
                && Enumerable.Range(36, 12).All(y => Enumerable.Range(0, 64).All(x => Opaque(b, x, y) == Opaque(butt, x, y))) && Runs(b, 51).SequenceEqual([2, 2]));
        }
    }

    public static bool TurnUsesExactReverseForTest => Fits(PetAnimation.Turn)
        && Enumerable.Range(0, 24).All(i => PetAnimation.TurnFrame(i / 23.0, false) == PetAnimation.TurnFrame(1 - i / 23.0, true));

    /// <summary>
    /// The house cell keeps its doorway clear and paints the rest with a broad palette.
    /// </summary>
    public static bool HouseUsesDetailed64PixelArtForTest
    {
        get
        {
            var house = Cell(Props, 0, 0);
            if (house == null) return false;
            var colours = new HashSet<int>();
            for (int y = 0; y < 64; y++)
                for (int x = 0; x < 64; x++)
                {
                    bool door = x is >= 16 and < 48 && y >= 38;
                    if (door && Opaque(house, x, y)) return false;
                    if (!door && Opaque(house, x, y)) colours.Add(BitConverter.ToInt32(house, (y * 64 + x) * 4));
                }
            return colours.Count >= 12;
        }
    }

    /// <summary>
    /// Above her feet (row 46) every rear house frame is the first one, pixel for pixel.
    /// </summary>
    public static bool HouseRearFramesRemainExactForTest
    {
        get
        {
            var rearFrames = Cells(PetAnimation.Strip(PetPose.HouseRest)).ToArray();
            return rearFrames.All(b => b != null) && Runs(rearFrames[0]!, 45).Count > 0
                && rearFrames.All(b => b.AsSpan(0, 46 * 256).SequenceEqual(rearFrames[0].AsSpan(0, 46 * 256)));
        }
    }

    public static bool DigFramesFollowProgress => PetAnimation.Strip(PetPose.Dig) is var dig && Fits(dig) && dig.Frames == 24
        && PetAnimation.Frame(dig, 0, .5) == PetAnimation.Frame(dig, 9, .5);

    public static bool EmergenceCannotUseInteractionAtlas => Enum.GetValues<ItemKind>().All(k => new[] { PetPose.BreakingOut, PetPose.Emerging, PetPose.EmergeSettle }
        .All(p => PetAnimation.Strip(p, k).File != PetAnimation.Strip(PetPose.ItemInteract).File));

    public static bool RestAndSleepUseDistinctAssets => PetAnimation.Strip(PetPose.Rest).File != PetAnimation.Strip(PetPose.Sleep).File
        && Fits(PetPose.Rest) && Fits(PetPose.Sleep);

    /// <summary>
    /// Every rest and sleep frame lies on a flat run of at least 12 pixels on row 51.
    /// </summary>
    public static bool TuckedFloorSilhouettesHaveFlatBaseForTest => new[] { PetPose.Rest, PetPose.Sleep }.Select(p => PetAnimation.Strip(p)).SelectMany(Cells)
        .All(b => b != null && Runs(b, 51).DefaultIfEmpty().Max() >= 12);

    /// <summary>
    /// No rest or sleep frame has pale pixels hanging below a transparent row on row 51 or 52.
    /// </summary>
    public static bool SleepHasNoPaleFloorUnderlineForTest => new[] { PetPose.Rest, PetPose.Sleep }.Select(p => PetAnimation.Strip(p)).SelectMany(Cells)
        .All(b => b != null && new[] { 51, 52 }.All(y => Enumerable.Range(0, 64).Count(x => Opaque(b, x, y) && !Opaque(b, x, y - 1)
            && Math.Min(b[(y * 64 + x) * 4], Math.Min(b[(y * 64 + x) * 4 + 1], b[(y * 64 + x) * 4 + 2])) > 170) < 4));

    /// <summary>
    /// The fern strip is hers alone, and each of its frames stands on the support line.
    /// </summary>
    public static bool FernNibbleUsesDedicatedGroundedAsset => PetAnimation.Strip(PetPose.FernNibble) is var fern
        && Enum.GetValues<PetPose>().All(p => p == PetPose.FernNibble || PetAnimation.Strip(p).File != fern.File)
        && Cells(fern).All(b => b != null && Runs(b, 51).Count > 0);

    /// <summary>
    /// A cut wedge lying on the baseline, wider than tall, with red peel, pale flesh and dark seeds.
    /// </summary>
    public static bool AppleSliceLooksLikeCutFruitForTest
    {
        get
        {
            var apple = Cell(Props, 2, 0);
            if (apple == null) return false;
            var lit = (from y in Enumerable.Range(0, 64) from x in Enumerable.Range(0, 64) where Opaque(apple, x, y)
                       let i = (y * 64 + x) * 4 select (x, y, b: apple[i], g: apple[i + 1], r: apple[i + 2])).ToArray();
            return lit.Count(p => p.r > 170 && p.g < 90 && p.b < 90) >= 8 && lit.Count(p => p.r > 225 && p.g > 200 && p.b > 140) >= 24
                && lit.Count(p => Math.Max(p.r, Math.Max(p.g, p.b)) < 70) >= 2 && lit.Any(p => p.y == 63)
                && lit.Max(p => p.x) - lit.Min(p => p.x) > lit.Max(p => p.y) - lit.Min(p => p.y);
        }
    }

    /// <summary>
    /// How many sheets loaded, then each missing sheet with its error and each strip its sheet is
    /// too small for.
    /// </summary>
    public static string CompleteAssetDiagnostics
    {
        get
        {
            var files = Strips.Select(s => s.File).Append(Emoji).Append(Props).Distinct().ToArray();
            var problems = files.Where(f => Sheet(f) == null).Select(f => $"{f}: {sheets[f].Error}")
                .Concat(Strips.Where(s => Sheet(s.File) != null && !Fits(s)).Select(s => $"{s.File} row {s.Row} lacks column {s.First + s.Frames - 1}").Distinct());
            return $"{files.Count(f => Sheet(f) != null)}/{files.Length} sheets loaded" + string.Concat(problems.Select(p => "; " + p));
        }
    }

    static IEnumerable<PetAnimation.PoseStrip> Strips => Enum.GetValues<PetPose>().Select(p => PetAnimation.Strip(p)).Append(PetAnimation.Turn);
    static bool Fits(PetPose p) => Fits(PetAnimation.Strip(p));
    static bool Fits(PetAnimation.PoseStrip s) => Sheet(s.File) is { } image && image.PixelWidth >= (s.First + s.Frames) * 64 && image.PixelHeight >= (s.Row + 1) * 64;

    /// <summary>
    /// One cell's pixels as Bgra32, or null when the sheet is missing or too small.
    /// </summary>
    static byte[]? Cell(string file, int column, int row)
    {
        if (Sheet(file) is not { } image || (column + 1) * 64 > image.PixelWidth || (row + 1) * 64 > image.PixelHeight) return null;
        var pixels = new byte[64 * 64 * 4];
        new FormatConvertedBitmap(image, PixelFormats.Bgra32, null, 0).CopyPixels(new Int32Rect(column * 64, row * 64, 64, 64), pixels, 256, 0);
        return pixels;
    }

    static IEnumerable<byte[]?> Cells(PetAnimation.PoseStrip s) => Enumerable.Range(s.First, s.Frames).Select(c => Cell(s.File, c, s.Row));
    static byte[]? RearCell => PetAnimation.Strip(PetPose.HouseRest) is var s ? Cell(s.File, s.First, s.Row) : null;
    static bool Opaque(byte[] b, int x, int y) => b[(y * 64 + x) * 4 + 3] > 8;
    static bool Dark(byte[] b, int x, int y) => Opaque(b, x, y) && Math.Max(b[(y * 64 + x) * 4], Math.Max(b[(y * 64 + x) * 4 + 1], b[(y * 64 + x) * 4 + 2])) < 80;
    static int Widest(byte[]? b) => b == null ? 0 : Enumerable.Range(0, 64).Max(y => Runs(b, y).Sum());

    /// <summary>
    /// Widths of the opaque runs along one row, left to right.
    /// </summary>
    static List<int> Runs(byte[] b, int y)
    {
        var runs = new List<int>();
        for (int x = 0; x < 64; x++)
            if (Opaque(b, x, y)) { if (x == 0 || !Opaque(b, x - 1, y)) runs.Add(0); runs[^1]++; }
        return runs;
    }

    static double Ease(double t) { t = Math.Clamp(t, 0, 1); return t * t * (3 - 2 * t); }
    static Point Lerp(Point a, Point b, double t) => a + (b - a) * t;

    /// <summary>
    /// A handbell in whole pixels: its loop, dome and rim stay above the floor rows, so the lowest
    /// pixels are the two-pixel clapper. It rocks about its loop while it rings.
    /// </summary>
    static void Bell(DrawingContext d, double x, double floor, double time, bool ringing)
    {
        var gold = Art.Brush(Color.FromRgb(244, 187, 71));
        var shade = Art.Brush(Color.FromRgb(196, 128, 40));
        var dark = Art.Brush(Color.FromRgb(92, 58, 30));
        d.PushTransform(new RotateTransform(ringing ? Math.Sin(time * 35) * 10 : 0, x, floor - 20));
        d.DrawRectangle(dark, null, new Rect(x - 2, floor - 21, 4, 2));
        for (int row = 0; row < 12; row++)
        {
            int half = 3 + row / 2;
            d.DrawRectangle(gold, null, new Rect(x - half, floor - 19 + row, half * 2, 1));
            d.DrawRectangle(shade, null, new Rect(x + half - 2, floor - 19 + row, 2, 1));
        }
        d.DrawRectangle(shade, null, new Rect(x - 10, floor - 7, 20, 2));
        d.DrawRectangle(dark, null, new Rect(x - 1, floor - 5, 2, 5));
        d.Pop();
        if (ringing)
        {
            double rise = time * 12 % 10;
            Art.Text(d, "♪", x + 12, floor - 34 - rise, 12, Art.Cyan, bold: false);
            Art.Text(d, "♫", x - 22, floor - 38 - rise, 10, Art.Gold, bold: false);
        }
    }

    /// <summary>
    /// A yellow wet patch; the variant moves its smaller lobe to the other side.
    /// </summary>
    static void Puddle(DrawingContext d, double x, double floor, int variant)
    {
        var wet = Art.Brush(Color.FromRgb(246, 214, 72));
        d.DrawEllipse(wet, null, new Point(x, floor - 5), 22, 5);
        d.DrawEllipse(wet, null, new Point(x + (variant == 1 ? 16 : -16), floor - 3), 10, 3);
        d.DrawEllipse(Art.Brush(Color.FromRgb(255, 243, 170)), null, new Point(x - 9, floor - 7), 4, 1.2);
    }

    /// <summary>
    /// A little glass of cyan water, 16 x 20, filled to the given fraction.
    /// </summary>
    static void Cup(DrawingContext d, double x, double bottom, double fluid)
    {
        d.DrawRectangle(Art.Brush(Color.FromRgb(210, 236, 242), .35), new Pen(Art.Brush(Color.FromRgb(120, 170, 190)), 1), new Rect(x - 8, bottom - 20, 16, 20));
        double level = 18 * Math.Clamp(fluid, 0, 1);
        d.DrawRectangle(Art.Brush(Color.FromRgb(64, 190, 232)), null, new Rect(x - 7, bottom - 1 - level, 14, level));
        d.DrawRectangle(Art.Brush(Colors.White, .6), null, new Rect(x - 6, bottom - 18, 1.5, 14));
    }

    /// <summary>
    /// The empty bowl with the remaining share of its kibble heap, taken from the top down.
    /// </summary>
    static void Bowl(DrawingContext d, PetItem item, double ground, double time, double remaining)
    {
        SpriteAssets.TryDrawItem(d, new PetItem { Kind = ItemKind.FoodBowl, X = item.X, Y = item.Y, Filled = false }, ground, time);
        var pellets = FullBowlKibblePelletsForTest(item.X, item.Floor(ground));
        Color[] shades = [Color.FromRgb(123, 70, 39), Color.FromRgb(160, 96, 52), Color.FromRgb(199, 126, 67)];
        int index = 0;
        foreach (var pellet in pellets.OrderBy(p => p.Top).Skip((int)Math.Round(pellets.Length * (1 - remaining))))
        {
            d.DrawRectangle(Art.Brush(shades[index++ % 3]), null, pellet);
            d.DrawRectangle(Art.Brush(Color.FromRgb(232, 176, 112)), null, new Rect(pellet.X + 1, pellet.Y, 1, 1));
        }
    }

    /// <summary>
    /// The fountain's jet changes height, drops fall back off its crown, and now and then it splashes.
    /// </summary>
    static void Jet(DrawingContext d, double x, double floor, double time)
    {
        var water = Art.Brush(Color.FromRgb(151, 226, 241), .8);
        double nozzle = floor - 33, top = nozzle - FountainJetHeightForTest(time), fall = Math.Abs(time * 2.4) % 1;
        d.DrawRectangle(water, null, new Rect(x - 1, top, 2, nozzle - top));
        d.DrawRectangle(water, null, new Rect(x - 3 - fall * 6, top + fall * fall * 12, 1.5, 1.5));
        d.DrawRectangle(water, null, new Rect(x + 1.5 + fall * 6, top + fall * fall * 12, 1.5, 1.5));
        if (FountainSplashForTest(time)) d.DrawEllipse(null, new Pen(water, 1), new Point(x, nozzle + 2), 7, 1.5);
    }
}
