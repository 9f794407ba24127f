using System;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GALDALOR.Instruments.Common
{
	/// <summary>
	/// This all of the work for ImageWrapper
	/// It handles the actual drop down editor.
	/// </summary>
	public class IconDropDown : UITypeEditor
	{
		IWindowsFormsEditorService edSvc = null;
		private ImageCollection m_ImageCollection;
		/// <summary>
		/// The value is returned unchanged when there is no context, provider or editor service.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (context != null  && context.Instance != null && provider != null )
			{
				edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService)); 
				if(edSvc != null)
				{
					ListBoxEditorCtrl editorControl = new ListBoxEditorCtrl();
					editorControl.edSvc = edSvc;// store current editor services for access
					// The list index is shifted by one: entry 0 is "[none]" and the collection
					// names follow.
					editorControl.Items.Add("[none]");
					// The context instance must be an IBaseObject whose base control implements
					// IUsesImages and has a collection.
					m_ImageCollection = ((IUsesImages)((IBaseObject)context.Instance).GetBaseControl()).Images;
					foreach(IBaseObject o in m_ImageCollection)
					{
						editorControl.Items.Add(((ImageObject)o).Name);
					}
					//actually drop the custom list box
					edSvc.DropDownControl(editorControl);
					// Choosing "[none]" (0) clears the picture; closing without a selection (-1)
					// keeps the value as it was.
					if (editorControl.SelectedIndex == 0)
					{
						value = "[none]";
					}
					else if (editorControl.SelectedIndex > 0)
					{
						value = editorControl.Items[editorControl.SelectedIndex];
					}
				}
			}
			return value;
		}

		/// <summary>
		/// We only drop a list, it should never show up as a modal dialog box.
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}
		/// <summary>
		/// We only draw the icon, no text is drawn
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// This actually draws the icon in the property box, We actually reference back to the custom
		/// image collection associated with this so that we can pull the icon the user chooses.
		/// </summary>
		/// <param name="e"></param>
		public override void PaintValue(PaintValueEventArgs e)
		{
			// "[none]" has no image, so nothing is painted.
			if (e.Context.Instance == null || (string)(e.Value)=="[none]")
			{
				return;
			}
			m_ImageCollection = ((IUsesImages)((IBaseObject)e.Context.Instance).GetBaseControl()).Images;
			Image img = (Image)m_ImageCollection[(string)(e.Value)];
			
			Rectangle r = e.Bounds;
			r.Inflate(-1,-1);
			Pen borderPen = SystemPens.WindowFrame;
			e.Graphics.DrawRectangle(borderPen,r);
			if (img != null)
			{
				e.Graphics.DrawImage(img,e.Bounds);
			}
		}
	}
}
