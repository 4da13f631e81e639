using System;

namespace QuariNex.Components.Util.Geometry3D
{
    /// <summary>
    /// Texture coordinate (U, V) of a vertex.
    /// </summary>
    [Serializable]
    public class TextureCoordinates
    {
        /// <summary>Horizontal texture coordinate.</summary>
        public double U { get; set; }

        /// <summary>Vertical texture coordinate.</summary>
        public double V { get; set; }
    }
}
