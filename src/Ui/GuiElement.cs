using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Model.CPI;

namespace QuariNex.Components.Model.Ui
{
    /// <summary>
    /// Wraps a model value for display; the value may stay unset when the parameterless constructor
    /// is used.
    /// </summary>
    public abstract class GuiElement<TValue>
        : GuiElementBase
    {
        #region Fields

        /// <summary>
        /// Value representing element.
        /// </summary>
        protected TValue _value;
        #endregion Fields

        #region Construction
        /// <summary>
        /// Create a element model node with the given element information.
        /// </summary>
        /// <param name="value">Value used to identify element</param>
        public GuiElement(TValue value)
        {
            _value = value;
        }
        /// <summary>
        /// Create a empty element model node with the given element information.
        /// </summary>
        public GuiElement()
        {
        }
        #endregion Construction

        #region Properties

        public TValue Element
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        /// <summary>
        /// Only values of type CpiObject carry a deleted flag; anything else, including null,
        /// reports false.
        /// </summary>
        public bool Deleted
        {
            get
            {
                CpiObject cpiobj = Element as CpiObject;
                if (cpiobj != null)
                {
                    return cpiobj.Deleted;
                }
                else
                {
                    return false;
                }
            }
        }
        #endregion Properties
    }

    public class GuiElementModelPart
        : GuiElement<CpiObjects>
    {
        public GuiElementModelPart()
        {
        }

        public GuiElementModelPart(CpiObjects o)
            : base(o)
        {
        }

        /// <summary>
        /// The display name is the project ID taken from the objects' context. An unset value makes
        /// this throw NullReferenceException.
        /// </summary>
        public string Name
        {
            get
            {
                return _value.Context.ProjectID;
            }
        }
    }
}
