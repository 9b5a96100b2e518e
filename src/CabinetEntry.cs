/*
 * Bundles a glyph, label, item kind and accent color into one immutable value.
 */
using System.Windows.Media;

namespace JaldeVik
{
    internal readonly record struct CabinetEntry(string Glyph, string Label, ItemKind Kind, Color Accent);
}
