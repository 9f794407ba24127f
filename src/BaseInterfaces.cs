/*
 * Contracts that tie controls, their collections and the configuration dialog together.
 * IBaseControl is what objects use to request repaints, persist to XML and reach the background.
 * IBaseObject is what the dialog's tree calls to name, copy, paste, reorder, insert and remove an
 * entry.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using System.Security;

namespace GALDALOR.Instruments.Common
{
	#region BaseCollection Shared Classes
	
	#region IBaseObject and IBaseControl

	/// <summary>
	/// Implemented by BaseControl and by ImageCollection; StaticUpdate requests a repaint of cached
	/// content, DynamicUpdate a repaint of changing content.
	/// </summary>
	public interface IBaseControl
	{
		void StaticUpdate();
		void DynamicUpdate();
		void SetDirty(bool flag);
		bool IsInitializing();
		void ConfigureDialog(UIConfigDialog dlg);
		void WriteXML(XMLPersist info);
		void ReadXML(XMLPersist info);
		void AddDirtyHandler(EventHandler handler);
		void RemoveDirtyHandler(EventHandler handler);
		Background GetBackground();
	}

	/// <summary>
	/// Find and Remove take an object key; ImageCollection.Find accepts a name, an index or the
	/// object itself.
	/// </summary>
	public interface IBaseCollection
	{
		IBaseObject CreateObject();
		void RemoveAll();
		IBaseObject Find(object Index);
		void Remove (object Index);
		void RemoveObject(IBaseObject Object);

		[Browsable(false)]
		int Count{get;}
	}

	public interface IBaseCollectionObject
	{
		/// <summary>
		/// Binds a collection member to its owning control and collection.
		/// </summary>
		void Initialize(IBaseControl basecontrol, BaseCollection collection);
	}

	/// <summary>
	/// Each Can method reports whether the tree may offer an action, and the matching Tree method
	/// performs it.
	/// </summary>
	public interface IBaseObject
	{
		string 				GetName();
		bool 				CanCopy();
		bool 				CanDelete();
		bool 				TreeRemove();
		bool 				CanReorder();
		bool 				CanReorderUp();
		bool 				CanReorderDown();
		bool 				TreeReorderUp();
		bool 				TreeReorderDown();
		bool 				CanPaste(Object pasteobject);
		bool 				TreePaste(Object pasteobject);
		bool 				UsesInsert();
		void				TreeInsertNew();
		bool 				HasChildren();
		void 				ConfigureTree(UIConfigDialog dlg, TreeNode treenode);

		void 				TreeGetFocus();
		void 				TreeLostFocus();

		void 				OnPaint(Graphics g);

		void 				ReadXML(XMLPersist xml);
		void 				WriteXML(XMLPersist xml);
		void 				SetControl(IBaseControl control);
		IBaseControl		GetBaseControl();
		void				PutName(string newName);
		TreeNode			GetTreeNode();
	}
	#endregion
	#endregion

}
