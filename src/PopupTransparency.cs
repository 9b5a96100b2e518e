/*
 * Converts transparency to opacity and back, clamping so opacity stays between 0.30 and 1.
 */
using System;

namespace JaldeVik;

internal static class PopupTransparency
{
    internal const double Maximum = 0.70;

    internal static double ToOpacity(double transparency) => 1 - Math.Clamp(transparency, 0, Maximum);
    internal static double FromOpacity(double opacity) => 1 - Math.Clamp(opacity, 1 - Maximum, 1);
}
