using System;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Reflection;
using System.Drawing.Design;

namespace GALDALOR.Instruments.Common
{
	/// <summary>
	/// Drop-down editor that shows a Track2DBar for a PointFF property. The component being
	/// edited must implement ITrack2DBarInfo so it can configure the control.
	/// </summary>
	public class Track2DBarValueEditor : UITypeEditor
	{
		protected ITypeDescriptorContext cont;
		private IWindowsFormsEditorService edSvc;
		private Track2DBar control;

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (context != null && context.Instance != null && provider != null)
			{
				edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

				if (edSvc != null)
				{
					control = new Track2DBar();
					cont = context;
					// With several components selected the grid passes them as an array; the first one
					// configures the control.
					object instance = (context.Instance is object[]) ? ((object[])context.Instance)[0] : context.Instance;
					((ITrack2DBarInfo)instance).Configure(context.PropertyDescriptor.Name, control);

					control.ValueChanged += new EventHandler(OnValueChanged);
					control.ShowValue = true;
					control.Value = (PointFF)value;

					edSvc.DropDownControl(control);
					control.Dispose();
				}
			}
			// Edits reach the component through OnValueChanged, which sets the property through
			// its descriptor.
			return value;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if (context != null && context.Instance != null)
				return UITypeEditorEditStyle.DropDown;
			else
				return base.GetEditStyle(context);
		}

		private void OnValueChanged(object sender, EventArgs e)
		{
			// Through the descriptor, so a designer records the change and several selected
			// components all take it.
			cont.PropertyDescriptor.SetValue(cont.Instance, control.Value);

			// A null sender closes the drop-down after the value is applied.
			if (edSvc != null && sender == null)
			{
				edSvc.CloseDropDown();
			}
		}
	}
}
