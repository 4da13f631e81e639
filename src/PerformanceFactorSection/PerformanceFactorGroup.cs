#region Imports
using System.Collections.Generic;

using QuariNex.Components.CPI;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Util;
#endregion

namespace QuariNex.Components.Model.PerformanceFactorSection
{
	/// <summary>
	/// Represents a performance factor group in the PF subnodes.
	/// </summary>
	public class PerformanceFactorGroup : CpiObject, IPerformanceFactorGroup
	{
		#region Construction

		public PerformanceFactorGroup(){}


		/// <param name="id">Id of the Performance factor group; Unique in the PF3Section; Max.Length 100; Must be <b>Unique</b> in a pf section</param>
		/// <param name="name">Name of the Performance factor group; Unique in the PF3Section; Max.Length 100</param>
		public PerformanceFactorGroup(string id, string name) : base(id, name)
		{
		}

		/// <param name="id">Id of the Performance factor group; Unique in the PF3Section; Max.Length 100; Must be <b>Unique</b> in a pf section</param>
		/// <param name="name">Name of the Performance factor group; Unique in the PF3Section; Max.Length 100</param>
		/// <param name="description">Description of the this Performance factor group; Max.Length 255</param>
		public PerformanceFactorGroup(string id, string name, string description) : base(id, name)
		{
			_description = description;
		}


		/// <param name="initializer">CpiInitializer: use Visual.Util.Database.CpiHelperFacade to construct the appropriate CpiInitializer</param>
		public PerformanceFactorGroup(IInitializer initializer) : base(initializer.Id, initializer.Name)
		{
		}

		#endregion
		#region IValidation

		public override bool IsValid(ValidationContext context)
		{
			bool result = base.IsValid(context);
			result &= CpiValidator.ValidateProperty(this, "Description", Description, 255, true, context);
			
			if (context.CanCheckHierachy)
			{
				// Child results are not added to result, so invalid sub-groups and factors do not
				// make this group invalid.
				foreach (IPerformanceFactorGroup perfFactorGroup in PerfFactorGroups)
				{
					((ICpiObject) perfFactorGroup).IsValid(context);
				}

				foreach (IPerformanceFactor perfFactor in PerfFactors)
				{
					((ICpiObject) perfFactor).IsValid(context);
				}
			}
			return result;
		}
		#endregion

		#region IPerformanceFactorGroup (Implementation)

		/// <summary>
		/// Performance factor
		/// </summary>
		public IEnumerable<IPerformanceFactor> PerfFactors
		{
			get { return _perfFactors; }
		}

		/// <summary>
		/// Performance factor group.
		/// </summary>
		public IEnumerable<IPerformanceFactorGroup> PerfFactorGroups
		{
			get { return _perfFactorGroups; }
		}

		/// <summary>
		/// Description of this performance factor group
		/// </summary>
		public string Description { 
			get { return _description; }
			set { _description = value; }
		}

		/// <summary>
		/// Add performance factor to performance factor group.
		/// </summary>
		/// <param name="perfFactor">Performance factor</param>
		public void AddPerfFactor(IPerformanceFactor perfFactor)
		{
			// A list, so the same factor or group can be added more than once and each Remove
			// drops one occurrence.
			_perfFactors.Add(perfFactor);
		}

		/// <summary>
		/// Remove performance factor from performance factor group
		/// </summary>
		/// <param name="perfFactor">Performance factor</param>
		public void RemoveRerfFactor(IPerformanceFactor perfFactor)
		{
			_perfFactors.Remove(perfFactor);
		}

		/// <summary>
		/// Add performance factor group to performance factor group
		/// </summary>
		/// <param name="perfFactorGroup">Performance factor group</param>
		public void AddPerfFactorGroup(IPerformanceFactorGroup perfFactorGroup)
		{
			_perfFactorGroups.Add(perfFactorGroup);
		}

		/// <summary>
		/// Remove performance factor group from performance factor group
		/// </summary>
		/// <param name="perfFactorGroup">Performance factor group</param>
		public void RemoveRerfFactorGroup(IPerformanceFactorGroup perfFactorGroup)
		{
			_perfFactorGroups.Remove(perfFactorGroup);
		}

		/// <summary>
		/// Count of performance factors
		/// </summary>
		/// <returns>The number of performance factor</returns>
		public int CountOfPerfFactor()
		{
			return _perfFactors.Count;
		}

		/// <summary>
		/// Count of performance factor groups
		/// </summary>
		/// <returns>The number of performance factor group</returns>
		public int CountOfPerfFactorGroup()
		{
			return _perfFactorGroups.Count;
		}
		#endregion
		#region Properties

		#endregion
		#region Private

		private string _description;
		private List<IPerformanceFactor> _perfFactors = new List<IPerformanceFactor>();
		private List<IPerformanceFactorGroup> _perfFactorGroups = new List<IPerformanceFactorGroup>();
		#endregion
	}
}
