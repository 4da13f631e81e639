/*
 * Holds two string identifiers, left and right, which both start as empty strings when none are
 * given, and validates both through CpiValidator with the same arguments, returning true only when
 * each passes.
 */
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.CPI.Core;
using QuariNex.Components.Model.CPI;


namespace QuariNex.Components.Model {

    public class Pair : CpiPersistence,IObjPair {
        public Pair() {
            IDLeft = string.Empty;
            IDRight = string.Empty;
        }

        public Pair(string idLeft,string idRight) {
            IDLeft = idLeft;
            IDRight = idRight;
        }

        public string IDLeft { get; set;}
        public string IDRight { get; set;}


        public bool IsValid(ValidationContext context) {
            bool validationRes = CpiValidator.ValidateProperty(this, "IDLeft", IDLeft, 128, false, context);
            // On bools, &= evaluates both sides, so the right identifier is still checked and
            // reported to the context even when the left one has already failed.
            validationRes &= CpiValidator.ValidateProperty(this, "IDRight", IDRight, 128, false, context);

            return validationRes;
        }

    }
}
