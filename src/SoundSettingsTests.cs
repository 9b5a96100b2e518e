/*
 * Exercises the sound settings panel against SaveData, the static Audio volume and JSON
 * round-trips, then renders the rebuilt panel inside a preview card to a PNG and writes a
 * checks.json report into the given directory. Checks run in sequence over the shared Audio state,
 * so each expectation depends on the panel built or changed just before it. Run returns 0 when
 * every check passes and 1 after the first failure. SpeechBubbleSheet separately paints three
 * off-screen GameView scenes side by side to show speech bubbles for different pet facings and
 * poses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace JaldeVik
{
    internal static class SoundSettingsTests
    {
        internal static int Run(string directory)
        {
            // The directory is created if missing because both the PNG and the report are written
            // into it, including on the failure path.
            Directory.CreateDirectory(directory);
            var checks = new List<string>();

            // Throwing stops the run at the first failing label, which becomes the reported error;
            // labels that passed accumulate in order for the report.
            void Check(bool pass, string label)
            {
                if (!pass)
                {
                    throw new InvalidOperationException(label);
                }
                checks.Add(label);
            }

            try
            {
                UiTheme.Install(new Application());

                // The JSON has no SoundVolume, so the check relies on the property defaulting to
                // 100 when absent.
                SaveData legacy = JsonSerializer.Deserialize<SaveData>("{\"Sound\":true,\"Wins\":3}");
                Check(legacy.SoundVolume == 100 && legacy.Sound && legacy.Wins == 3, "Existing saves retain their enabled state, progress, and original loudness.");

                SaveData muted = JsonSerializer.Deserialize<SaveData>("{\"Sound\":false}");
                // Constructing a panel applies the save to Audio, so a muted save gives
                // Audio.Volume 0 while SoundVolume keeps 100.
                var mutedPanel = new SoundSettingsPanel(muted, () => { });
                Check(Audio.Volume == 0 && !mutedPanel.VolumeSlider.IsEnabled && muted.SoundVolume == 100, "Previously muted saves stay muted while retaining a volume for later.");

                var save = new SaveData();
                int saves = 0;
                // The callback counts saves so the checks can tell construction apart from user
                // changes.
                var panel = new SoundSettingsPanel(save, () => { saves++; });
                Check(saves == 0 && panel.Children[0] == panel.SoundToggle && panel.Children[2] == panel.VolumeSlider, "The slider sits directly below Cute sounds without saving during initialization.");

                // Setting Value in code goes through the same change path as a drag, and it must
                // save exactly once.
                panel.VolumeSlider.Value = 37;
                Check(save.SoundVolume == 37 && Audio.Volume == 37 && panel.VolumeLabel.Text == "Volume: 37%" && saves == 1, "Dragging the slider updates the sound level, percentage, and saved setting.");

                panel.SoundToggle.IsChecked = false;
                Check(!save.Sound && Audio.Volume == 0 && save.SoundVolume == 37 && !panel.VolumeSlider.IsEnabled, "Turning sound off mutes playback without losing the chosen level.");

                panel.SoundToggle.IsChecked = true;
                Check(save.Sound && Audio.Volume == 37 && panel.VolumeSlider.IsEnabled, "Turning sound back on restores the chosen level.");

                // A volume of zero and the Sound flag are independent, so Sound stays true.
                panel.VolumeSlider.Value = 0;
                Check(save.Sound && save.SoundVolume == 0 && Audio.Volume == 0, "Zero percent silences sounds without changing the sound checkbox.");

                panel.VolumeSlider.Value = 63;
                // Serializing and deserializing the save, then building a fresh panel, re-applies
                // 63 to Audio from stored data alone.
                SaveData reloaded = JsonSerializer.Deserialize<SaveData>(JsonSerializer.Serialize(save));
                var rebuilt = new SoundSettingsPanel(reloaded, () => { });
                Check(reloaded.SoundVolume == 63 && rebuilt.VolumeSlider.Value == 63 && Audio.Volume == 63, "Volume survives save serialization and a rebuilt settings panel.");

                // The panel clamps out-of-range values in the SaveData itself. For example, -30
                // becomes 0 and 180 becomes 100.
                var clamped = new SaveData { SoundVolume = -30 };
                new SoundSettingsPanel(clamped, () => { });
                Check(clamped.SoundVolume == 0 && Audio.Volume == 0, "A negative saved volume is safely clamped to mute.");

                clamped.SoundVolume = 180;
                new SoundSettingsPanel(clamped, () => { });
                Check(clamped.SoundVolume == 100 && Audio.Volume == 100, "An excessive saved volume cannot amplify above the existing maximum.");

                foreach (string cue in Audio.CompanionCues.Concat(EatingSounds.Cues).Concat(new[] { "step-1", "step-2", "step-3" }))
                {
                    byte[] wave = Audio.RenderWave(cue);
                    byte[] full = Audio.WithVolume(wave, 100);
                    byte[] half = Audio.WithVolume(wave, 50);
                    byte[] silent = Audio.WithVolume(wave, 0);
                    bool scaled = true;
                    // Starting at byte 44 skips the WAV header, then the loop reads each 16-bit
                    // sample. A sample of 1001 halves to 500.5, so the 0.5 tolerance accepts
                    // either 500 or 501.
                    for (int offset = 44; offset < wave.Length; offset += 2)
                    {
                        scaled &= Math.Abs(BitConverter.ToInt16(half, offset) - BitConverter.ToInt16(wave, offset) * 0.5) <= 0.5;
                    }
                    // Full volume must be byte-identical to the input, half volume must leave the
                    // header untouched, and zero volume must zero every byte after the header.
                    Check(full.SequenceEqual(wave) && half.Take(44).SequenceEqual(wave.Take(44)) && scaled && silent.Skip(44).All(b => b == 0),
                        cue + ": full volume preserves the sound, half volume scales every sample, and zero volume is digital silence.");
                }

                var content = new StackPanel { Width = 430, Margin = new Thickness(20) };
                content.Children.Add(new TextBlock
                {
                    Text = "SOUND & APP",
                    FontSize = 14,
                    FontWeight = FontWeights.Bold,
                    Foreground = Art.Brush(Art.Cyan, 1),
                    Margin = new Thickness(0, 0, 0, 14)
                });
                content.Children.Add(rebuilt);

                var card = new Border
                {
                    Child = content,
                    Background = Art.Brush(Art.Ink, 1),
                    Width = 470,
                    Height = 190
                };
                // The card is never placed in a window, so layout is run by hand; without it the
                // render would have no arranged size to draw.
                card.Measure(new Size(470, 190));
                card.Arrange(new Rect(0, 0, 470, 190));
                card.UpdateLayout();

                // 940 by 380 pixels at 192 DPI equals the card's 470 by 190 device-independent
                // units at double scale.
                var bitmap = new RenderTargetBitmap(940, 380, 192, 192, PixelFormats.Pbgra32);
                bitmap.Render(card);
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                using (FileStream stream = File.Create(Path.Combine(directory, "sound-settings.png")))
                {
                    encoder.Save(stream);
                }

                // The success report lists every label, and Audio is disposed only on this path.
                File.WriteAllText(Path.Combine(directory, "checks.json"),
                    JsonSerializer.Serialize(new { passed = true, checks }, new JsonSerializerOptions { WriteIndented = true }));
                Audio.Dispose();
                return 0;
            }
            catch (Exception ex)
            {
                // The failure report keeps the labels that passed before the exception, plus its
                // full text.
                File.WriteAllText(Path.Combine(directory, "checks.json"),
                    JsonSerializer.Serialize(new { passed = false, checks, error = ex.ToString() }, new JsonSerializerOptions { WriteIndented = true }));
                return 1;
            }
        }
    }

    /// <summary>
    /// Draws a fixed-layout sheet with a title, a subtitle and three 330 by 270 scene cards whose
    /// left edges are 355 units apart.
    /// </summary>
    internal sealed class SpeechBubbleSheet : FrameworkElement
    {
        protected override void OnRender(DrawingContext d)
        {
            Art.Box(d, new Rect(0, 0, ActualWidth, ActualHeight), Color.FromRgb(18, 25, 31), 1, 0, null);
            Art.Text(d, "SPEECH BUBBLE ANCHORS", 28, 18, 13, Art.Cyan, true, false, 2000);
            Art.Text(d, "Soft cards, readable tails, and every point lands beside a face.", 28, 45, 26, Art.Paper, true, false, 2000);
            Scene(d, 25, 105, true, PetPose.Sniff, "RIGHT-FACING");
            Scene(d, 380, 105, false, PetPose.Sniff, "LEFT-FACING");
            Scene(d, 735, 105, true, PetPose.Type, "FRONT-FACING");
        }

        /// <summary>
        /// Builds a Game with a fixed message and pet state, wraps it in a GameView, and paints
        /// that view into the card rectangle at left and top. The pet's x is 165 for the Type pose
        /// regardless of facing; otherwise it is 95 when facing right and 235 when facing left.
        /// </summary>
        private static void Scene(DrawingContext d, double left, double top, bool facing, PetPose pose, string label)
        {
            var view = new GameView(new Game(1)
            {
                Width = 330,
                Height = 270,
                Ground = 245,
                PetPosition = new Point(pose == PetPose.Type ? 165 : facing ? 95 : 235, 213),
                FacingRight = facing,
                Message = "I saved a tiny thought for you!",
                MessageUntil = 10,
                Time = 1,
                Pet = { Pose = pose, PoseTime = 0.8 }
            })
            {
                Width = 330,
                Height = 270,
                PreviewBackground = true
            };
            // Layout must run before the VisualBrush captures the view, because it is never hosted
            // in a visual tree.
            view.Measure(new Size(330, 270));
            view.Arrange(new Rect(0, 0, 330, 270));
            view.UpdateLayout();

            Art.Box(d, new Rect(left, top, 330, 270), Color.FromRgb(29, 42, 48), 1, 10, Color.FromRgb(57, 78, 84));
            d.DrawRectangle(new VisualBrush(view), null, new Rect(left, top, 330, 270));
            // left + 165 is the card's horizontal centre, and 385 sits just below the cards, which
            // end at 105 + 270 = 375.
            Art.Center(d, label, left + 165, 385, 11, Art.Cyan, true);
        }
    }
}
