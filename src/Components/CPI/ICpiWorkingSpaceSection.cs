using System.Collections.Generic;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a CpiWorkingSpaceSection.
    /// </summary>
    public interface ICpiWorkingSpaceSection
    {
        /// <summary>AddWorkingSpace.</summary>
        void AddWorkingSpace(IWorkingSpace ws);
        /// <summary>FindWorkingSpaceToObject.</summary>
        IWorkingSpace FindWorkingSpaceToObject(string objectId);
        /// <summary>RemoveWorkingSpace.</summary>
        void RemoveWorkingSpace(IWorkingSpace ws);
        /// <summary>WorkingSpaces.</summary>
        IEnumerable<IWorkingSpace> WorkingSpaces { get; }
    }
}
