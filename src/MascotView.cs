/*
 * A WPF element that paints a rounded card with a dotted grid, a ring, and the companion's
 * picture. The shared portrait is used when Kind is 0; otherwise CompanionArt draws the Sniff
 * pose. It adds a heading and a "NAME · FEELING" caption derived from the text MoodProvider
 * returns. MoodExpression separately maps mood text to a PetEmote using ordered substring tests.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace JaldeVik;

/// <summary>Settings-owned, read-only Your Desktop Friend drawing for any companion.</summary>
public sealed class MascotView : FrameworkElement
{
    public int Skin = 0;
    /// <summary>Companion to draw; 0 keeps the shared portrait.</summary>
    public CompanionKind Kind = 0;
    public Func<string>? MoodProvider;
    public Func<PetEmote>? EmoteProvider;

    /// <summary>
    /// The first matching test wins, so "sleepy but hungry" yields Sleepy. Null becomes empty text
    /// and falls through to Curious.
    /// </summary>
    internal static PetEmote MoodExpression(string mood)
    {
        mood=(mood??"").ToLowerInvariant();
        if(mood.Contains("sleep")||mood.Contains("tired")||mood.Contains("quiet"))return PetEmote.Sleepy;
        if(mood.Contains("hungry"))return PetEmote.Snack;
        if(mood.Contains("lonely")||mood.Contains("adored")||mood.Contains("cudd"))return PetEmote.Heart;
        if(mood.Contains("proud")||mood.Contains("discovery"))return PetEmote.Proud;
        if(mood.Contains("play"))return PetEmote.Play;
        if(mood.Contains("happy"))return PetEmote.Happy;
        return PetEmote.Curious;
    }

    protected override void OnRender(DrawingContext dc)
    {
        // The picture centre is capped at 66 and the caption kept at or below 109. For example, at
        // height 132 they land at 66 and 109.
        double cy=Math.Min(66,ActualHeight/2),nameY=Math.Max(109,ActualHeight-23);
        // A missing provider, or one returning null, falls back to "content and curious", which
        // the caption chain turns into CURIOUS.
        string mood=MoodProvider?.Invoke()??"content and curious";
        Art.Box(dc,new Rect(0,0,ActualWidth,ActualHeight),Color.FromRgb(22,33,38),1,10);
        // Dots 2 px wide repeat every 24 px from an offset of 15, at 11% opacity.
        for(int x=15;x<ActualWidth;x+=24)for(int y=15;y<ActualHeight;y+=24)Art.Box(dc,new Rect(x,y,2,2),Art.Lime,.11,0);
        // The clip is inset 1 px with the same 10 px corner radius as the card. Math.Max stops the
        // width and height going negative, which Rect does not accept. The clip is removed by the
        // Pop at the end.
        dc.PushClip(new RectangleGeometry(new Rect(1,1,Math.Max(0,ActualWidth-2),Math.Max(0,ActualHeight-2)),10,10));
        dc.DrawEllipse(null,new Pen(Art.Brush(Art.Lime,.12),1),new Point(ActualWidth/2,cy),48,48);
        if(Kind==0)PixelAssets.DrawPortrait(dc,new Point(ActualWidth/2,cy),.92);
        else CompanionArt.Draw(dc,Kind,new Point(ActualWidth/2,cy+5),.94,PetPose.Sniff,0,0,true);
        Art.Text(dc,"YOUR DESKTOP FRIEND",14,12,9,Art.Muted,false,true,2000);
        // The tests ignore case and are checked in order. "thirst" is recognised only here and not
        // in MoodExpression, and "quiet" shows as COZY.
        var p=Companions.Get(Kind);string lower=mood,feeling=lower.Contains("sleep",StringComparison.OrdinalIgnoreCase)?"SLEEPY":lower.Contains("hungry",StringComparison.OrdinalIgnoreCase)?"HUNGRY":
            lower.Contains("thirst",StringComparison.OrdinalIgnoreCase)?"THIRSTY":lower.Contains("lonely",StringComparison.OrdinalIgnoreCase)?"NEEDS COMPANY":
            lower.Contains("adored",StringComparison.OrdinalIgnoreCase)?"ADORED":lower.Contains("happy",StringComparison.OrdinalIgnoreCase)?"HAPPY":
            lower.Contains("proud",StringComparison.OrdinalIgnoreCase)?"PROUD":lower.Contains("quiet",StringComparison.OrdinalIgnoreCase)?"COZY":"CURIOUS";
        Art.Center(dc,p.Name.ToUpperInvariant()+" · "+feeling,ActualWidth/2,nameY,10,Art.Lime,bold:true);
        dc.Pop();
    }
}
