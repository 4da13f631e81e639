/*
 * Holds two colours for a window, a top one and a bottom one.
 */
using QuariNex.Components.CPI;

namespace QuariNex.Components.Model.Visualisation
{
    public class WindowColor : IWindowColor
    {
        #region IWindowColor Members
        /// <summary>
        /// Both colours stay null until set, and the setters store any value without checks.
        /// </summary>
        private IColor _rgbTop;

        public IColor RgbTop
        {
            get { return _rgbTop; }
            set { _rgbTop = value; }
        }

        private IColor _rgbBottom;

        public IColor RgbBottom
        {
            get { return _rgbBottom; }
            set { _rgbBottom = value; }
        }
        #endregion
    }
}
