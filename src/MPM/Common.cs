/*
 * Defines an empty class in the MPM namespace.
 */
using QuariNex.Components.CPI;


namespace QuariNex.Components.Model.MPM
{
    public class Common
    {
    }
}
