/*
 * Wraps a BsItem as an expandable UI tree node with child nodes and attached geometry elements.
 * Gathering geometry walks the tree recursively. For composite children it also picks up the
 * geometry element that a GUI model holds under the child's container id. ExpandAll and
 * ContractAll set Expanded on this node and every descendant through an iterative stack walk.
 */
using QuariNex.Components.Model.BuildingStructure;
using System;
using System.Collections.Generic;
using QuariNex.Components.Model.CPI;

namespace QuariNex.Components.Model.Ui
{
	/// <summary>
	/// Expandable ui element for BsItem
	/// </summary>
	public class UiBsItem : GuiElement<BsItem>
	{
		#region constructor
		public UiBsItem()
			: base()
		{
		}

		public UiBsItem(BsItem o) : 
			base( o )
		{
		}
		#endregion
	
		private List<UiBsItem> _bsItemList = new List<UiBsItem>();
		public List<UiBsItem> BsItemList
		{
			get { return _bsItemList; }
		}

		private List<GuiElementObject> _objectList = new List<GuiElementObject>();
		public List<GuiElementObject> ObjectList
		{
			get { return _objectList; }
		}

		/// <summary>
		/// False when the element has no container, so the model lookup for that child is skipped.
		/// </summary>
		public bool IsComposite
		{
			get { return this.Element.Container != null && this.Element.Container.IsComposite; }
		}

		public List<GuiElementObject> GetAllGeometryObjectsBelow(GuiModel<string, CpiObject, GuiElementObject> guiModelGeometryObjects)
		{
			List<GuiElementObject> listOfObjects = new List<GuiElementObject>();
			CollectGeometryObjects(listOfObjects, this, guiModelGeometryObjects, false);
			return listOfObjects;
		}

    public List<GuiElementObject> GetGeometryObjectsOfThisLevel(GuiModel<string, CpiObject, GuiElementObject> guiModelGeometryObjects)
		{
			List<GuiElementObject> listOfObjects = new List<GuiElementObject>();
			CollectGeometryObjects(listOfObjects, this, guiModelGeometryObjects, true);
			return listOfObjects;
		}

    /// <summary>
    /// Adds bs's own objects first. Then, for each child, it adds that child's container element if
    /// the model has one and, unless onlyThisLevel is set, the child's whole subtree. Example: a
    /// root with object A and a composite child C holding object B gives [A, C's container element]
    /// at this level, and [A, C's container element, B] in full.
    /// </summary>
    private  void CollectGeometryObjects(List<GuiElementObject> objList, UiBsItem bs, GuiModel<string, CpiObject, GuiElementObject> guiModelGeometryObjects, bool onlyThisLevel)
		{
			foreach (var go in bs.ObjectList)
			{
				objList.Add(go);
			}
			foreach (var childbs in bs.BsItemList)
			{
				if (childbs.IsComposite)
				{
					var childObject = guiModelGeometryObjects.FindGuiElement(childbs.Element.ContainerID);
					if (childObject != null)
					{
						objList.Add(childObject);
					}
				}
				if (!onlyThisLevel)
				{
					CollectGeometryObjects(objList, childbs, guiModelGeometryObjects, false);
				}
			}
		}
		
		#region IGuiElement Members

		public override string DisplayText
		{
			get { return this.Element.Name; }
		}

		public override string ToolTip
		{
			get { return this.Element.Name; }
		}

		#endregion

		#region BsItemTree

		/// <summary>
		/// Depth-first with an explicit stack, so deep trees do not deepen the call stack. Siblings
		/// are visited in reverse list order, which is harmless for setting Expanded.
		/// </summary>
		private void ApplyActionToAllItems(Action<UiBsItem> itemAction)
		{
			Stack<UiBsItem> itemStack = new Stack<UiBsItem>();
			itemStack.Push(this);

			while (itemStack.Count != 0)
			{
				UiBsItem item = itemStack.Pop();

				itemAction(item);

				foreach (var childItem in item.BsItemList)
				{
					itemStack.Push(childItem);
				}
			}
		}

		public void ExpandAll()
		{
			ApplyActionToAllItems(
				delegate(UiBsItem item) 
				{ 
					item.Expanded = true; 
				}
			);
		}

		public void ContractAll()
		{
			ApplyActionToAllItems(
				delegate(UiBsItem item)
				{
					item.Expanded = false;
				}
			);
		}
		#endregion
	}
}
