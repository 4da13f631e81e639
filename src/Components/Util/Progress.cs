namespace QuariNex.Components.Util
{
    /// <summary>
    /// Progress state of a file operation, written by the worker and read by e.g. a GUI.
    /// </summary>
    public class Progress
    {
        /// <summary>Number of files the operation will process.</summary>
        public int TotalFileCount { get; set; }

        /// <summary>Name of the file being processed.</summary>
        public string CurrentFile { get; set; }
    }
}
