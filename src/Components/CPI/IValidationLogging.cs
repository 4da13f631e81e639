namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a ValidationLogging.
    /// </summary>
    public interface IValidationLogging
    {
        /// <summary>Format.</summary>
        string Format(string format, params object[] args);
        /// <summary>Write.</summary>
        void Write(object validatedObject, string propName, object propValue, string errorMsg);
    }
}
