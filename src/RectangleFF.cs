using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;

namespace GALDALOR.Instruments.Common
{
	/// <summary>
	/// RectangleF class used for the user interface form layout
	/// </summary>
	[TypeConverter(typeof(RectangleFFConverter)),ToolboxItem(false)]
	public class RectangleFF:System.ComponentModel.Component
	{
		/// <summary>
		/// Backing value; the X, Y, Width and Height setters change it and then raise Updated.
		/// </summary>
		private RectangleF m_Value;

		/// <summary>
		/// Raised after the position or size of the rectangle has been changed
		/// </summary>
		public event System.EventHandler Updated;
		/// <summary>
		/// Updated is raised only by the X, Y, Width and Height setters. Location, Size, Inflate,
		/// Intersect and Offset change the value without raising it.
		/// </summary>
		private void SendUpdated() {if(Updated!=null) Updated(this,new System.EventArgs());}

		/// <summary>
		/// Default constructor for a RectangleF with zero size at (0,0)
		/// </summary>
		public RectangleFF() { m_Value = new RectangleF(0,0,0,0);}
		/// <summary>
		/// Constructor for a RectangleF with a specified location and size
		/// </summary>
		public RectangleFF(float x, float y, float width, float height) { m_Value = new RectangleF(x,y,width,height);}
		/// <summary>
		/// Constructor for a RectangleF with a specified location and size using a PointF and a SizeF
		/// </summary>
		public RectangleFF(PointF location, SizeF size) { m_Value = new RectangleF(location,size);}
		/// <summary>
		/// Constructor for a RectangleF whose positive coordinates are made negative when the matching flag is set
		/// </summary>
		public RectangleFF(float x, float y, float width, float height,bool negativeX, bool negativeY) 
		{ 
			// A positive value is negated only when its flag is set. A value that is already
			// negative or zero keeps its sign, so the flag never turns a negative value positive.
			if(negativeX&&x>0) x = -x;
			if(negativeY&&y>0) y = -y;
			m_Value = new RectangleF(x,y,width,height);

		}


		/// <summary>
		/// Bottom coordinate (read only)
		/// </summary>
		[Browsable(false)]
		public float Bottom { get {return m_Value.Bottom;}}
		/// <summary>
		/// Height of the RectangleF
		/// </summary>
		[NotifyParentProperty(true)]
		public float Height { get {return m_Value.Height;} set {m_Value.Height = value;SendUpdated();}}
		/// <summary>
		/// Gets a value that indicates whether this RectangleF has a zero for the Width, the Height, or both (read only).
		/// </summary>
		[Browsable(false)]
		public bool IsEmpty { get{return m_Value.IsEmpty;}}
		/// <summary>
		/// Left coordinate (read only)
		/// </summary>
		[Browsable(false)]
		public float Left { get{ return m_Value.Left;}}
		/// <summary>
		/// The coordinates of the upper left corner of this RectangleF structure
		/// </summary>
		[Browsable(false)]
		public PointF Location { get{return m_Value.Location;} set{ m_Value.Location = value;} }
		/// <summary>
		/// Right coordinate (read only)
		/// </summary>
		[Browsable(false)]
		public float Right { get{return m_Value.Right;}}
		/// <summary>
		/// The size of this Rectangle structure
		/// </summary>
		[Browsable(false)]
		public SizeF Size{get{return m_Value.Size;} set{ m_Value.Size=value;}}
		/// <summary>
		/// Top coordinate (read only)
		/// </summary>
		[Browsable(false)]
		public float Top { get{return m_Value.Top;}}
		/// <summary>
		/// Width
		/// </summary>
		[NotifyParentProperty(true)]
		public float Width{get {return m_Value.Width;} set {m_Value.Width = value;SendUpdated();}}
		/// <summary>
		/// X coordinate
		/// </summary>
		[NotifyParentProperty(true)]
		public float X{get{ return m_Value.X;} set{ m_Value.X = value; SendUpdated();}}
		/// <summary>
		/// Y coordinate
		/// </summary>
		[NotifyParentProperty(true)]
		public float Y{get {return m_Value.Y;} set{m_Value.Y = value; SendUpdated();}}

		/// <summary>
		/// Contains function to overload the System.Drawing.RectangleF function
		/// </summary>
		public bool Contains(PointF point) { return m_Value.Contains(point);}

		/// <summary>
		/// Contains function to overload the System.Drawing.RectangleF function
		/// </summary>
		public bool Contains(float x, float y) { return m_Value.Contains(x,y);}

		/// <summary>
		/// Contains function to overload the System.Drawing.RectangleF function
		/// </summary>
		public bool Contains(RectangleF rect) { return m_Value.Contains(rect);}

		/// <summary>
		/// Overload for System.Drawing.RectangleF function
		/// </summary>
		public override bool Equals(object obj) { return obj is RectangleFF && m_Value.Equals(((RectangleFF)obj).m_Value);}

		/// <summary>
		/// Overload for System.Drawing.RectangleF function
		/// </summary>
		public override int GetHashCode() { return m_Value.GetHashCode();}

		/// <summary>
		/// Overload for System.Drawing.RectangleF function
		/// </summary>
		public void Inflate(SizeF size) { m_Value.Inflate(size);}
		/// <summary>
		/// Overload for System.Drawing.RectangleF function
		/// </summary>
		public void Inflate(float x, float y) { m_Value.Inflate(x,y);}
		/// <summary>
		/// Overload for System.Drawing.RectangleF function
		/// </summary>
		public void Intersect(RectangleF rect) { m_Value.Intersect(rect);}
		/// <summary>
		/// Overload for System.Drawing.RectangleF function
		/// </summary>
		public static RectangleF Intersect(RectangleF rect1, RectangleF rect2) { return RectangleF.Intersect(rect1,rect2);}
		/// <summary>
		/// Overload for System.Drawing.RectangleF function
		/// </summary>
		public bool IntersectWith(RectangleF rect) { return m_Value.IntersectsWith(rect);}
		/// <summary>
		/// Overload for System.Drawing.RectangleF function
		/// </summary>
		public void Offset(PointF point) { m_Value.Offset(point);}
		/// <summary>
		/// Overload for System.Drawing.RectangleF function
		/// </summary>
		public void Offset(float x, float y) { m_Value.Offset(x,y);}

		/// <summary>
		/// Casting RectangleFF to RectangleF
		/// </summary>
		public static explicit operator RectangleF(RectangleFF r) {return r.m_Value;}
	}

	/// <summary>
	/// TypeConverter used for RectangleFF class - so that it can be nested with the other type converters.
	/// </summary>
	public class RectangleFFConverter:ExpandableObjectConverter
	{
		/// <summary>
		/// Allows conversion to an InstanceDescriptor.
		/// </summary>
		public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destinationType)
		{
			// The designer needs InstanceDescriptor support to write this property into generated
			// code as a constructor call.
			if(destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor)) return true;
			return base.CanConvertTo(context,destinationType);
		}

		/// <summary>
		/// Converts the object to an InstanceDescriptor or to a string.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo  culture, object value, Type  destinationType)
		{
			// The designer serializes through the six-argument constructor, so that constructor's
			// signature must stay as it is.
			if(destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor) &&
				value is RectangleFF) 
			{
				RectangleFF r = (RectangleFF) value;
				Type t = typeof(RectangleFF);

				ConstructorInfo ci;
				// If the signature lookup returns null, the InstanceDescriptor branch is skipped
				// and conversion goes on to the string or base conversion.
				ci = t.GetConstructor(new Type[] {typeof(float),typeof(float), typeof(float), typeof(float), typeof(bool), typeof(bool)});


				if(ci!=null) 
				{	
					object[] o = new object[6];
					o[0] = r.X;
					o[1] = r.Y;
					o[2] = r.Width;
					o[3] = r.Height;
					// A flag is true only when the coordinate is already negative, so passing it
					// back to the constructor leaves the value unchanged.
					o[4] = r.X<0;
					o[5] = r.Y<0;
					return new System.ComponentModel.Design.Serialization.InstanceDescriptor(ci,o);
				}
			}


			// This is the display text in the property grid. Each value is rounded to three
			// significant digits, so 123.456 shows as "123" and 0.12345 as "0.123".
			if(destinationType == typeof(string))
			{
				// The text uses the same comma-separated order of X, Y, Width and Height that
				// ConvertFrom splits on, with invariant decimal points.
				return ((RectangleFF) value).X.ToString("G3", System.Globalization.CultureInfo.InvariantCulture) + ", " +
					((RectangleFF) value).Y.ToString("G3", System.Globalization.CultureInfo.InvariantCulture) + ", " +
					((RectangleFF) value).Width.ToString("G3", System.Globalization.CultureInfo.InvariantCulture) + ", " +
					((RectangleFF) value).Height.ToString("G3", System.Globalization.CultureInfo.InvariantCulture);
			}

			return base.ConvertTo (context,culture, value, destinationType);
		}

		/// <summary>
		/// Accepts only string
		/// </summary>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if(sourceType == typeof(string)) return true;
			return base.CanConvertFrom(context,sourceType);
		}
		/// <summary>
		/// Accepts only string
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) 
		{
			// The text is split on commas and the first four parts are parsed as X, Y, Width and
			// Height in that order. Fewer than four parts throws, and any extra parts are ignored.
			if( value is string) 
			{
				string s = (string) value;
				string[] sp = s.Split(',');

				// float.Parse uses the invariant culture, as ConvertTo does, and a part that cannot
				// be parsed throws a FormatException.
				System.Globalization.CultureInfo invariant = System.Globalization.CultureInfo.InvariantCulture;
				return new RectangleFF(float.Parse(sp[0],invariant),float.Parse(sp[1],invariant),float.Parse(sp[2],invariant),float.Parse(sp[3],invariant));
			}

			return base.ConvertFrom(context,culture,value);
		}
	}

}
