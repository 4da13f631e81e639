namespace QuariNex.Components.Model.UnitSection
{
    /// <summary>
    /// Beschreibt die möglichen Ergebnisse einer Einheitenumrechnung.
    /// </summary>
    public enum EUnitConversionResult
    {
        /// <summary>
        /// Erfolgreich, der Übersetzungsausdruck ist gültig.
        /// </summary>
        Ok,

        /// <summary>
        /// Die Quelleinheit ist nicht (richtig) definiert.
        /// </summary>
        SourceUnitNotDefined,

        /// <summary>
        /// Die Zieleinheit ist nicht (richtig) definiert.
        /// </summary>
        DestUnitNotDefined,

        /// <summary>
        /// Eine Umrechnung in eine Basiseinheit (z.B. Pascal, Meter, ...) ist nicht möglich, da die 
        /// nötigen Information fehlen.
        /// </summary>
        NoMatchingBaseUnitFound,

        /// <summary>
        /// Die Dimensionen der Quelle und des Ziels sind nicht vergleichbar/konvertierbar.
        /// </summary>
        DifferentDimensions,

        /// <summary>
        /// Irgendein undefinierter Fehler.
        /// </summary>
        UnknownError,
    }
}
