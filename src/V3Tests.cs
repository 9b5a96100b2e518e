/*
 * UiTheme installs application-wide implicit styles: text and common controls get the Body font at
 * size 14. Buttons get a rounded template that still follows each button's own colours, plus
 * disabled and hover triggers. V3ReleaseTests runs release checks through a callback that takes a
 * pass flag and a message. It covers the Care Check bond display, speech bubble duration, detached
 * cabinet sizing and an unprompted window visit. Several checks reuse the same game instance, so
 * their order matters.
 */
using System.Windows;
using System.Windows.Media;
using Controls = System.Windows.Controls;

namespace JaldeVik;

internal static class UiTheme
{
    internal static readonly FontFamily Body = new("Segoe UI"), Heading = new("Trebuchet MS");
    internal static void Install(Application app)
    {
        var textStyle = new Style(typeof(Controls.TextBlock));
        textStyle.Setters.Add(new Setter(Controls.TextBlock.FontFamilyProperty, Body));
        textStyle.Setters.Add(new Setter(Controls.TextBlock.FontSizeProperty, 14.0));
        // Storing a style under its type key makes it the implicit style for every TextBlock that
        // sets no style of its own.
        app.Resources[typeof(Controls.TextBlock)] = textStyle;
        foreach (var type in new[] { typeof(Controls.Button), typeof(Controls.CheckBox), typeof(Controls.ComboBox), typeof(Controls.TextBox) })
        {
            var style = new Style(type);
            style.Setters.Add(new Setter(Controls.Control.FontFamilyProperty, Body));
            style.Setters.Add(new Setter(Controls.Control.FontSizeProperty, 14.0));
            if (type == typeof(Controls.Button))
            {
                var border = new FrameworkElementFactory(typeof(Controls.Border));
                border.SetValue(Controls.Border.CornerRadiusProperty, new CornerRadius(10));
                // TemplateBinding feeds each button's own Background, BorderBrush, BorderThickness
                // and Padding into the rounded Border, so per-button colours still show.
                border.SetValue(Controls.Border.BackgroundProperty, new TemplateBindingExtension(Controls.Control.BackgroundProperty));
                border.SetValue(Controls.Border.BorderBrushProperty, new TemplateBindingExtension(Controls.Control.BorderBrushProperty));
                border.SetValue(Controls.Border.BorderThicknessProperty, new TemplateBindingExtension(Controls.Control.BorderThicknessProperty));
                border.SetValue(Controls.Border.PaddingProperty, new TemplateBindingExtension(Controls.Control.PaddingProperty));
                var presenter = new FrameworkElementFactory(typeof(Controls.ContentPresenter));
                presenter.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center); presenter.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
                border.AppendChild(presenter);
                style.Setters.Add(new Setter(Controls.Control.TemplateProperty, new Controls.ControlTemplate(typeof(Controls.Button)) { VisualTree = border }));
                var disabled = new Trigger { Property = UIElement.IsEnabledProperty, Value = false };
                disabled.Setters.Add(new Setter(UIElement.OpacityProperty, .5)); style.Triggers.Add(disabled);
                var hover = new Trigger { Property = UIElement.IsMouseOverProperty, Value = true };
                // Style triggers rank below locally set values in WPF, so a button with a local
                // BorderBrush keeps it on hover.
                hover.Setters.Add(new Setter(Controls.Control.BorderBrushProperty, Art.Brush(Art.Cyan))); style.Triggers.Add(hover);
            }
            app.Resources[type] = style;
        }
    }
}

internal enum HazelCardKind { Pose, Sprint, BedRest, HouseSleep }

internal static class V3ReleaseTests
{
    internal static void Run(Action<bool, string> check)
    {
        // Bond points sit 100 past the level-10 threshold, so the progress fraction is above zero.
        var game = new Game(9022); game.Companion(); game.Pet.Memory.BondPoints = PetMemory.Threshold(10) + 100;
        var care = new CareCheckWindow(game, new SaveData(), () => { }, () => { });
        check(care.BondTextForTest == game.Pet.Memory.BondProgress && care.BondFractionForTest > 0, "Care Check displays live bond level, XP and progress");
        // Setting points exactly at the next threshold should show zero progress after Refresh
        // re-reads the memory.
        game.Pet.Memory.BondPoints = PetMemory.Threshold(11);
        // Collapsing the details afterwards checks that the bond text and bar stay visible outside
        // the collapsed section.
        care.Refresh(); care.ToggleCompactForTest();
        check(care.BondTextForTest == game.Pet.Memory.BondProgress && care.BondFractionForTest == 0, "Care Check bond display refreshes across level-up and remains outside collapsed details");

        var speech = new Game(8021); speech.Resize(1440, 900, 860); speech.Companion(); speech.SpeechBubbleSeconds = 60;
        // The expected span equals the SpeechBubbleSeconds setting, not the 4 passed to
        // SayConversation.
        speech.SayConversation("Hello", 4); check(speech.MessageUntil - speech.Time == 60, "Speech duration supports the full minute setting");
        speech.SpeechBubbleSeconds = 3; speech.SayConversation("Hello", 4); check(speech.MessageUntil - speech.Time == 3, "Speech duration supports the three-second setting");

        var cabinet = new CabinetWindow(new() { CabinetWindowWidth = 650, CabinetWindowHeight = 800 }, () => { }, () => { }, static (_, _) => { });
        check(cabinet.Width == 650 && cabinet.Height == 800, "Detached cabinet restores saved dimensions");
        // Toggling compact twice closes and reopens the doors; the height must return to the saved
        // 800.
        cabinet.ToggleCompactForTest(); cabinet.ToggleCompactForTest();
        check(cabinet.Height == 800, "Closing cabinet doors preserves its expanded height");

        // The speech game is reused with needs at 80 and a platform with id 777 standing in for an
        // open window.
        speech.Time = 200; speech.Pet.Memory.Thirst = speech.Pet.Memory.Energy = speech.Pet.Memory.Hunger = 80;
        speech.Room.Platforms.Add(new(777, new(100, 300, 600, 400), "", ""));
        // Both the returned flag and the Burrowing state must be set for the visit to count.
        check(speech.Pet.TryAutonomousWindowVisit(speech) && speech.Pet.Burrowing, "Hazel independently visits an available window without an item invitation");

    }
}
