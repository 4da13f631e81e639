/*
 * Forms a tree of view containers, each holding its own views and child containers. Views are
 * added and read only through the IViewContainer interface, while child containers are managed by
 * public add and remove methods. When the context allows hierarchy checks, IsValid walks the tree
 * recursively. It validates each view and each child container, and those validate their own
 * contents.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Util;


namespace QuariNex.Components.Model.Visualisation
{
    public class ViewContainer : Model.CPI.CpiObject, IViewContainer
    {
        private List<IView> _views = new List<IView>();
        private List<IViewContainer> _list = new List<IViewContainer>();

        #region Constructors
        
        public ViewContainer(): base(){ }

        public ViewContainer(string id, string name): base(id,name){ }

        public ViewContainer(IInitializer initializer) : this(initializer.Id, initializer.Name) { }

        #endregion

        #region IViewContainer Members

        public IEnumerable<IViewContainer> ViewContainers { get { return _list;} }

        public void AddViewContainer(IViewContainer container)
        {
            _list.Add(container);
        }

        /// <summary>
        /// Removes only the first matching entry and does nothing if the container is absent.
        /// </summary>
        public void RemoveViewContainer(IViewContainer container)
        {
            _list.Remove(container);
        }

        #endregion


        /// <summary>
        /// Each view and child must also implement ICpiObject for the casts to succeed, and a
        /// container added twice is validated twice.
        /// </summary>
        public override bool IsValid(ValidationContext context)
        {
            bool b = base.IsValid(context);

            if (context.CanCheckHierachy)
            {
                foreach (IView view in _views)
                {
                    b &= ((ICpiObject)view).IsValid(context);
                }

                if (ViewContainers.Count() > 0)
                {
                    foreach (IViewContainer vc in ViewContainers)
                    {
                        b &= ((ICpiObject)vc).IsValid(context);
                    }
                }
            }

            return b;
        }

        IEnumerable<IView> IViewContainer.Views
        {
            get
            {
                return _views;
            }
        }

        [Obsolete("This method is obsolete; Use property ViewsCount instead!!")]
        int IViewContainer.CountViews()
        {
            return _views.Count;
        }

        /// <summary>
        /// Gives the same count as the explicit CountViews.
        /// </summary>
        public int ViewsCount 
        {
            get { return _views.Count; }
        }

        void IViewContainer.AddView(IView view)
        {
            _views.Add(view as View);
        }
    }
}
