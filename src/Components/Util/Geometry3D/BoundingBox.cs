using System;

namespace QuariNex.Components.Util.Geometry3D
{
    /// <summary>
    /// Axis-aligned 3D box; empty after Init (min = +max value, max = -max value).
    /// </summary>
    [Serializable]
    public class BoundingBox
    {
        /// <summary>Lower X bound.</summary>
        public double minX;
        /// <summary>Lower Y bound.</summary>
        public double minY;
        /// <summary>Lower Z bound.</summary>
        public double minZ;
        /// <summary>Upper X bound.</summary>
        public double maxX;
        /// <summary>Upper Y bound.</summary>
        public double maxY;
        /// <summary>Upper Z bound.</summary>
        public double maxZ;

        /// <summary>Creates an empty box.</summary>
        public BoundingBox()
        {
            Init();
        }

        /// <summary>Centre of the box.</summary>
        public Point Center
        {
            get { return new Point((minX + maxX) / 2, (minY + maxY) / 2, (minZ + maxZ) / 2); }
        }

        /// <summary>Makes the box empty.</summary>
        public void Init()
        {
            minX = minY = minZ = double.MaxValue;
            maxX = maxY = maxZ = -double.MaxValue;
        }

        /// <summary>Grows the box to contain p.</summary>
        public void Add(Point p)
        {
            minX = Math.Min(minX, p.X);
            minY = Math.Min(minY, p.Y);
            minZ = Math.Min(minZ, p.Z);
            maxX = Math.Max(maxX, p.X);
            maxY = Math.Max(maxY, p.Y);
            maxZ = Math.Max(maxZ, p.Z);
        }

        /// <summary>Grows the box to contain b (an empty b changes nothing).</summary>
        public void Add(BoundingBox b)
        {
            minX = Math.Min(minX, b.minX);
            minY = Math.Min(minY, b.minY);
            minZ = Math.Min(minZ, b.minZ);
            maxX = Math.Max(maxX, b.maxX);
            maxY = Math.Max(maxY, b.maxY);
            maxZ = Math.Max(maxZ, b.maxZ);
        }

        /// <summary>True if p lies in the box, bounds included.</summary>
        public bool IsInside(Point p)
        {
            return p.X >= minX && p.X <= maxX && p.Y >= minY && p.Y <= maxY && p.Z >= minZ && p.Z <= maxZ;
        }
    }
}
