namespace QuariNex.Components.Model.Geometry3D
{
    /// <summary>
    /// Aufzählung für mögliche Inkonsistenzen von Polygonen.
    /// </summary>
    public enum EPolygonConsistency
    {
        /// <summary>
        /// Polygon ist in Ordnung.
        /// </summary>
        Ok,

        /// <summary>
        /// Abweichende Anzahl von Punkten in den Polygonen.
        /// </summary>
        PointCountsDiffer,

        /// <summary>
        /// Fläche wurde erkannt, ist aber entartet.
        /// </summary>
        Degenerated,

        /// <summary>
        /// Differierende Koordinaten in Punkt-Reihen.
        /// </summary>
        CoordinatesDiffer,

        /// <summary>
        /// Inkonsistente Ebene des Polygons.
        /// </summary>
        NotPlanar,

        /// <summary>
        /// Polygon ist nicht geschlossen.
        /// </summary>
        Open = 6,

        /// <summary>
        /// Polygon enthält Umklappungen.
        /// </summary>
        Chain = 7,
    }
}
