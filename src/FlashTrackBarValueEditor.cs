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
					//Let the instance configure the track bar for this property; with several
					//components selected the grid passes them as an array, and the first one does.
					object instance = (context.Instance is object[]) ? ((object[])context.Instance)[0] : context.Instance;
					((IFlashTrackInfo)instance).Configure( context.PropertyDescriptor.Name , _flashTrackBar);

					_flashTrackBar.ValueChanged+=new EventHandler(OnTrackValueChanged);

					// Records which numeric type came in, so that the result is cast back to the
					// same type after the drop-down closes.
					int valueType = 0;
					if(value is int)
					{
						_flashTrackBar.Value = (int)value;
						valueType = 1;
					}
					else if(value is float)
					{
						_flashTrackBar.Value = (float)value;
						valueType = 2;
					}
					else if(value is double)
					{
						_flashTrackBar.Value = (double)value;
						valueType = 3;
					}
					else if(value is byte)
					{
						_flashTrackBar.Value = (byte)value;
						valueType = 4;
					}
					else if(value is short)
					{
						_flashTrackBar.Value = (short)value;
						valueType = 5;
					}
					else if(value is long)
					{
						_flashTrackBar.Value = (long)value;
						valueType = 6;
					}

					//Drop the track bar
					_edSvc.DropDownControl(_flashTrackBar);
					// For any other type, valueType stays 0 and the original value is returned
					// unchanged.
					switch(valueType)
					{
						case 1:
							value = (int)_flashTrackBar.Value;
							break;
						case 2:
							value = (float)_flashTrackBar.Value;
							break;
						case 3:
							value = _flashTrackBar.Value;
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
					_flashTrackBar.Dispose();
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
		/// Writes every slider movement straight to the property through its descriptor, so the
		/// control updates while the user drags and a designer records the change. Short and long
		/// are not handled here and update only when the drop-down closes.
		/// </summary>
		private void OnTrackValueChanged(object sender, EventArgs e)
		{
			//Get the value of the property associated with the insident.
			PropertyDescriptor pd = cont.PropertyDescriptor;
			if(pd.GetValue(cont.Instance) is int)
				pd.SetValue(cont.Instance, (int) _flashTrackBar.Value);
			else if(pd.GetValue(cont.Instance) is float)
				pd.SetValue(cont.Instance, (float) _flashTrackBar.Value);
			else if(pd.GetValue(cont.Instance) is double)
				pd.SetValue(cont.Instance, _flashTrackBar.Value);
			else if(pd.GetValue(cont.Instance) is byte)
				pd.SetValue(cont.Instance, (byte) _flashTrackBar.Value);

			// A null sender is treated as a request to close the drop-down.
			if(_edSvc!=null && sender == null)
				_edSvc.CloseDropDown();
		}

	}
	#endregion

}
