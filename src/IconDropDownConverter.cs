using System;
using System.Globalization;
using System.ComponentModel;
using System.Drawing.Design;

namespace GALDALOR.Instruments.Common
{
	/// <summary>
	/// Type converter to simplify saving of index via the property designer
	/// </summary>
	public class IconDropDownConverter : TypeConverter
	{
		/// <summary>
		/// The value is already the index name, so a string request returns it unchanged for
		/// display and saving.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(String))
			{
				return value;
			}
			else
			{
				return base.ConvertTo (context, culture, value, destinationType);
			}
		}
	}
}
