/*
 * Generic CPI object that can sit inside a container. It exposes its parent and can find the
 * outermost composite container above it, and it leaves validation to the base class.
 */
using System;
using System.Runtime.CompilerServices;

using QuariNex.Components.Util.Geometry2D;

using Common = QuariNex.Components.CPI.Common;

namespace QuariNex.Components.Model.CPI
{
    using ModelBase;

    public class GenericObject : CpiObject, QuariNex.Components.CPI.IGenericObject
    {
        
        /// <summary>
        /// GetCompositeObject climbs this link only while the parent is a Model.CPI.Container; any
        /// other IContainer ends the climb.
        /// </summary>
        public QuariNex.Components.CPI.IContainer Parent { get; set; }

        public GenericObject()
        {
        }

        #region "ctor"

        public GenericObject(String id, String name) : base(id, name)
        {
        }

        /// <summary>
        /// Takes only Name from g; Parent and the other members keep the values the parameterless
        /// base constructor gives them.
        /// </summary>
        public GenericObject(GenericObject g)
        {
            this.Name = g.Name;
        }

        #endregion

        #region Composite key


        /// <summary>
        /// Walks up the parents while each one is a composite Container and keeps the last one
        /// reached. The walk stops at the first parent that is not composite or not a Container.
        /// Example: parent A is composite, A's parent B is composite and B's parent C is not, so
        /// the result is B. If the direct parent is not composite, the result is this, or null when
        /// onlyComposite is true.
        /// </summary>
        public Model.CPI.CpiObject GetCompositeObject(bool onlyComposite)
        {
            // find the outemost container
            Model.CPI.Container comp = null;
            for (Model.CPI.Container c = this.Parent as Model.CPI.Container;
                c != null && c.IsComposite; c = c.Parent as Model.CPI.Container)
            {
                comp = c;
            }

            // return this if there is no composite object in the hierarchy
            if (comp == null && !onlyComposite)
            {
                return this;
            }

            // return the composite key
            return comp;
        }

    #endregion

    #region IObject
        public override bool IsValid(QuariNex.Components.CPI.Common.ValidationContext context)
        {
            return base.IsValid(context);
        }
        #endregion
    }
}
