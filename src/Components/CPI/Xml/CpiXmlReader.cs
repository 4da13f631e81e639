namespace QuariNex.Components.CPI.Xml
{
    /// <summary>
    /// The CPI-XML reader a host creates on its model factory, e.g. new CpiXmlReader(new CpiModelFactory()).
    /// </summary>
    public class CpiXmlReader : CpiXmlReaderBase
    {
        /// <summary>Creates a reader building its objects through the factory.</summary>
        public CpiXmlReader(ICpiModelFactory factory)
            : base(factory)
        {
        }
    }
}
