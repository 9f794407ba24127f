/*
 * List box used as a property-grid drop-down. Releasing the left button closes the drop-down
 * through edSvc, which must be set first, and the clicked item stays selected for the caller to
 * read.
 */
using System.Windows.Forms.Design;
using System.Windows.Forms;

namespace GALDALOR.Instruments.Common
{
	public class ListBoxEditorCtrl : System.Windows.Forms.ListBox
	{
		public IWindowsFormsEditorService edSvc;
		public ListBoxEditorCtrl()
		{
			BorderStyle = BorderStyle.None;
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				//set value on selected value changing
				this.edSvc.CloseDropDown();
			}
			base.OnMouseUp (e);
		}
	}
}
