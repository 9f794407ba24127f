using System;

namespace GALDALOR.Instruments.Common
{
	#region Background class

	/// <summary>
	/// The background of a gauge: made by BaseControl's constructor with the control and the
	/// scale type it draws in, and handed out by GetBackground.
	/// </summary>
	public class Background
	{
		#region Instance variables
		private BaseControl _control;
		private BackgroundScale _scaleType;
		#endregion

		#region Creation
		/// <summary>
		/// Keeps the owning control and its scale type.
		/// </summary>
		internal Background(BaseControl control, BackgroundScale scaletype)
		{
			_control = control;
			_scaleType = scaletype;
		}
		#endregion
	}
	#endregion
}
