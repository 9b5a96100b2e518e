/*
 * Simulates a mop hanging from a grip point: a head swings on a fixed-length rod under gravity
 * using Verlet integration, and 13 strands of 4 points each hang from the head. Create builds the
 * body, MoveAnchor drags it, AlignHeadBottom shifts it, and Step runs the physics in substeps
 * before writing the head X and lowest strand Y into the item. Constrain and Collide both edit the
 * shared strands and previous arrays. The first point of each strand is a root pinned to the head.
 * Surface supplies the floor height under any point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace JaldeVik;

public sealed class MopBody {
    public const int StrandCount = 13;
    public const int Segments = 4;
    /// <summary>
    /// Strand s, segment k is stored at index s*Segments+k; the gap between a point and its entry
    /// in previous is its Verlet velocity.
    /// </summary>
    readonly Point[] strands = new Point[StrandCount * Segments];
    readonly Point[] previous = new Point[StrandCount * Segments];
    Point grip, head, previousHead;
    double length;
    public Point Grip => grip;
    public Point Head => head;
    public IReadOnlyList<Point> Strands => strands;
    public double Bottom => strands.Max(p => p.Y);
    /// <summary>
    /// Uses degrees offset by 90, so a head straight below the grip gives atan2(dy, 0) = 90, minus
    /// 90 = 0.
    /// </summary>
    public double Angle => Math.Atan2(head.Y - grip.Y, head.X - grip.X) * 180 / Math.PI - 90;
    public static MopBody Create(Point hand, Point oldHead) {
        var m = new MopBody(); m.grip = hand;
        var d = oldHead - hand; if (d.Length < 1) d = new Vector(0, 82);
        // The rod length is clamped, so a head 120 away from the hand becomes 96 long, and one 50
        // away becomes 72.
        m.length = Math.Clamp(d.Length, 72, 96); d.Normalize(); m.head = m.previousHead = hand + d * m.length;
        var lateral = new Vector(-d.Y, d.X);
        for (int s = 0; s < StrandCount; s++) for (int k = 0; k < Segments; k++) {
            int i = s * Segments + k;
            // Subtracting 6 centres the strands on the middle one, spread from -26.4 to 26.4
            // across the rod, with segments 7.5 apart straight down.
            Point p = m.head + lateral * ((s - 6) * 4.4) + new Vector(0, k * 7.5);
            m.strands[i] = m.previous[i] = p;
        }
        return m;
    }
    public void MoveAnchor(Point hand) {
        Vector delta = hand - grip; grip = hand;
        // The head follows 76% of the hand's motion and the strands 48%, so both lag behind.
        // Shifting previous by the same amount adds no velocity.
        Vector headDelta = delta * 0.76;
        Vector restDelta = delta * 0.48;
        head += headDelta; previousHead += headDelta;
        for (int i = 0; i < strands.Length; i++) { strands[i] += restDelta; previous[i] += restDelta; }
    }
    public void AlignHeadBottom(double x, double bottom) {
        Vector d = new(x - head.X, bottom - Bottom);
        grip += d; head += d; previousHead += d;
        for (int i = 0; i < strands.Length; i++) { strands[i] += d; previous[i] += d; }
    }
    public void Step(double dt, PetItem item, Game g, IReadOnlyList<WindowPlatform> platforms) {
        dt = Math.Clamp(dt, .001, .06);
        // Uses steps of about 0.012 s, at most 6; the maximum dt of 0.06 runs 5 substeps of 0.012.
        int substeps = Math.Clamp((int)Math.Ceiling(dt / .012), 1, 6);
        double h = dt / substeps;
        for (int sub = 0; sub < substeps; sub++) {
        // Apex Verlet inertia: the head lags the moving anchor and swings naturally.
        Point oldHead = head;
        Vector headVelocity = (head - previousHead) * .91;
        previousHead = oldHead;
        head = oldHead + headVelocity + new Vector(0, 310 * h * h);
        Vector toHead = head - grip;
        if (toHead.Length < .001) toHead = new Vector(0, length);
        else toHead *= length / toHead.Length;
        // Rescales the offset so the head stays exactly length away from the grip after gravity
        // moves it.
        head = grip + toHead;
        double floor = Surface(head, item, g, platforms) - 22;
        // The head rests 22 above the surface. Matching previousHead's Y cancels vertical speed,
        // and moving its X 45% toward the head trims horizontal speed.
        if (head.Y > floor) { head.Y = floor; previousHead = new(previousHead.X + (head.X - previousHead.X) * .45, head.Y); }
        // Hanging strands own independent inertia and collide against real window
        // tops.
        for (int i = 0; i < strands.Length; i++) {
            Point p = strands[i], old = previous[i];
            Vector v = (p - old) * .88;
            // Caps each strand point at 17 per substep so a fast drag cannot fling the hairs
            // apart.
            if (v.Length > 17) v *= 17 / v.Length;
            previous[i] = p;
            strands[i] = p + v + new Vector(0, 590 * h * h);
        }
        // Gravity forms a manageable cotton dome/drapes in substeps; shape rails
        // prevent it collapsing and keep strands attached without curling near the
        // grip.
        for (int pass = 0; pass < 9; pass++) {
            Vector axis = head - grip; if (axis.Length < .01) axis = new(0,1); axis.Normalize();
            Vector lateral = new(-axis.Y, axis.X);
            for (int s = 0; s < StrandCount; s++) {
                int tip = s * Segments; Point target = head + lateral * ((s - 6) * 4.4);
                // Resets both positions of each root, so roots carry no Verlet velocity.
                strands[tip] = previous[tip] = target;
                for (int k=1; k<Segments; k++) Constrain(tip + k - 1, tip + k, 7.5);
            }
            // Softly links the bottom points of neighbouring strands so the tips hold a fringe
            // instead of crossing.
            for (int s=0;s<StrandCount-1;s++) Constrain(s*Segments+Segments-1, (s+1)*Segments+Segments-1, 4.4, .12);
            Collide(item, g, platforms);
        }
        }
        // Keep the body column readable and let the pet stand on the lowest hairs.
          item.X = head.X;
          item.Y = Bottom;
      }
    void Constrain(int a, int b, double rest, double stiffness = 1.0) {
        Vector d = strands[b] - strands[a]; double len = d.Length; if (len < .001) return;
        Vector correction = d * ((len - rest) / len) * stiffness;
        // Root points never move here: a root's full correction goes to its partner, and non-root
        // pairs split it evenly.
        bool aRoot = a % Segments == 0, bRoot = b % Segments == 0;
        if (!aRoot && !bRoot) { strands[a] += correction * .5; strands[b] -= correction * .5; }
        else if (aRoot && !bRoot) strands[b] -= correction;
        else if (!aRoot && bRoot) strands[a] += correction;
    }
    void Collide(PetItem item, Game g, IReadOnlyList<WindowPlatform> platforms) {
        for (int i=0;i<strands.Length;i++) {
            if (i%Segments==0) continue;
            Point p=strands[i], old=previous[i];
            double floor=Surface(p,item,g,platforms);
            // On contact the point is clamped to the floor. Its new previous keeps 34% of its
            // horizontal motion and almost none of its vertical motion.
            if (p.Y>floor) { p.Y=floor; previous[i]=new(p.X-(p.X-old.X)*.34,floor+Math.Max(0,p.Y-old.Y)*.02); strands[i]=p; }
        }
    }
    static double Surface(Point p, PetItem item, Game g, IReadOnlyList<WindowPlatform> platforms) {

        double s = g.GroundAt(p);
        // A window top counts if the point lies within 2 of its sides and no more than 28 below
        // its top. The highest qualifying surface wins.
        foreach (var pl in platforms) { var b=pl.Bounds; if (p.X>=b.Left-2&&p.X<=b.Right+2&&p.Y<=b.Top+28) s=Math.Min(s,b.Top); }
        return s;
    }
}
