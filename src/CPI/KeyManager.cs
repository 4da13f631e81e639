/*
 * Hands out rising numeric string keys from "1" and skips past numeric keys registered from
 * elsewhere.
 */
namespace QuariNex.Components.Model.CPI
{
	using System;

	using QuariNex.Components.CPI;
	using QuariNex.Components.CPI.Common;

	public class KeyManager<TValue>
	{
		private CoreModel<string, TValue> _coreModel;
		private int _nextKey = 1;

		public KeyManager(CoreModel<string, TValue>coreModel)
		{
			this._coreModel = coreModel;
		}

		public KeyManager()
		{			
		}

		public string CreateKey()
		{
			string key = Convert.ToString(this._nextKey);
			this._nextKey++;
			return key;
		}

		public void RegisterKey(string key)
		{
			int value;
			// Non-numeric keys are ignored; registering "7" when the next key is 3 makes the next
			// key "8".
			if (Int32.TryParse(key, out value))
				if (value >= this._nextKey)
					this._nextKey = value + 1;
		}

		public void Reset()
		{
			_nextKey = 1;
		}
	}
}
