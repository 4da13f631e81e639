/*
 * Declares an internal class with no members for the Visualisation namespace.
 */
namespace QuariNex.Components.Model.Visualisation
{
    internal class Core
    {
    }
}
