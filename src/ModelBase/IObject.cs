/*
 * Requires implementing objects to expose a read-only MetaObject property.
 */
namespace QuariNex.Components.Model.ModelBase
{
    public interface IObject
    {
        MetaObject MetaObject { get; }
    }
}
