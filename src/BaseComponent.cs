/*
 * Adds the IComponent surface to BaseObject so that objects can be sited in a designer container,
 * and defines the items that live in a BaseCollection. An item learns its control and its owning
 * collection through Initialize, which the collection calls as it adds the item. Removal and
 * moving up or down in the configuration tree then go back through that collection. A move swaps
 * the item with its neighbour and rebuilds the collection's tree node, so the tree matches the new
 * order.
 */
using GALDALOR.Instruments;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;

namespace GALDALOR.Instruments.Common
{
	/// <summary>
	/// The basic component
	/// </summary>
	[ToolboxItem(false)]
	public abstract class BaseComponent:BaseObject,IComponent
	{
		internal BaseComponent():base(){}
		internal BaseComponent(IBaseControl basecontrol):base(basecontrol){}
	}

	/// <summary>
	/// Abstract class design to insure two things:
	///  1) That this class will be stored as a dynamic property when residing within a contol
	///  2) That this class will be capable of being stored within a collection
	/// </summary>
	public abstract class BaseCollectionObject:BaseComponent,IBaseCollectionObject
	{
		/// <summary>
		/// Null until Initialize; while it is null the item cannot be reordered and TreeRemove
		/// removes nothing.
		/// </summary>
		protected BaseCollection _collection = null;

		protected BaseCollectionObject():base()
		{}

		protected virtual void Initialize(IBaseControl basecontrol, BaseCollection collection)
		{
			_control = basecontrol;
			_collection = collection;
		}
		void IBaseCollectionObject.Initialize(IBaseControl basecontrol, BaseCollection collection)
		{
			Initialize(basecontrol,collection);
		}

		protected override bool TreeRemove()
		{
			if(_collection!=null) _collection.RemoveObject(this);
			return true;
		}
		protected string Name 
		{
			get{return _name;}
			set
			{
				_name = value;
				// Unlike PutName, this setter bypasses any site, but it still marks the control
				// dirty and relabels the tree node.
				if (_control!=null) _control.SetDirty(true);
				if(_treeNode!=null) _treeNode.Text = _name;
			}
		}
		protected override bool CanCopy() { return true;}
		protected override bool CanReorder() {return true;}
		protected override bool CanDelete() { return true;}
		protected override bool CanReorderUp() 
		{ 
			if((_collection == null)||(this == ((IList)_collection)[0])) return false;
			else return true;
		}
		protected override bool CanReorderDown() 
		{ 
			if((_collection == null)||(this == ((IList)_collection)[_collection.Count-1])) return false;
			else return true;
		}

		protected override bool TreeReorderUp() 
		{
			if(_collection == null) return false;
			// Finds this item and swaps it with the one before, so [A,B,C] with B becomes [B,A,C],
			// then rebuilds the collection's node; needs CanReorderUp to hold, since at index 0
			// the swap would read index -1.
			for(int i = 0; i<_collection.Count; i++)
			{
				if(((IList)_collection)[i] == (object )this)
				{
					object o = ((IList)_collection)[i-1];
					((IList)_collection)[i-1] = ((IList)_collection)[i];
					((IList)_collection)[i] = o;
					((IBaseObject) _collection).GetTreeNode().Nodes.Clear();
					((IBaseObject)_collection).ConfigureTree(_dialog,((IBaseObject) _collection).GetTreeNode());
					_treeNode.TreeView.SelectedNode = _treeNode;
					StaticUpdate();
					return true;
				}
			}
			// Returns true even when the item is not found in the list.
			return true;
		}
		protected override bool TreeReorderDown() 
		{
			if(_collection == null) return false;
			// Swaps with the next item, so [A,B,C] with B becomes [A,C,B]; needs CanReorderDown to
			// hold.
			for(int i = 0; i<_collection.Count; i++)
			{
				if(((IList)_collection)[i] == (object) this)
				{
					object o = ((IList)_collection)[i+1];
					((IList)_collection)[i+1] = ((IList)_collection)[i];
					((IList)_collection)[i] = o;
					((IBaseObject) _collection).GetTreeNode().Nodes.Clear();
					((IBaseObject) _collection).ConfigureTree(_dialog, ((IBaseObject) _collection).GetTreeNode());
					_treeNode.TreeView.SelectedNode = _treeNode;
					StaticUpdate();
					return true;
				} 
			}  
			return true;
		}
	}
}
