using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.ComponentModel;

namespace GALDALOR.Instruments.Common
{
	public class ElipseConfigEditor : UITypeEditor
	{
		// Displays the UI for value selection.
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			//Get the editor service
			if (context != null && context.Instance != null && provider != null)
			{
				// Only valid on BaseControl instances; any other component makes the cast throw.
				BaseControl basecontrol = (BaseControl)context.Instance;
				basecontrol.ShowConfigDialog();
			}
			return value;
		}
		// Indicates whether the UITypeEditor provides a form-based (modal) dialog, 
		// drop down dialog, or no UI outside of the properties window.
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}
	}
}
