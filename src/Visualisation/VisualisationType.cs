/*
 * Holds a visualisation type's ID, its type value and an ordered list of visualisation states, and
 * validates them together.
 */
namespace QuariNex.Components.Model.Visualisation;

using System;
using System.Collections.Generic;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Core;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.CPI.Xml;

public class VisualisationType : CpiPersistence, IVisualisationType
{

  public string ID
  {
    get { return _id; }
    set { _id = value; }
  }

  private string _id;

  public EVisualisationType Type
  {
    get { return _type; }
    set { _type = value; }
  }

  EVisualisationType _type;

  // validates ids and references
  public virtual bool IsValid(ValidationContext context)
  {
    bool isValid = true;

    // This assignment replaces the initial true. ID may have up to 128 characters and the Type
    // name up to 20.
    isValid = CpiValidator.ValidateProperty(this, "ID", ID, 128, false, context);
    isValid &= CpiValidator.ValidateProperty(this, "Type", Type.ToString(), 20, false, context);

    if (context.CanCheckHierachy)
    {
      // States are checked only when hierarchy checks are allowed, and &= keeps checking after a
      // failure.
      foreach (var state in VisStates)
      {
        isValid &= state.IsValid(context);
      }
    }
    return isValid;
  }

  private List<IVisualisationState> _states = new List<IVisualisationState>();

  public IEnumerable<IVisualisationState> VisStates
  {
    get { return _states; }
  }

  public void AddVisualisationState(IVisualisationState state)
  {
    // No null or duplicate check is made, and List.Remove below removes only the first matching
    // state.
    _states.Add(state);
  }

  public void RemoveVisualisationState(IVisualisationState state)
  {
    _states.Remove(state);
  }

}
