/*
 * GUI wrapper for a CPI Property whose display text and tooltip are both the property's Name, so
 * the two always show the same string.
 */
using QuariNex.Components.CPI;

namespace QuariNex.Components.Model.Ui
{
    #region GuiElement

    public class GuiElementProperty : GuiElement<Model.CPI.Property>
    {
        public GuiElementProperty()
        {
        }

        public GuiElementProperty(Model.CPI.Property o)
            : base(o)
        {
        }

        public override string DisplayText
        {
            get { return Element.Name; }
        }

        public override string ToolTip
        {
            get { return Element.Name; }
        }
    }

    #endregion
}
