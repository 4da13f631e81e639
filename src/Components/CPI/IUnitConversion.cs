namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a UnitConversion.
    /// </summary>
    public interface IUnitConversion
    {
        /// <summary>SearchForDigits.</summary>
        byte SearchForDigits(string baseUnit);
        /// <summary>SearchForDigitsMode.</summary>
        EDigitsMode SearchForDigitsMode(string baseUnit);
        /// <summary>SearchForRoundMode.</summary>
        ERoundMode SearchForRoundMode(string baseUnit);
        /// <summary>SearchForUnitWithLU.</summary>
        string SearchForUnitWithLU(string inUnit, ref string outUnit);
    }
}
