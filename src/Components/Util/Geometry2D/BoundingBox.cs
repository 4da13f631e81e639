namespace QuariNex.Components.Util.Geometry2D
{
    /// <summary>
    /// Axis-aligned 2D box. A new or re-initialised box is empty (Min > Max) and contains nothing.
    /// </summary>
    public class BoundingBox
    {
        /// <summary>Creates an empty box.</summary>
        public BoundingBox()
        {
            Init();
        }

        /// <summary>Lower x bound.</summary>
        public double MinX { get; set; }

        /// <summary>Upper x bound.</summary>
        public double MaxX { get; set; }

        /// <summary>Lower y bound.</summary>
        public double MinY { get; set; }

        /// <summary>Upper y bound.</summary>
        public double MaxY { get; set; }

        /// <summary>Makes the box empty.</summary>
        public void Init()
        {
            MinX = double.MaxValue;
            MinY = double.MaxValue;
            MaxX = double.MinValue;
            MaxY = double.MinValue;
        }

        /// <summary>Grows the box to contain (x, y).</summary>
        public void Add(double x, double y)
        {
            if (x < MinX) MinX = x;
            if (x > MaxX) MaxX = x;
            if (y < MinY) MinY = y;
            if (y > MaxY) MaxY = y;
        }

        /// <summary>True if (x, y) lies in the box, borders included.</summary>
        public bool IsInside(double x, double y)
        {
            return x >= MinX && x <= MaxX && y >= MinY && y <= MaxY;
        }

        /// <summary>Copies the bounds of b.</summary>
        public void CopyFrom(BoundingBox b)
        {
            MinX = b.MinX;
            MaxX = b.MaxX;
            MinY = b.MinY;
            MaxY = b.MaxY;
        }
    }
}
