/*
 * Wraps a Set for UI binding and exposes its name, colour, smart-set rule and element counts as
 * properties that raise change notifications through the base class. Name and Rule write through
 * to the wrapped set, while Colour lives only in the wrapper.
 */
using System.Linq;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.Model.Geometry3D;
using QuariNex.Components.Model.BuildingStructure;
using QuariNex.Components.Util;

namespace QuariNex.Components.Model.Ui
{
    public class GuiElementSet : GuiElement<Set>
    {
        /// <summary>
        /// Property names passed to NotifyPropertyChanged, so listeners can tell which value
        /// changed.
        /// </summary>
        public const string PROPERTY_Name="Name";
        public const string PROPERTY_Rule="Rule";
        public const string PROPERTY_Colour="Colour";
        public const string Property_ElementListNeedsUpdate="ElementListNeedsUpdate";

        /// <summary>
        /// Held only on the wrapper and never written to the wrapped set.
        /// </summary>
        protected string _colour;

        #region Construct/Destruct

        public GuiElementSet()
        {
        }

        public GuiElementSet(Set o)
            : base(o)
        {
        }

        #endregion

        public string Name
        {
            get
            {
                Set o=_value;
                return o.Name;
            }
            set
            {
                Set o=_value;
                // The notification is raised only on a real change, so setting the same name does
                // not fire.
                if(o.Name != value)
                {
                    o.Name=value;
                    NotifyPropertyChanged(PROPERTY_Name);
                }
            }
        }

        public string Colour
        {
            get
            {
                return _colour;
            }
            set
            {
                if(_colour != value)
                {
                    _colour=value;
                    NotifyPropertyChanged(PROPERTY_Colour);
                }
            }
        }

        /// <summary>
        /// True only when the wrapped element is a SmartSet; Rule and ElementListNeedsUpdate give
        /// null or false otherwise.
        /// </summary>
        public bool IsSmartSet
        {
            get
            {
                return Element != null && Element is SmartSet;
            }
        }

        public string Rule
        {
            get
            {
                SmartSet set=Element as SmartSet;
                if(set != null)
                {
                    return set.Rule;
                }
                return null;
            }
            // Does nothing for a non-smart set or an unchanged rule. If assigning throws, the old
            // rule is restored and only Rule is notified, so bound views reload the old text. A
            // successful change also signals ElementListNeedsUpdate, because the smart set's
            // elements depend on the rule.
            set
            {
                SmartSet set=Element as SmartSet;
                if(set != null && set.Rule != value)
                {
                    string oldValue=set.Rule;
                    try
                    {
                        set.Rule=value;
                        NotifyPropertyChanged(PROPERTY_Rule);
                        NotifyPropertyChanged(Property_ElementListNeedsUpdate);
                    }
                    catch
                    {
                        // back to old value
                        set.Rule=oldValue;
                        NotifyPropertyChanged(PROPERTY_Rule);
                    }
                }
            }
        }

        public bool ElementListNeedsUpdate
        {
            get
            {
                SmartSet set=Element as SmartSet;
                if(set != null)
                {
                    return set.ElementListNeedsUpdate;
                }
                return false;
            }
        }

        /// <summary>
        /// ElementList count, then ElementIDs count, joined by a slash; for example 3 listed
        /// elements and 5 IDs gives "3/5".
        /// </summary>
        public virtual string ObjectCount
        {
            get
            {
                return string.Format("{0}/{1}", Element.ElementList.Count(), Element.ElementIDs.Count());
            }
        }

        public virtual string Info
        {
            get
            {
                Set set=_value;
                return string.Format("#objects: {0}/{1}", set.ElementList.Count(), set.ElementIDs.Count());
            }
        }

        #region implementation of interface IGuiElementText

        public override string DisplayText
        {
            get
            {
                return Element.Name;
            }
        }

        public override string ToolTip
        {
            get
            {
                return Element.Name;
            }
        }

        #endregion
    }
}
