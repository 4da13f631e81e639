namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a Unit.
    /// </summary>
    public interface IUnit
    {
        /// <summary>BaseUnit.</summary>
        string BaseUnit { get; }
        /// <summary>ConvFactor.</summary>
        double ConvFactor { get; }
        /// <summary>Digits.</summary>
        byte Digits { get; }
        /// <summary>DigitsMode.</summary>
        EDigitsMode DigitsMode { get; }
        /// <summary>Dim.</summary>
        int Dim { get; }
        /// <summary>LinearBaseUnit.</summary>
        string LinearBaseUnit { get; }
        /// <summary>Name.</summary>
        string Name { get; }
        /// <summary>RoundMode.</summary>
        ERoundMode RoundMode { get; }
    }
}
