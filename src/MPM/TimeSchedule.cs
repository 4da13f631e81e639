/*
 * Models a schedule as a validated object that owns a top-level list of activities, with optional
 * reference, description, duration, and start and end date groups. Activity counts are computed
 * recursively through each activity's own CountAllActivities and cached until the next call.
 * IsValid checks the schedule's own text fields. When the context allows hierarchy checks, it also
 * validates every top-level activity in turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Model.ModelBase;

namespace QuariNex.Components.Model.MPM
{
    public class Timeschedule : Model.CPI.CpiObject, IObject, ISchedule
    {
        private String _strRef;
        private Nullable<int> _nDuration;
        private String _strDesc;
        private List<IActivity> _activities;
        private IDateTimeGroup _timeStart;
        private IDateTimeGroup _timeEnd;
        private int _totalNumberActivities;
        private Dictionary<String, Dictionary<String, Model.CPI.Property>> _properties;
        
     
        #region Constructors

        public Timeschedule()
        {
            this.Activities = new List<IActivity>();
            this._properties = new Dictionary<String, Dictionary<String, Model.CPI.Property>>();
        }

        public Timeschedule(IInitializer initObj): this(initObj.Id, initObj.Name) 
        { 
            this.Activities = new List<IActivity>();
            this._properties = new Dictionary<String, Dictionary<String, Model.CPI.Property>>();
        }


        public Timeschedule(String sID, String sName): base(sID, sName)
        {
            this.Activities = new List<IActivity>();
            this._properties = new Dictionary<String, Dictionary<String, Model.CPI.Property>>();
        }
        #endregion 
        /// <summary>
        /// Appends to the current Activities list, so that list must not have been set to null.
        /// </summary>
        public void AddActivity(IActivity atv)
        {
            this._activities.Add(atv);
        }
        /// <summary>
        /// 取得/設定進度計畫中包含的活動
        /// </summary>
        public List<IActivity> Activities
        { get { return _activities; } set { _activities = value; } }
        /// <summary>
        /// 取得所有階層的活動數目。
        /// 若欲更新活動數目，呼叫此method
        /// </summary>
        public int CountAllActivities()
        {
            // Each top-level activity counts as one plus its own recursive total, and every
            // element must be an Activity for the foreach cast to succeed. Example: two
            // activities, the first holding three nested ones in all and the second none, give
            // 1+3+1+0 = 5.
            _totalNumberActivities = 0;
            foreach (Activity a in this.Activities)
            {
                _totalNumberActivities = _totalNumberActivities + 1;
                _totalNumberActivities += a.CountAllActivities();
            }
            return _totalNumberActivities;
        }

        
        /// <summary>
        /// 所有活動的個數
        /// </summary>
        public int TotalNumberActivities { get { return _totalNumberActivities; } }
        
        
        public string Ref { get { return _strRef; } set { _strRef = value; } }
        
        
        public Nullable<int> Duration { get { return _nDuration; } set { _nDuration = value; } }
        
        
        System.Collections.Generic.IEnumerable<IActivity> ISchedule.Activities
        {
            get { return this.Activities.Cast<IActivity>(); }
            set { throw new NotImplementedException(); }
        }


        /// <summary>
        /// Uses &amp;= rather than &amp;&amp; so every check runs even after one fails. Desc and
        /// Ref are each passed a limit of 255.
        /// </summary>
        public override bool IsValid(Components.CPI.Common.ValidationContext context)
        {
            bool b = base.IsValid(context);
            b &= Model.CPI.CpiValidator.ValidateProperty(this, "Desc", Desc, 255, true, context);
            b &= Model.CPI.CpiValidator.ValidateProperty(this, "Ref", Ref, 255, true, context);

            if (context.CanCheckHierachy)
            {
                foreach (IActivity atv in Activities)
                {
                    b &= atv.IsValid(context);
                }
            }

            return b;

        }

        public string Desc { get { return _strDesc; } set { _strDesc = value; } }
        public IDateTimeGroup StartDate{get { return _timeStart; } set { _timeStart = value; }}
        public IDateTimeGroup EndDate{get { return _timeEnd; }set { _timeEnd = value;}}
    }


}
