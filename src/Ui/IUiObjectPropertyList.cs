using System.Collections.Generic;
using System.ComponentModel;

namespace QuariNex.Components.Model.Ui
{
    /// <summary>
    /// Schnittstelle für eine Liste von ObjektProperty-Feldern die angezeigt werden 
    /// können.
    /// </summary>
    public interface IUiObjectPropertyList : ICustomTypeDescriptor
    {
        /// <summary>
        /// Dictonary für alle Feldnamen aus den InterMediaObjects 
        /// </summary>
        Dictionary<string, UiObjectProperty> ObjectPropertyList { get; }
    }
}
