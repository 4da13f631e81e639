/*
 * Enumerates face shape kinds; Plain shares Plane's value, so Curved is 2.
 */
namespace QuariNex.Components.CPI
{
    /// <summary>
    /// EFaceShape values.
    /// </summary>
    public enum EFaceShape
    {
        Undef,
        Plane,
        Plain = Plane,
        Curved,
        Tessellation,
        Triangles
    }
}
