namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a CpiCoreModel.
    /// </summary>
    public interface ICpiCoreModel
    {
        /// <summary>SetUpCoreModels.</summary>
        void SetUpCoreModels(ICpiProject project);
    }
}
