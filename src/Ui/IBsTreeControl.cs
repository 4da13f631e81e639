namespace QuariNex.Components.Model.Ui
{
    /// <summary>
    /// Schnittstelle für ein Tree Control eines Hauses, um Systemabhängig auf die (Model-)
    /// Visualisierungsdaten zugreifen zu können.
    /// </summary>
    public interface IBsTreeControl
    {
        /// <summary>
        /// Daten-Container mit den Daten der sichtbaren Hierarchie und den zugehörigen (Model-)
        /// Visualisierungsdaten.
        /// </summary>
        GuiModelBsTree GuiModel { set; }

        /// <summary>
        /// Markiert im angezeigten Tree die Elemente, die in der Liste der selektierten Elemente
        /// des (Model-)Visualisierungsdatencontainers enthalten sind.
        /// </summary>
        void MarkSelectedInHierarchy();
    }
}
