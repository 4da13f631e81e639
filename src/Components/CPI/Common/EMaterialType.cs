namespace QuariNex.Components.CPI.Common
{
  /// <summary>
  /// Defines enumeration EMaterialType (with the following constant literals):
  /// <li>Default</li>
  /// <li>Negative</li>
  /// <li>Space</li>
  /// </summary>
  public enum EMaterialType
  {
    /// <summary />
    Default = 0,
    /// <summary />
    Negative,
    /// <summary />
    Space
  }
}
