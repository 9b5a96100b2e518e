/*
 * Renders every item that needs a bond level as its locked silhouette with its hint, in a grid,
 * and saves the result as locked-items.png alongside a checks.txt summary. For each item kind it
 * checks the cached silhouette's pixels are pure black or transparent, that the silhouette isn't
 * empty or a solid block, that the hint text doesn't contain the item's label, and that a second
 * request returns the same cached bitmap. Any failure throws out of Run, so checks.txt is written
 * only when every kind passes.
 */
using System.IO;
using System.Text.Json;
using System.Windows.Media;
using System.Windows.Media.Imaging;
namespace JaldeVik;

internal static class LockedCabinetTests
{
    internal static int Run(string directory)
    {
        Directory.CreateDirectory(directory);
        // A WPF Application is created before any rendering or text layout.
        new System.Windows.Application();
        var lines=new List<string>();
        var visual=new DrawingVisual();
        using(var d=visual.RenderOpen())
        {
            d.DrawRectangle(new SolidColorBrush(Color.FromRgb(228,215,200)),null,new System.Windows.Rect(0,0,720,600));
            var index=0;
            // Items available from level 0 are never locked, so they are skipped.
            foreach(var entry in CabinetCatalog.Items.Where(e=>Friendship.RequiredLevel(e.Kind)>0))
            {
                var source=LockedCabinetItem.Silhouette(entry.Kind);
                var pixels=new byte[source.PixelWidth*source.PixelHeight*4];
                source.CopyPixels(pixels,source.PixelWidth*4,0);
                int visible=0,transparent=0;
                for(var i=0;i<pixels.Length;i+=4)
                {
                    if(pixels[i]!=0||pixels[i+1]!=0||pixels[i+2]!=0)
                        throw new Exception("Colored silhouette pixel");
                    if(pixels[i+3]>0)visible++;else transparent++;
                }
                // At least 20 opaque pixels and 20 clear pixels are required, which rules out both
                // blank and fully filled bitmaps.
                if(visible<20||transparent<20)
                    throw new Exception("Missing or rectangular silhouette: "+entry.Kind);
                // The comparison ignores case, so the label can't appear in the hint in any
                // capitalisation.
                if(LockedCabinetItem.Message(entry.Kind).Contains(entry.Label,StringComparison.OrdinalIgnoreCase))
                    throw new Exception("Hint reveals item label");
                if(!ReferenceEquals(source,LockedCabinetItem.Silhouette(entry.Kind)))
                    throw new Exception("Silhouette cache missing");
                // Cells are 180×200 in rows of four, so the 720×600 canvas holds three rows.
                var x=index%4*180.0;var y=index/4*200.0;
                LockedCabinetItem.Draw(d,entry.Kind,new System.Windows.Rect(x+25,y+12,130,115));
                var hint=new FormattedText(LockedCabinetItem.Message(entry.Kind),System.Globalization.CultureInfo.InvariantCulture,
                    System.Windows.FlowDirection.LeftToRight,new Typeface("Segoe UI"),12,Brushes.Black,1){MaxTextWidth=160};
                d.DrawText(hint,new System.Windows.Point(x+10,y+135));
                lines.Add($"{entry.Kind}: black artwork silhouette, transparent background, hint without label, cached");
                index++;
            }
        }
        var bitmap=new RenderTargetBitmap(720,600,96,96,PixelFormats.Pbgra32);
        bitmap.Render(visual);
        var encoder=new PngBitmapEncoder();encoder.Frames.Add(BitmapFrame.Create(bitmap));
        using(var output=File.Create(Path.Combine(directory,"locked-items.png")))encoder.Save(output);
        File.WriteAllLines(Path.Combine(directory,"checks.txt"),lines);
        return 0;
    }
}
