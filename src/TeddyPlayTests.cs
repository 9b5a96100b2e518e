/*
 * Checks how using, throwing, landing and putting away the teddy count toward the daily play goal,
 * using a check callback the caller supplies. Each scenario starts from the Game helper.
 */
using System.Windows;

namespace JaldeVik;

internal static class TeddyPlayTests
{
    internal static void Run(Action<bool, string> check)
    {
        var g=Game();var teddy=g.Room.Spawn(ItemKind.Plush,g);
        // Bond is read after the first use, so the check needs the first use to give exactly 50
        // and the second to add nothing.
        g.Room.Use(teddy,g);int bond=g.Pet.Memory.BondPoints;g.Room.Use(teddy,g);
        check(g.Room.Diary.Has(CareAction.Played,CareDiary.Today)&&bond==50&&g.Pet.Memory.BondPoints==bond,
            "Double-clicking the teddy immediately completes today's play goal and awards its XP only once");

        g=Game();teddy=g.Room.Spawn(ItemKind.Plush,g);teddy.X=g.PetPosition.X+80;teddy.Y=g.Ground-80;
        g.Room.BeginDrag(teddy,g,null);g.Room.Drop(teddy,g,new Vector(160,-120));
        check(g.Room.Diary.Has(CareAction.Played,CareDiary.Today)&&teddy.Falling&&teddy.VelocityX==160,
            "Throwing the teddy counts as play immediately without replacing its throw physics");
        // Fakes a landing by hand; one room update should then make the pet target the teddy.
        teddy.Falling=false;teddy.VelocityX=teddy.FallVelocity=0;teddy.Y=g.Ground;g.Room.Update(.01,g);
        check(ReferenceEquals(g.Pet.TargetItem,teddy)&&g.Pet.Memory.BondPoints==50,
            "A landed thrown teddy uses the ordinary pickup request without awarding duplicate daily XP");
        // The teddy is removed before it lands, so the update must not make the pet target it.
        g=Game();teddy=g.Room.Spawn(ItemKind.Plush,g);g.Room.Drop(teddy,g,new Vector(80,-60));g.Room.Items.Remove(teddy);teddy.Falling=false;
        g.Room.Update(.01,g);check(!ReferenceEquals(g.Pet.TargetItem,teddy),"Putting away a thrown teddy cancels its pending pickup");
    }
    /// <summary>
    /// A fixed seed and a fresh diary, so the play goal starts incomplete.
    /// </summary>
    internal static Game Game(){var g=new Game(1717);g.Resize(900,500,460);g.Companion();g.Pet.Memory.Energy=90;g.Room.Diary=new();return g;}
}
