using System.Collections.Generic;

namespace QuariNex.Components.CPI.Xml
{
    /// <summary>
    /// One indexed store: the index file, the data file and the in-memory entry table
    /// (key → offset and length in the data file).
    /// </summary>
    public class FileIndex
    {
        /// <summary>Creates an index for the given index and data file.</summary>
        public FileIndex(string indexFile, string dataFile)
        {
            IndexFile = indexFile;
            DataFile = dataFile;
            Entries = new Dictionary<string, KeyValuePair<long, int>>();
        }

        /// <summary>Path of the index file.</summary>
        public string IndexFile { get; private set; }

        /// <summary>Path of the data file.</summary>
        public string DataFile { get; private set; }

        internal Dictionary<string, KeyValuePair<long, int>> Entries { get; private set; }
    }
}
