/*
 * Keeps an ordered list of child objects behind a designer-facing collection, so children can be
 * added, found by name, index or reference, removed, saved to and loaded from XML, pasted, and
 * shown as nodes of a configuration tree. Loading, pasting and inserting build items through the
 * abstract CreateObject, and clearing relies on each item's TreeRemove, so a derived collection
 * such as CaptionCollection decides how items are made and registered. The control given at
 * construction is pushed down to every child. The IList and IBaseCollection members are explicit
 * wrappers over the same list.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;

namespace GALDALOR.Instruments.Common
{
	/// <summary>
	/// Summary description for BaseCollection.
	/// This class is used to create object collections of type BaseCollectionObject - 
	/// abstract classes in the Common directory
	/// </summary>
	[ToolboxItem(false)]
	public abstract class BaseCollection:BaseObject,IBaseCollection,IList 
	{
		/// <summary>
		/// Backing store for the children, in display and save order.
		/// </summary>
		protected ArrayList _list = new ArrayList();
		/// <summary>
		/// Set only when the parent passed in is itself a collection; stays null for a collection
		/// owned directly by a control.
		/// </summary>
		internal BaseCollection _baseClass = null;
		protected string _rootChildName = "Child"; // the root node name used when saving XML data
		internal object _parent; // the containing object

		/// <summary>
		/// Constructor 
		/// </summary>
		/// <param name="parent">Object which contains the BaseCollection. This class
		/// may be of type IBaseControl (primary level object), or it could be another BaseCollectionObject</param>
		protected BaseCollection(IBaseControl basecontrol, object parent)
		{
			// do error check for a BaseCollectionObject and set it to a baseclass
			if(parent is BaseCollection) _baseClass = (BaseCollection) parent;
			_parent = parent;
			_rootChildName = "Child";
			// The list is still empty here, so SetControl only records the control.
			SetControl(basecontrol);
		}
		/// <summary>
		/// Root object constructor
		/// </summary>
		protected BaseCollection(IBaseControl basecontrol)
		{
			_rootChildName = "Child";
			SetControl(basecontrol);
		}

		/// <summary>
		/// Removes all objects from the collection
		/// </summary>
		public override void Dispose()
		{
			RemoveAll();
		}

		protected override void SetControl(IBaseControl control)
		{
			_control = control;
			// Pushes the new control down so that no child keeps a reference to the previous one.
			foreach(IBaseObject o in _list) o.SetControl(control);
		}

		protected override void WriteXML(XMLPersist xml)
		{
			// Writes a Count entry, then one entry per child named by the root child name plus a
			// 1-based index; with root name Caption and three children the keys are Count,
			// Caption1, Caption2 and Caption3.
			short count = (short) _list.Count;
			long i = 1;
			xml.AddValue("Count",count);

			string cname;
			foreach(object o in _list)
			{
				cname = _rootChildName + i; i++;
				xml.AddValue(cname,o);
			}
		}

		/// <summary>
		/// Read XML node
		/// </summary>
		/// <param name="info">XML instance</param>
		protected override void ReadXML(XMLPersist info)
		{
			short count = 0;
			long i = 1;
			// Existing children are cleared first, so loading replaces rather than appends; a
			// missing Count reads as 0 and leaves the collection empty.
			RemoveAll();
			info.GetValue("Count",ref count,(short) 0);
			i = 1;
			for(; i <= count; i++)
			{
				string cname = _rootChildName + i;
				// The object is not added to the list here, so CreateObject must both create and
				// list it (CaptionCollection does this through Create); GetValue then fills it in
				// place.
				IBaseObject o = CreateObject();
				info.GetValue(cname,(object) o);
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new List_Enumerator(this);
		}

		protected abstract IBaseObject CreateObject();

		/// <summary>
		/// Walks the list by index and returns each item through Find, so reading Current before
		/// the first MoveNext throws ArgumentException; with two children, MoveNext moves i from -1
		/// to 0, then to 1, then returns false.
		/// </summary>
		private class List_Enumerator:IEnumerator
		{
			private BaseCollection _baseclass;
			private int i = -1;
			public List_Enumerator(BaseCollection _baseclass) { this._baseclass = _baseclass;}
			public bool MoveNext()
			{
				if(i<_baseclass._list.Count-1) {i++; return true;}
				return false;
			}
			public void Reset() {i=-1;}
			public object Current {get{return _baseclass.Find(i);}}
		}

		public void RemoveAll()
		{
			// Always works on index 0 and ends only when the list is empty, so each item's
			// TreeRemove must take it out of _list (BaseCollectionObject does so through
			// RemoveObject).
			while(_list.Count>0)
			{
				System.ComponentModel.IComponent o = (System.ComponentModel.IComponent) _list[0];
				try
				{
					// Unregisters from the container only when both the control and its container
					// exist; a failure is shown in a message box and removal of the item still
					// goes on.
					if((_control!=null)&&(((Control) _control).Container!=null))
						((Control) _control).Container.Remove(o);
				}
				catch(Exception e)
				{
					System.Windows.Forms.MessageBox.Show(e.ToString());
				}
				((IBaseObject) _list[0]).TreeRemove();
				o.Dispose();
			}
			// Sent once, after the whole list is cleared, even when the list was already empty.
			StaticUpdate();
		}

		/// <summary>
		/// Resolves a string to the first child whose name matches, an int to a position, and an
		/// IBaseObject by reference; any other type, and any miss, throws ArgumentException.
		/// </summary>
		internal IBaseObject Find(object Index)
		{
			if(Index is string)
			{
				foreach(IBaseObject o in _list)
				{
					if(o.GetName() == (string) Index) return o;
				}
				throw new System.ArgumentException("This is not a valid Name!");
			}
			if(Index is int)
			{
				int i = (int) Index;
				if((i >= 0)&&(i < _list.Count))
				{
					return (BaseCollectionObject) _list[i];
				}
				throw new System.ArgumentException("This Index value is out of range!");
			}
			if(Index is IBaseObject)
			{
				foreach(BaseCollectionObject ob in _list)
				{
					if(ob == Index) return ob;
				}
				throw new System.ArgumentException("This object is not contained in collection!");
			}
			throw new System.ArgumentException("Invalid argument type (try using int)");
		}

		public void Remove(object Index)
		{
			// Find throws before anything changes, so an invalid index leaves the collection
			// intact.
			IBaseObject bco = Find(Index);
			bco.TreeRemove();
			RemoveObject(bco);
		}
		internal void RemoveObject(IBaseObject Object)
		{
			// Container removal is best effort: a null control, a missing container or a failing
			// Remove is silently ignored.
			try
			{
				((Control) this._control).Container.Remove((System.ComponentModel.IComponent) Object);
			}
			catch{}
			((BaseObject) Object).Dispose();
			// The item is disposed before it leaves the list, and the control is refreshed
			// afterwards.
			_list.Remove(Object);
				StaticUpdate();
		}

		#region = ICollection methods/properties =
		[Browsable(false)]
		public int Count 
		{
			get {return _list.Count;}
		}
		[Browsable(false)]
		public bool IsSynchronized
		{
			get {return _list.IsSynchronized;}
		}
		[Browsable(false)]
		public object SyncRoot
		{
			get {return _list.SyncRoot;}
		}
		public void CopyTo(System.Array array, int arrayIndex)
		{
			_list.CopyTo(array,arrayIndex);
		}
		[Browsable(false)]
		public bool IsFixedSize
		{
			get {return false;} // return false always
		}
		[Browsable(false)]
		public bool IsReadOnly
		{
			get{return false;} // return false always
		}
		public bool Contains(object o)
		{
			return _list.Contains(o);
		}
		public int IndexOf (object o)
		{
			return _list.IndexOf(o);
		}
		#endregion

		protected override bool UsesInsert() { return true;}

		protected override bool TreePaste(object pasteobject)
		{
			
			// Pasting copies by value: the source is written to an in-memory XML string under the
			// key Object, the string is read back after Close, and the data is loaded into a fresh
			// object from CreateObject, leaving the source untouched.
			XMLPersist xml = new XMLPersist(XMLMode.StringWrite,"");
			xml.AddValue("Object",pasteobject);
			xml.Close();
			string s = xml.DataString;
			xml = new XMLPersist(XMLMode.StringRead,s);
			IBaseObject newobj = CreateObject();
			xml.GetValue("Object",(object) newobj);
			
			if(_dialog!=null) _dialog.AddObject(newobj, _treeNode);
			return true;
		}
		protected override void TreeInsertNew()
		{
			IBaseObject newobj = CreateObject();
			if(_dialog!=null)_dialog.AddObject(newobj, _treeNode);
		}

		protected override void ConfigureTree (UIConfigDialog dlg, TreeNode treenode)
		{
			// The base call stores dlg and treenode; it must come first because the loop below
			// adds children through _dialog.
			base.ConfigureTree (dlg, treenode);
			foreach(IBaseObject o in _list)
			{
				_dialog.AddObject(o,treenode);
			} 
		}
		/// <summary>
		/// The collection node itself cannot be deleted or moved; those operations belong to its
		/// children.
		/// </summary>
		protected override bool CanDelete() {return false;}
		protected override bool CanReorder() { return false;}

		#region IBaseCollection, IBaseObject Glue
		IBaseObject IBaseCollection.CreateObject() { return this.CreateObject();}
		void IBaseCollection.RemoveAll() { this.RemoveAll();}
		IBaseObject IBaseCollection.Find(object Index) { return this.Find(Index);}
		void IBaseCollection.Remove(object Index) { this.Remove(Index);}
		void IBaseCollection.RemoveObject(IBaseObject Object) { RemoveObject(Object);}
		#endregion

		#region = IList IMPLEMENTATION =
		/// <summary>
		/// The indexer, Insert and RemoveAt touch _list directly, with no Initialize, container
		/// registration, disposal or StaticUpdate; BaseCollectionObject swaps items through this
		/// indexer when reordering.
		/// </summary>
		object IList.this[int index] {get{return _list[index];}set{_list[index] = value;}}
		int IList.Add(object o)  {return this.Add(o);}
		void IList.Clear() { this.RemoveAll();}
		void IList.Insert(int index, object o) { _list.Insert(index,o);}
		void IList.Remove(object o) { this.Remove(o);}
		void IList.RemoveAt(int index) { _list.RemoveAt(index);}
		protected virtual int Add(object o) {return _list.Add(o);} 
		#endregion
	}

	/// <summary>
	/// A collection of Captions
	/// </summary>
	public class CaptionCollection:BaseCollection
	{
		internal CaptionCollection(object basecontrol):base((IBaseControl) basecontrol)
		{
			_name = "Captions";
			_rootChildName = "Caption";
		}
		[Description("Creates a new Caption instance and adds it to the CaptionCollection.")] 
		public Caption Create()
		{
			Caption cap = new Caption();
			Add(cap);
			return cap;
		}
		[Description("Gets an existing Caption object in the CaptionCollection.")]
		public Caption this[object Index]
		{
			get{return (Caption) Find(Index);}
		}
		[Description("Adds an existing Caption object to the collection.")]
		public int Add(Caption caption)
		{
			((IBaseCollectionObject) caption).Initialize(this._control,this); 
			// The caption is tied to this collection and control before it is listed, so its
			// TreeRemove and updates already work once it is in the list.
			int iret = _list.Add(caption);

			//register the caption with the control's container
			if(this._control!=null)
			{
				// Registration and refresh happen only when there is a control; without one the
				// caption is just listed.
				if(((Control) this._control).Container!=null)
				((Control) this._control).Container.Add(caption);
				this.StaticUpdate();
			}
			return iret;
		}

		protected override void OnPaint (System.Drawing.Graphics g)
		{
			// The transform is saved once and restored after each caption, so a caption that moves
			// or rotates the graphics does not shift the next one.
			System.Drawing.Drawing2D.Matrix mx = g.Transform;
			foreach(IBaseObject o in _list)
			{
				o.OnPaint(g);
				g.Transform = mx;
			}
		}

		protected override IBaseObject CreateObject()
		{
			// Creating through Create puts the object in the list, which ReadXML, TreePaste and
			// TreeInsertNew depend on.
			return Create();
		}

		protected override int Add (object o)
		{
			// A non-Caption object passed through IList.Add throws InvalidCastException here.
			return this.Add((Caption) o);
		}

		protected override bool CanPaste(object pasteobject)
		{
			if(pasteobject is Caption) return true;
			return false;
		}
	}
}
