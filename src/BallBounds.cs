/*
 * Decides whether a ball's square box lies inside the union of allowed screen rectangles, and
 * pulls a ball back into one area when it does not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace JaldeVik;

internal static class BallBounds
{
    internal static double Radius=>20*PixelAssets.UserScale;
    internal static bool Fits(Rect box,IReadOnlyList<Rect> areas)
    {
        if(areas.Any(a=>a.Contains(box)))return true;
        // The cuts are the area edges strictly inside the box plus the box's own top and bottom.
        // Area membership is constant between two cuts, so testing each band's midpoint covers the
        // whole band.
        double[] cuts=areas.SelectMany(a=>new[]{a.Top,a.Bottom}).Where(y=>y>box.Top&&y<box.Bottom).Append(box.Top).Append(box.Bottom).Distinct().OrderBy(v=>v).ToArray();
        for(int i=1;i<cuts.Length;i++)
        {
            double y=(cuts[i-1]+cuts[i])/2;
            double allowed=box.Left;foreach(Rect a in areas.Where(a=>a.Top<=y&&a.Bottom>=y).OrderBy(a=>a.Left))
            {
                // This is a left-to-right sweep with a 0.001 tolerance. For a box at 780–820 with
                // areas [0,800] and [800,1600], reach grows 780→800→1600 and the box passes. With
                // areas [0,790] and [810,…], the second area starts beyond 790.001 and the box
                // fails.
                if(a.Right<allowed)continue;if(a.Left>allowed+.001)break;allowed=Math.Max(allowed,a.Right);if(allowed>=box.Right)break;
            }
            if(allowed<box.Right-.001)return false;
        }
        return true;
    }
    internal static Point Clamp(Game g,Point bottomCenter)
    {
        double r=Radius;
        var areas=g.PetWorkAreas.Count>0?g.PetWorkAreas:g.WorkAreas;
        if(Fits(new Rect(bottomCenter.X-r,bottomCenter.Y-r*2,r*2,r*2),areas))return bottomCenter;
        Rect a=g.PetAreaAt(new Point(bottomCenter.X,bottomCenter.Y-r));
        // The fallback clamps the centre into the single area under the ball's centre, keeping one
        // radius clear of the sides and two radii clear of the top.
        return new Point(Math.Clamp(bottomCenter.X,a.Left+r,a.Right-r),Math.Clamp(bottomCenter.Y,a.Top+r*2,a.Bottom));
    }
}
