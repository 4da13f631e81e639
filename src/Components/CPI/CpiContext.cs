using System;
using System.IO;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// File-level metadata of a model part. Equality is by reference (one instance per file).
    /// </summary>
    public class CpiContext : ICpiContext
    {
        /// <summary>Name of the application that wrote the file.</summary>
        public string ApplicationName { get; set; }

        /// <summary>Version of the application that wrote the file.</summary>
        public string ApplicationVersion { get; set; }

        /// <summary>Path of the file the part belongs to.</summary>
        public string CpiFileNameAndPath { get; set; }

        /// <summary>File name without folder, taken from CpiFileNameAndPath ("" when unset).</summary>
        public string CpiFileName
        {
            get { return string.IsNullOrEmpty(CpiFileNameAndPath) ? string.Empty : Path.GetFileName(CpiFileNameAndPath.Replace('\\', '/')); }
        }

        /// <summary>Creation time written in the file.</summary>
        public DateTime CreatedTime { get; set; }

        /// <summary>Project ID written in the file.</summary>
        public string ProjectID { get; set; }

        /// <summary>Name of the file the model was converted from.</summary>
        public string OriginFileName { get; set; }

        /// <summary>Format of the source the model came from (e.g. "cpi").</summary>
        public string SourceFormat { get; set; }

        /// <summary>Last write time of the file when it was read, or null.</summary>
        public DateTime? LastWriteTime { get; set; }

        /// <summary>Copies every value from another context.</summary>
        public void CopyFrom(ICpiContext other)
        {
            ApplicationName = other.ApplicationName;
            ApplicationVersion = other.ApplicationVersion;
            CpiFileNameAndPath = other.CpiFileNameAndPath;
            CreatedTime = other.CreatedTime;
            ProjectID = other.ProjectID;
            OriginFileName = other.OriginFileName;
            SourceFormat = other.SourceFormat;
            LastWriteTime = other.LastWriteTime;
        }
    }
}
