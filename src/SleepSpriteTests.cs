/*
 * Runs an offscreen check of the sleep sprite sheet and writes the results into a directory. It
 * compares every pixel of the raw sheet with the version PixelAssets.Load returns, expecting only
 * a 16-pixel row in each of eight 64-pixel frames to become transparent, then checks caching,
 * idempotence and two PixelAssets flags. On success it renders a before-and-after preview to
 * sleep-cleanup.png, writes the passed labels to checks.txt and returns 0; any thrown exception
 * goes to failure.txt and returns 1.
 */
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace JaldeVik;

static class SleepSpriteTests
{
    internal static int Run(string directory)
    {
        Directory.CreateDirectory(directory);
        // An Application instance is created so the pack URI below can be resolved outside the
        // normal app start.
        _ = new Application();
        var checks=new List<string>();
        try
        {
            var source=new BitmapImage(new Uri(
                "pack://application:,,,/PixelPawsV3;component/Assets/hazel-b-sleep-v5.png"));
            var cleaned=PixelAssets.Load("hazel-b-sleep-v5.png");
            byte[] originalPixels=Pixels(source),cleanPixels=Pixels(cleaned);
            // Matches the stride Pixels uses, so both byte arrays share one layout.
            int stride=source.PixelWidth*4;
            Check(cleaned.PixelWidth==source.PixelWidth && cleaned.PixelHeight==64,
                "Sleep sheet retains all eight native 64-pixel frames",ref checks);

            for(int frame=0;frame<8;frame++)
            {
                int removed=0;
                for(int y=0;y<64;y++)
                for(int x=0;x<64;x++)
                {
                    // Byte offset of a BGRA pixel; on a 512-wide sheet, frame 2 at x 34, y 51 is
                    // 51*2048 + 162*4 = 105096.
                    int i=y*stride+(frame*64+x)*4;
                    bool detachedStripe=y==51 && x>=34 && x<=49;
                    if(detachedStripe)
                    {
                        // Only alpha, at offset 3 in BGRA, must be zero inside the stripe; every
                        // other pixel must match in all four channels.
                        if(cleanPixels[i+3]!=0) throw new Exception("Sleep stripe remains");
                        removed++;
                    }
                    else for(int c=0;c<4;c++)
                        if(originalPixels[i+c]!=cleanPixels[i+c])
                            throw new Exception($"Unrelated sleep pixel changed: frame {frame}, {x},{y}");
                }
                Check(removed==16,$"Frame {frame}: only the 16 detached underline pixels are removed",ref checks);
            }

            Check(PixelAssets.SleepHasNoPaleFloorUnderlineForTest,
                "No pale underline survives at either bottom row",ref checks);
            Check(PixelAssets.TuckedFloorSilhouettesHaveFlatBaseForTest,
                "Sleep and rest keep their original grounded body edges",ref checks);
            // The second Load must return the very same object, not a freshly cleaned copy.
            Check(ReferenceEquals(cleaned,PixelAssets.Load("hazel-b-sleep-v5.png")),
                "Cleanup occurs once, with the normal sprite cache",ref checks);
            // Cleaning an already cleaned sheet must leave its pixels unchanged.
            Check(Pixels(PixelAssets.CleanSleepUnderline(cleaned))
                .SequenceEqual(cleanPixels),
                "Reloading a clean sprite cannot remove additional pixels",ref checks);

            var visual=new DrawingVisual();
            // Nearest-neighbor scaling keeps the 64-pixel frame sharp when drawn at 240, a factor
            // of 3.75.
            RenderOptions.SetBitmapScalingMode(visual,BitmapScalingMode.NearestNeighbor);
            using(var c=visual.RenderOpen())
            {
                c.DrawRectangle(Art.Brush(Art.Ink),null,new Rect(0,0,900,290));
                Art.Text(c,"Before",35,22,18,Art.Paper,true);
                Art.Text(c,"Fixed · facing right",335,22,18,Art.Paper,true);
                Art.Text(c,"Fixed · facing left",635,22,18,Art.Paper,true);
                var frame=PixelAssets.Frame(source,new Int32Rect(0,0,64,64));
                c.DrawImage(frame,new Rect(30,40,240,240));
                PixelAssets.DrawHazel(c,new Point(450,235),2.5,PetPose.Sleep);
                PixelAssets.DrawHazel(c,new Point(750,235),2.5,PetPose.Sleep,0,0,false);
            }
            var bitmap=new RenderTargetBitmap(900,290,96,96,PixelFormats.Pbgra32);
            bitmap.Render(visual);
            var encoder=new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using(var output=File.Create(Path.Combine(directory,"sleep-cleanup.png"))) encoder.Save(output);
            File.WriteAllLines(Path.Combine(directory,"checks.txt"),checks);
            return 0;
        }
        catch(Exception ex)
        {
            File.WriteAllText(Path.Combine(directory,"failure.txt"),ex.ToString());
            return 1;
        }
    }

    /// <summary>
    /// A false value throws with the label, which ends Run and lands in failure.txt; passed labels
    /// are collected in order.
    /// </summary>
    static void Check(bool value,string label,ref List<string> checks)
    {
        if(!value) throw new Exception(label);
        checks.Add(label);
    }

    internal static byte[] Pixels(BitmapSource image)
    {
        var converted=new FormatConvertedBitmap(image,PixelFormats.Bgra32,null,0);
        byte[] data=new byte[converted.PixelWidth*converted.PixelHeight*4];
        converted.CopyPixels(data,converted.PixelWidth*4,0);
        return data;
    }
}
