/*
 * Draws two fixed contact sheets of the hedgehog art inside OnRender. Each sheet paints a dark
 * background and a heading, then a grid of rounded cards, each with one pose or emotion and a
 * label. The pose, label and factor arrays are matched by index, so adding a card means extending
 * every parallel array together. All drawing goes through the Art and HedgehogArt helpers, and no
 * state is kept between renders.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace JaldeVik;

/// <summary>Introduction sheet showing Hazel in her main poses.</summary>
sealed class HedgehogSheet : FrameworkElement
{
    protected override void OnRender(DrawingContext d)
    {
        Art.Box(d, new Rect(0, 0, 1100, 610), Color.FromRgb(22, 31, 35));
        Art.Text(d, "MEET YOUR DESK BUDDY", 36, 24, 12, Art.Cyan, true, true);
        Art.Text(d, "Hazel the hedgehog", 36, 48, 35, Art.Paper, true);
        Art.Text(d, "Small paws. Big encouragement. A very important nap schedule.", 36, 97, 15, Art.Muted);
        var poses = new[] { PetPose.Walk, PetPose.Type, PetPose.Dig, PetPose.Curl, PetPose.Sleep, PetPose.Climb };
        var labels = new[] { "A POLITE LITTLE FOLLOWER", "YOUR TINY TYPIST", "A HOLE FOR BIG PLANS", "CURLING UP", "DREAMING OF SNACKS", "WINDOW EXPLORER" };
        for (int i = 0; i < poses.Length; i++)
        {
            // Cards fill three columns and then wrap to a second row; for i = 4 this gives x = 36
            // + 1 × 348 = 384 and y = 143 + 1 × 220 = 363.
            double x = 36 + i % 3 * 348, y = 143 + i / 3 * 220;
            Art.Box(d, new Rect(x, y, 328, 204), Color.FromRgb(31, 44, 47), 1, 12);
            // The hole is drawn before the hedgehog, so the digging pose paints on top of it.
            if (poses[i] == PetPose.Dig) HedgehogArt.Hole(d, new Point(x + 192, y + 137), 10);
            // The climbing backdrop panel follows the same order: it goes first, with the hedgehog
            // drawn over it.
            if (poses[i] == PetPose.Climb) Art.Box(d, new Rect(x + 184, y + 30, 80, 120), Color.FromRgb(43, 64, 67), 1, 5, Art.Muted);
            HedgehogArt.Draw(d, new Point(x + 154, y + 92), 1.7, poses[i], 2.2, 0.8);
            Art.Center(d, labels[i], x + 164, y + 174, 11, Art.Cyan, true);
        }
    }
}

/// <summary>Contact sheet of the idle animations and held emotions.</summary>
sealed class IdleAnimationSheet : FrameworkElement
{
    protected override void OnRender(DrawingContext d)
    {
        // This background follows the element's rendered size, while the cards below still use
        // fixed coordinates.
        Art.Box(d, new Rect(0, 0, ActualWidth, ActualHeight), Color.FromRgb(24, 33, 37));
        Art.Text(d, "HAZEL · IDLE ANIMATION STUDY", 30, 20, 13, Art.Cyan, true);
        Art.Text(d, "Rounded illustrated body · layered quills · tiny paws · readable held emotions", 30, 48, 25, Art.Paper, true);
        var poses = new[] { PetPose.Sniff, PetPose.Stretch, PetPose.Groom, PetPose.Yawn };
        var names = new[] { "SNIFF & BLINK · 24", "FULL-BODY STRETCH · 16", "FACE WASH · 20", "SLEEPY YAWN · 16" };
        // Each factor goes twice into HedgehogArt.Draw for the pose at the same index.
        var wideFactors = new[] { 0.90, 1.35, 1.10, 1.35 };
        for (int i = 0; i < 4; i++)
        {
            double x = 28 + i * 266;
            Art.Box(d, new Rect(x, 104, 246, 195), Color.FromRgb(34, 47, 51), 1, 10);
            HedgehogArt.Draw(d, new Point(x + 108, 225), 1.55, poses[i], wideFactors[i], wideFactors[i]);
            d.DrawLine(new Pen(Art.Brush(Art.Muted, 0.35), 1), new Point(x + 24, 267), new Point(x + 220, 267));
            Art.Center(d, names[i], x + 123, 316, 11, Art.Cyan, true);
        }

        var emotes = new[] { PetEmote.Heart, PetEmote.Sparkles, PetEmote.Happy, PetEmote.Sleepy, PetEmote.Snack, PetEmote.Play };
        var emoteNames = new[] { "LOVED", "PROUD", "HAPPY", "SLEEPY", "SNACK", "PLAYFUL" };
        for (int i = 0; i < emotes.Length; i++)
        {
            double x = 24 + i * 178;
            Art.Box(d, new Rect(x, 356, 164, 240), Color.FromRgb(34, 47, 51), 1, 10, null);
            // The fourth argument steps with the index, giving 0 for the first card up to 0.85 for
            // the sixth.
            HedgehogArt.Draw(d, new Point(x + 82, 494), 1.25, PetPose.Emote, i * 0.17, 1.25, true, null, emotes[i]);
            // Only the loved card is labelled in coral; every other emotion uses gold.
            Art.Center(d, emoteNames[i], x + 82, 610, 11, emotes[i] == PetEmote.Heart ? Art.Coral : Art.Gold, true);
        }
        // The footer counts come from the frame budget and the number of PetPose values, so the
        // text tracks both.
        Art.Text(d, $"{PetAnimation.AuthoredFrameBudget} keyed animation frames across {Enum.GetValues<PetPose>().Length} poses", 30, 628, 12, Art.Muted, true);
    }
}
