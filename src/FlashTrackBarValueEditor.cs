using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Reflection;

namespace GALDALOR.Instruments.Common
{
	#region FlashTrackbarValueEditor
	/// <summary>
	/// Drop-down property editor that shows a FlashTrackBar and converts the result back to the
	/// property's own numeric type.
	/// </summary>
	public class FlashTrackBarValueEditor : UITypeEditor
	{
		private IWindowsFormsEditorService _edSvc;
		protected ITypeDescriptorContext cont;
		FlashTrackBar _flashTrackBar;
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			//Get the editor service
			if (context != null && context.Instance != null && provider != null)
			{
				_edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
				if (_edSvc != null)
				{
					_flashTrackBar = new FlashTrackBar();
					_flashTrackBar._value = value;
					cont = context;
					//Let the instance configure the track bar for this property
					((IFlashTrackInfo)context.Instance).Configure( context.PropertyDescriptor.Name , _flashTrackBar);

					_flashTrackBar.ValueChanged+=new EventHandler(OnTrackValueChanged);

					// Records which numeric type came in, so that the result is cast back to the
					// same type after the drop-down closes.
					int valid = 0;
					if(value is int)
					{
						_flashTrackBar.Value = (int)value;
						valid = 1;
					}
					else if(value is float)
					{
						_flashTrackBar.Value = (float)value;
						valid = 2;
					}
					else if(value is double)
					{
						_flashTrackBar.Value = (double)value;
						valid = 3;
					}
					else if(value is byte)
					{
						_flashTrackBar.Value = (byte)value;
						valid = 4;
					}
					else if(value is short)
					{
						_flashTrackBar.Value = (short)value;
						valid = 5;
					}
					else if(value is long)
					{
						_flashTrackBar.Value = (long)value;
						valid = 6;
					}

					//Drop the track bar
					_edSvc.DropDownControl(_flashTrackBar);
					// For any other type, valid stays 0 and the original value is returned
					// unchanged.
					switch(valid)
					{
						case 1:
							value = (int)_flashTrackBar.Value;
							break;
						case 2:
							value = (float)_flashTrackBar.Value;
							break;
						case 3:
							value = (double)_flashTrackBar.Value;
							break;
						case 4:
							value = (byte)_flashTrackBar.Value;
							break;
						case 5:
							value = (short)_flashTrackBar.Value;
							break;
						case 6:
							value = (long)_flashTrackBar.Value;
							break;
					}
				}
			}
			return value;
		}
		// Indicates whether the UITypeEditor provides a form-based (modal) dialog, 
		// drop down dialog, or no UI outside of the properties window.
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if (context != null && context.Instance != null)
			{
				return UITypeEditorEditStyle.DropDown;
			}
			return base.GetEditStyle(context);
		}

		/// <summary>
		/// Writes every slider movement straight to the property through reflection, so the control
		/// updates while the user drags. Short and long are not handled here and update only when
		/// the drop-down closes.
		/// </summary>
		private void OnTrackValueChanged(object sender, EventArgs e)
		{
			//Get the value of the property associated with the insident.
			PropertyInfo pi = cont.Instance.GetType().GetProperty( cont.PropertyDescriptor.Name);
			if(pi.GetValue(cont.Instance,null) is int)
				pi.SetValue(cont.Instance, (int) _flashTrackBar.Value, null);
			else if(pi.GetValue(cont.Instance,null) is float)
				pi.SetValue(cont.Instance, (float) _flashTrackBar.Value, null);
			else if(pi.GetValue(cont.Instance,null) is double)
				pi.SetValue(cont.Instance, (double) _flashTrackBar.Value, null);
			else if(pi.GetValue(cont.Instance,null) is byte)
				pi.SetValue(cont.Instance, (byte) _flashTrackBar.Value, null);

			// A null sender is treated as a request to close the drop-down.
			if(_edSvc!=null && sender == null)
				_edSvc.CloseDropDown();
		}

	}
	#endregion

}
