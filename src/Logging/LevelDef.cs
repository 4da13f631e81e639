/*
 * Holds logging levels keyed by ID; AddLevel ignores null levels, empty IDs and IDs already
 * present, so the first level added wins.
 */
using System;
using System.Collections.Generic;
using QuariNex.Components.CPI;
using QuariNex.Components.Util;

namespace QuariNex.Components.Model.Logging
{
	public class LevelDef : ILevelDef
	{
		private IDictionary<string, ILevel> _levelSet = new Dictionary<string, ILevel>();

		public LevelDef()
		{
		}

		public IDictionary<string, ILevel> LevelSet
		{
			get { return _levelSet; }
		}

		public void AddLevel(ILevel level)
		{
			if (level == null || String.IsNullOrEmpty(level.ID))
				return;
			if (!_levelSet.ContainsKey(level.ID))
				_levelSet.Add(level.ID, level);
		}

		public void RemoveLevel(ILevel level)
		{
			if (level == null)
				return;
			// Removal goes by ID, so any stored level with the same ID is removed, not only this
			// instance.
			_levelSet.Remove(level.ID);
		}

		public bool IsEmpty()
		{
			return _levelSet.Count == 0;
		}
	}
}
