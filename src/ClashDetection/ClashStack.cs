/*
 * Models a clash stack as two sides, left and right, each an ObjectSet holding set IDs and set
 * objects, plus a core model that locates the project's clash report. SetUpCoreModels takes a
 * Project and picks the model part that holds a report. It registers that part's material,
 * property and set sections with the project, resolves references for all reports and the part's
 * sets, then raises Init. When no report is found it raises CreateClashReport instead and goes on
 * only if CurrentClashReportModelPart is set at that point.
 */
using System;
using System.Collections.Generic;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Model.CPI;
using System.Linq;


namespace QuariNex.Components.Model.ClashDetection
{
	public class ClashStack : IClashStack
	{
		/// <summary>
		/// Each side keeps its IDs and its objects in one ObjectSet; the count properties below
		/// read that set's ID count.
		/// </summary>
		private ObjectSet _leftSets = new ObjectSet("ID-Left", "LeftSets");
		private ObjectSet _rightSets = new ObjectSet("ID-Right", "RightSets");

		[Obsolete("This property is obsolete; Use property LeftSetsCount instead!!")]
		public int CountLeftSets
		{// Returns the number of sets
			get { return _leftSets.ElementIDsCount; }
		}

		public int LeftSetsCount
		{// Returns the number of sets
			get { return _leftSets.ElementIDsCount; }
		}

		[Obsolete("This property is obsolete; Use property RightSetsCount instead!!")]
		public int CountRightSets
		{// Returns the number of sets
			get { return _rightSets.ElementIDsCount; }
		}

		public int RightSetsCount
		{// Returns the number of sets
			get { return _rightSets.ElementIDsCount; }
		}

		public ClashStack()
		{
		}
		
		public ISet FindRightSet(string setID)
		{// Find set by its id.
			ICpiObject obj = _rightSets.FindElement(setID);
			// The as cast also yields null when the found object is not an ISet.
			if(obj != null)
				return obj as ISet;
			return null;
		}

		public ISet FindLeftSet(string setID)
		{// Find set by its id.
			ICpiObject obj = _leftSets.FindElement(setID);
			if (obj != null)
				return obj as ISet;
			return null;
		}

		public void ResolveReferences(Project cpiproject)
		{// All set references are resolved
			// Both sides resolve against the same project set core model, so a left and a right ID
			// can name the same set.
			_rightSets.ResolveReferences<Set>(cpiproject.CoreModelCpiSet);
			_leftSets.ResolveReferences<Set>(cpiproject.CoreModelCpiSet);
		}

		public IEnumerable<ISet> RightSets
		{// Returns an enumerable set of elements.
			// Cast fails during enumeration if any element is not an ISet, whereas FindRightSet
			// returns null in that case.
			get { return _rightSets.ElementList.Cast<ISet>(); }
		}

		public void AddRightSet(ISet set)
		{
			_rightSets.AddElement(set);
		}

		public void RemoveRightSet(ISet set)
		{
			_rightSets.RemoveElement(set);
		}

		public void ClearRightSets()
		{
			_rightSets.Clear();
		}


		public IEnumerable<ISet> LeftSets
		{// Returns an enumerable set of elements.
			get { return _leftSets.ElementList.Cast<ISet>(); }
		}

		public void AddLeftSet(ISet set)
		{
			_leftSets.AddElement(set);
		}

		public void RemoveLeftSet(ISet set)
		{
			_leftSets.RemoveElement(set);
		}

		public void ClearLeftSets()
		{
			_leftSets.Clear();
		}

		public IEnumerable<string> RightIDs
		{// Returns an enumerable set of ids.
			get { return _rightSets.ElementIDs; }
		}

		public void AddRightID(string rightId)
		{
			_rightSets.AddElementID(rightId);
		}

		public void RemoveRightID(string idRight)
		{
			_rightSets.RemoveElementID(idRight);
		}


		public IEnumerable<string> LeftIDs
		{// Returns an enumerable set of ids.
			get { return _leftSets.ElementIDs; }
		}

		public void AddLeftID(string leftId)
		{
			_leftSets.AddElementID(leftId);
		}

		public void RemoveLeftID(string leftId)
		{
			_leftSets.RemoveElementID(leftId);
		}
	}

	public class ClashDetectionCoreModel : ICpiCoreModel
	{
		public enum EChanges
		{
			Clear,
			Init,
			CreateClashReport
		}
		public event CpiCoreModelHandler CpiCoreModelChanged;
		public delegate void CpiCoreModelHandler(object sender, EChanges changes);

		public string SourceApplication { get; set; }

		public ICpiObjects CurrentClashReportModelPart
		{
			get;
			set;
		}

		public void SetUpCoreModels(ICpiProject project)
		{
			// Any ICpiProject that is not a Project is ignored and nothing is raised.
			Project cpiProject = project as Project;


			if(cpiProject == null)
				return;

			CpiObjects clashReportModelPart;

			// When a report exists its model part becomes current; otherwise CreateClashReport is
			// raised and the code continues with whatever CurrentClashReportModelPart then holds,
			// which may be null or a value left from an earlier call.
			ClashReport clashReport = FindClashReport(cpiProject, out clashReportModelPart);

			if (clashReport != null)
			{
				CurrentClashReportModelPart = clashReportModelPart;
			}
			else if(CpiCoreModelChanged != null)
				CpiCoreModelChanged(this, EChanges.CreateClashReport);

			if (CurrentClashReportModelPart != null)
			{
				// Material, property and set items are registered before ResolveReferences runs,
				// and Init is raised only after both steps.
				cpiProject.RegisterMaterialSectionItems(CurrentClashReportModelPart.ClashSection.MaterialSection);
				cpiProject.RegisterPropertySectionItems(CurrentClashReportModelPart.ClashSection.PropertySection);
				cpiProject.RegisterSetSectionItems(CurrentClashReportModelPart.ClashSection.SetSection);

				ResolveReferences(cpiProject);

				if (CpiCoreModelChanged != null)
					CpiCoreModelChanged(this, EChanges.Init);
			}
		}

		public ClashReport FindClashReport(Project project, out CpiObjects clashReportModelPart)
		{
			ClashReport reportFound = null;
			clashReportModelPart = null;
			
			// Model parts whose clash section is empty are skipped. Because each report overwrites
			// the previous match, the result is the last report of the last non-empty part: parts
			// A (r1) and B (r2, r3) give r3 with B. If that report is not a ClashReport, null is
			// returned while the out part is still set.
			foreach (KeyValuePair<string, CpiObjects> pair in project.CoreModelModelPart)
			{
				CpiObjects modelPart = pair.Value;

				ICpiClashSection clashSection = modelPart.ClashSection;
				if (clashSection.IsEmpty() == false)
				{
					IEnumerable<IClashReport> reports = modelPart.ClashSection.ClashReports;

					foreach (IClashReport report in reports)
					{
						reportFound = report as ClashReport;
						clashReportModelPart = modelPart;
					}
				}
			}
			return reportFound;
		}
		
		private void ResolveReferences(Project project)
		{// Resolve ralations between objects
			// Unlike FindClashReport, empty sections are not skipped. Every report resolves
			// against the current part's clash section, and that section's sets are resolved last.
			// SetUpCoreModels calls this only once CurrentClashReportModelPart is non-null.
			foreach (KeyValuePair<string, CpiObjects> pair in project.CoreModelModelPart)
			{
				CpiObjects modelPart = pair.Value;

				ICpiClashSection clashSection = modelPart.ClashSection;
				IEnumerable<IClashReport> reports = clashSection.ClashReports;

				foreach (IClashReport clashReport in reports)
				{
					ClashReport report = clashReport as ClashReport;
					report.ResolveReferences(project, CurrentClashReportModelPart.ClashSection as CpiClashSection);
				}
			}
			project.ResolveReferencesInSets(CurrentClashReportModelPart.ClashSection.SetSection);
		}
	}
}
