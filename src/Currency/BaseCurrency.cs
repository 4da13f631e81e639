/*
 * Holds a currency's name, description, fraction digits and ISO code, with a base class that ties
 * it to CPI persistence, and checks Name and Desc through CpiValidator against length limits of 50
 * and 255.
 */
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.CPI.Core;
using QuariNex.Components.Model.CPI;

namespace QuariNex.Components.Model.Currency
{
  public class BaseCurrency : CpiPersistence, IBaseCurrency
  {
    string _desc;
    byte? _fracDigits;
    string _name;
    byte? _isoCode;

    public BaseCurrency()
    {
    }

    /// <summary>
    /// Sets only description and fraction digits; Name and IsoCode stay null until assigned.
    /// </summary>
    public BaseCurrency(string desc, byte fracdigits)
    {
      _desc = desc;
      _fracDigits = fracdigits;
    }

    public string Name
    {
      get
      {
        return _name;
      }
      set
      {
        _name = value;
      }
    }
    public string Desc
    {
      get
      {
        return _desc;
      }
      set
      {
        _desc = value;
      }
    }

    public byte? FracDigits
    {
      get
      {
        return _fracDigits;
      }
      set
      {
        _fracDigits = value;
      }
    }

    public byte? IsoCode
    {
      get
      {
        return _isoCode;
      }
      set
      {
        _isoCode = value;
      }
    }

    /// <summary>
    /// Uses &amp;= rather than &amp;&amp; so both checks always run and each can report to the
    /// context, even after the first fails.
    /// </summary>
    public bool IsValid(ValidationContext context)
    {
      bool result = true;

      result &= CpiValidator.ValidateProperty(this, "Name", Name, 50, false, context);

      result &= CpiValidator.ValidateProperty(this, "Desc", Desc, 255, true, context);

      return result;
    }
  }
}
