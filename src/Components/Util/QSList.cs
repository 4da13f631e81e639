using System.Collections.Generic;

namespace QuariNex.Components.Util
{
    /// <summary>
    /// List returned by graph queries (e.g. Graph.Successors); a plain <see cref="List{T}"/>.
    /// </summary>
    public class QSList<T> : List<T>
    {
    }
}
