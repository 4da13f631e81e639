namespace QuariNex.Components.Model.Ui
{
    /// <summary>
    /// Unabhängige Darstellung eines Items in einem Tree Control (Systemübergreifend einsetzbar).
    /// Minimal festgelegte Eigenschaften für ein Tree-Item. Soll wirklich nur Möglichkeiten geben,
    /// ein Item anzeigen zu lassen.
    /// </summary>
    public interface IUiElement
    {
        /// <summary>
        /// Anzuzeigender Text.
        /// </summary>
        string DisplayText { get; }

        /// <summary>
        /// Zusätzliche Anzeige mit erweiterten Informationen.
        /// </summary>
        string ToolTip { get; }
    }
}
