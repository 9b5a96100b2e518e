/*
 * Renders fifteen dream vignettes as a five-by-three grid of cards, each drawn through one shared
 * off-screen GameView preview and captioned with the dream's name.
 */
using System.Windows;
using System.Windows.Media;

namespace JaldeVik;

internal sealed class DreamStudySheet : FrameworkElement
{
    static readonly string[] Dreams={"ball","jingle","fern","blanket","strawberry","apple","kibble","water","coffee","bed","house","cushion","plush","cuddle","sunbeam"};

    protected override void OnRender(DrawingContext d)
    {
        Art.Box(d,new Rect(0,0,ActualWidth,ActualHeight),Color.FromRgb(18,25,31));
        Art.Text(d,"HAZEL'S DREAM VIGNETTES",28,18,13,Art.Cyan,true);
        Art.Text(d,"Every thought is a tiny scene of Hazel enjoying the exact item she remembers.",28,44,22,Art.Paper,true);
        // The preview is given this element's size and is measured, arranged and laid out once,
        // before the loop draws every card through it.
        var preview=new GameView(new Game(1){Width=ActualWidth,Height=ActualHeight,Ground=ActualHeight-15,Time=1.4,FacingRight=true}){Width=ActualWidth,Height=ActualHeight};
        preview.Measure(new Size(ActualWidth,ActualHeight));
        preview.Arrange(new Rect(0,0,ActualWidth,ActualHeight));
        preview.UpdateLayout();
        for(int i=0;i<Dreams.Length;i++)
        {
            int row=i/5,col=i%5;
            double cardX=15+col*216,cardY=110+row*160;
            var center=new Point(cardX+99,cardY+139);
            Art.Box(d,new Rect(cardX,cardY,198,142),Color.FromRgb(29,42,48),1,11,Color.FromRgb(57,78,84));
            // Indices 6 and 7, kibble and water, pass true as the flag and get coral captions.
            preview.DrawDreamPreview(d,Dreams[i],i is>=6 and<=7,center);
            Art.Center(d,Dreams[i].ToUpperInvariant(),cardX+99,cardY+122,10.5,i is>=6 and<=7?Art.Coral:Art.Cyan,true);
        }
    }
}
