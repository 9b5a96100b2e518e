/*
 * Holds an immutable window record: a numeric id, a System.Windows rectangle and two optional
 * strings.
 */
using System.Windows;

namespace JaldeVik {
    /// <summary>
    /// As a record struct, equality compares all four fields by value; omitted strings become
    /// empty.
    /// </summary>
    public readonly record struct WindowPlatform( long Id,
                                                  Rect Bounds,
                                                  string Title = "",
                                                  string Context = "" );
}
