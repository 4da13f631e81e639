/*
 * Project activity with a WBS code, start and finish dates and a nullable duration, forming a tree
 * through SubActivities. Start and Finish read and write the Date of two DateTimeGroup objects
 * that each constructor creates and that stay for the object's lifetime. The StartDate and EndDate
 * setters copy into those same objects instead of replacing them. Validation checks the base
 * object and the WBS, and walks the subtree only when the context allows hierarchy checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.CPI;

namespace QuariNex.Components.Model.MPM
{
    using ModelBase;

    public class Activity : CpiObject, IObject, IActivity
    {
        private string  _strWbs;
        private DateTimeGroup  _timeStart;
        private DateTimeGroup  _timeEnd;

        /// <summary>
        /// WBS is not set by this constructor and stays null.
        /// </summary>
        public Activity( IInitializer initObj )
            : base( initObj.Id, initObj.Name )
        {
        	SubActivities     = new List<IActivity>();
            _timeStart        = new DateTimeGroup();    
            _timeEnd          = new DateTimeGroup();  
            RefID             = null;
            VisType           = EVisualisationType.NONE;
        }

        public Activity( string ID, string name, string wbs )
            : base( ID, name )
        {
            SubActivities     = new List<IActivity>();
            WBS               = wbs;
            _timeStart        = new DateTimeGroup();    
            _timeEnd          = new DateTimeGroup();  
            RefID             = null;
            VisType           = EVisualisationType.NONE;
        }

        public  List<IActivity> SubActivities {get; set;}

        /// <summary>
        /// Counts all descendants but not the activity itself. Example: two children, one of which
        /// has three children, gives 2 + 3 = 5. Each child is cast to Activity, so any other
        /// IActivity in the list raises InvalidCastException.
        /// </summary>
        public int CountAllActivities()
        {
            int cnt = 0;
            foreach (Activity activity in this.SubActivities)
            {
                cnt++;
                cnt += activity.CountAllActivities();
            }
            return cnt;
        }
        public string WBS 
        { 
            get { return _strWbs; }
            set { _strWbs  = value; }
        }

        public DateTime? Start 
        { 
            get { return _timeStart.Date; }
            set { _timeStart.Date = value; }
        }

        public DateTime? Finish 
        {
            get { return _timeEnd.Date; }
            set { _timeEnd.Date = value; }
        }

        public int? Duration 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Integer division of Duration by 480, truncating: 960 gives 2, and 1000 also gives 2.
        /// Reading it while Duration is null throws InvalidOperationException.
        /// </summary>
        public int DurationAsDays
        {
            get { return Duration.Value / 480; }
        }

        public string RefID {get; set;}

        public EVisualisationType VisType { get; set; }

        public void AddSubActivity( IActivity atv )
        {
            SubActivities.Add( atv );
        }
  
        /// <summary>
        /// Lazily evaluated view of SubActivities. Assigning to it throws NotSupportedException, so
        /// add children through AddSubActivity or SubActivities.
        /// </summary>
        public IEnumerable<IActivity> Activities 
        { 
            get {return SubActivities.Cast<IActivity>(); }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// The setter hands value to CopyFrom on the existing group rather than swapping the field,
        /// so Start and Finish keep reading the same object.
        /// </summary>
        public IDateTimeGroup StartDate 
        { 
            get { return _timeStart; }
            set { _timeStart.CopyFrom(value); }
        }

        public IDateTimeGroup EndDate 
        { 
            get { return _timeEnd; }
            set { _timeEnd.CopyFrom(value); }
        }

        /// <summary>
        /// Uses &amp;= instead of returning early, so every check runs and reports to the context
        /// even after an earlier one fails.
        /// </summary>
        public override bool IsValid(Components.CPI.Common.ValidationContext context)
        {
            bool ret = base.IsValid(context);
            ret &= CpiValidator.ValidateProperty(this, "WBS", WBS, 50, true, context);
            if (context.CanCheckHierachy)
            {
                foreach (IActivity subActivity in Activities)
                    ret &= subActivity.IsValid(context);
            }
            return ret;
        }
    }
}
