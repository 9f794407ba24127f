using System.Drawing;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GALDALOR.Instruments.Common
{
	/// <summary>
	/// This checks out the visual representation for ImageWrapper
	/// </summary>
	public class IconDropDownParent : UITypeEditor
	{
		private ImageCollection m_ImageCollection;
		/// <summary>
		/// This class always paints
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// This does the actually painting
		/// </summary>
		/// <param name="e"></param>
		public override void PaintValue(PaintValueEventArgs e)
		{
			// Nothing is drawn without an instance or when the wrapper resolves to no image.
			if (e.Context.Instance == null)
			{
				return;
			}
			if(((ImageWrapper)e.Value).GetImage()!=null)
			{
				// The instance is either the control itself or a child object. Either way it must
				// lead to an IUsesImages control.
				if (e.Context.Instance is IBaseControl)
				{
					m_ImageCollection = ((IUsesImages)e.Context.Instance).Images;
				}
				else
				{
					m_ImageCollection = ((IUsesImages)((IBaseObject)e.Context.Instance).GetBaseControl()).Images;
				}
				ImageWrapper image = (ImageWrapper)e.Value;
				Image img = image.GetImage();

				

				// A one-pixel inset frame is drawn, then the image over the full bounds.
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
}
