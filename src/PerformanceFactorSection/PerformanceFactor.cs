/*
 * Describes a performance factor with a description, unit, effort, crew size and equipment, built
 * on the shared validated-object base. Equipment starts as a new Equipment instance, while effort
 * and crew size stay null until assigned. IsValid adds checks for the text fields and, when the
 * context allows hierarchy checks, validates the effort.
 */
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Util;

namespace QuariNex.Components.Model.PerformanceFactorSection
{
    public class PerformanceFactor : Model.CPI.CpiObject, IPerformanceFactor
    {
          private string _description;
          private string _unit;
          private IEffort _effort;
          private ICrewSize _crewSize;
          private IEquipment _equipment = new Equipment();

         #region IPerformanceFactor Members

          public string Description
          {
              get { return _description; }
              set { _description = value; }
          }

          public string Unit
          {
              get { return _unit; }
              set { _unit = value; }
          }

          public IEffort Effort
          {
              get { return _effort; }
              set { _effort = value; }
          }

          public ICrewSize CrewSize
          {
              get { return _crewSize; }
              set { _crewSize = value; }
          }

          public IEquipment Equipment
          {
              get { return _equipment; }
              set { _equipment = value; }
          }

         #endregion

         #region Constructors

          public PerformanceFactor(): base()
          {
          }

          public PerformanceFactor(string id, string name)
              : base(id, name)
          {
          }

          /// <summary>
          /// initializer must be non-null; only its Id and Name are used.
          /// </summary>
          public PerformanceFactor(IInitializer initializer) : base(initializer.Id, initializer.Name) { }

        #endregion

          /// <summary>
          /// Description and Unit are passed limits of 255 and 50. The &amp;= keeps later checks
          /// running after an earlier one fails, and a null Effort is skipped rather than treated
          /// as invalid.
          /// </summary>
          public override bool IsValid(Components.CPI.Common.ValidationContext context)
          {
              bool b = base.IsValid(context);
              b &= Model.CPI.CpiValidator.ValidateProperty(this, "Description", Description, 255, true, context);
              b &= Model.CPI.CpiValidator.ValidateProperty(this, "Unit", this.Unit, 50, true, context);
              if (context.CanCheckHierachy && this.Effort != null)
              {
                  b &= this.Effort.IsValid(context);
              }
              return b;
          }

    }
}
