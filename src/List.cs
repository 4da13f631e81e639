/*
 * Pairs a reference ID with a list of string entries, both set by constructor or property.
 */
using System.Collections.Generic;
using QuariNex.Components.CPI;

namespace QuariNex.Components.Model
{
    public class List : IList
    {
        private IList<string> _objs;
        private string _objID = string.Empty;

        /// <summary>
        /// Leaves Objs null and RefID empty; the other constructor stores the given list itself,
        /// not a copy.
        /// </summary>
        public List()
        {}

        public List(string refID, IList<string> objs)
        {
            _objID = refID;
            _objs = objs;
        }

        public string RefID
        {
            get { return _objID; }
            set { _objID = value; }
        }

        public IList<string> Objs
        {
            get { return _objs; }
            set { _objs = value; }
        }
    }
}
