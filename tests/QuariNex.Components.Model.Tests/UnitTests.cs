/*
 * These tests check UnitConversion against a unit section that is written to a file and read back,
 * so the units used are the ones the reader produces. Each unit names a base unit and a ConvFactor
 * to it, and factors follow these chains up to a shared unit and down again. Rounding and the
 * search for the unit that carries a linear base unit use the same section. Mixed-case names such
 * as "CM" and "YD" are expected to match their units.
 */
using System;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Xml;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.Model.UnitSection;
using Xunit;

namespace QuariNex.Components.Model.Tests
{
    public class UnitTests
    {
        /// <summary>
        /// The unit section of a part read from a file: m (linear base unit), cm and mm below it, ft
        /// and yd in a second branch, km with one digit above it, m2 of another dimension and the
        /// time unit h. The units keep their default round mode (Commercial) and digits (3) unless
        /// named otherwise.
        /// </summary>
        private static CpiUnitSection ReadUnits()
        {
            CpiObjects part = new CpiObjects();
            CpiUnitSection units = (CpiUnitSection)part.ObjectSection.UnitSection;
            units.AddUnit(new Unit { Name = "m", Dim = 1, LinearBaseUnit = "m" });
            units.AddUnit(new Unit { Name = "cm", Dim = 1, BaseUnit = "m", ConvFactor = 0.01 });
            // mm points to cm, not m, so mm = 0.1 * 0.01 = 0.001 m through a two-step chain.
            units.AddUnit(new Unit { Name = "mm", Dim = 1, BaseUnit = "cm", ConvFactor = 0.1 });
            units.AddUnit(new Unit { Name = "ft", Dim = 1, BaseUnit = "m", ConvFactor = 0.3048 });
            // yd points to ft, giving 3 * 0.3048 = 0.9144 m.
            units.AddUnit(new Unit { Name = "yd", Dim = 1, BaseUnit = "ft", ConvFactor = 3 });
            units.AddUnit(new Unit { Name = "km", Dim = 1, BaseUnit = "m", ConvFactor = 1000, Digits = 1 });
            units.AddUnit(new Unit { Name = "m2", Dim = 2 });
            units.AddUnit(new Unit { Name = "h", Dim = (int)EDimension.TIME });
            // These three units have no dimension or base unit and are used only for rounding.
            units.AddUnit(new Unit { Name = "floor", Digits = 1, RoundMode = ERoundMode.FLOOR });
            units.AddUnit(new Unit { Name = "ceiling", Digits = 1, RoundMode = ERoundMode.CEILING });
            units.AddUnit(new Unit { Name = "fractional", Digits = 3, DigitsMode = EDigitsMode.FRACTIONAL });
            string file = TestModels.Write(part, TestModels.NewFolder(), "units.cpixml");
            return (CpiUnitSection)new CpiXmlReader(new CpiModelFactory()).ReadCpiFile(file).ObjectSection.UnitSection;
        }

        private static double Factor(CpiUnitSection units, string source, string dest, out EUnitConversionResult result)
        {
            // All three outputs start at 1 and are passed by reference, and the status comes back
            // separately as the return value.
            double factor = 1, numerator = 1, denominator = 1;
            result = UnitConversion.CalcFactorFromSourceToDest(units, source, dest, ref factor, ref numerator, ref denominator);
            return factor;
        }

        [Fact]
        public void FactorsFollowTheBaseUnitChainsUpAndDown()
        {
            CpiUnitSection units = ReadUnits();

            Assert.Equal(0.01, Factor(units, "CM", "m", out EUnitConversionResult result), 12);
            // m to mm is 1 / 0.001 = 1000.
            Assert.Equal(1000, Factor(units, "m", "mm", out result), 9);
            // yd is 0.9144 m and cm is 0.01 m, so the factor is 0.9144 / 0.01 = 91.44.
            Assert.Equal(91.44, Factor(units, "yd", "cm", out result), 9);
            Assert.Equal(0.001 / 0.9144, Factor(units, "mm", "yd", out result), 12);
            Assert.Equal(EUnitConversionResult.Ok, result);
            Factor(units, "m", "m2", out result);
            // m has dimension 1 and m2 has dimension 2, so no factor is given.
            Assert.Equal(EUnitConversionResult.DifferentDimensions, result);
            Factor(units, "inch", "m", out result);
            Assert.Equal(EUnitConversionResult.SourceUnitNotDefined, result);
            Factor(units, "m", "inch", out result);
            // The undefined unit is reported on the side where it appears, source or destination.
            Assert.Equal(EUnitConversionResult.DestUnitNotDefined, result);

            Assert.Equal(EUnitConversionResult.Ok, UnitConversion.Convert2Unit(2.5, "m", "cm", units, out double d));
            Assert.Equal(250, d, 9);
            // the int overload truncates: 7 yd are 6.4008 m
            UnitConversion.Convert2Unit(7, "yd", "m", units, out int i);
            Assert.Equal(6, i);
            Assert.Equal(EUnitConversionResult.DifferentDimensions, UnitConversion.Convert2Unit(1.0, "m2", "m", units, out d));
            // On a failed conversion the output is 0.
            Assert.Equal(0, d);

            // numerator and denominator are given whole, whatever the digits of the destination unit
            Assert.Equal(EUnitConversionResult.Ok, UnitConversion.GetConvFactorAsString("yd", "cm", units, out string text));
            Assert.Equal("0.9144/0.01", text);
            UnitConversion.GetConvFactorAsString("cm", "km", units, out text);
            // Example: cm is 0.01 m and km is 1000 m, and the one digit set for km does not
            // shorten either number.
            Assert.Equal("0.01/1000", text);
        }

        [Fact]
        public void RoundFollowsTheModeAndDigitsOfTheUnit()
        {
            CpiUnitSection units = ReadUnits();

            // Commercial (the default): halves round away from zero
            Assert.Equal(1.235, UnitConversion.Round(1.2345, "cm", units), 12);
            Assert.Equal(-1.235, UnitConversion.Round(-1.2345, "CM", units), 12);
            // With 3 digits, 1.2344 rounds down to 1.234.
            Assert.Equal(1.234, UnitConversion.Round(1.2344, "cm", units), 12);
            // FLOOR with one digit takes -1.25 to -1.2.
            Assert.Equal(-1.2, UnitConversion.Round(-1.25, "floor", units), 12);
            // CEILING with one digit takes 1.21 up to 1.3.
            Assert.Equal(1.3, UnitConversion.Round(1.21, "ceiling", units), 12);
            // FRACTIONAL with 3 digits turns 1249 into 1200.
            Assert.Equal(1200, UnitConversion.Round(1249, "fractional", units), 9);
            Assert.Equal(0, UnitConversion.Round(0, "cm", units));
            // NaN and an unknown unit both raise a plain Exception rather than a NaN or default
            // result.
            Assert.Throws<Exception>(() => UnitConversion.Round(double.NaN, "cm", units));
            Assert.Throws<Exception>(() => UnitConversion.Round(1, "inch", units));
        }

        [Fact]
        public void UnitWithLinearBaseUnitIsFoundAlongTheChain()
        {
            CpiUnitSection units = ReadUnits();

            string found = null;
            // mm leads through cm to m, the unit with LinearBaseUnit set, and the name comes back
            // both as the return value and in the ref argument.
            Assert.Equal("m", UnitConversion.GetUnitWhichHasLU("mm", units, ref found));
            Assert.Equal("m", found);
            // YD leads through ft to m.
            Assert.Equal("m", UnitConversion.GetUnitWhichHasLU("YD", units, ref found));
            Assert.Equal("m", found);
            // h has no chain to a linear base unit, so both results are the empty string.
            Assert.Equal(string.Empty, UnitConversion.GetUnitWhichHasLU("h", units, ref found));
            Assert.Equal(string.Empty, found);
            // m2 throws instead of returning empty as h does.
            Assert.Throws<Exception>(() => UnitConversion.GetUnitWhichHasLU("m2", units, ref found));
        }
    }
}
