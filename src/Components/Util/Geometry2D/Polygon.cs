using System.Collections.Generic;

namespace QuariNex.Components.Util.Geometry2D
{
    /// <summary>
    /// 2D polygon: the list of its points in order (Count is the number of points).
    /// </summary>
    public class Polygon : List<Point>
    {
    }
}
