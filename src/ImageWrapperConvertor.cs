using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;

namespace GALDALOR.Instruments.Common
{
	/// <summary>
	/// This type converter explicitly always expands the image wrapper
	/// also allows (image) to be displayed in the multi-line box instead of the klass name
	/// </summary>
	public class ImageWrapperConvertor : ExpandableObjectConverter
	{
		/// <summary>
		/// The grid shows "(Image)" as the summary, while the base converter still lets Index and
		/// Image expand beneath it.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(String))
			{
				return "(Image)";
			}
			else
			{
				return base.ConvertTo (context, culture, value, destinationType);
			}
		}
	}
}
