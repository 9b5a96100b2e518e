/*
 * Mutable state for battle shots, particle sparks and treefrog flies, which Game moves and
 * removes; a shot lives 12 seconds unless set otherwise.
 */
namespace JaldeVik;

public sealed class Shot { public System.Windows.Point P; public System.Windows.Vector V; public double Radius; public bool Friendly; public double Life = 12; }
public sealed class Spark { public System.Windows.Point P; public System.Windows.Vector V; public double Life, MaxLife; public int Color; }
public sealed class Fly { public System.Windows.Point P; public System.Windows.Vector V; public double Turn; }
