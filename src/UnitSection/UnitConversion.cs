using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.CPI.Core;

namespace QuariNex.Components.Model.UnitSection
{
	/// <summary>
	/// Converts parts into parts of another unit.
	/// </summary>
	public class UnitConversion
	{
	  /// <summary>
	  /// Cache keyed by lower-cased source unit, then lower-cased destination unit. Failed lookups
	  /// (different dimensions, no matching base unit) are cached too, so they are not searched
	  /// again.
	  /// </summary>
	  private static Dictionary<string, Dictionary<string, UnitConversionValues>> _cachedConversionFactors = new Dictionary<string, Dictionary<string, UnitConversionValues>>();
		/// <summary>
		/// Holds one cached outcome. Factor is numerator divided by denominator; failure entries
		/// carry zeros and a non-Ok Result.
		/// </summary>
		private class UnitConversionValues
		{
			public UnitConversionValues(EUnitConversionResult result)
			{
				Factor = 0.0;
				Numerator = 0.0;
				Denominator = 0.0;
				Result = result;
			}

			public UnitConversionValues(double factor, double numerator, double denominator)
			{
				Factor = factor;
				Numerator = numerator;
				Denominator = denominator;
				Result = EUnitConversionResult.Ok;
			}

			public double Factor { get; private set; }
			public double Numerator { get; private set; }
			public double Denominator { get; private set; }
			public EUnitConversionResult Result { get; private set; }
		}

    /// <summary>
    /// Reads under the lock that AddConversionFactorToCache holds while writing.
    /// </summary>
    private static bool GetCachedConversionFactor(string sourceUnit, string destUnit, out UnitConversionValues existingfactor)
    {
      existingfactor = null;
      Dictionary<string, UnitConversionValues> item;
      lock (_cachedConversionFactors)
      {
        var bSource = _cachedConversionFactors.TryGetValue(sourceUnit, out item);
        if (bSource && item.TryGetValue(destUnit, out existingfactor))
        {
          return true;     
        }
      }
      return false;
    }
    /// <summary>
    /// Write path runs under a lock. The first value stored for a source/destination pair wins and
    /// later ones are ignored.
    /// </summary>
    private static void AddConversionFactorToCache(string sourceUnit, string destUnit, UnitConversionValues convValues)
    {
      Dictionary<string, UnitConversionValues> sourceUnitDic;
      lock (_cachedConversionFactors)
      {
        var succ = _cachedConversionFactors.TryGetValue(sourceUnit, out sourceUnitDic);
        if (!succ)
        {
          sourceUnitDic = new Dictionary<string, UnitConversionValues>();
          _cachedConversionFactors.Add(sourceUnit, sourceUnitDic);        
        }    
        UnitConversionValues existing = null;
        if (!sourceUnitDic.TryGetValue(destUnit, out existing))
        {
          sourceUnitDic.Add(destUnit, convValues);
        }
      }
    }

		/// <summary>
		/// Search for the round mode of the base unit
		/// </summary>
		/// <param name="unitSection">the unit section</param>
		/// <param name="baseUnit">the base unit</param>
		/// <returns>A ERoundMode enum class</returns>
		public static ERoundMode SearchForRoundMode(ICpiUnitSection unitSection, string baseUnit)
		{
			ERoundMode roundMode = ERoundMode.NEAREST;

			IUnit tmpUnit = unitSection.GetUnit(baseUnit);
			if (tmpUnit != null)
			{
				return tmpUnit.RoundMode;
			}

			return roundMode;
		}

		/// <summary>
		/// Search for the digits of the base unit
		/// </summary>
		/// <param name="unitSection">the unit section</param>
		/// <param name="baseUnit">the base unit</param>
		/// <returns>The number of digits</returns>
		public static byte SearchForDigits(ICpiUnitSection unitSection, string baseUnit)
		{
			// Defaults to zero digits when the unit is not defined in the section.
			byte digits = byte.Parse("0");

			IUnit tmpUnit = unitSection.GetUnit(baseUnit);
			if (tmpUnit != null)
			{
				return tmpUnit.Digits;
			}

			return digits;
		}

		/// <summary>
		/// Search for the digits mode of the base unit
		/// </summary>
		/// <param name="unitSection">the unit section</param>
		/// <param name="baseUnit">the base unit</param>
		/// <returns>A EDigitsMode enum class</returns>
		public static EDigitsMode SearchForDigitsMode(ICpiUnitSection unitSection, string baseUnit)
		{
			// Defaults to DECIMAL when the unit is not defined in the section.
			EDigitsMode digitsMode = (EDigitsMode)Enum.Parse(typeof(EDigitsMode), "DECIMAL");

			IUnit tmpUnit = unitSection.GetUnit(baseUnit);
			if (tmpUnit != null)
			{
				return tmpUnit.DigitsMode;
			}

			return digitsMode;
		}

		/// <summary>
		/// Converts a value from the source unit to the destination unit.
		/// </summary>
		public static EUnitConversionResult Convert2Unit(int value, string sourceUnit, string destUnit, CpiUnitSection unitSection, out int convertedValue)
		{
			convertedValue = 0;
			double factor = 1.0;
			double numerator = 1.0;
			double denominator = 1.0;
			EUnitConversionResult result = CalcFactorFromSourceToDest(unitSection, sourceUnit, destUnit, ref factor, ref numerator, ref denominator);

			if (result == EUnitConversionResult.Ok)
			{
				double dblValue = value * factor;
				// The cast truncates toward zero, so 7 * 0.3 = 2.1 gives 2, and -2.1 gives -2.
				convertedValue = (int)dblValue;
			}
			return result;
		}

		/// <summary>
		/// Converts a value from the source unit to the destination unit.
		/// </summary>
		public static EUnitConversionResult Convert2Unit(float value, string sourceUnit, string destUnit, CpiUnitSection unitSection, out float convertedValue)
		{
			convertedValue = 0.0f;
			double factor = 1.0;
			double numerator = 1.0;
			double denominator = 1.0;
			EUnitConversionResult result = CalcFactorFromSourceToDest(unitSection, sourceUnit, destUnit, ref factor, ref numerator, ref denominator);

			if (result == EUnitConversionResult.Ok)
			{
				double dblValue = value * factor;
				convertedValue = (float)dblValue;
			}
			return result;
		}


		/// <summary>
		/// Converts a value from the source unit to the destination unit.
		/// </summary>
		public static EUnitConversionResult Convert2Unit(double value, string sourceUnit, string destUnit, CpiUnitSection unitSection, out double convertedValue)
		{
			convertedValue = 0.0; ;
			double factor = 1.0;
			double numerator = 1.0;
			double denominator = 1.0;
			EUnitConversionResult result = CalcFactorFromSourceToDest(unitSection, sourceUnit, destUnit, ref factor, ref numerator, ref denominator);

			if (result == EUnitConversionResult.Ok)
			{
				convertedValue = value * factor;
			}
			return result;
		}

		public static EUnitConversionResult GetConvFactorAsString(string sourceUnit, string destUnit, CpiUnitSection unitSection, out string strConversionFactor)
		{
			strConversionFactor = string.Empty;
			double factor = 1.0;
			double numerator = 1.0;
			double denominator = 1.0;
			EUnitConversionResult result = CalcFactorFromSourceToDest(unitSection, sourceUnit, destUnit, ref factor, ref numerator, ref denominator);
			if (result == EUnitConversionResult.Ok)
			{
				// The numerator and denominator are formatted as "n/d" with 15 significant digits,
				// which drops the noise of the multiplied factors; the destination unit's digits
				// are for values, and would round a small numerator to 0.
				// Invariant culture keeps the decimal separator a dot whatever the current culture
				// is.
				strConversionFactor = string.Format("{0}/{1}", numerator.ToString("G15", CultureInfo.InvariantCulture), denominator.ToString("G15", CultureInfo.InvariantCulture));
			}
			return result;
		}

    /// <summary>
    /// Rounds to the precision of the given unit. Throws on NaN, on an unknown unit, or on an
    /// unknown round mode.
    /// </summary>
    public static double Round(double value, string baseUnit, ICpiUnitSection unitSection)
		{
      string baseUnitLower = baseUnit.ToLower();
      if (double.IsNaN(value))
      {
        throw new Exception(string.Format("invalid value"));
      }

		  IUnit unit = unitSection.GetUnit(baseUnitLower);
      if (unit == null)
      {
        throw new Exception(string.Format("invalid unit:'{0:s}'", baseUnit));
      }

      ERoundMode roundMode = ((IUnitConversion)unitSection).SearchForRoundMode(baseUnitLower);
      byte digits = ((IUnitConversion)unitSection).SearchForDigits(baseUnitLower);
      EDigitsMode digitsMode = ((IUnitConversion)unitSection).SearchForDigitsMode(baseUnitLower);
      // Negatives are rounded by magnitude and the sign is put back, so FLOOR on -1.25 with one
      // decimal gives -1.2, not -1.3.
      if (value < 0.0)
      {
        return UnitConversion.Round(-value, baseUnitLower, unitSection) * -1.0;
      }
      if (value == 0.0)
      {
        return 0.0;
      }

      double factor = 1.0;
      // FRACTIONAL with digits 3 gives factor 0.01, so results snap to multiples of 100.
      if (digitsMode == EDigitsMode.FRACTIONAL)
      {
        factor = Math.Pow(10.0, -(digits - 1));
      }
      else if (digitsMode == EDigitsMode.DECIMAL)
      {
        // DECIMAL with digits 2 gives factor 100, so 1.234 becomes 1.23 or 1.24.
        factor = Math.Pow(10.0, digits);
      }
      else
      {
        // Significant-digit mode. For value 1234 and digits 2, ceil(log10) is 4, so the factor is
        // 0.01 and the result is 1200 or 1300.
        factor = Math.Pow(10.0, digits - Math.Ceiling(Math.Log10(value)));
      }

      double ret1 = 0.0;
      double ret2 = 0.0;

      // e.g: 1e16 * 1.0 / 10.0 = --> overflow
      if (value > (1e16 / factor))
      {
        return value;
      }

      ret1 = Math.Floor(value * factor) / factor;
      // after calculation with factor ret1 may be greater than value 
      // (e.g. for value=0.01 and digits=15: 0.01*1e15/1e15 = 0.010000000000000002)
      // so we have to correct this to be able to compare with value...
      if (ret1 > value)
      {
        // Nudges the floor result below value by a relative 1e-15, so that ret1 <= value holds for
        // the NEAREST comparison.
        ret1 -= value * 1e-15;
      }

      ret2 = Math.Ceiling(value * factor) / factor;

      // corresponding correction as above
      if (ret2 < value)
      {
        ret2 += value * 1e-15;
      }

      switch (roundMode)
      {
        case ERoundMode.CEILING:
          return ret2;
        case ERoundMode.Commercial:
        case ERoundMode.NEAREST:
          // The 1e-14 relative tolerance makes an exact halfway case round up, so 0.125 with two
          // decimals gives 0.13.
          if (value - ret1 < ret2 - value - 1e-14 * value)
          {
            return ret1;
          }
          return ret2;
        case ERoundMode.FLOOR:
          return ret1;
        default:
          throw new Exception(string.Format("invalid round mode"));
      }
		}

		/// <summary>
		/// Returns the linear base unit and sets outUnit to the unit that carries it. TIME and
		/// DURATION units with no direct linear base unit return an empty string. Throws if the
		/// search finds nothing.
		/// </summary>
		public static string GetUnitWhichHasLU(string inUnit, ICpiUnitSection unitSection, ref string outUnit)
		{
			string luBaseUnit;

			string inUnitLower = inUnit.ToLower();
			// The unit is dereferenced without a null check, so an unknown inUnit throws.
			IUnit unit = unitSection.GetUnit(inUnitLower);

			// unit directly have linear base unit
			luBaseUnit = unit.LinearBaseUnit;
			if (!string.IsNullOrEmpty(luBaseUnit))
			{
				outUnit = inUnitLower;
				return luBaseUnit;
			}

			// unit is time or duration and no lu is found
			if (unit.Dim == (int)EDimension.TIME ||
				unit.Dim == (int)EDimension.DURATION)
			{
				outUnit = "";
				return "";
			}

			string baseUnit = ((IUnitConversion)unitSection).SearchForUnitWithLU(inUnitLower, ref outUnit);

			if (string.IsNullOrEmpty(baseUnit))
			{
				outUnit = "";
				throw new Exception("Unit " + inUnit + " has no relation to a linearBaseUnit");
			}

			return baseUnit;
		}

		/// <summary>
		/// Calculates a factor based on the Unit information in the UnitSection.
		/// </summary>
		/// <param name="sourceUnit">The current unit</param>
		/// <param name="destUnit">The unit to which the current unit should be converted to</param>
		/// <param name="factor">The factor by which the current value has to be multiplied</param>
		/// <param name="numerator">The numerator, which is used by FM for better rounding results</param>
		/// <param name="denominator">The denominator, which is used by FM for better rounding results</param>
		/// <returns>Result of the calculation
		/// <ul>
		///   <li>EUnitConversionResult.Ok if calculation was successful</li>
		///	   <li>EUnitConversionResult.DifferentDimensions if source and dest units have different dimensions</li>
		///	   <li>EUnitConversionResult.NoMatchingBaseUnitFound if no relation between source and dest was found</li>
		/// </ul>
		/// </returns>
	  public static EUnitConversionResult CalcFactorFromSourceToDest(ICpiUnitSection unitSection, string sourceUnit, string destUnit, ref double factor, ref double numerator, ref double denominator)
	  {
	    // Unit names are compared lower-cased throughout. Identical units short-circuit to factor
	    // 1 and are not cached.
	    string sourceUnitLower = sourceUnit.ToLower();
      string destUnitLower = destUnit.ToLower();
			if (sourceUnitLower == destUnitLower)
			{
				factor = 1.0;
				numerator = 1.0;
				denominator = 1.0;
				return EUnitConversionResult.Ok;
			}

      UnitConversionValues value = null;
      bool bFoundNow=GetCachedConversionFactor(sourceUnitLower, destUnitLower, out value);
      if (bFoundNow)
      {
        // A cached null entry is reported as UnknownError.
        if (value == null)
        {
          return EUnitConversionResult.UnknownError;
        }
        else if(value.Result == EUnitConversionResult.Ok)
        {
          factor = value.Factor;
          numerator = value.Numerator;
          denominator = value.Denominator;
        }
        return value.Result;
      }


			IUnit source = unitSection.GetUnit(sourceUnitLower);
      IUnit dest = unitSection.GetUnit(destUnitLower);

			// Undefined source or destination units are returned without caching, so they are
			// looked up again on the next call.
			if (source == null)
			{
				return EUnitConversionResult.SourceUnitNotDefined;
			}
			else if(dest == null)
			{
				return EUnitConversionResult.DestUnitNotDefined;
			}
			else if (source.Dim != dest.Dim)
			{
        AddConversionFactorToCache(sourceUnitLower, destUnitLower, new UnitConversionValues(EUnitConversionResult.DifferentDimensions));
				return EUnitConversionResult.DifferentDimensions;
			}

      //case 1: quick search if source unit has a baseUnit which can be mapped  through unit list
			factor = 1.0;
			numerator = 1.0;
			denominator = 1.0;
			// Walks up the BaseUnit chain, multiplying ConvFactors. For example cm to m with
			// factor 0.01 gives factor 0.01 and numerator 0.01.
			while(source != null && !string.IsNullOrEmpty(source.BaseUnit))
			{
				factor *= source.ConvFactor;
				numerator *= source.ConvFactor;
				if (source.BaseUnit == destUnitLower)
				{
				  AddConversionFactorToCache(sourceUnitLower, destUnitLower, new UnitConversionValues(factor, numerator, denominator));
					return EUnitConversionResult.Ok;
				}
				// A unit that is its own base unit with factor 1 is a root. Stopping here prevents
				// an endless loop.
				if (source.Name.ToLower() == source.BaseUnit && source.ConvFactor == 1.0)
				{
					break;
				}
				source = unitSection.GetUnit(source.BaseUnit);
			}

			factor = 1.0;
			numerator = 1.0;
			denominator = 1.0;

			//case 2: search if any unit is mapped to the source unit as baseUnit and has a baseUnit which can be mapped through the unit list ..
      bool success = LoopUpOverAllUnitsWithBaseUnit(unitSection, sourceUnitLower, destUnitLower, ref factor, ref numerator, ref denominator);
			if (success)
			{
				AddConversionFactorToCache(sourceUnitLower, destUnitLower, new UnitConversionValues(factor, numerator, denominator));
				return EUnitConversionResult.Ok;
			}

			//case 3: search the baseUnit list ...
			factor = 1.0;
			numerator = 1.0;
			denominator = 1.0;

			string tmpUnit = "";
			source = unitSection.GetUnit(sourceUnitLower);
			while(source != null && !string.IsNullOrEmpty(source.BaseUnit))
			{
				// Case 3 walks up the chain and tries a downward search from each ancestor. The
				// state is restored whenever a branch fails.
				if (source.Name.ToLower() == source.BaseUnit && source.ConvFactor == 1.0)
				{
					break;
				}
				factor *= source.ConvFactor;
				numerator *= source.ConvFactor;
				tmpUnit = source.BaseUnit;
				if (tmpUnit == destUnitLower)
				{
					AddConversionFactorToCache(sourceUnitLower, destUnitLower, new UnitConversionValues(factor, numerator, denominator));
					return EUnitConversionResult.Ok;
				}

				double tmpFactor = factor;
				double tmpNumerator = numerator;
				double tmpDenominator = denominator;
				success = LoopUpOverAllUnitsWithBaseUnit(unitSection, tmpUnit, destUnitLower, ref factor, ref numerator, ref denominator);
				if (success)
				{
					AddConversionFactorToCache(sourceUnitLower, destUnitLower, new UnitConversionValues(factor, numerator, denominator));
					return EUnitConversionResult.Ok;
				}
				factor = tmpFactor;
				numerator = tmpNumerator;
				denominator = tmpDenominator;
				source = unitSection.GetUnit(tmpUnit);
			}

			AddConversionFactorToCache(sourceUnitLower, destUnitLower, new UnitConversionValues(EUnitConversionResult.NoMatchingBaseUnitFound));
			return EUnitConversionResult.NoMatchingBaseUnitFound;
		}

	 
    /// <summary>
    /// Search order: first the ancestors of inUnit, then the descendants of inUnit, then the
    /// descendants of each ancestor.
    /// </summary>
    public static string SearchForUnitWithLU(ICpiUnitSection unitSection, string inUnit, ref string outUnit)
		{
		  string inUnitLower = inUnit.ToLower();
			IUnit unit = unitSection.GetUnit(inUnitLower);
			while(unit != null && !string.IsNullOrEmpty(unit.BaseUnit))
			{
				unit = unitSection.GetUnit(unit.BaseUnit);
				// A dangling BaseUnit ends the walk up; the searches below follow.
				if (unit == null)
				{
					break;
				}
				if (!string.IsNullOrEmpty(unit.LinearBaseUnit))
				{
				  outUnit = unit.Name.ToLower();
					return unit.LinearBaseUnit.ToLower();
				}
				if (unit.Name.ToLower() == unit.BaseUnit && unit.ConvFactor == 1.0)
				{
					break;
				}
			}
			string result = LoopUpAndSearchForUnitWithLU(unitSection, inUnitLower, ref outUnit);
			if(!string.IsNullOrEmpty(result))
			{
				return result;
			}

      unit = unitSection.GetUnit(inUnitLower); 
		  string baseUnit = unit.BaseUnit;
			unit = unitSection.GetUnit(baseUnit);
			while(unit != null)
			{
				result = unit.LinearBaseUnit;
				if(!string.IsNullOrEmpty(result))
				{
					outUnit = baseUnit;
					return result;
				}

				result = LoopUpAndSearchForUnitWithLU(unitSection, baseUnit, ref outUnit);
				if(!string.IsNullOrEmpty(result))
				{
					return result;
				}

				if (unit.Name.ToLower() == unit.BaseUnit && unit.ConvFactor == 1.0)
				{
					break;
				}
				baseUnit = unit.BaseUnit;
				unit = unitSection.GetUnit(baseUnit);
			}
			return string.Empty;
		}

		/// <summary>
		/// Depth-first search of units whose BaseUnit is inUnit. outUnit gets the first one with a
		/// LinearBaseUnit, keeping its original case.
		/// </summary>
		private static string LoopUpAndSearchForUnitWithLU(ICpiUnitSection unitSection, string inUnit, ref string outUnit)
		{
			string baseUnit = inUnit.ToLower();
			List<string> listOfNames = new List<string>();
			string result;

			foreach (IUnit unit in unitSection.Units)
			{
				if (unit.BaseUnit == baseUnit)
				{
					result = unit.LinearBaseUnit;
					if(!string.IsNullOrEmpty(result))
					{
					  outUnit = unit.Name;
						return result;
					}
					listOfNames.Add(unit.Name.ToLower());
				}
			}

			if (listOfNames.Count == 0)
			{
				return string.Empty;
			}

			foreach (string name in listOfNames)
			{
				string unitName = name.ToLower();
				IUnit temp = unitSection.GetUnit(unitName);
				// Skips a unit that names itself as base, to avoid recursing on itself. Longer
				// cycles are not guarded against.
				if ((temp != null) && temp.Name.ToLower() != baseUnit)
				{
					result = LoopUpAndSearchForUnitWithLU(unitSection, unitName, ref outUnit);
					if (!string.IsNullOrEmpty(result))
					{
						return result;
					}
				}
			}

			return string.Empty;
		}

	  /// <summary>
	  /// Depth-first descent. On success, factor and denominator hold the product along the path,
	  /// for example m to cm to mm.
	  /// </summary>
	  private static bool LoopUpOverAllUnitsWithBaseUnit(ICpiUnitSection unitSection, string baseUnit, string destUnit, ref double factor, ref double numerator, ref double denominator)
		{
			bool result;
			List<string> listOfNames = new List<string>();
			double tmpFactor = factor;
			double tmpNumerator = numerator;
			double tmpDenominator = denominator;
			string baseUnitLower = baseUnit.ToLower();
      string destUnitLower = destUnit.ToLower();

			foreach (IUnit unit in unitSection.Units)
			{
				if (unit.BaseUnit == baseUnitLower)
				{
					listOfNames.Add(unit.Name.ToLower());
				}
			}

			if (listOfNames.Count == 0)
			{
				return false;
			}

			foreach (string name in listOfNames)
			{
				IUnit unit = unitSection.GetUnit(name.ToLower());
				if (unit == null )
				{
          continue;
				}
				
				string unitName = unit.Name.ToLower();
				if (unitName == baseUnitLower)
				{
          continue;
				}

			  // Going down the hierarchy divides by the child's ConvFactor. The denominator gets
			  // the same factor, so the numerator stays unchanged.
			  factor *= 1.0 / unit.ConvFactor;
			  denominator *= unit.ConvFactor;

				if (unitName == destUnitLower)
				{
					return true;
				}

				result = LoopUpOverAllUnitsWithBaseUnit(unitSection, unitName, destUnitLower, ref factor, ref numerator, ref denominator);
				if (result)
				{
					return true;
				}

				// Backtracks to the values saved on entry before trying the next sibling.
				factor = tmpFactor;
				numerator = tmpNumerator;
				denominator = tmpDenominator;
			}

			return false;
		}
	}


}
