/*
 * Wraps a message text in Content, taken either from a string or from an initializer's Name.
 */
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.Model.Logging
{
   
    public class MsgTxt : IMsgTxt
    {
        public MsgTxt(IInitializer initializer):this(initializer.Name)
        {}

        public MsgTxt(string msgText)
        {
            Content = msgText;
        }

        /// <summary>
        /// Starts with an empty Content.
        /// </summary>
        public MsgTxt()
            : this(string.Empty)
        {}

        public string Content
        {
           get; set;
        }

        /// <summary>
        /// Accepts any content, empty or null, without looking at the context.
        /// </summary>
        public bool IsValid(ValidationContext context)
        {
            return true;
        }

    }
}
