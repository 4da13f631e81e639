/*
 * Holds a named message group as an ordered list of message infos that can be searched by type and
 * module. Description is only another name for Name, so the initializer constructor ends up
 * storing the initializer's name in Name. IsValid checks ID and Description and, when hierarchy
 * checks are allowed, every held info.
 */
using System;
using System.Collections.Generic;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.CPI.Core;
using QuariNex.Components.Model.CPI;

namespace QuariNex.Components.Model.Logging
{
	public class MsgGrp : CpiPersistence, IMsgGrp
	{
		private List<IMsgInfo> _msgInfos = new List<IMsgInfo>();

		public MsgGrp( string id, string name )
		{
			ID = id;
			Name = name;
		}


		public MsgGrp(IInitializer initializer)
		{
			ID = initializer.Id;
			Description = initializer.Name;
		}
		

		public void AddMsgInfo(IMsgInfo msgInfo)
		{
			_msgInfos.Add(msgInfo);
		}

		public void RemoveInfo(IMsgInfo msgInfo)
		{
			_msgInfos.Remove(msgInfo);
		}

		/// <summary>
		/// Scans in insertion order and returns the first info whose type and module both match, or
		/// null if none do; modules are compared by ordinary string equality.
		/// </summary>
		public IMsgInfo FindMsgInfo(EMsgInfoType type, string module)
		{
			foreach (IMsgInfo msgInfo in _msgInfos)
			{
				if ((msgInfo.Type == type) && (msgInfo.Module == module))
				{
					return msgInfo;
				}
			}

			return null;
		}

		public IEnumerable<IMsgInfo> MsgInfos 
		{
			get { return _msgInfos; }
		}

		public string ID { get; set; }

		public string Description
		{
			get
			{
				return Name;
			}
			set
			{
				Name = value;
			}
		}

		public string Name { get; set; }

		public bool IsValid(ValidationContext context)
		{
			bool bIsValid = CpiValidator.ValidateProperty(this, "ID", this.ID, 128, false, context);
			bIsValid &= CpiValidator.ValidateProperty(this, "Description", this.Description, 255, false, context);
			if (context.CanCheckHierachy)
			{
				foreach (IMsgInfo msgInfo in this.MsgInfos)
				{
					bIsValid &= msgInfo.IsValid(context);
				}
			}
			return bIsValid;
		}
	}
}
