/*
 * Holds the visual state, material ID and visibility of an item, with visibility on by default,
 * and validates the state and material ID.
 */
using System;

using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.CPI.Core;

namespace QuariNex.Components.Model.Visualisation
{
    public class VisualisationState : CpiPersistence, IVisualisationState
    {
        private VisState _visState;

        public VisState VisState
        {
            get { return _visState; }
            set { _visState = value; }
        }

        private String _matID;

        public String MatID
        {
            get { return _matID; }
            set { _matID = value; }
        }

        private bool _visible = true;

        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; }
        }

        /// <summary>
        /// Not an override, so no base validation runs. The first check assigns rather than
        /// combines, and MatID is passed a limit of 128.
        /// </summary>
        public bool IsValid(ValidationContext context)
        {
            bool b = true;
            b = Model.CPI.CpiValidator.ValidateProperty(this, "State", this.VisState, false, context);
            b &= Model.CPI.CpiValidator.ValidateProperty(this, "MatID", MatID, 128, true, context);
            return b;
        }
    }
}
