using System;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a CpiContext.
    /// </summary>
    public interface ICpiContext
    {
        /// <summary>ApplicationName.</summary>
        string ApplicationName { get; set; }
        /// <summary>ApplicationVersion.</summary>
        string ApplicationVersion { get; set; }
        /// <summary>CpiFileName.</summary>
        string CpiFileName { get; }
        /// <summary>CpiFileNameAndPath.</summary>
        string CpiFileNameAndPath { get; set; }
        /// <summary>CreatedTime.</summary>
        DateTime CreatedTime { get; set; }
        /// <summary>OriginFileName.</summary>
        string OriginFileName { get; set; }
        /// <summary>ProjectID.</summary>
        string ProjectID { get; set; }
        /// <summary>SourceFormat.</summary>
        string SourceFormat { get; set; }
        /// <summary>Last write time of the file the part was read from, or null.</summary>
        DateTime? LastWriteTime { get; set; }
    }
}
