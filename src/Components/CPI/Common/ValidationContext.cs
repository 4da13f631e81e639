using QuariNex.Components.CPI;

namespace QuariNex.Components.CPI.Common
{
    /// <summary>
    /// Settings of one validation run, handed to every IsValid call.
    /// </summary>
    public class ValidationContext
    {
        /// <summary>
        /// Creates a context that checks children too when canCheckHierachy is set, and reports
        /// each failure to the logging provider when one is given.
        /// </summary>
        public ValidationContext(bool canCheckHierachy, IValidationLogging loggingProvider)
        {
            CanCheckHierachy = canCheckHierachy;
            LoggingProvider = loggingProvider;
        }

        /// <summary>Whether validation descends into the children of an object.</summary>
        public bool CanCheckHierachy { get; }

        /// <summary>The sink for validation failures, or null.</summary>
        public IValidationLogging LoggingProvider { get; }
    }
}
