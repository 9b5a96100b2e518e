/*
 * Builds a sound settings panel bound to SaveData: a toggle, a volume label and a 0 to 100 slider.
 * Each change writes to the data, refreshes the controls and audio volume through Apply, then
 * calls save.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;

namespace JaldeVik;

sealed class SoundSettingsPanel : StackPanel
{
    internal CheckBox SoundToggle{get;}
    internal Slider VolumeSlider{get;}
    internal TextBlock VolumeLabel{get;}

    internal SoundSettingsPanel(SaveData data,Action save)
    {
        // Clamps before the slider reads the value, so a stored 150 becomes 100.
        data.SoundVolume=Math.Clamp(data.SoundVolume,0,100);
        SoundToggle=new CheckBox{
            Content="Cute sounds",IsChecked=data.Sound,
            Foreground=Art.Brush(Art.Paper,1),Margin=new Thickness(0,0,0,8)
        };
        VolumeLabel=new TextBlock{
            Foreground=Art.Brush(Art.Paper,1),FontSize=12,Margin=new Thickness(0,0,0,3)
        };
        VolumeSlider=new Slider{
            Minimum=0,Maximum=100,Value=data.SoundVolume,SmallChange=1,LargeChange=10,
            TickFrequency=1,IsSnapToTickEnabled=true,Margin=new Thickness(0,3,0,14)
        };
        AutomationProperties.SetName(VolumeSlider,"Sound volume");
        Children.Add(SoundToggle);Children.Add(VolumeLabel);Children.Add(VolumeSlider);

        void Apply()
        {
            VolumeLabel.Text=$"Volume: {data.SoundVolume}%";
            VolumeSlider.IsEnabled=data.Sound;
            // Muting sends 0 to Audio but keeps the stored volume for when sound is turned back
            // on.
            Audio.SetVolume(data.Sound?data.SoundVolume:0);
        }
        Apply();
        // Handlers are attached after the initial values are set, so construction itself never
        // calls save.
        SoundToggle.Checked+=delegate{data.Sound=true;Apply();save();};
        SoundToggle.Unchecked+=delegate{data.Sound=false;Apply();save();};
        VolumeSlider.ValueChanged+=delegate{data.SoundVolume=(int)Math.Round(VolumeSlider.Value);Apply();save();};
    }
}
