namespace QuariNex.Components.CPI.Xml
{
    /// <summary>
    /// Stored geometry of one object: its id and the geometry XML written by CpiXmlWriter.WriteObject3DData.
    /// </summary>
    public class GeometryProperties
    {
        /// <summary>ID of the object the geometry belongs to.</summary>
        public string RefID { get; set; }

        /// <summary>The geometry XML fragment.</summary>
        public string GeometryXMLData { get; set; }
    }
}
