using System.Collections.Generic;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Working-space section: the working spaces of a model part, at most one per object.
    /// </summary>
    public class CpiWorkingSpaceSection : CpiBaseSection, ICpiWorkingSpaceSection
    {
        private readonly List<IWorkingSpace> _workingSpaces = new List<IWorkingSpace>();

        /// <summary>The working spaces in insertion order.</summary>
        public IEnumerable<IWorkingSpace> WorkingSpaces
        {
            get { return _workingSpaces; }
        }

        /// <summary>Adds a working space; one for the same (non-null) object ID is replaced in place.</summary>
        public void AddWorkingSpace(IWorkingSpace ws)
        {
            IWorkingSpace old = ws.WorkingSpaceObjectID == null ? null : FindWorkingSpaceToObject(ws.WorkingSpaceObjectID);
            if (old != null)
            {
                _workingSpaces[_workingSpaces.IndexOf(old)] = ws;
            }
            else
            {
                _workingSpaces.Add(ws);
            }
        }

        /// <summary>The working space whose object has this ID, or null.</summary>
        public IWorkingSpace FindWorkingSpaceToObject(string objectId)
        {
            return _workingSpaces.Find(ws => ws.WorkingSpaceObjectID == objectId);
        }

        /// <summary>Removes the working space.</summary>
        public void RemoveWorkingSpace(IWorkingSpace ws)
        {
            _workingSpaces.Remove(ws);
        }

        /// <summary>True when no working space is held.</summary>
        public override bool IsEmpty()
        {
            return _workingSpaces.Count == 0;
        }
    }
}
