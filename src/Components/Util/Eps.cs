using System;

namespace QuariNex.Components.Util
{
    /// <summary>
    /// Global tolerances of the geometry code (lengths in the base unit, centimetres).
    /// </summary>
    public static class Eps
    {
        /// <summary>Coordinate tolerance: points closer than this are the same point (cm).</summary>
        public static readonly double Point = 1e-3;

        /// <summary>Tolerance on cosines: directions with 1 - |cos| below it are parallel.</summary>
        public static readonly double CosAngle = 1e-6;

        /// <summary>Angle tolerance in radians, the angle that matches <see cref="CosAngle"/>.</summary>
        public static readonly double Angle = Math.Acos(1.0 - CosAngle);
    }
}
