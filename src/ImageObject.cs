/*
 * Holds a named Image for an ImageCollection and takes the same tree and persistence role as other
 * IBaseObject items, implementing the interface directly rather than deriving from BaseObject. The
 * owning collection also serves as its control, so updates and removal go back to that collection.
 * Changing Image or Name raises Updated, and a rename while attached is handed to the collection's
 * SetObjectName. Reordering swaps neighbours in the collection's _objectArray and rebuilds the
 * collection's tree node; XML persistence writes and reads the Name and Image values.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Drawing;

namespace GALDALOR.Instruments.Common
{
	/// <summary>
	/// A named image held in an ImageCollection.
	/// </summary>
	public class ImageObject:IBaseObject
	{
		private ImageCollection _collection; //the collection holding this object
		private IBaseControl _control; //the control which this object exists upon
		private UIConfigDialog _dialog; //the dialog which this object is on
		private TreeNode _treeNode; //the tree node
		/// <summary>
		/// Object name
		/// </summary>
		internal string _Name = "Image"; //the name of this object
		private Image _Image;
		/// <summary>
		/// Leaves the collection and control null; Initialize must run before any tree operation,
		/// since they all use _collection.
		/// </summary>
		public ImageObject()
		{
		}
		public ImageObject(ImageCollection collection)
		{
			Initialize(collection);
		}
		internal void Initialize(ImageCollection collection)
		{
			_collection = collection;
			// The collection is stored as the control as well, so StaticUpdate calls reach the
			// ImageCollection.
			_control = collection;
			_treeNode = null;
		}

		/// <summary>
		/// Lets an ImageObject be used wherever an Image is expected; the result is null when no
		/// image is set.
		/// </summary>
		public static implicit operator Image(ImageObject io)
		{ 
			return io.Image;
		}


		/// <summary>
		/// Raised when an image has been changed
		/// </summary>
		public event System.EventHandler Updated;
		private void SendUpdated() {if(Updated!=null) Updated(this,new System.EventArgs());}

		/// <summary>
		/// The image object
		/// </summary>
		public Image Image 
		{	get { return _Image;} 
			// Updated is raised on every assignment, even when the same image is set again.
			set {_Image = value;  SendUpdated();}}


		public string Name
		{
			get{return _Name;}
			set
			{
				if(_collection !=null)
				{
					// While the object is attached, the collection sets the name; the tree label
					// then shows whatever _Name holds after that call.
					_collection.SetObjectName(this,value);
				}
				else
				{
					_Name = value;
				}
				if(_treeNode != null)
				{
					_treeNode.Text = _Name;
				}
				SendUpdated();
			}
		}
		protected virtual string GetName() {return _Name;}
		protected virtual void PutName(string newName) {Name = newName;}

		#region IBaseObject Members

		TreeNode IBaseObject.GetTreeNode()
		{
			return _treeNode;
		}

		void IBaseObject.SetControl(IBaseControl control)
		{
			_control = control;
		}

		IBaseControl IBaseObject.GetBaseControl()
		{
			return _control;
		}

		void IBaseObject.OnPaint(System.Drawing.Graphics g){}

		void IBaseObject.WriteXML(XMLPersist info)
		{
			info.AddValue("Name",_Name);
			info.AddValue("Image",_Image,null);
		}

		void IBaseObject.ReadXML(XMLPersist info)
		{
			string s = "";
			// A missing Name reads as an empty string and a missing Image as null; loading sets
			// the fields directly and raises no Updated.
			info.GetValue("Name",ref s, "");
			_Name = s;
			info.GetValue("Image",ref _Image,null);
		}

		string IBaseObject.GetName()
		{
			return GetName();
		}

		void IBaseObject.PutName(string newName)
		{
			PutName(newName);
		}

		bool IBaseObject.CanCopy() {return false;}

		bool IBaseObject.CanDelete() { return true;}

		/// <summary>
		/// The collection does the removal and its control is then refreshed, so this needs
		/// Initialize to have run.
		/// </summary>
		bool IBaseObject.TreeRemove() 
		{
			((IBaseCollection) this._collection).RemoveObject(this);
			this._control.StaticUpdate();
			return true;
		}

		bool IBaseObject.CanReorder() {return true;}
		bool IBaseObject.CanReorderUp() 
		{ 
			if(this == _collection._objectArray[0]) return false;
			else return true;
		}
		bool IBaseObject.CanReorderDown() 
		{ 
			if(this == _collection._objectArray[_collection._objectArray.Count-1]) return false;
			else return true;
		}

		bool IBaseObject.TreeReorderUp() 
		{
			for(int i = 0; i<_collection._objectArray.Count; i++)
			{
				if(_collection._objectArray[i] == this)
				{
					// Reversing two elements swaps this item with the one before: with B at index
					// 1 in [A,B,C], positions 0 and 1 are reversed to give [B,A,C]; needs
					// CanReorderUp to hold, since at index 0 the range would start at -1.
					_collection._objectArray.Reverse(i-1,2);
					((IBaseObject) _collection).GetTreeNode().Nodes.Clear();
					((IBaseObject) _collection).ConfigureTree(_dialog,((IBaseObject) _collection).GetTreeNode());
					_treeNode.TreeView.SelectedNode = _treeNode;
					_control.StaticUpdate();
					return true;
				}

			}
			return true;
		}
		bool IBaseObject.TreeReorderDown() 
		{
			for(int i = 0; i<_collection._objectArray.Count; i++)
			{
				if(_collection._objectArray[i] == this)
				{
					// Swaps this item with the next one: with B at index 1 in [A,B,C], positions 1
					// and 2 are reversed to give [A,C,B].
					_collection._objectArray.Reverse(i,2);
					((IBaseObject) _collection).GetTreeNode().Nodes.Clear();
					((IBaseObject) _collection).ConfigureTree(_dialog,((IBaseObject) _collection).GetTreeNode());
					_treeNode.TreeView.SelectedNode = _treeNode;
					_control.StaticUpdate();
					return true;
				} 
			}  
			return true;
		}

		bool IBaseObject.CanPaste(object pasteobject) {return false;}
		bool IBaseObject.TreePaste(object pasteobject) {return false;}
		bool IBaseObject.UsesInsert() {return false;}
		void IBaseObject.TreeInsertNew(){}
		bool IBaseObject.HasChildren() {return false;}

		void IBaseObject.ConfigureTree(UIConfigDialog dlg, TreeNode treenode)
		{
			this._dialog = dlg;
			this._treeNode = treenode;
		}
		void IBaseObject.TreeGetFocus(){}
		void IBaseObject.TreeLostFocus(){}

		#endregion
	}
}
