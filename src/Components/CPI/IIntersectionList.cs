namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a IntersectionList.
    /// </summary>
    public interface IIntersectionList
    {
        /// <summary>Removes every intersection naming the object on either side.</summary>
        void RemoveIntersections(string objID);
    }
}
