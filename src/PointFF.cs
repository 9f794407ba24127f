/*
 * Wraps a PointF in a component whose X and Y setters raise Updated, and pairs it with a type
 * converter for the property grid. The grid expands the point into X and Y through
 * ExpandableObjectConverter, shows it as the text "x, y" and parses such text back into a new
 * instance. For designer code generation the converter emits a call to the four-argument
 * constructor, passing sign flags taken from the current coordinates. Equality and hashing both go
 * through the wrapped PointF, so two instances with the same coordinates compare equal.
 */
using System;
using System.Reflection;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;

//////////////////////////////////////////
//
// PointFF class and the converter for
// editing in the property grid.
//
//
//////////////////////////////////////////

namespace GALDALOR.Instruments.Common
{
    //
    // Converter
	[ToolboxItem( false ),
    TypeConverter( typeof(PointFFConverter) )
    ]
	public class PointFF : System.ComponentModel.Component
	{
        /// <summary>
        /// Holds the coordinates; PointF is a struct, so the explicit cast to PointF hands out a
        /// copy that cannot change this instance.
        /// </summary>
        private PointF fpoint;
        public event EventHandler Updated;

        /// <summary>
        /// Only the X and Y setters call this; the constructors never raise Updated.
        /// </summary>
        private void OnUpdated()
        {
            if(Updated != null) Updated(this, new EventArgs());
        }

		public PointFF()
		{
            fpoint = new PointF(0, 0);
		}

		public PointFF(float x, float y)
		{
            fpoint = new PointF(x,y);
		}

        /// <summary>
        /// A flag only turns a positive coordinate negative; a coordinate that is already negative
        /// or zero is kept as it is. Example: (3, -2, true, true) stores (-3, -2).
        /// </summary>
        public PointFF(float x, float y, bool negativeX, bool negativeY)
        {
            if(negativeX && x>0) x = -x;
            if(negativeY && y>0) y = -y;
            fpoint = new PointF(x,y);
        }

        /// <summary>
        /// Returns a new instance on each read, so changing one result does not affect later reads.
        /// </summary>
        public static PointFF Empty
        {
            get{ return new PointFF();}
        }

        [Browsable( false )]
        public bool IsEmpty
        {
            // True only when both coordinates are zero, as PointF.IsEmpty defines it.
            get{ return this.fpoint.IsEmpty; }
        }

        /// <summary>
        /// NotifyParentProperty makes the grid refresh the parent property's text when X is edited
        /// as a subproperty.
        /// </summary>
        [NotifyParentProperty(true)]
        public float X
        {
            get{return this.fpoint.X;}
            set{
                // Updated fires even when the new value equals the old one.
                this.fpoint.X = value;
                OnUpdated();
            }
        }
        
        [NotifyParentProperty(true)]
        public float Y
        {
            get{return this.fpoint.Y;}
            set{
                this.fpoint.Y = value;
                OnUpdated();
            }
        }

        ///////////////////////////////////////////////////////////////
        // Required 
        public override bool Equals(System.Object obj)
        {
            // A null or non-PointFF argument yields false; the coordinates compare exactly, with
            // no tolerance.
            return obj is PointFF && this.fpoint.Equals(((PointFF)obj).fpoint);
        }

        public override int GetHashCode()
        {
            return this.fpoint.GetHashCode();
        }

        ///////////////////////////////////////////////////////////////

        // Underlying point conversion
        public static explicit operator PointF(PointFF p)
        {
            // Throws NullReferenceException when p is null, because the field is read directly.
            return p.fpoint;
        }


    }

    //
    // TypeConverter for PointFF
    //
	public class PointFFConverter : ExpandableObjectConverter
	{
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Declaring InstanceDescriptor support lets designer serialization ask ConvertTo for a
            // constructor call instead of a plain value.
            if(destinationType == typeof(InstanceDescriptor))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if(destinationType == typeof(InstanceDescriptor) && value is PointFF)
            {
                PointFF point = (PointFF) value;
                
                ConstructorInfo cs = typeof(PointFF).GetConstructor( new Type[] {typeof(Single), typeof(Single), typeof(bool), typeof(bool)});
                if(cs != null)
                {
                    // The flags repeat the signs already in X and Y, so replaying the call
                    // rebuilds the same point. Example: X = -2.5 passes negativeX = true, and the
                    // constructor leaves -2.5 unchanged.
                    return new InstanceDescriptor(cs, new object[] {point.X, point.Y, point.X < 0, point.Y < 0} );
                }                
            }

            // The casts below throw if value is not a PointFF.
            if(destinationType == typeof(System.String))
            {
                // G3 keeps three significant digits: 12.345 shows as "12.3" and 1234.5 as
                // "1.23E+03". Text edits can therefore round the value. The invariant culture keeps
                // the decimal point apart from the comma between the values.
                return ((PointFF)value).X.ToString("G3", CultureInfo.InvariantCulture) + ", " + ((PointFF)value).Y.ToString("G3", CultureInfo.InvariantCulture);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if(sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if(value is string)
            {
                string s = (string)value;
                
                // delimit via a comma
                String[] ss = s.Split( new char[] {','} );
                // The text "1.5, 2" splits into "1.5" and " 2", and float.Parse accepts the
                // leading space. Input without a comma throws on ss[1], and any parts after the
                // second are ignored. The two-argument constructor is used, so no sign flags
                // apply.
                return new PointFF(float.Parse(ss[0], CultureInfo.InvariantCulture), float.Parse(ss[1], CultureInfo.InvariantCulture));
            }
            return base.ConvertFrom(context, culture, value);
        }

	}
}
