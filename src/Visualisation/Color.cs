/*
 * Holds a colour as byte R, G and B values plus a float alpha, and offers static helpers for
 * converting between bytes, hex strings and alpha fractions. IsValid checks each channel through
 * CpiValidator, and GetRandomColour draws from a shared static seed, so successive calls give a
 * fixed sequence.
 */
using System;
using System.Linq.Expressions;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Model.CPI;

namespace QuariNex.Components.Model.Visualisation
{
    public class Color : IColor
    {
        /// <summary>
        /// Shared by all calls to GetRandomColour; each call advances it by one.
        /// </summary>
        private static ulong _seed;

        public Color()
        {
            R = 0;
            G = 0;
            B = 0;
            A = 0;
        }

        public Color(int r, int g, int b, float a)
        {
            // The int values are cast to byte, so in an unchecked context 300 becomes 44 rather
            // than failing.
            R = (byte) r;
            G = (byte) g;
            B = (byte) b;
            A = a;
        }

        public Color(byte r, byte g, byte b, float a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public bool IsValid(ValidationContext context)
        {
             // Uses &= so all four checks run and can each report to context, even after one
             // fails.
             var isValid = CpiValidator.ValidateValueRange(this, () => A, A, 0, 1, context);
            isValid &= CpiValidator.ValidateValueRange(this, () => R, R, 0, 255, context);
            isValid &= CpiValidator.ValidateValueRange(this, () => G, G, 0, 255, context);
            isValid &= CpiValidator.ValidateValueRange(this, () => B, B, 0, 255, context);
            return isValid;
        }

        #region Copy & Compare operation

        public void CopyFrom(IColor c)
        {
            // A null source leaves this colour as it was.
            if (c == null) 
                return;

            R = c.R;
            G = c.G;
            B = c.B;
            A = c.A;
        }

        public bool IsEqual(IColor color)
        {
            if (R != color.R) 
                return false;
            if (G != color.G) 
                return false;
            if (B != color.B) 
                return false;
            // Alpha is compared exactly as a float, with no tolerance.
            if (A != color.A) 
                return false;

            return true;
        }

        #endregion

        public static string GetRandomColour()
        {
            const ulong blue = 0xff;
            const ulong green = 0xff00;
            const ulong red = 0xff0000;

            const ulong all = red | green | blue;

            // The seed cycles below 0xFFFFFF and seeds a new Random on each call, so the first
            // call always uses seed 1 and the output sequence repeats from run to run.
            _seed = ++_seed % all;
            var randomnum = new Random((int) _seed);
            // Next returns 0 to 0xFFFFFE, which is written as lowercase hex and left-padded with
            // zeros to six digits, e.g. 0xABC becomes 000abc.
            var value = randomnum.Next((int)all);
            string format = string.Format("{0:x}", value);
            while (format.Length < 6)
            {
                format = "0" + format;
            }
            return format;
        }

        public static string ToHexCode(byte red, byte green, byte blue)
        {
            string retVal = string.Empty;

            // Each byte gives two uppercase digits, so red 10, green 255 and blue 0 give 0AFF00.
            if (red < 0x10) retVal += '0';
            retVal += red.ToString("X");

            if (green < 0x10) retVal += '0';
            retVal += green.ToString("X");

            if (blue < 0x10) retVal += '0';
            retVal += blue.ToString("X");
            return retVal;
        }

        public static string ToHexCode(byte red, byte green, byte blue, byte alpha)
        {
            string retVal = string.Empty;
            
            // Alpha comes first, giving AARRGGBB.
            if (alpha < 0x10) retVal += '0';
            retVal += alpha.ToString("X");

            if (red < 0x10) retVal += '0';
            retVal += red.ToString("X");

            if (green < 0x10) retVal += '0';
            retVal += green.ToString("X");

            if (blue < 0x10) retVal += '0';
            retVal += blue.ToString("X");
            return retVal;
        }

        public static byte[] HexToColor(string hexValue)
        {
            string colorString = hexValue;
            int i = 0;
            byte[] color = new byte[4];

            // Eight characters mean a leading alpha pair; any other length is read as RRGGBB from
            // the start, with alpha set to 255. The result is ordered R, G, B, A, so 80FF0000
            // gives 255, 0, 0, 128.
            if (colorString.Length == 8)
            {
                color[3] = byte.Parse(colorString.Substring(i, 2), System.Globalization.NumberStyles.HexNumber);
                i += 2;
            }
            else
            {
                color[3] = 255;
            }

            color[0] = byte.Parse(colorString.Substring(i, 2), System.Globalization.NumberStyles.HexNumber);
            i += 2;
            color[1] = byte.Parse(colorString.Substring(i, 2), System.Globalization.NumberStyles.HexNumber);
            i += 2;
            color[2] = byte.Parse(colorString.Substring(i, 2), System.Globalization.NumberStyles.HexNumber);

            return color;
        }

        public static float ToTransparency(byte alpha)
        {
            // Inverse of ToAlpha: 255 gives 0 and 0 gives 1.
            return (1.0f - ((float)(alpha) / (float)255));
        }

        public static float ToAlpha(byte alpha)
        {
            // Maps 0..255 onto 0..1, e.g. 51 gives 0.2.
            return ((float)(alpha) / (float)255);
        }

        #region IColor

        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public float A { get; set; }

        #endregion
    }
}
