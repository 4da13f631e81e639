namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a ContentUpgrade.
    /// </summary>
    public interface IContentUpgrade
    {
        /// <summary>Upgrades a property read from a file.</summary>
        void Upgrade(CpiPropertyProperties prop, ICpiSection section, Xml.CpiXmlReaderBase cpiXmlReader);
    }
}
