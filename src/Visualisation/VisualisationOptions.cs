using System;
using QuariNex.Components.CPI;
using QuariNex.Components.Model.CPI;

namespace QuariNex.Components.Model.Visualisation
{
    /// @class VisualisationOptions
    /// <summary>
    /// An immutable component which defines the options re the
    /// visualisation e.g. multi-selection mode, rendering quality. Any visualisation 
    /// related parameter will be added to this component, if this options is relevant 
    /// or allowed to use within a data model
    /// </summary>
    public class VisualisationOptions : CpiObject, IVisualisationOptions
    {
        /// <summary>
        /// Defaults at creation are realistic rendering, axis shown, single selection,
        /// user-changeable performance, and all effects off.
        /// </summary>
        private ETransparency _transparency;
        private ERenderMode _renderMode = ERenderMode.Realistic;
        private Boolean _bloom;
        private Boolean _showAxis = true;
        private Boolean _shadow;
        private EMultiSelection _multiSelection = EMultiSelection.Single;
        /// <summary>
        /// Changable lets the end user choose the performance option; any other value fixes it for
        /// the user.
        /// </summary>
        private EPerformance _performance = EPerformance.Changable;
        private Boolean _silhouette;
        /// <summary>
        /// This private field is set only by the named constructor and is separate from the
        /// inherited Name property, which it leaves unset.
        /// </summary>
        private String _name;
        /// <summary>
        /// No window color is created by default, so this stays null until it is set.
        /// </summary>
        private IWindowColor _windowColor;

        public VisualisationOptions() { }

        /// <summary>
        /// The base object is built with no id here, the same as with the parameterless
        /// constructor.
        /// </summary>
        public VisualisationOptions(String name)
        {
            this._name = name;
        }

        #region IVisualisationOptions Members

        /// <summary>
        /// The type of transparent visualisation state option for all visualized objects.
        /// </summary>
        public ETransparency Transparency
        {
            get { return _transparency; }
            set { _transparency = value; }
        }

        /// <summary>
        /// The type of render mode option for all visualized objects.
        /// </summary>
        public ERenderMode RenderMode
        {
            get { return _renderMode; }
            set { _renderMode = value; }
        }

        /// <summary>
        /// Gets or sets the bloom.
        /// </summary>
        /// <value>The bloom.</value>
        public Boolean Bloom
        {
            get { return _bloom; }
            set { _bloom = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether show the coordinate system axis.
        /// </summary>
        /// <value><c>true</c> if show the coordinate system axis, <c>false</c> otherwise.</value>
        public Boolean ShowAxis
        {
            get { return _showAxis; }
            set { _showAxis = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the shadow effect is enabled.
        /// </summary>
        /// <value><c>true</c> if enable shadow effect; otherwise, <c>false</c>.</value>
        public Boolean Shadow
        {
            get { return _shadow; }
            set { _shadow = value; }
        }

        /// <summary>
        /// The type of multi-selection mode for all visualized objects.
        /// </summary>
        public EMultiSelection MultiSelection
        {
            get { return _multiSelection; }
            set { _multiSelection = value; }
        }

        /// <summary>
        /// The type of rendering performance for all visualized objects.
        /// 
        /// If set to <c>EPerformance.Changable</c> an end-user can decide the option hisself
        /// otherwise the end-user could not change this option.
        /// </summary>
        public EPerformance Performance
        {
            get { return _performance; }
            set { _performance = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the silhouette effect is enabled.
        /// </summary>
        /// <value><c>true</c> if the silhouette effect is enabled; otherwise, <c>false</c>.</value>
        public Boolean Silhouette
        {
            get { return _silhouette; }
            set { _silhouette = value; }
        }

        /// <summary>
        /// The color parameters of the window object.
        /// </summary>
        public IWindowColor WindowColor
        {
            get { return _windowColor; }
            set { _windowColor = value; }
        }
        #endregion
    }
}
