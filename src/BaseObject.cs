/*
 * Supplies the shared state and default behaviour for instrument objects: a name, the owning
 * control, the configuration dialog and the tree node that shows the object. Every IBaseObject
 * member is implemented explicitly and forwards to a protected virtual, so the operations stay off
 * the public surface and subclasses override only what they support. The defaults refuse copy,
 * delete, reorder, paste and insert. ConfigureTree records the dialog and node that later tree
 * operations use, and the two update methods pass changes to the control and mark it dirty.
 */
using System;
using GALDALOR.Instruments;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace GALDALOR.Instruments.Common
{
	/// <summary>
	/// Summary description for BaseObject. (implements IBaseObject interface)
	/// </summary>
	[ToolboxItem(false)]
	public abstract class BaseObject:IBaseObject,IDisposable
	{
		protected string _name;
		protected IBaseControl _control;
		protected UIConfigDialog _dialog;
		protected TreeNode _treeNode;

		internal BaseObject()
		{
			_control = null;
			_treeNode = null;
			_name = "";
		}
		internal BaseObject(IBaseControl basecontrol)
		{
			_control = basecontrol;
			_treeNode = null;	
			_name = "";
		}

		/// <summary>
		/// Only raises Disposed; this base holds no resources itself.
		/// </summary>
		public virtual void Dispose()
		{
			if(Disposed!=null) Disposed(this,EventArgs.Empty);
		}

		/// <summary>
		/// When set, the site's name takes over the object's name.
		/// </summary>
		ISite site;
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual ISite Site{
			get { return site;}
			set { site = value;}
		}
		public event EventHandler Disposed;

		void IBaseObject.SetControl(IBaseControl control) {SetControl(control);}
		protected virtual void SetControl(IBaseControl control){_control = control;}
		TreeNode IBaseObject.GetTreeNode() {return this._treeNode;}
		protected virtual string GetName() 
		{
			// A sited object reports the site's name and copies it into _name, so the field
			// follows renames made through the site.
			if(site != null) _name = site.Name;
				return _name;}

		protected virtual void PutName(string newName) 
		{
			// The name is set through the site, and _name then takes whatever name the site holds.
			if(site != null) 
			{ 
				site.Name = newName;
				_name = site.Name;
			}
			else
			{ _name = newName;}

			// Any rename marks the control dirty and updates the tree label, whether or not there
			// is a site.
			if(_control!=null) _control.SetDirty(true);
			if(_treeNode!=null) _treeNode.Text = _name;
		}
		protected virtual bool CanCopy() { return false;}
		protected virtual bool CanDelete() { return false;}
		protected virtual bool TreeRemove() { return false;}
		protected virtual bool CanReorder() {return false;}
		protected virtual bool CanReorderUp() { return false;}
		protected virtual bool CanReorderDown() { return false;}
		protected virtual bool TreeReorderUp() { return false;}
		protected virtual bool TreeReorderDown() { return false;}
		protected virtual bool CanPaste(object pasteobject) { return false;}
		protected virtual bool TreePaste(object pasteobject) { return false;}
		protected virtual bool UsesInsert() { return false;}
		protected virtual void TreeInsertNew(){}
		protected virtual bool HasChildren() { return false;}
		/// <summary>
		/// Overrides must call this base so that _dialog and _treeNode are set before they are
		/// used.
		/// </summary>
		protected virtual void ConfigureTree(UIConfigDialog dlg, TreeNode treenode){_dialog = dlg; _treeNode = treenode;}
		protected virtual void TreeGetFocus(){}
		protected virtual void TreeLostFocus() {}

		protected virtual void OnPaint(System.Drawing.Graphics g){}

		protected virtual void ReadXML(XMLPersist  xml){}
		protected virtual void WriteXML(XMLPersist xml){}

		/// <summary>
		/// Called when an object has changed only its dynamic properties
		/// ie. new values
		/// </summary>
		protected virtual void DynamicUpdate()
		{
			// Notifies the control and marks it dirty; with no control the change stays local.
			if(_control!=null) 
			{
				_control.DynamicUpdate();
				_control.SetDirty(true);
			}
		}
		/// <summary>
		/// Called when an object has changed its static properties (writeable during run mode)
		/// ie. caption text, color, etc..
		/// </summary>
		protected virtual void StaticUpdate()
		{
			if(_control!=null) 
			{
				// Same pattern as DynamicUpdate, but for static properties; collections call it
				// after removing or reordering children.
				_control.StaticUpdate();
				_control.SetDirty(true);
			}
		}
		protected IBaseControl GetBaseControl(){return _control;}

		#region = IBASEOBJECT GLUE =
		string IBaseObject.GetName() {return GetName();}
		void IBaseObject.PutName(string newName) {PutName(newName);}
		bool IBaseObject.CanCopy() { return CanCopy();}
		bool IBaseObject.CanDelete() { return CanDelete();}
		bool IBaseObject.TreeRemove() { return TreeRemove();}
		bool IBaseObject.CanReorder() {return CanReorder();}
		bool IBaseObject.CanReorderUp() { return CanReorderUp();}
		bool IBaseObject.CanReorderDown() { return CanReorderDown();}
		bool IBaseObject.TreeReorderUp() { return TreeReorderUp();}
		bool IBaseObject.TreeReorderDown() { return TreeReorderDown();}
		bool IBaseObject.CanPaste(object pasteobject) { return CanPaste(pasteobject);}
		bool IBaseObject.TreePaste(object pasteobject) { return TreePaste(pasteobject);}
		bool IBaseObject.UsesInsert() { return UsesInsert();}
		void IBaseObject.TreeInsertNew(){TreeInsertNew();}
		bool IBaseObject.HasChildren() { return HasChildren();}
		void IBaseObject.ConfigureTree(UIConfigDialog dlg, TreeNode treenode){ConfigureTree(dlg,treenode);}
		void IBaseObject.TreeGetFocus(){TreeGetFocus();}
		void IBaseObject.TreeLostFocus() {TreeLostFocus();}
		void IBaseObject.OnPaint(System.Drawing.Graphics g){OnPaint(g);}
		void IBaseObject.ReadXML(XMLPersist xml){ReadXML(xml);}
		void IBaseObject.WriteXML(XMLPersist xml){WriteXML(xml);}
		IBaseControl IBaseObject.GetBaseControl() {return GetBaseControl();}
		#endregion
	}
}
