using System.Collections.Generic;
using System.Linq;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Model.CPI;

namespace QuariNex.Components.Model.BuildingStructure
{
    /// <summary>
    /// Defines a type of BsElement.
    /// </summary>
    public class BsType : CpiObject, IBsType
    {
        #region Fields

        private List<BsType> _subTypes;

        #endregion

        /// <summary>
        /// String category name unique identifier.
        /// </summary>
        /// <seealso cref="Name"/>
        public string Type { get; set; }

        /// <summary>
        /// Gets the collection of sub types defined at a deeper level in the hierarchy.
        /// </summary>
        public IEnumerable<IBsType> SubTypes
        {
            get
            {
                // The list is created lazily, so SubTypes never returns null and an unused type
                // allocates nothing.
                if (_subTypes == null)
                {
                    _subTypes = new List<BsType>();
                }

                return _subTypes.Cast<IBsType>();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BsType"/> class.
        /// </summary>
        /// <param name="id">The string elementId assigned to this category.</param>
        /// <param name="name">The string display name corresponding to this element.</param>
        public BsType(string id, string name)
            : base(id, name)
        {
            // Left null on purpose; IsValid reports this until a caller sets it.
            Type = null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BsType"/> class.
        /// </summary>
        /// <param name="initializer">The type initializer.</param>
        public BsType(IInitializer initializer) : this(initializer.Id, initializer.Name)
        {
            
        }

        /// <summary>
        /// Adds a sub type of type <see cref="IBsType"/>.
        /// </summary>
        /// <param name="type">The sub type to be added.</param>
        public void AddSubType(IBsType type)
        {
            // A non-BsType argument is stored as null, and IsValid would then throw while walking
            // the subtypes. Duplicates are not checked.
            var bsType = type as BsType;

            if (_subTypes == null)
            {
                _subTypes = new List<BsType>();
            }
            _subTypes.Add(bsType);
        }

        /// <summary>
        /// Determines if the current instance is a valid BsType object.
        /// </summary>
        /// <param name="context">The validation context.</param>
        /// <returns><c>True</c> if valid; else <c>False</c>.</returns>
        public override bool IsValid(ValidationContext context)
        {
            // Accumulated with &= rather than short-circuiting, so every failing property is
            // logged in a single pass.
            bool isValid = base.IsValid(context);

            isValid &= CpiValidator.ValidateProperty(this, "Type", Type, 50, false, context);

            // Subtypes are validated recursively only when the context allows; a cycle among
            // subtypes would recurse without end.
            if (context.CanCheckHierachy)
            {
                foreach (IBsType bsType in SubTypes)
                {
                    isValid &= bsType.IsValid(context);
                }
            }

            return isValid;
        }
    }
}
