namespace JaldeVik;

/// <summary>
/// One moment of the climb out of a burrow: Rise eases her from 0 (deep) to full size at 1, Brace is
/// the wiggle of her bracing paws, Pull the extra heave upward in sheet pixels, and Pitch her nose-up
/// tilt in degrees.
/// </summary>
internal readonly record struct EmergingPose(double Rise, double Brace, double Pull, double Pitch);

/// <summary>
/// Hazel's animated drawing path, which CompanionArt forwards the hedgehog to. The pivot is her
/// ground point. Poses come from the Hazel-B sheets through PixelAssets; if a sheet cannot load,
/// the illustrated sprites draw the pose instead.
/// </summary>
internal static class HedgehogArt
{
    public static void DrawAnimated(DrawingContext d, Point p, double scale, PetPose pose, PetPose previousPose, double transitionProgress, double time, double poseTime, bool right,
        double steps = 0, PetEmote emote = PetEmote.None, double actionProgress = -1, bool running = false, ItemKind? interactionItem = null)
    {
        if (running && pose is PetPose.Walk or PetPose.Follow) pose = PetPose.Run;
        double blend = Math.Clamp(transitionProgress, 0, 1);
        if (blend < 1 && PetAnimation.TransitionDuration(previousPose, pose) > 0)
        {
            // Turning between a side and a front pose walks the paper turn, backwards when she
            // turns away.
            bool toFront = PetAnimation.FrontFacing(pose);
            if (!PixelAssets.DrawFrame(d, p, scale, PetAnimation.Turn, PetAnimation.TurnFrame(blend, toFront), right))
                SpriteAssets.TryDrawTurnToType(d, Body(p, scale), scale, toFront ? blend : 1 - blend, right);
            return;
        }
        // Pixel frames do not cross-fade: the old pose holds to the middle of the blend, so one
        // solid Hazel shows throughout. It shows where it ended, on the game clock.
        if (blend < .5 && previousPose != pose) { pose = previousPose; poseTime = time; }
        if (!PixelAssets.DrawHazel(d, p, scale, pose, time, poseTime, right, actionProgress, steps, interactionItem))
            Illustrated(d, Body(p, scale), scale, pose, time, poseTime, right, steps, emote, actionProgress);
    }

    /// <summary>
    /// The older study-sheet form: y lifts her by sheet pixels. Tilt, tail and tipOffset steered the
    /// retired vector rig and have no counterpart on the pixel sheets.
    /// </summary>
    public static void DrawAnimated(DrawingContext d, Point p, double scale, PetPose pose, PetPose previousPose, double transitionProgress, double y, double tilt, bool tail, double tipOffset)
        => DrawAnimated(d, new Point(p.X, p.Y - y * scale / GameView.HazelRenderScale), scale, pose, previousPose, transitionProgress, 0, 0, true);

    /// <summary>
    /// A settled pose with no blend. Without a walked distance the gait follows the clock at
    /// Hazel's walking pace.
    /// </summary>
    public static void Draw(DrawingContext d, Point p, double scale, PetPose pose, double time, double poseTime, bool right = true, double? steps = null,
        PetEmote emote = PetEmote.None, double actionProgress = -1, bool running = false, ItemKind? interactionItem = null)
        => DrawAnimated(d, p, scale, pose, pose, 1, time, poseTime, right, steps ?? time * PetAnimation.Pace, emote, actionProgress, running, interactionItem);

    /// <summary>
    /// A dry dirt hole, fully open, fading out over the last three units of its life.
    /// </summary>
    public static void Hole(DrawingContext d, Point p, double life)
    {
        d.PushOpacity(Math.Clamp(life / 3, 0, 1));
        PixelAssets.DrawHole(d, p, 1, true);
        d.Pop();
    }

    /// <summary>
    /// The emote bubble bobs above her head, kept inside the canvas, and shows the emote's cell of
    /// the Hazel-B emoji sheet.
    /// </summary>
    public static void DrawEmote(DrawingContext d, Point pet, PetEmote emote, double time, Size canvas)
    {
        if (emote == PetEmote.None) return;
        var c = new Point(Math.Clamp(pet.X, 26, Math.Max(26, canvas.Width - 26)), Math.Clamp(pet.Y - 62 + Math.Sin(time * 3) * 2, 26, Math.Max(26, canvas.Height - 26)));
        Art.Box(d, new Rect(c.X - 22, c.Y - 20, 44, 40), Art.Paper, .96, 12, Color.FromRgb(58, 76, 78), 1.5);
        d.DrawGeometry(Art.Brush(Art.Paper, .96), null, RoomArt.Polygon(new(c.X - 5, c.Y + 19), new(c.X + 5, c.Y + 19), new(c.X, c.Y + 27)));
        if (PixelAssets.DrawCell(d, PixelAssets.Emoji, (int)emote, 0, new Rect(c.X - 16, c.Y - 16, 32, 32))) return;
        d.PushTransform(new TranslateTransform(c.X, c.Y + 4));
        d.PushTransform(new ScaleTransform(.42, .42));
        SpriteAssets.TryDrawHazelFace(d, emote, PetPose.Emote);
        d.Pop(); d.Pop();
    }

    /// <summary>
    /// Progress 0 is deep in the hole and 1 standing level; the wiggle and heave peak mid-climb and
    /// the nose-up pitch eases from 22 degrees to none. The dig entry plays it backwards.
    /// </summary>
    public static EmergingPose EmergingMotion(double progress)
    {
        double t = Math.Clamp(progress, 0, 1), rise = t * t * (3 - 2 * t);
        return new(rise, Math.Sin(t * Math.PI), Math.Sin(t * Math.PI) * 3, -22 * (1 - rise));
    }

    /// <summary>
    /// The illustrated sprites hang from a body point 34 units above the feet.
    /// </summary>
    static Point Body(Point p, double scale) => new(p.X, p.Y - 34 * scale);

    static void Illustrated(DrawingContext d, Point q, double scale, PetPose pose, double time, double poseTime, bool right, double steps, PetEmote emote, double actionProgress)
    {
        _ = pose switch
        {
            PetPose.Walk or PetPose.Follow or PetPose.BlanketDrag or PetPose.Swim => SpriteAssets.TryDrawWalk(d, q, scale, steps, right),
            PetPose.Run or PetPose.RunLeft or PetPose.RunRight or PetPose.RunFast or PetPose.Sprint or PetPose.Hunt => SpriteAssets.TryDrawRun(d, q, scale, steps, right),
            PetPose.Type => SpriteAssets.TryDrawTyping(d, q, scale, time, right),
            PetPose.Dig => SpriteAssets.TryDrawDig(d, q, scale, Math.Max(0, actionProgress), right),
            PetPose.Cuddle => SpriteAssets.TryDrawCuddle(d, q, scale, poseTime, right),
            PetPose.PlushCarry => SpriteAssets.TryDrawPlushCarry(d, q, scale, poseTime, steps, right),
            PetPose.Emote or PetPose.Drink or PetPose.Coffee => SpriteAssets.TryDrawFrontAction(d, q, scale, pose, emote, time),
            _ => SpriteAssets.TryDrawModernAction(d, q, scale, pose, time, poseTime, right) || SpriteAssets.TryDrawModernFallback(d, q, scale, pose, time, right)
        };
    }
}
