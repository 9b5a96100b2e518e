/*
 * After Start, each Move counts horizontal direction reversals; a third reversal with no pause
 * over 1.2 seconds returns true, at most once per 1.2 seconds.
 */
using System;

namespace JaldeVik;

internal sealed class ShakeGesture
{
    private double lastX;
    private double lastTurn;
    private double lastJingle = -100;
    private int direction, reversals;

    internal void Start(double x, double time) { lastX = x; lastTurn = time; direction = reversals = 0; }

    internal bool Move(double x, double time)
    {
        var dx = x - lastX;
        // Smaller steps leave lastX unchanged, so slow drift adds up until it reaches 10.
        if (Math.Abs(dx) < 10) return false;
        if (time - lastTurn > 1.2) { direction = 0; reversals = 0; lastTurn = time; }
        var next = Math.Sign(dx);
        if (direction != 0 && next != direction) { reversals++; lastTurn = time; }
        direction = next;
        lastX = x;
        if (reversals < 3 || time - lastJingle < 1.2) return false;
        reversals = 0;
        lastJingle = time;
        return true;
    }
}
