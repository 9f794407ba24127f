using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Drawing.Design;
using System.Xml.XPath;
using System.Globalization;

namespace GALDALOR.Instruments.Common
{
	public class XMLDataConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			// Only plain strings convert to this type. Each string is wrapped as-is, with no XML
			// parsing.
			if (sourceType == typeof(string))
				return true;
			
			return base.CanConvertFrom (context, sourceType);
		}

		public override object ConvertFrom (ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				return new XMLDataType((string)value);
			}

			return base.ConvertFrom(context, culture, value);
		}

		public override bool CanConvertTo (ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(string))
				return true;

			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo (ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// The converter returns the raw text unchanged. Any value passed in here must be an
			// XMLDataType.
			if (destinationType == typeof(string))
				return (value == null) ? "" : ((XMLDataType)value).XMLData; 
		
			return base.ConvertTo (context, culture, value, destinationType);
		}
	}


	/// <summary>
	/// Set a custom extended type for XML data.
	///  
	/// This allows override and local fed methods to be modified and issues resolved without recompiliding a library
	/// or assuming source level management.
	/// </summary>
	[Serializable()]
	public class XMLDataType
	{
		public string XMLData;

		public XMLDataType ()
		{
			// An empty string, not null, means no XML data, so a string conversion never returns
			// null.
			XMLData = "";
		}

		public XMLDataType (string data)
		{
			XMLData = data;
		}
	}
}
