using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace GALDALOR.Instruments.Common
{
	/// <summary>
	/// This class is a wrapper around an image object, it can either use one from an image list or one custom to it
	/// Included in this class are custom persistance and type converter functions
	/// This function also enables both Index and Image to appear in Property list
	/// </summary>
	[ToolboxItem(false)]
	public class ImageWrapper : Component, IBaseObject, IDisposable
	{
		/// <summary>
		/// The sentinel for "no collection entry". It must match the "[none]" literal used by
		/// IconDropDown.
		/// </summary>
		private const string STR_NONE = "[none]";
		internal IBaseControl m_Control = null; // the control that owns this

		private Image m_Image;
		private string m_Index;
		public ImageWrapper(IBaseControl control)
		{
			m_Control = control;
			m_Index = STR_NONE;
			m_Image = null;
		}
		public void SetControl(IBaseControl control)
		{
			m_Control = control;
		}
		#region events
		/// <summary>Occurs each time the value changes.</summary>
		[Category("Action")]
		[Description("Occurs every time the control's value changes.")]
		public event EventHandler Updated;
		private void OnUpdated(EventArgs e)
		{
			if (Updated != null)        // if event has been subscribed to
			{
				Updated(this, e);           // raise event
			}
		}
		/// <summary>
		/// Subscribed to the selected collection entry. It forwards that entry's updates to the
		/// owning control and to this wrapper's subscribers.
		/// </summary>
		private void ImageUpdated(object sender, EventArgs e)
		{
			if (m_Control !=null)
			{
				m_Control.StaticUpdate();
			}
			if (Updated != null)        // if event has been subscribed to
			{
				Updated(this,e);           // raise event
			}
		}
		#endregion
		#region Implementation Details
		/// <summary>
		/// Determines whether or not an image is currently referenced, this is only for persistance
		/// </summary>
		/// <returns></returns>
		internal bool CanSerializeImage()
		{
			// True whenever there is a local image or a named collection entry.
			if (m_Image != null)
			{
				return true;
			}
			else if (m_Index == STR_NONE)
			{
				return false;
			}
			return true;
		}

		#endregion
		#region Public Facing Functions
		/// <summary>
		/// Property to access the actual image data, everything is done internally.
		/// </summary>
		public System.Drawing.Image GetImage()
		{
			// A local image takes precedence over any collection entry.
			if (m_Image != null)
			{
				return m_Image;
			}
			else if (m_Index == STR_NONE)
			{
				return null;
			}
			else
			{
				// m_Control must be non-null and implement IUsesImages here.
				ImageCollection ic = ((IUsesImages)m_Control).Images;
				if (ic != null)
				{
					Image ret;
					try
					{
						ret = (Image)ic[Index];
					}
					catch
					{
						// A failed lookup resets the index to none, so a missing entry is
						// forgotten rather than retried.
						m_Index = STR_NONE;
						ret = null;
					}
					return ret;
				}
				else
				{
					return null;
				}
			}
		}
		#endregion
		#region Public Properties
		/// <summary>
		/// Property to access a custom image, it is serialized and is not in the designer image collection
		/// </summary>
		[Description("A local image instead of referencing an image within an image list.")]
		[DefaultValue(null)]
		[NotifyParentProperty(true)]
		public System.Drawing.Image Image
		{
			get
			{
				return m_Image;
			}
			set
			{
				if (m_Image!=value)
				{
					m_Image = value;
					OnUpdated(new EventArgs());

					if (m_Control != null)
					{
						m_Control.StaticUpdate();
					}
				}
			}
		}
		/// <summary>
		/// Determines whether value is the default value for image
		/// </summary>
		/// <returns></returns>
		private bool ShouldSerializeImage(){
			// The designer persists any local image, since it is shown before a collection entry.
			if (m_Image != null)
			{
				return true;
			}
			else
			{
				return false;
			}

		}

		/// <summary>
		/// Property to access and set the index attributable to selecting an image from an image list
		/// </summary>
		[Editor(typeof(IconDropDown), typeof(UITypeEditor))]
		[TypeConverter(typeof(IconDropDownConverter))]
		[Description("The index in the associated ImageList.")]
		[DefaultValue(STR_NONE)]
		[NotifyParentProperty(true)]
		public string Index
		{
			get
			{
				return m_Index;
			}
			set
			{
				if (m_Index!=value)
				{
					// adjust events from old selected image (if available)
					ImageCollection ic = ((IUsesImages)m_Control).Images;
					if (ic != null)
					{
						try
						{
							// Unhooks the old entry first so its updates stop reaching this
							// wrapper. Failures are ignored so a missing old entry cannot block
							// the change.
							if (m_Index != STR_NONE)
							{
								ic[m_Index].Updated -= new System.EventHandler(this.ImageUpdated);
							}
						}
						catch
						{}//serious err

						m_Index = value;
						// adjust event handling of new selected image if it is valid
						try
						{
							if (m_Index != STR_NONE)
							{
								ic[m_Index].Updated += new System.EventHandler(this.ImageUpdated);
							}
						}
						catch
						{
							// A name that is not in the collection falls back to none.
							m_Index = STR_NONE;
						}
					}
					else
					{
						// With no collection, the name is stored unchecked and no event is hooked.
						m_Index = value;
					}

					OnUpdated(new EventArgs());

					if (m_Control != null)
					{
						m_Control.StaticUpdate();
					}
				}
			}
		}

		#endregion

		#region IBaseObject Members

		void GALDALOR.Instruments.Common.IBaseObject.SetControl(GALDALOR.Instruments.Common.IBaseControl control)
		{
			m_Control = control;
		}

		GALDALOR.Instruments.Common.IBaseControl GALDALOR.Instruments.Common.IBaseObject.GetBaseControl()
		{
			return m_Control;
		}

		System.Windows.Forms.TreeNode GALDALOR.Instruments.Common.IBaseObject.GetTreeNode()
		{
			return null;
		}

		void GALDALOR.Instruments.Common.IBaseObject.OnPaint(System.Drawing.Graphics g)
		{
		}

		void GALDALOR.Instruments.Common.IBaseObject.WriteXML(GALDALOR.Instruments.Common.XMLPersist info)
		{
			info.AddValue("Index",m_Index,STR_NONE);

			info.AddValue("Image",m_Image,null);
		}

		void GALDALOR.Instruments.Common.IBaseObject.ReadXML(GALDALOR.Instruments.Common.XMLPersist info)
		{
			string s = STR_NONE;
			// Fields are set directly, so no Updated event is raised and no collection entry is
			// hooked.
			info.GetValue("Index",ref s, STR_NONE);
			m_Index=s;

            System.Drawing.Image image = m_Image;
			info.GetValue("Image",ref image, null);
			m_Image=image;
		}

		string GALDALOR.Instruments.Common.IBaseObject.GetName()
		{
			return "ImageWrapper";
		}

		void GALDALOR.Instruments.Common.IBaseObject.PutName(string newName)
		{
		}

		bool GALDALOR.Instruments.Common.IBaseObject.CanCopy()
		{
			return false;
		}

		bool GALDALOR.Instruments.Common.IBaseObject.CanDelete()
		{
			return true;
		}

		bool GALDALOR.Instruments.Common.IBaseObject.TreeRemove()
		{
			return true;
		}

		bool GALDALOR.Instruments.Common.IBaseObject.CanReorder()
		{
			return false;
		}

		bool GALDALOR.Instruments.Common.IBaseObject.CanReorderUp()
		{
			return false;
		}

		bool GALDALOR.Instruments.Common.IBaseObject.CanReorderDown()
		{
			return false;
		}

		bool GALDALOR.Instruments.Common.IBaseObject.TreeReorderUp()
		{
			return true;
		}

		bool GALDALOR.Instruments.Common.IBaseObject.TreeReorderDown()
		{
			return true;
		}

		bool GALDALOR.Instruments.Common.IBaseObject.CanPaste(object pasteobject)
		{
			return false;
		}

		bool GALDALOR.Instruments.Common.IBaseObject.TreePaste(object pasteobject)
		{
			return false;
		}

		bool GALDALOR.Instruments.Common.IBaseObject.UsesInsert()
		{
			return false;
		}

		void GALDALOR.Instruments.Common.IBaseObject.TreeInsertNew()
		{
		}

		bool GALDALOR.Instruments.Common.IBaseObject.HasChildren()
		{
			return false;
		}

		void GALDALOR.Instruments.Common.IBaseObject.ConfigureTree(GALDALOR.Instruments.Common.UIConfigDialog dlg, System.Windows.Forms.TreeNode treenode)
		{
		}

		void GALDALOR.Instruments.Common.IBaseObject.TreeGetFocus()
		{
		}

		void GALDALOR.Instruments.Common.IBaseObject.TreeLostFocus()
		{
		}

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Only the local image is disposed. Collection images belong to the collection, and the
		/// selected entry stops sending its updates here.
		/// </summary>
		public void Dispose()
		{
			if(m_Image!=null)
			{
				m_Image.Dispose();
				m_Image=null;
			}
			try
			{
				if (m_Index != STR_NONE)
					((IUsesImages)m_Control).Images[m_Index].Updated -= new System.EventHandler(this.ImageUpdated);
			}
			catch
			{}
			base.Dispose();
		}

		#endregion
	} 
}
