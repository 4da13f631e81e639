/*
 * Checks that a failed validation returns false and also writes a readable message naming the
 * offending object, property and limit. Each check runs through a helper that captures the UTF-8
 * text written by the validation logger.
 */
using System;
using System.IO;
using System.Text;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.Model.QTO;
using QuariNex.Components.Model.WbsSection;
using Xunit;

namespace QuariNex.Components.Model.Tests
{
    public class ValidationTests
    {
        /// <summary>
        /// Runs the given IsValid method with a context that logs into an in-memory stream, and
        /// returns the captured log along with the result. The log is read before the stream is
        /// disposed.
        /// </summary>
        private static bool Validate(Func<ValidationContext, bool> isValid, out string log)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                bool valid = isValid(new ValidationContext(true, new DefaultValidationLogging(stream)));
                log = Encoding.UTF8.GetString(stream.ToArray());
                return valid;
            }
        }

        [Fact]
        public void PositionWithoutRNoPartIsReportedInvalid()
        {
            Assert.False(Validate(new Position("p1", "Wall").IsValid, out string log));
            Assert.Contains("p1", log);
            Assert.Contains("RNoPart", log);

            // With the third argument given, the same position passes and logs nothing at all.
            Assert.True(Validate(new Position("p1", "Wall", "01.002").IsValid, out log));
            Assert.Equal(string.Empty, log);
        }

        [Fact]
        public void TooLongValueIsReportedWithItsLimit()
        {
            // 51 characters is one more than the limit the message must name.
            Assert.False(Validate(new Position("p1", "Wall", new string('x', 51)).IsValid, out string log));
            Assert.Contains("50", log);
        }

        [Fact]
        public void OutOfRangeValueIsReportedWithItsBounds()
        {
            Assert.False(Validate(new Result { Quality = 7 }.IsValid, out string log));
            Assert.Contains("0 to 6", log);
        }
    }
}
