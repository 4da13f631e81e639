/*
 * Empty class whose only member is a parameterless constructor.
 */
namespace QuariNex.Components.Model.Geometry2D
{
    public class Common
    {
        public Common()
        {
        }
    }
}
