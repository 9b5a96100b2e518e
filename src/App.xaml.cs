/*
 * Declares an immutable value type that carries a numeric score and two text fields.
 */
namespace JaldeVik
{
    /// <summary>
    /// Two instances are equal only when Score, Summary and NextStep all match.
    /// </summary>
    public readonly record struct CozyReport(double Score, string Summary, string NextStep);
}
