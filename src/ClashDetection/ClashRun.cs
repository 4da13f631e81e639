/*
 * Holds the outcome of one clash calculation: its state, creator, date, tolerance, stack and the
 * clashes found. Clashes are stored under the ordered pair (IDLeft, IDRight). GetClash looks up
 * both orders, while RemoveClash uses only the order of the clash it is given. ResolveReferences
 * passes the project to the stack and then to each clash, and IsValid checks this object and, when
 * the context allows, every clash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuariNex.Components.CPI;
using QuariNex.Components.Model.Geometry3D;
using QuariNex.Components.Util;

namespace QuariNex.Components.Model.ClashDetection
{
    /// <summary>
    /// Result of one clash-detection calculation: tolerance, stack and the clashes found, keyed by
    /// the pair of element IDs.
    /// </summary>
    public class ClashRun : QuariNex.Components.Model.CPI.CpiObject, IClashRun
    {
        private CalculationState _calculationState = CalculationState.NotCalculated;
        private DateTime? _calcDate;
        private string _createdBy;
        private EpsValue _epsValue = new EpsValue();
        private ClashStack _stack = new ClashStack();
        private Dictionary<(string, string), Clash> _clashes = new Dictionary<(string, string), Clash>();
       
        public ClashRun(string id, string name)
            : base(id, name)
        {
             // Only this constructor sets the tolerance to -0.0001 with unit meter; the other two
             // keep the new EpsValue as it is.
             _epsValue.Value = -0.0001; 
             _epsValue.Unit = Util.Unit.ToString(EUnit.Meter);
        }

        public ClashRun()
        {
        }

        public ClashRun(IInitializer initializer)
            : base(initializer.Id, initializer.Name)
        {
        }

        public List<Clash> ClashList
        {
            // Both properties copy the values into a new list, so clashes can be added or removed
            // while the result is iterated.
            get { return _clashes.Values.ToList(); }
        }

        public IEnumerable<IClash> Clashes
        {
            get { return _clashes.Values.ToList().Cast<IClash>(); }
        }

        public void AddClash(IClash clash)
        {
            // Key is the pair IDLeft, IDRight; Dictionary.Add throws on an existing key.
            var key = (clash.IDLeft, clash.IDRight);
            _clashes.Add(key, clash as Clash);
        }

        public void RemoveClash(IClash clash)
        {
            var key = (clash.IDLeft, clash.IDRight);
            // Removes only the exact ordered key: a clash stored as (A, B) is not removed by a
            // clash with IDLeft B and IDRight A.
            _clashes.Remove(key);
        }

        public IEpsValue EpsValue
        {
            get { return _epsValue; }
            set { _epsValue = value as EpsValue; }
        }

        public DateTime? CalcDate 
        {
            get { return _calcDate; }
            set { _calcDate = value; }
        }

        public string CreatedBy
        {
            get { return _createdBy; }
            set { _createdBy = value; }
        }

        public IClashStack Stack
        {
            get { return _stack; }
            set { _stack = value as ClashStack; }
        }

        public CalculationState CalculationState
        {
            get { return _calculationState; }
            set { _calculationState = value; }
        }

        public Clash GetClash(string idLeft, string idRight)
        {
            Clash clash = null;

            // Tries (idLeft, idRight) first and then the swapped pair, so GetClash("B", "A") finds
            // a clash stored as (A, B); null if neither exists.
            var key = (idLeft, idRight);
            if (_clashes.TryGetValue(key, out clash))
            {
                return clash;
            }

            key = (idRight, idLeft);
            if (_clashes.TryGetValue(key, out clash))
            {
                return clash;
            }

            return null;
        }

        public void Reset()
        {
            // While a calculation is Running nothing changes; otherwise state goes to
            // NotCalculated, creator to empty and date to null, while clashes, stack and tolerance
            // are kept.
            if (_calculationState != CalculationState.Running)
            {
                _calculationState = CalculationState.NotCalculated;
                _createdBy = string.Empty;
                _calcDate = null;
            }
        }

        public void ResolveReferences(QuariNex.Components.Model.CPI.Project cpiproject)
        {
            // The stack is resolved before the clashes.
            _stack.ResolveReferences(cpiproject);
            foreach (var pair in _clashes)
            {
                Clash clash = pair.Value;
                clash.ResolveReferences(cpiproject);
            }
        }

        public override bool IsValid(QuariNex.Components.CPI.Common.ValidationContext context)
        {
            bool isValid = base.IsValid(context);

            // The non-short-circuit & makes every check run even after one fails; CreatedBy is
            // checked against a length of 50.
            isValid = isValid & CPI.CpiValidator.ValidateProperty(this, "CreatedBy", CreatedBy, 50, true, context);

            if (context.CanCheckHierachy)
            {
                foreach (var item in Clashes)
                    isValid = isValid & item.IsValid(context);
            }

            return isValid;
        }
    }
}
