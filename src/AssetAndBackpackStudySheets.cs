/*
 * Two WPF elements paint fixed preview sheets of the room art. Each OnRender fills a dark
 * background, writes headings, and draws sample objects by passing hand-built PetItem values to
 * the Art, SpriteAssets, HedgehogArt and RoomArt drawing helpers. The asset sheet places three
 * cards through Card and then draws a row of gifts at increasing open progress. The backpack sheet
 * draws a 3×8 grid of the backpack pose at increasing phases.
 */
using System;
using System.Windows;
using System.Windows.Media;
using SysColor=System.Windows.Media.Color;

namespace JaldeVik;

internal sealed class AssetBehaviorStudySheet:FrameworkElement
{
 protected override void OnRender(DrawingContext d)
 {
  Art.Box(d,new Rect(0,0,ActualWidth,ActualHeight),SysColor.FromRgb(18,25,31),1,0);
  Art.Text(d,"ILLUSTRATIONS THAT STILL BEHAVE",28,18,13,Art.Cyan,bold:true,maxWidth:2000);
  Art.Text(d,"The new surfaces stay attached to the same physics, states, and foreground layers.",28,45,22,Art.Paper,bold:true,maxWidth:2000);
  // X=165 is half of Card's 330-wide panel, so the bed sits centred. Floor 250 falls inside the
  // panel's 92–317 vertical span.
  Card(d,25,"TUCKED INTO BED",dc=>{double floor=250;PetItem bed=new PetItem{Kind=ItemKind.Bed,X=165,Y=floor};SpriteAssets.TryDrawRestScene(dc,bed,floor,PetPose.Sleep,1,true,-1);});
  Card(d,385,"WORN BACKPACK",dc=>HedgehogArt.Draw(dc,new Point(165,250),1.05,PetPose.PlushCarry,1.2,1.2));
  Card(d,745,"ROLL + BOUNCE",dc=>{for(int i=0;i<3;i++){PetItem ball=new PetItem{Kind=ItemKind.Ball,X=92+i*73,Y=250-i*33,Rotation=i*78,Falling=i>0,FallVelocity=i==1?-510:330,LastBounceAt=i==0?1:-100};RoomArt.Draw(dc,ball,250);}});
  // The four progress values are drawn as gifts labelled 0%, 35%, 70% and 100%, spaced 145 px
  // apart from x=80.
  double[] p=[0,.35,.7,1];for(int i=0;i<4;i++){double x=80+i*145;PetItem gift=new PetItem{Kind=ItemKind.Keepsake,X=x,Y=423,OpenStartedAt=0,OpenUntil=1};RoomArt.Draw(d,gift,423,p[i]);Art.Center(d,$"{p[i]*100:0}%",x,438,9,Art.Gold,bold:true);}
  Art.Text(d,"GIFT LID OPENS BEFORE THE MEMORY IS SAVED",28,350,12,Art.Coral,bold:true,maxWidth:2000);
 }
 /// <summary>
 /// Only x is translated, so each draw callback uses card-local x but sheet-absolute y. The title
 /// is drawn after Pop, which is why it needs left+165 to land at the card's centre.
 /// </summary>
 static void Card(DrawingContext d,double left,string title,Action<DrawingContext>draw){Art.Box(d,new Rect(left,92,330,225),SysColor.FromRgb(29,42,48),1,12,SysColor.FromRgb(57,78,84));d.PushTransform(new TranslateTransform(left,0));draw(d);d.Pop();Art.Center(d,title,left+165,290,11,Art.Cyan,bold:true);}
}

internal sealed class BackpackStudySheet:FrameworkElement
{
 protected override void OnRender(DrawingContext d)
 {
  Art.Box(d,new Rect(0,0,1100,650),SysColor.FromRgb(18,25,31),1,0);
  Art.Text(d,"THE TINY BACKPACK ADVENTURE",24,18,14,Art.Cyan,true,true,2000);
  Art.Text(d,"Sixteen authored drawings become thirty-two fitted transitions, then her current all-fours crawl continues.",24,45,12,Art.Paper,maxWidth:2000);
  for(int i=0;i<24;i++)
  {
   // Cell i goes to column i%8 and row i/8, so 24 cells fill three rows of eight.
   int col=i%8,row=i/8;double x=16+col*135,y=80+row*180;
   Art.Box(d,new Rect(x,y,124,155),SysColor.FromRgb(30,43,47),1,9);
   // Cells 0–15 get phase (i+.05)/16*2.4, from 0.0075 up to 2.2575, with no offset. Cells 16–23
   // hold phase 2.6 and shift down 8 px per cell, from 0 to 56.
   double phase=i<16?(i+.05)/16.0*2.4:2.6,dy=i<16?0:(i-16)*8;
   HedgehogArt.Draw(d,new Point(x+62,y+94),.92,PetPose.PlushCarry,phase,phase,true,dy);
   // Labels read PUT ON 01–16, then CRAWL 01–08.
   Art.Center(d,i<16?$"PUT ON {i+1:00}":$"CRAWL {i-15:00}",x+62,y+137,8,i<16?Art.Coral:Art.Cyan,true);
  }
 }
}
