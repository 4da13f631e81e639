using System.Collections.Generic;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a RootContainer.
    /// </summary>
    public interface IRootContainer : IContainerBase
    {
        /// <summary>Containers.</summary>
        IEnumerable<IContainer> Containers { get; }
        /// <summary>MatrixRotation.</summary>
        double[,] MatrixRotation { get; set; }
        /// <summary>Translation.</summary>
        double[] Translation { get; set; }
        /// <summary>IsTransformationDefined.</summary>
        bool IsTransformationDefined();
        /// <summary>ResetTransformation.</summary>
        void ResetTransformation();
    }
}
