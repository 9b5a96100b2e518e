/*
 * PetItem holds one placed item's state: kind, position, and the counters for feeders, regrowth
 * and the auto cleaner. Properties marked JsonIgnore exist only at runtime, so serialization saves
 * the rest. Static helpers sort kinds into groups and give display names. ClothBody simulates a
 * draped cloth as a 17 by 13 grid of Verlet points. Pin, MoveAnchor, Release and Wake change how
 * the cloth is held, and Step integrates, constrains and collides it before writing its centre and
 * lowest point back to the PetItem and deciding when it has come to rest.
 */
using System.Text.Json.Serialization;
using System.Windows;
namespace JaldeVik;

public sealed class PetItem
{
    /// <summary>
    /// System.Text.Json skips these properties, so after loading they keep their initializer values
    /// rather than whatever they held before saving.
    /// </summary>
    [JsonIgnore] public double ToyPhase { get; set; }
    [JsonIgnore] public bool PlayerRequestedCare { get; set; }
    public static bool IsRetired(ItemKind kind) => kind is ItemKind.Bed or ItemKind.Blanket or ItemKind.Cushion or ItemKind.MushroomPerch or ItemKind.PlayTunnel or ItemKind.NightLight;
    /// <summary>
    /// The default is a fresh GUID in "N" format, 32 hex digits with no hyphens; a loaded Id
    /// replaces it through the setter.
    /// </summary>
    public string Id { get; set; } = Guid.NewGuid().ToString("N");
    public bool Worn { get; set; }
    public ItemKind Kind { get; set; }
    public double X { get; set; }
    /// <summary>
    /// A null Y stands for the ground; Floor below substitutes the caller's ground value in that
    /// case.
    /// </summary>
    public double? Y { get; set; }
    public string Label { get; set; }
    public int Variant { get; set; }
    public bool Filled { get; set; } = true;
    public double RegrowIn { get; set; }
    public int Servings { get; set; }
    public int FeederUses { get; set; }
    public double NextDispenseAt { get; set; }
    public double DispenseUntil { get; set; }
    public CleanerMode CleanerMode { get; set; }
    public bool Powered { get; set; }
    public double PatrolDistance { get; set; }
    public double PatrolLapRemaining { get; set; }
    public int PatrolDirection { get; set; } = 1;
    public double DirectionChangeIn { get; set; }
    public double CleanRemaining { get; set; }
    public string DockId { get; set; }
    public string? CleanerTargetId { get; set; }
    public double CleanerRetryAt { get; set; }
    public int CleanerRoamDestination { get; set; } = -1;
    public long CleanerClimbPlatformId { get; set; }
    public int CleanerClimbStage { get; set; }
    public double CleanerClimbX { get; set; }
    public double Floor(double ground) => Y ?? ground;
    [JsonIgnore] public int ToyDirection { get; set; } = 1;
    [JsonIgnore] public double JingleUntil { get; set; }
    [JsonIgnore] public bool Dragging { get; set; }
    [JsonIgnore] public bool Falling { get; set; }
    [JsonIgnore] public double FallVelocity { get; set; }
    [JsonIgnore] public double VelocityX { get; set; }
    [JsonIgnore] public double Rotation { get; set; }
    [JsonIgnore] public bool CleanerMirrored { get; set; }
    [JsonIgnore] public bool InUse { get; set; }
    [JsonIgnore] public double LastBounceAt { get; set; } = -100;
    [JsonIgnore] public double BallImpactAngle { get; set; }
    [JsonIgnore] public double BallDropHeight { get; set; }
    [JsonIgnore] public double BallImpactSpeed { get; set; }
    [JsonIgnore] public double TuckStartedAt { get; set; } = -1;
    [JsonIgnore] public double OpenStartedAt { get; set; }
    [JsonIgnore] public double OpenUntil { get; set; }
    [JsonIgnore] public long SupportId { get; set; }
    [JsonIgnore] public Rect LastSupport { get; set; }
    [JsonIgnore] public bool BeingDraggedByPet { get; set; }
    [JsonIgnore] public double ClothPhase { get; set; }
    [JsonIgnore] public double ClothSettleUntil { get; set; }
    [JsonIgnore] public double ClothImpact { get; set; }
    [JsonIgnore] public double MopPhase { get; set; }
    [JsonIgnore] public double MopMotionX { get; set; }
    [JsonIgnore] public double MopMotionY { get; set; }
    [JsonIgnore] public double MopLastMoveAt { get; set; }
    [JsonIgnore] public double MopWetUntil { get; set; }
    [JsonIgnore] public double MopSettleUntil { get; set; }
    [JsonIgnore] public double MopImpact { get; set; }
    [JsonIgnore] public double MopGrabOffsetY { get; set; }
    [JsonIgnore] public double MopContactX { get; set; }
    [JsonIgnore] public double MopContactY { get; set; }
    [JsonIgnore] public MopBody? MopBody { get; set; }
    [JsonIgnore] public ClothBody? Cloth { get; set; }
    /// <summary>
    /// Poop counts as food here, while IsSolidSnack below is a narrower set that leaves out Snack
    /// and Poop.
    /// </summary>
    public static bool IsFood(ItemKind kind) => kind is ItemKind.Snack or ItemKind.Plant or ItemKind.Strawberry or ItemKind.Apple or ItemKind.FoodBowl or ItemKind.AutoFeeder or ItemKind.Poop;
    public static bool IsDrink(ItemKind kind) => kind == ItemKind.Water || kind == ItemKind.Coffee || kind == ItemKind.Fountain;
    public static bool IsSolidSnack(ItemKind kind) => kind is ItemKind.Plant or ItemKind.Strawberry or ItemKind.Apple or ItemKind.FoodBowl or ItemKind.AutoFeeder;
    /// <summary>
    /// Any kind not listed, as well as the Plant kind, falls through to "Little fern".
    /// </summary>
    public static string Name(ItemKind kind) => kind switch
    {
        ItemKind.Bed => "Cozy bed",
        ItemKind.Snack => "Kibble scoop",
        ItemKind.FoodBowl => "Food bowl",
        ItemKind.Strawberry => "Strawberry",
        ItemKind.Apple => "Apple slice",
        ItemKind.Water => "Water glass",
        ItemKind.Coffee => "Tiny coffee",
        ItemKind.AutoFeeder => "Timed kibble feeder",
        ItemKind.Fountain => "Pet water fountain",
        ItemKind.Ball => "Play ball",
        ItemKind.Jingle => "Jingly toy",
        ItemKind.TrashBin => "Tiny trash bin",
        ItemKind.TrashLid => "Trash bin lid",
        ItemKind.Poop => "Little solid mess",
        ItemKind.Keepsake => "Tiny keepsake",
        ItemKind.Mop => "Cleaning sponge",
        ItemKind.Puddle => "Little wet mess",
        ItemKind.Blanket => "Cozy blanket",
        ItemKind.House => "Clover's little house",
        ItemKind.Cushion => "Tufted floor cushion",
        ItemKind.Plush => "Floppy plush friend",
        ItemKind.Roomba => "Tiny auto cleaner",
        ItemKind.RoombaDock => "Auto-cleaner dock",
        ItemKind.PrincessDress => "Princess dress",
        ItemKind.PrincessCrown => "Princess crown",
        ItemKind.WalkingPad => "Little walking pad",
        ItemKind.HideLog => "Hollow hideaway log",
        ItemKind.MushroomPerch => "Mushroom perch",
        ItemKind.LeafPile => "Crunchy leaf pile",
        ItemKind.PlayTunnel => "Play tunnel",
        ItemKind.NightLight => "Firefly night-light",
        _ => "Little fern"
    };
}
public sealed class ClothBody
{
    /// <summary>
    /// 17 by 13 gives 221 points; at the rest spacings this is 16 × 6 = 96 wide and 12 × 4.5 = 54
    /// tall.
    /// </summary>
    public const int Columns = 17;
    public const int Rows = 13;
    private const double Horizontal = 6.0;
    private const double Vertical = 4.5;
    /// <summary>
    /// Diagonal is exactly the shear length of one cell: sqrt(6² + 4.5²) = 7.5.
    /// </summary>
    private const double Diagonal = 7.5;
    /// <summary>
    /// Points are stored row-major, so index = r * Columns + c. The implicit velocity of each point
    /// is points minus previous, as in Verlet integration.
    /// </summary>
    private readonly Point[] points = new Point[Columns * Rows];
    private readonly Point[] previous = new Point[Columns * Rows];
    /// <summary>
    /// -1 means no point is held.
    /// </summary>
    private int pinned = -1;
    /// <summary>
    /// Counts consecutive Steps that met the rest test; it is reset whenever the cloth is touched.
    /// </summary>
    private int quietFrames;
    private Point anchor;
    /// <summary>
    /// Smoothed recent anchor displacement; Step turns it into sideways drag and lift on the free
    /// points.
    /// </summary>
    private Vector anchorMotion;
    public bool Settled { get; private set; }
    public IReadOnlyList<Point> Points => points;
    public int PinnedPoint => pinned;
    public Point Anchor => anchor;
    /// <summary>
    /// The grid runs from centerX - 48 to centerX + 48 and from bottom - 54 down to bottom, so the
    /// last row lies on bottom. Because previous equals points, every point starts with zero
    /// velocity.
    /// </summary>
    public static ClothBody Create(double centerX, double bottom)
    {
        var body = new ClothBody();
        for (var r = 0; r < Rows; r++)
        for (var c = 0; c < Columns; c++)
        {
            var i = r * Columns + c;
            body.points[i] = body.previous[i] = new Point(centerX - 48 + c * Horizontal, bottom - 54 + r * Vertical);
        }
        return body;
    }
    /// <summary>
    /// This is a linear scan by squared distance; on a tie the lower index wins.
    /// </summary>
    public int Closest(Point p)
    {
        var best = 0; var distance = double.MaxValue;
        for (var i = 0; i < points.Length; i++)
        {
            var d = (points[i] - p).LengthSquared;
            if (d < distance) { distance = d; best = i; }
        }
        return best;
    }
    public int ClosestCorner(Point p)
    {
        // For 17 × 13 the corners are indices 0, 16, 204 and 220.
        var corners = new[] { 0, Columns - 1, Columns * (Rows - 1), Columns * Rows - 1 };
        var best = corners[0]; var distance = double.MaxValue;
        foreach (var index in corners)
        {
            var d = (points[index] - p).LengthSquared;
            if (d < distance) { distance = d; best = index; }
        }
        return best;
    }
    public void Pin(int index, Point target)
    {
        // An out-of-range index is clamped to the nearest valid point instead of being rejected.
        pinned = Math.Clamp(index, 0, points.Length - 1);
        anchor = target;
        anchorMotion = new Vector();
        Settled = false;
        quietFrames = 0;
    }
    public void MoveAnchor(Point target)
    {
        // Jumps are capped at 90 px and then blended, 38% old and 62% new. For example, a 200 px
        // jump from rest becomes 90 px, giving an anchorMotion of 55.8.
        var requested = target - anchor;
        if (requested.Length > 90) requested *= 90 / requested.Length;
        anchorMotion = anchorMotion * 0.38 + requested * 0.62;
        anchor = target;
        Settled = false;
        quietFrames = 0;
    }
    public void Release(Vector velocity)
    {
        // Each axis is clamped to ±650. Setting previous to points − v × 0.018 makes the next
        // slice move each point by v × 0.018 before damping: 650 gives 11.7 px, which damping cuts
        // to about 11.2 px.
        var v = new Vector(Math.Clamp(velocity.X, -650, 650), Math.Clamp(velocity.Y, -650, 650));
        for (var i = 0; i < points.Length; i++) previous[i] = points[i] - v * 0.018;
        pinned = -1;
        Settled = false;
        quietFrames = 0;
    }
    /// <summary>
    /// Wake drops any hold and clears rest, so the next Step simulates again.
    /// </summary>
    public void Wake()
    {
        Settled = false;
        quietFrames = 0;
        pinned = -1;
    }
    public void Step(double dt, PetItem item, Game g, IReadOnlyList<WindowPlatform> platforms)
    {
        // A settled cloth that is not held costs nothing per frame until Pin, Release or Wake
        // clears Settled.
        if (Settled && pinned < 0) return;
        dt = Math.Clamp(dt, 0.001, 0.06);
        // Long frames are integrated in small slices; verlet loses stability otherwise.
        var segments = Math.Clamp((int)Math.Ceiling(dt / 0.012), 1, 6);
        // For example, dt 0.05 splits into ceil(4.17) = 5 slices of 0.01 s.
        var localDt = dt / segments;
        // This runs once per Step, not once per slice. Points move 28% of the gap to the anchor
        // and previous moves 16%, so 12% is added as velocity: a 50 px gap moves points 14 px and
        // gives 6 px of velocity.
        if (pinned >= 0)
        {
            var drag = anchor - points[pinned];
            if (drag.Length > 1)
                for (var i = 0; i < points.Length; i++)
                    if (i != pinned)
                    {
                        points[i] += drag * 0.28;
                        previous[i] += drag * 0.16;
                    }
        }
        for (var segment = 0; segment < segments; segment++)
        {
        for (var i = 0; i < points.Length; i++)
        {
            // The held point sits exactly on the anchor with zero velocity.
            if (i == pinned) { points[i] = previous[i] = anchor; continue; }
            var current = points[i]; var old = previous[i];
            // Velocity is damped by 4.5% per slice and capped at 20 px per slice.
            var velocity = (current - old) * 0.955;
            if (velocity.Length > 20) velocity *= 20 / velocity.Length;
            previous[i] = current;
            var r = i / Columns; var c = i % Columns;
            // The attached top edge remains calm; wind and drag move the lower rows more.
            var freedom = .3 + .7 * r / (Rows - 1);
            // Gusts reach 34 while the cloth is held or falling and 5 otherwise; the phase varies
            // by row and column, so the cloth ripples rather than swaying as one piece.
            var wind = Math.Sin(g.Time * 8.2 + r * .74 + c * 1.11) * ((pinned >= 0 || item.Falling) ? 34 : 5);
            // The drag opposes the anchor's horizontal motion. freedom runs from 0.3 on row 0 to
            // 1.0 on the bottom row.
            var dragForce = -anchorMotion.X * 62 * freedom + wind;
            var lift = pinned >= 0 ? -Math.Abs(anchorMotion.X) * 16 * freedom : 0;
            // Y grows downward, so 560 acts as gravity; Verlet adds acceleration × dt² to the
            // position.
            points[i] = current + velocity + new Vector(dragForce * localDt * localDt, (560 + lift) * localDt * localDt);
        }
        if (pinned >= 0) points[pinned] = anchor;
        // Each slice makes 32 relaxation passes over structural and shear links. The first five
        // passes also soften bends through links that skip one point, at low stiffness.
        for (var pass = 0; pass < 32; pass++)
        {
            // Keep intrinsic rigidity.
            for (var r = 0; r < Rows; r++) for (var c = 0; c + 1 < Columns; c++) Constrain(r * Columns + c, r * Columns + c + 1, Horizontal);
            for (var r = 0; r + 1 < Rows; r++) for (var c = 0; c < Columns; c++) Constrain(r * Columns + c, (r + 1) * Columns + c, Vertical);
            for (var r = 0; r + 1 < Rows; r++) for (var c = 0; c + 1 < Columns; c++)
                {
                    Constrain(r * Columns + c, (r + 1) * Columns + c + 1, Diagonal);
                    Constrain(r * Columns + c + 1, (r + 1) * Columns + c, Diagonal);
                }
            if (pass < 5)
            {
                for (var r = 0; r < Rows; r++) for (var c = 0; c + 2 < Columns; c++) Constrain(r * Columns + c, r * Columns + c + 2, Horizontal * 2, .18);
                for (var r = 0; r + 2 < Rows; r++) for (var c = 0; c < Columns; c++) Constrain(r * Columns + c, (r + 2) * Columns + c, Vertical * 2, .14);
            }
            // The held point is reset both before and after Collide so that neither constraints
            // nor collision can pull it off the anchor.
            if (pinned >= 0) points[pinned] = anchor;
            Collide(item, g, platforms);
            if (pinned >= 0) points[pinned] = anchor;
        }
        }
        // item.Y takes the largest Y, which is the lowest point on screen.
        var left = points.Min(p => p.X); var right = points.Max(p => p.X); var maxY = points.Max(p => p.Y);
        item.X = (left + right) / 2; item.Y = maxY;
        // The decay is 0.76 per sixtieth of a second whatever the frame length; at dt = 1/30 the
        // factor is 0.5776.
        anchorMotion *= Math.Pow(.76, dt * 60);
        // A held cloth never counts as resting or falling.
        if (pinned >= 0) { item.Falling = false; return; }
        var speed = 0.0; var resting = 0;
        for (var i = 0; i < points.Length; i++)
        {
            // Speed is the largest per-slice displacement divided by the slice length.
            speed = Math.Max(speed, (points[i] - previous[i]).Length / Math.Max(localDt, .001));
            if (Math.Abs(points[i].Y - SurfaceBelow(points[i], previous[i], item, g, platforms)) < 1.2) resting++;
        }
        // Rest needs enough points lying on a surface, not only a low velocity.
        quietFrames = resting >= Columns && speed < 28 ? quietFrames + 1 : 0;
        // Rest needs at least 17 points on a surface and speed under 28 for 11 Steps in a row.
        Settled = quietFrames > 10;
        item.Falling = !Settled;
        if (Settled)
        {
            // If the body lies almost flat, reshape it into a broad drape.
            if (points.Max(p => p.Y) - points.Min(p => p.Y) < 26)
            {
                ShapeRestingFold(item, g, platforms);
                maxY = points.Max(p => p.Y);
            }
            var support = platforms.Where(p => item.X >= p.Bounds.Left && item.X <= p.Bounds.Right && Math.Abs(maxY - p.Bounds.Top) < 3).OrderBy(p => p.Bounds.Top).FirstOrDefault();
            item.SupportId = support.Id; item.LastSupport = support.Bounds;
            item.VelocityX = item.FallVelocity = 0;
            // The impact strength is speed / 180 clamped to 0.18 through 1; a speed of 90 gives
            // 0.5. The settle window lasts 1.15 s.
            item.ClothImpact = Math.Clamp(speed / 180, .18, 1); item.ClothSettleUntil = g.Time + 1.15;
        }
    }
    /// <summary>
    /// The excess length is shared equally between two free points; when one end is held, the other
    /// end takes all of it. For example, rest 6 and d 8 with stiffness 1 moves each point 1 px
    /// toward the other.
    /// </summary>
    private void Constrain(int a, int b, double rest, double stiffness = 1)
    {
        var delta = points[b] - points[a]; var d = delta.Length;
        if (d < .0001) return;
        // Links only pull stretched points together; slack links are left alone.
        if (d <= rest)
        {
            // While the cloth is held, strongly compressed links are gently pushed apart.
            if (pinned < 0 || d >= rest * 0.68) return;
            // For example, with rest 6 and d 3, the stretch of −3 shrinks to −0.48, and each end
            // moves 0.24 px apart.
            stiffness *= .16;
        }
        var stretch = delta * ((d - rest) / d) * stiffness;
        var aPinned = a == pinned; var bPinned = b == pinned;
        if (!aPinned && !bPinned) { points[a] += stretch * .5; points[b] -= stretch * .5; }
        else if (aPinned && !bPinned) points[b] -= stretch;
        else if (!aPinned && bPinned) points[a] += stretch;
    }
    /// <summary>
    /// Collide keeps points inside the work area with a 2 px margin. Points below their surface are
    /// lifted onto it, keeping 58% of their sideways speed and getting a small upward kick of 3.5%
    /// of their fall. Points inside a platform's height that crossed its side since the last slice
    /// are pushed 1 px outside, and their sideways motion is reversed at 18%.
    /// </summary>
    private void Collide(PetItem item, Game g, IReadOnlyList<WindowPlatform> platforms)
    {
        for (var i = 0; i < points.Length; i++)
        {
            if (i == pinned) continue;
            var p = points[i]; var old = previous[i];
            var area = g.WorkAreaAt(p);
            var x = Math.Clamp(p.X, area.Left + 2, area.Right - 2);
            var floor = SurfaceBelow(new Point(x, p.Y), old, item, g, platforms);
            if (p.Y > floor)
            {
                var impact = p.Y - old.Y;
                p = new Point(x, floor); previous[i] = new Point(p.X - (p.X - old.X) * .58, floor + Math.Max(0, impact) * .035);
            }
            else p.X = x;
            foreach (var support in platforms)
            {
                var b = support.Bounds;
                if (p.Y <= b.Top + 1 || p.Y >= b.Bottom) continue;
                if (old.X <= b.Left && p.X > b.Left) { p.X = b.Left - 1; previous[i] = new Point(p.X + (p.X - old.X) * .18, previous[i].Y); }
                else if (old.X >= b.Right && p.X < b.Right) { p.X = b.Right + 1; previous[i] = new Point(p.X + (p.X - old.X) * .18, previous[i].Y); }
            }
            points[i] = p;
        }
    }
    /// <summary>
    /// The resting span is clamped to 78–100 px, and the points are spread evenly across it.
    /// </summary>
    private void ShapeRestingFold(PetItem item, Game g, IReadOnlyList<WindowPlatform> platforms)
    {
        var centre = points.Average(p => p.X);
        var span = Math.Clamp(points.Max(p => p.X) - points.Min(p => p.X), 78, 100);
        var left = centre - span / 2;
        for (var r = 0; r < Rows; r++)
            for (var c = 0; c < Columns; c++)
            {
                var i = r * Columns + c;
                var u = c / (double)(Columns - 1);
                var ratio = r / (double)(Rows - 1);
                var x = left + u * span;
                var floor = SurfaceBelow(new Point(x, points[i].Y), points[i], item, g, platforms);
                // Raise the upper rows into a hang that is highest in the middle,
                // with small pleats in the rows below.
                var edge = Math.Sin(u * Math.PI);
                // The bottom row (ratio 1) gets no hang or pleat and lies 1.5 px above its
                // surface. In the top-row middle (u 0.5), the hang is 5 + 29 − 3 = 31 px.
                var hang = (1 - ratio) * (5 + edge * (29 + 3 * Math.Sin(u * Math.PI * 3)));
                var pleat = ratio * (1 - ratio) * (4 + 2 * Math.Sin(u * Math.PI * 4 + r * .7));
                x += (.5 - ratio) * Math.Sin(u * Math.PI * 3) * 5;
                var p = new Point(x, floor - 1.5 - hang - pleat);
                // Setting previous equal to the new point leaves the reshaped cloth with no
                // velocity.
                points[i] = previous[i] = p;
            }
        // The centre is the mean X from before reshaping, not the new bounding-box middle.
        item.X = centre; item.Y = points.Max(p => p.Y);
    }
    /// <summary>
    /// SurfaceBelow starts from the ground and takes the highest platform top within 2 px
    /// horizontally that the point has not come up through from below. The platform the item
    /// already rests on gets a looser 5 px tolerance, so resting cloth does not sink through it.
    /// </summary>
    private static double SurfaceBelow(Point p, Point old, PetItem item, Game g, IReadOnlyList<WindowPlatform> platforms)
    {
        var floor = g.GroundAt(p);
        foreach (var support in platforms)
        {
            var b = support.Bounds;
            if (p.X < b.Left - 2 || p.X > b.Right + 2) continue;
            if (support.Id == item.SupportId && old.Y <= b.Top + 5) floor = Math.Min(floor, b.Top);
            else if (old.Y <= b.Top + 2 && p.Y >= b.Top - 2) floor = Math.Min(floor, b.Top);
        }
        return floor;
    }
}
