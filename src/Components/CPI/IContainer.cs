using System.Collections.Generic;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Container.
    /// </summary>
    public interface IContainer : IContainerBase
    {
        /// <summary>AddContainer.</summary>
        void AddContainer(IContainer c);
        /// <summary>AddGeometryObject.</summary>
        void AddGeometryObject(IObject3D o);
        /// <summary>Containers.</summary>
        IEnumerable<IContainer> Containers { get; }
        /// <summary>GenericObjects.</summary>
        IEnumerable<IGenericObject> GenericObjects { get; }
        /// <summary>GenericObjectsCount.</summary>
        int GenericObjectsCount { get; }
        /// <summary>IsComposite.</summary>
        bool IsComposite { get; set; }
        /// <summary>Objects3D.</summary>
        IEnumerable<IObject3D> Objects3D { get; }
        /// <summary>Objects3DCount.</summary>
        int Objects3DCount { get; }
        /// <summary>RemoveGeometryObject.</summary>
        void RemoveGeometryObject(IGenericObject o);
        /// <summary>RemoveGeometryObject.</summary>
        void RemoveGeometryObject(IObject3D o);
    }
}
