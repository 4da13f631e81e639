using System.Collections.Generic;

namespace QuariNex.Components.CPI
{
    /// <summary>
    /// Contract of a ViewContainer.
    /// </summary>
    public interface IViewContainer
    {
        /// <summary>AddView.</summary>
        void AddView(IView view);
        /// <summary>CountViews.</summary>
        int CountViews();
        /// <summary>Views.</summary>
        IEnumerable<IView> Views { get; }
    }
}
