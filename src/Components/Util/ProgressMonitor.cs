namespace QuariNex.Components.Util
{
    /// <summary>
    /// Progress and cancel channel shared by a project and its reader/writer.
    /// </summary>
    public class ProgressMonitor
    {
        private readonly Progress _progress = new Progress();
        private volatile bool _interrupt;

        /// <summary>Current progress state.</summary>
        public Progress Progress
        {
            get { return _progress; }
        }

        /// <summary>Set to ask the running operation to stop; safe to set from another thread.</summary>
        public bool Interrupt
        {
            get { return _interrupt; }
            set { _interrupt = value; }
        }
    }
}
