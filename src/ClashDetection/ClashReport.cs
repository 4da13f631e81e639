using System.Collections;
using System.Collections.Generic;
using System.Linq;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.Model.ClashDetection
{
  /// <summary>
  /// The CPI equivalent element to the Clash Report DB entity object.
  /// </summary>
  public class ClashReport : CPI.CpiObject, IClashReport
  {
    #region private members

    /// <summary>
    /// Runs are kept as IClashRun. ResolveReferences casts each one to ClashRun.
    /// </summary>
    private List<IClashRun> _clashRuns = new List<IClashRun>();
    /// <summary>
    /// Groups are stored as the concrete ClashGroup, so ClashGroupList can hand out the live list.
    /// </summary>
    private List<ClashGroup> _clashGroups = new List<ClashGroup>();
    #endregion

    public ClashReport(string id, string name)
      : base(id, name)
    {
    }

    public ClashReport(IInitializer initializer)
      : base(initializer.Id, initializer.Name)
    {
    }

    #region IClashReport Members
    /// <summary>
    /// Gets all the Clash Runs in a given Clash Report, these runs are the basis for the Clash Groups inside the report.
    /// </summary>
    /// <value>The clash runs.</value>
    public IEnumerable<IClashRun> ClashRuns
    {
      get { return _clashRuns; }
    }

    /// <summary>
    /// Adds a Clash Run to the Clash Report.
    /// </summary>
    /// <param name="run">The Clash Run.</param>
    public void AddRun(IClashRun run)
    {
      _clashRuns.Add(run);
    }
    /// <summary>
    /// Removes a Clash Run from the Clash Report.
    /// </summary>
    /// <param name="run">The Clash Run.</param>
    public void RemoveRun(IClashRun run)
    {
      _clashRuns.Remove(run);
    }
    /// <summary>
    /// Returns a list of all existing Clash Groups in the report.
    /// </summary>
    /// <value>The clash group list.</value>
    public List<ClashGroup> ClashGroupList
    {
      // Returns the internal list itself, so changes made through it change the report.
      get { return _clashGroups; }
    }

    /// <summary>
    /// Returns a list of all existing Clash Groups in the report.
    /// </summary>
    /// <value>The clash groups.</value>
    public IEnumerable<IClashGroup> ClashGroups
    {
      get { return _clashGroups.Cast<IClashGroup>(); }
    }

    /// <summary>
    /// Adds a Clash Group to the Clash Report.
    /// </summary>
    /// <param name="group">The Clash Group.</param>
    public void AddClashGroup(IClashGroup group)
    {
      // An argument that is not a ClashGroup is stored as null, because of the "as" cast.
      _clashGroups.Add(group as ClashGroup);
    }
    /// <summary>
    /// Removes a Clash Group from the Clash Report.
    /// </summary>
    /// <param name="group">The Clash Group.</param>
    public void RemoveClashGroup(IClashGroup group)
    {
      // The "as" cast turns a non-ClashGroup argument into null, so a null entry would be removed
      // instead.
      _clashGroups.Remove(group as ClashGroup);
    }

    /// <summary>
    /// Runs resolve against the project and groups against the clash section. A run that is not a
    /// ClashRun, or a null group entry, makes the cast result null and the call throws.
    /// </summary>
    public void ResolveReferences(CPI.Project cpiproject, CpiClashSection clashSection)
    {
      foreach (IClashRun run in _clashRuns)
      {
        ClashRun cr = run as ClashRun;
          cr.ResolveReferences(cpiproject);
      }

      foreach (IClashGroup grp in _clashGroups)
      {
        ClashGroup cg = grp as ClashGroup;
        cg.ResolveReferences(clashSection);
      }
    }
    #endregion

    #region ICpiObject Members
    /// <summary>
    /// Checks whether this instance is valid. This method ignores asynchronous actions whose result
    /// is not available at this point of time.
    /// </summary>
    /// <remarks>
    /// A CPI containes has to be checked with this method to prevent state changes caused by the CPI checker.
    /// </remarks>
    /// <exception cref="T:System.InvalidOperationException"></exception>
    public override bool IsValid(ValidationContext context)
    {
      // The base checks always run. Groups and runs are checked only when the context allows a
      // hierarchy check, and every child is checked even after one fails.
      bool isValid = base.IsValid(context);
      if (context.CanCheckHierachy)
      {
        foreach (IClashGroup g in ClashGroups)
          isValid &= g.IsValid(context);
        foreach (IClashRun r in ClashRuns)
          isValid &= r.IsValid(context);
      }

      return isValid;
    }
    #endregion
  }
}
