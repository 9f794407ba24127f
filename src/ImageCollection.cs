/*
 * Holds the images a control uses, and acts as both an IBaseControl and a tree entry so the
 * configuration dialog can list images and add new ones. All images live in _objectArray; ImageCX,
 * exposed as Images, is a typed IList view over that same ArrayList, so changes made through
 * either are seen by both. Add and AddImage pass names through MakeName so names stay unique.
 * Persistence goes through DataStream, which writes a Count followed by one entry per image keyed
 * by _objectPrefix and a 1-based index.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Security;

namespace GALDALOR.Instruments.Common
{
	#region IUsesImages interface

    /// <summary>
    /// Implemented by types that expose an ImageCollection.
    /// </summary>
    public interface IUsesImages
    {
        ImageCollection Images{get; set;}
    }

	#endregion
	#region ImageCollection
    /// <summary>
    /// ToolboxItem(false) keeps the component out of the designer toolbox.
    /// </summary>
    [Serializable, ToolboxItem(false)]
    public class ImageCollection : Component, IBaseControl, IBaseObject, IEnumerable, IBaseCollection
    {
        /// <summary>
        /// Field initializers run before this body, so _objectArray already exists when ImageCX
        /// captures it.
        /// </summary>
        public ImageCollection()
        {
            _collectionName = "Images";
            _objectPrefix = "Images";
            _cx = new ImageCX(this);
        }

        #region CX Class

        /// <summary>
        /// Every call forwards to the collection's ArrayList; only Add renames entries.
        /// </summary>
        public class ImageCX : IList
        {
            IList _innerarray;
            ImageCollection _collection;

            public ImageCX(ImageCollection collection)
            {
                _collection = collection;
                // Holds the same list reference rather than a copy; replacing _objectArray later
                // would detach this view.
                _innerarray = collection._objectArray;
            }

            public int Count							{get{return _innerarray.Count;}}
            public bool IsSynchronized					{get{return _innerarray.IsSynchronized;}}
            public object SyncRoot						{get{return _innerarray.SyncRoot;}}
            public void CopyTo(Array array, int arrayIndex)
            {
                _innerarray.CopyTo(array,arrayIndex);
            }
            public IEnumerator GetEnumerator()
            {
                return _innerarray.GetEnumerator();
            }
            public bool IsFixedSize						{get{return _innerarray.IsFixedSize;}}
            public bool IsReadOnly						{get{return false;}}
            object IList.this[int index] 
            {
                get {return this[index];}
                set {this[index] = (ImageObject)value;}
            }
            /// <summary>
            /// A bad index or a non-ImageObject element makes get return null, and a bad index
            /// makes set do nothing; the exception is swallowed in both cases.
            /// </summary>
            public ImageObject this[int index] 
            {
                get
                {
                    try
                    {
                        return (ImageObject)_innerarray[index];
                    }
                    catch(Exception){}
                    return null;
                }
                set
                {
                    try
                    {
                        _innerarray[index] = value;
                    }
                    catch(Exception){}
                }
            }
            int IList.Add(object o)
            {
                return this.Add((ImageObject)o);
            }
            void IList.Clear()
            {
                _innerarray.Clear();
            }
            public bool Contains(object o)
            {
                return _innerarray.Contains(o);
            }
            public int IndexOf(object o)
            {
                return _innerarray.IndexOf(o);
            }
            void IList.Insert(int index, object o)
            {
                this.Insert(index,(ImageObject)o);
            }
            void IList.Remove(object o)
            {
                this.Remove((ImageObject)o);
            }
            void IList.RemoveAt(int index)
            {
                this.RemoveAt(index);
            }
            /// <summary>
            /// Initializes the object, makes its name unique against the current entries, then
            /// appends it. The returned index is the old Count, so adding to three images returns
            /// 3.
            /// </summary>
            public int Add(ImageObject ob)
            {
                ob.Initialize(_collection);
                ob.Name = _collection.MakeName(ob.Name);
                int rank = _innerarray.Count;
                Insert(_innerarray.Count,ob);
                return rank;
            }
            /// <summary>
            /// An object not in the list gives IndexOf -1, which ArrayList.RemoveAt rejects with an
            /// exception.
            /// </summary>
            public void Remove(ImageObject ob)
            {
                RemoveAt(IndexOf(ob));
            }
            public void RemoveAt(int index)
            {
                _innerarray.RemoveAt(index);
            }
            /// <summary>
            /// Initializes the object but leaves its name as is; only Add calls MakeName.
            /// </summary>
            public void Insert(int index, ImageObject ob)
            {
                ob.Initialize(_collection);
                _innerarray.Insert(index,ob);
            }
            public void Clear()
            {
                _innerarray.Clear();
            }
        }
		#endregion
		#region Enumerator Class

        /// <summary>
        /// Reads the live Count on each MoveNext and fetches Current through Find(int). Reading
        /// Current before the first MoveNext passes -1, which Find rejects with ArgumentException.
        /// </summary>
        private class Enumerator : IEnumerator
        {
            private ImageCollection _baseclass;
            private int index = -1;
			
            public Enumerator(ImageCollection _baseclass)
            {
                this._baseclass = _baseclass;
            }
            public bool MoveNext()
            {
                if(index<(_baseclass._objectArray.Count-1))
                {
                    index++;
                    return true;
                }
                return false;
            }
            public void Reset()
            {
                index = -1;
            }
            public object Current
            {
                get {return ((IBaseCollection)_baseclass).Find(index);}
            }
        }
		#endregion

        #region Instance variables

        /// <summary>
        /// Text returned by GetName as this collection's own tree label.
        /// </summary>
        string _collectionName;
        protected UIConfigDialog _dialog;
        protected TreeNode _treeNode;
        private event EventHandler Dirty;

        /// <summary>
        /// Single store for every image; ImageCX, Find, the enumerator and XML persistence all read
        /// it.
        /// </summary>
        internal ArrayList _objectArray = new ArrayList();
        /// <summary>
        /// Key prefix for XML entries, giving "Images1", "Images2" and so on.
        /// </summary>
        internal string _objectPrefix = "";
        private ImageCX _cx;
		#endregion

        #region Event Handlers
        void IBaseObject.OnPaint(Graphics g)
        {
        }
		#endregion

		/// <summary>
		/// Writes the field directly after MakeName. If obj is already in the list under that name,
		/// NameExists finds it, so "Dial" becomes "Dial1".
		/// </summary>
		internal void SetObjectName(ImageObject obj, string name)
		{
			obj._Name = MakeName(name);
		}

		IBaseObject IBaseCollection.CreateObject()
		{
			return Create();
		}

		/// <summary>
		/// A string matches the first object with that name, an int is range-checked against Count,
		/// and an IBaseObject matches by reference. Every miss, and any other key type, throws
		/// ArgumentException rather than returning null.
		/// </summary>
		IBaseObject IBaseCollection.Find(object Index)
		{
			if(Index is string)
			{
				foreach(IBaseObject obj in _objectArray)
				{
					if(obj.GetName() == (string)Index)
						return obj;
				}
				throw new ArgumentException("This is not a valid Name!");
			}
			if(Index is int)
			{
				int index = (int)Index;
				if(index>=0 && index<_objectArray.Count)
					return (IBaseObject)_objectArray[index];
				throw new ArgumentException("This Index value is out of range!");
			}
			if(Index is IBaseObject)
			{
				foreach(IBaseObject obj in _objectArray)
				{
					if((object)obj == Index)
						return obj;
				}
				throw new ArgumentException("This object is not contained in collection!");
			}
			throw new ArgumentException("Invalid argument type (try using int)");
		}

        #region Event handling members

		void IBaseControl.AddDirtyHandler(EventHandler handler){Dirty+=handler;}
		void IBaseControl.RemoveDirtyHandler(EventHandler handler){Dirty-=handler;}
		/// <summary>
		/// Unlike BaseControl, raises Dirty on every call, including SetDirty(false), and keeps no
		/// dirty flag.
		/// </summary>
		void IBaseControl.SetDirty(bool flag){if(Dirty!=null)Dirty(this,null);}
		void IBaseControl.DynamicUpdate(){((IBaseControl)this).SetDirty(true);}
		void IBaseControl.StaticUpdate(){((IBaseControl)this).SetDirty(true);}
        #endregion

        #region Background
        Background IBaseControl.GetBackground()
        {
            return null;
        }
        #endregion

        #region Init

		bool IBaseControl.IsInitializing()
		{
			return false;
		}

		void IBaseControl.ConfigureDialog(UIConfigDialog dlg)
		{
		}
		#endregion 

		void IBaseObject.SetControl(IBaseControl control)
		{
		}
		IBaseControl IBaseObject.GetBaseControl(){return this;}
		TreeNode IBaseObject.GetTreeNode(){return _treeNode;}
		string IBaseObject.GetName(){return _collectionName;}
		void IBaseObject.PutName(string newName){_collectionName = newName;}
        bool IBaseObject.CanCopy(){return false;}
        bool IBaseObject.CanDelete(){return false;}

		bool IBaseObject.TreeRemove()
		{
			return true;
		}
		bool IBaseObject.CanReorder(){return false;}
		bool IBaseObject.CanReorderUp(){return false;}
		bool IBaseObject.CanReorderDown(){return false;}
		bool IBaseObject.TreeReorderUp(){return true;}
		bool IBaseObject.TreeReorderDown(){return true;}
        /// <summary>
        /// Only Image instances are accepted for pasting.
        /// </summary>
        bool IBaseObject.CanPaste(object pasteobject)
        {
            if(pasteobject is Image)
                return true;
            return false;
        }
        bool IBaseObject.TreePaste(object pasteobject){return true;}
        bool IBaseObject.UsesInsert(){return true;}
		/// <summary>
		/// Create opens a file dialog and returns null on cancel, in which case nothing is added to
		/// the tree. _dialog and _treeNode come from ConfigureTree, so the tree is updated only
		/// after that call.
		/// </summary>
		void IBaseObject.TreeInsertNew()
		{
			IBaseObject newObj = ((IBaseCollection)this).CreateObject();
			if(_dialog!=null && newObj!=null)
				_dialog.AddObject(newObj,_treeNode);
			((IBaseControl)this).StaticUpdate();
		}
		bool IBaseObject.HasChildren(){return false;}
		/// <summary>
		/// Keeps the dialog and node so later inserts attach under the same node, then lists each
		/// existing image beneath it.
		/// </summary>
		void IBaseObject.ConfigureTree(UIConfigDialog dlg,TreeNode treenode)
        {
            _dialog = dlg;
            _treeNode = treenode;

            foreach(ImageObject co in _objectArray)
            {
                _dialog.AddObject(co,treenode);
            }
        }
        void IBaseObject.TreeGetFocus()
        {
        }
        void IBaseObject.TreeLostFocus()
        {
        }
        void IBaseObject.WriteXML(XMLPersist xml)
        {
        }
        void IBaseObject.ReadXML(XMLPersist info)
        {
        }
		IEnumerator IEnumerable.GetEnumerator()
		{
            return new Enumerator(this);
		}
        #region IBaseCollection implementation

        [Description("The number of objects currently in the collection.")]
        public int Count				{get{return _objectArray.Count;}}

        /// <summary>
        /// Accepts the same keys as Find and throws for the same misses.
        /// </summary>
        [Description("Gets an existing ImageObject object in the CaptionCollection.")]
        public ImageObject this[object Index]	{get{return (ImageObject)((IBaseCollection)this).Find(Index);}}
        #endregion

        #region public properties

        /// <summary>
        /// Hidden from designer code generation; the contents are persisted through DataStream
        /// instead.
        /// </summary>
        [Category("Collections"),
        Description("Gets the Collection of image objects."),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ImageCX Images	{get{return this._cx;}}

		#endregion

        /// <summary>
        /// The getter serializes the collection to an XML string. The setter reads one back, and
        /// ReadXML first removes every existing image.
        /// </summary>
        [Browsable(false),Localizable(true)]
        [TypeConverter(typeof(XMLDataConverter))]
        public XMLDataType DataStream
        {
            get
            {
                XMLPersist info = new XMLPersist(XMLMode.StringWrite,"");
                ((IBaseControl)this).WriteXML(info);
                info.Close();
                return new XMLDataType(info.DataString);
            }
            set
            {
                XMLPersist info = new XMLPersist(XMLMode.StringRead,value.XMLData);
                ((IBaseControl)this).ReadXML(info);
            }
        }

        /// <summary>
        /// The using block disposes the dialog on both paths; cancelling returns null.
        /// </summary>
        public ImageObject Create()
        {
            using(OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.CheckFileExists = true;
                ofd.Multiselect = false;
                ofd.InitialDirectory = "c:\\" ;
                ofd.Filter = "All files (*.*)|*.*";
                ofd.FilterIndex = 1 ;
                ofd.RestoreDirectory = true ;

                if(ofd.ShowDialog() == DialogResult.OK)
                    return this.AddImage( ofd.FileName );
            }
            return null;
        }
        /// <summary>
        /// The new entry is named after the file name including its extension. If "dial.png" is
        /// taken, MakeName finds no trailing digits to strip and tries "dial.png1" first. A missing
        /// or unreadable file makes the Bitmap constructor throw before anything is added.
        /// </summary>
        public ImageObject AddImage( string filename )
        {
            Bitmap newimage = new Bitmap(filename);
            FileInfo fi = new FileInfo(filename);
            if ( newimage != null )
            {
                ImageObject sobj = new ImageObject(this);
                sobj.Image = newimage;
                sobj.Name = MakeName( fi.Name );
                this._objectArray.Add( sobj );
                return sobj;
            }
            return null;
        }
        /// <summary>
        /// Appends an entry with no image, under a unique version of its default name.
        /// </summary>
        internal ImageObject AddNew()
        {
            ImageObject sobj = new ImageObject(this);
            sobj.Image = null;
            sobj.Name = MakeName(sobj.Name);
            this._objectArray.Add( sobj );
            return sobj;
        }

        private bool NameExists( string name )
        {
            bool retval = false;
            
            foreach( ImageObject obj in this._objectArray)
            {
                if( obj.Name == name )
                {
                    retval = true;
                    break;
                }
            }
            return retval;
        }

        /// <summary>
        /// Strips trailing digits and appends counters from 1 until the name is free. With "Image3"
        /// taken, the root is "Image" and "Image1" is tried first, so the result can be lower than
        /// the taken number. An all-digit name such as "12" gives the root "" and the candidates
        /// "1", "2" and so on.
        /// </summary>
        internal string MakeName( string name )
        {
            if (!NameExists(name))
                return name;

            string digits = "0123456789";
            string rootname = name;
            rootname = rootname.TrimEnd(digits.ToCharArray());
            string newname;
            int count = 1;
 
            do
            {
                newname = rootname + count;
                count++;
            }
            while( NameExists( newname ) );

            return newname;

        }
        public void RemoveAll()
        {
            this._objectArray.Clear();
        }
        /// <summary>
        /// ArrayList.Remove removes the first element equal to the argument and does nothing if
        /// none matches, so the object itself has to be passed.
        /// </summary>
        public void Remove( object Index )
        {
            this._objectArray.Remove(Index);
        }
		void IBaseCollection.RemoveObject(IBaseObject Object)
		{
			this._objectArray.Remove(Object);
		}
		/// <summary>
		/// Writes Count first so ReadXML knows how many keyed entries follow. With two images the
		/// keys are "Images1" and "Images2".
		/// </summary>
		void IBaseControl.WriteXML(XMLPersist xml)
		{
			xml.AddValue("Count",Count);
			long index = 1;
			foreach (ImageObject so in _objectArray)
			{
				string  name = _objectPrefix + index;
				index++;
				xml.AddValue(name,so);
			}
		}
		/// <summary>
		/// Clears the collection, reads Count into a short, then reads each keyed entry into a new
		/// ImageObject and appends it. Loaded names are not passed through MakeName.
		/// </summary>
		void IBaseControl.ReadXML(XMLPersist info)
		{
            short ObjectCount = 0;
            long index = 1;
 
            this.RemoveAll();

            info.GetValue("Count",ref ObjectCount,0);
            index = 1;
            for (; index <= ObjectCount; index++)
            {
                string  name = _objectPrefix + index;
                IBaseObject so = new ImageObject(this);
                info.GetValue(name,so);
                this._objectArray.Add(so);
            }
		}
    }
	#endregion


}
