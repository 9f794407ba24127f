using System.ComponentModel;
using System;
using System.ComponentModel.Design.Serialization;
using System.CodeDom;
using System.Drawing.Design;
using System.Drawing;

namespace GALDALOR.Instruments.Common
{
	/// <summary>
	/// The Annular class provides the functionality to create a Annular / Doughnut region on
	/// a gauge..
	/// </summary>
	[DesignTimeVisible(false), ToolboxItem(false), DesignerSerializer(typeof(AnnularSerializer), typeof(CodeDomSerializer))]
	public class Annular : Shape, IFlashTrackInfo
	{
		/// <summary>
		/// Angular step in degrees between generated arc points. A full 360-degree sweep gives 36
		/// steps.
		/// </summary>
		private const int detail = 10;
		/// <summary>
		/// The same 10-degree step in radians, added to or subtracted from the running angle in
		/// UpdateShape.
		/// </summary>
		private const float delta = (float)(detail * Math.PI / 180);

		private IScale scale;

		private double startValue;
		private double endValue;
		private bool visible;
		private PointF[] values;

		private float innerRadius;
		private float outerRadius;

		// Default radii used for persistence
		private float defaultInnerRadius;
		private float defaultOuterRadius;

		/// <summary>
		/// 0 means not yet set, 1 means the negative flag arrived before the value, and 2 means the
		/// value has been set. The designer may assign StartValue and IsStartValueNegative in
		/// either order.
		/// </summary>
		private int startState = 0;
		private int endState = 0;

		/// <summary>
		/// Creates a default annular
		/// </summary>
		public Annular()
		{
			defaultInnerRadius = 0.80f;
			defaultOuterRadius = 0.85f;
			Initialize();
		}

		protected override void Initialize(IBaseControl basecontrol, BaseCollection collection)
		{
			base.Initialize(basecontrol, collection);

			// Save a reference to the scale object
			scale = ((AnnularCollection)collection).Scale;

			// 76 points is the largest outline: a 360-degree sweep gives div = 36, so 2 * 36 + 4 =
			// 76. UpdateShape caps the sweep at 360 so it never indexes past this.
			values = new PointF[76]; // maximum size
			UpdateShape(); // Creste initial annular region

		}

		internal void SetRadii(float innerRadius, float outerRadius)
		{
			this.defaultInnerRadius = innerRadius;
			this.defaultOuterRadius = outerRadius;

			// A radius of -1 marks it as still unset, so only that radius takes the new default. A
			// radius the user has already set is kept.
			if (this.innerRadius == -1)
				this.innerRadius = this.defaultInnerRadius;

			if (this.outerRadius == -1)
				this.outerRadius = this.defaultOuterRadius;

			UpdateShape();
		}


		/// <summary>
		/// Overrides base class method to write persistence data.
		/// </summary>
		/// <param name="info"></param>
		protected override void WriteXML(XMLPersist info)
		{
			info.AddValue("StartValue", startValue, 0.0);
			info.AddValue("StopValue", endValue, 10.0);
			info.AddValue("Visible", visible, true);
			// The current default radii serve as the defaults, so a radius equal to its default is
			// omitted from the XML.
			info.AddValue("InnerRadius", innerRadius, defaultInnerRadius);
			info.AddValue("OuterRadius", outerRadius, defaultOuterRadius);

			base.WriteXML(info);
		}

		/// <summary>
		/// Overrides base class method to read persistence data.
		/// </summary>
		/// <param name="info"></param>
		protected override void ReadXML(XMLPersist info)
		{
			info.GetValue("StartValue", ref startValue, 0.0);
			info.GetValue("StopValue", ref endValue, 10.0);
			info.GetValue("Visible", ref visible, true);
			// Missing entries fall back to the radii last passed to SetRadii, not to fixed
			// constants.
			info.GetValue("InnerRadius", ref innerRadius, defaultInnerRadius);
			info.GetValue("OuterRadius", ref outerRadius, defaultOuterRadius);

			base.ReadXML(info);

			// The outline is rebuilt only after the base class has read its data, so it uses every
			// restored value.
			UpdateShape();
		}


		/// <summary>
		/// Sets the default values.
		/// </summary>
		private void Initialize()
		{
			startValue = 0.0;
			endValue = 10.0;
			visible = true;
			innerRadius = -1f;
			outerRadius = -1f;
		}

		#region public Properties
		/// <summary>
		/// The start value for the annular band.
		/// </summary>
		[Editor(typeof(FlashTrackBarValueEditor), typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Bindable(true), DefaultValue(0.0), Description("The starting value for the annular region.")]
		public double StartValue
		{
			set
			{
				// The negative flag arrived first, so the incoming positive value is negated here.
				// This is needed because the designer only ever emits the magnitude.
				if ((startState == 1) && (value > 0))
					value = -value;

				startState = 2;
				startValue = value;
				UpdateShape();
				StaticUpdate(); // Tell toolkit this is different.
			}
			get
			{
				return startValue;
			}
		}


		///<summary>
		/// Design-time property used to overcome .NET inability to properly persist
		/// negative real values at design time.
		/// </summary>
		[Browsable(false), DefaultValue(false)]
		[Description("Design-time property used to overcome .NET inability to properly persist negative real values at design time.")]
		public bool IsStartValueNegative
		{
			set
			{
				// The value is already set, so a late true flag negates it in place. A false flag
				// never turns a negative value positive.
				if (startState == 2)
				{
					if (value && (startValue > 0))
						startValue = -startValue;
					UpdateShape();
				}

				else
				{
					if (value)
						startState = 1;
				}
			}
			get
			{
				return (startValue < 0);
			}
		}


		/// <summary>
		/// The end value for the annular band.
		/// </summary>
		[Editor(typeof(FlashTrackBarValueEditor), typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Bindable(true), DefaultValue(10.0), Description("The ending value for the annular region.")]
		public double StopValue
		{
			set
			{
				if ((endState == 1) && (value > 0))
					value = -value;

				endState = 2;
				endValue = value;
				UpdateShape();
				StaticUpdate();
			}
			get
			{
				return endValue;
			}
		}

		///<summary>
		/// Design-time property used to overcome .NET inability to properly persist
		/// negative real values at design time.
		/// </summary>
		[Browsable(false), DefaultValue(false)]
		[Description("Design-time property used to overcome .NET inability to properly persist negative real values at design time.")]
		public bool IsStopValueNegative
		{
			set
			{
				if (endState == 2)
				{
					if (value && (endValue > 0))
						endValue = -endValue;
					UpdateShape();
				}
				else
				{
					if (value)
						endState = 1;
				}
			}
			get
			{
				return (endValue < 0);
			}
		}
		


		/// <summary>
		/// Determines whether or not the region is displayed.
		/// </summary>
		[DefaultValue(true), Description("Determines whether this annular region is visible.")]
		public bool Visible
		{
			set
			{
				if (visible != value)
				{
					visible = value;
					StaticUpdate();
				}
			}
			get
			{
				return visible;
			}
		}


		/// <summary>
		/// The inner radius of the region (0 - 1.0).
		/// </summary>
		[Editor(typeof(FlashTrackBarValueEditor), typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(0.8f), Description("The inner radius of the annular region.")]
		public float InnerRadius
		{
			set
			{
				// Negative radii are clamped to 0, which collapses that edge of the band onto the
				// dial centre.
				if (value < 0)
					value = 0;

				// Set private variable and update
				innerRadius = value;
				UpdateShape();
				StaticUpdate();
			}
			get
			{
				return innerRadius;
			}
		}


		/// <summary>
		/// The outer radius of the region.
		/// </summary>
		[Editor(typeof(FlashTrackBarValueEditor), typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(0.85f), Description("The outer radius of the annular region.")]
		public float OuterRadius
		{
			set
			{
				if (value < 0)
					value = 0;

				// Set private variable and update
				outerRadius = value;
				UpdateShape();
				StaticUpdate();

			}
			get
			{
				return outerRadius;
			}
		}
		#endregion

		/// <summary>
		/// Recalculate all the shape and location-specific values for the slider window.
		/// </summary>
		public override void UpdateShape()
		{
			try
			{
				if (scale != null)
				{
					float sas = scale.GetPosition(startValue);
					float eas = scale.GetPosition(endValue);

					// Equal positions would give a zero sweep. The 0.001-degree nudge keeps a thin
					// sliver instead.
					if (sas == eas)
						eas = eas + .001f;

					float sweepStartAngle;
					float sweepEndAngle;

					// Deal with inverted cases
					if (sas > eas)
					{
						sweepStartAngle = eas;
						sweepEndAngle = sas;
					}
					else 
					{
						sweepStartAngle = sas;
						sweepEndAngle = eas;
					}

					// A sweep over 360 degrees would need more than 76 points and would overflow
					// the fixed array.
					if ((sweepEndAngle - sweepStartAngle) > 360f)
						sweepEndAngle = sweepStartAngle + 360f;

					// Find the number of points
					int div = (int)((sweepEndAngle - sweepStartAngle) / detail);
					int div2 = 2 * div + 4;

					// Calculate the outer circle
					float a = (float)((sweepStartAngle - 180.0) * Math.PI / 180); 

					// Convert from XR to XY format.
					values[0].X = -outerRadius * (float)Math.Sin(a);
					values[0].Y = -outerRadius * (float)Math.Cos(a);
					int i;
					for (i = 1; i <= div; ++i)
					{
						a = a + delta;
						values[i].X = -outerRadius * (float)Math.Sin(a);
						values[i].Y = -outerRadius * (float)Math.Cos(a);
					}

					// The exact end angle is added as its own point because div whole steps
					// usually stop short of it. With a 95-degree sweep they stop at 90 degrees.
					float b = (float)((sweepEndAngle - 180) * Math.PI / 180);
					values[div + 1].X = -outerRadius * (float)Math.Sin(b);
					values[div + 1].Y = -outerRadius * (float)Math.Cos(b);

					// Calculate the inner circle
					values[div + 2].X = -innerRadius * (float)Math.Sin(b);
					values[div + 2].Y = -innerRadius * (float)Math.Cos(b);
					int j;
					// The inner edge walks back from the last stepped angle towards the start.
					// This closes the ring, with outer points going forward and inner points
					// coming back.
					for (j = 3; j <= div + 2; ++j)
					{
						values[div + j].X = -innerRadius * (float)Math.Sin(a);
						values[div + j].Y = -innerRadius * (float)Math.Cos(a);
						a = a - delta;
					}

					// Every slot up to 76 is padded with the final inner point. The path therefore
					// always has 76 points, and stale points from an earlier, wider sweep are
					// overwritten.
					for (int k = div2 - 1; k < values.Length; ++k)
					{
						values[k].X = -innerRadius * (float)Math.Sin(a);
						values[k].Y = -innerRadius * (float)Math.Cos(a);
					}

					SetShape(values);
				}
			}
			catch{}
		}

		/// <summary>
		/// Overrides base class method to display the annular region on the
		/// graphics surface.
		/// </summary>
		/// <param name="g">The graphics surface to draw on.</param>
		protected override void OnPaint(Graphics g)
		{
			if (visible)
			{
				// The path is cleared before the base class draws it, so each paint starts from an
				// empty path and does not add to the previous one.
				Reset(); // clear the path
				base.OnPaint(g);
			}
		}

		#region IFlashTrackInfo Members

		/// <summary>
		/// This sets up the designer slider for the property being edited. Radii use a relative 0
		/// to 1.5 range, and values use the scale's own range.
		/// </summary>
		void IFlashTrackInfo.Configure(string context, FlashTrackBar bar)
		{
			bar.Min = 0;
			bar.Max = 10;
			bar.ShowGradient = true;
			bar.ShowPercentage = false;
			bar.ShowValue = true;

			if (context == "InnerRadius")
			{
				bar.Min = 0;
				bar.Max = 1.5;
				bar.UsesRelativeScale = true;
			}
			else if (context == "OuterRadius")
			{
				bar.Min = 0;
				bar.Max = 1.5;
				bar.UsesRelativeScale = true;
			}
			else if (context == "StartValue")
			{
				bar.Min = scale.MinValue;
				bar.Max = scale.MaxValue;
			}
			else if (context == "StopValue")
			{
				bar.Min = scale.MinValue;
				bar.Max = scale.MaxValue;
			}
		}

		#endregion
	}


	/// <summary>
	/// Class used to serialize the annular object.
	/// </summary>
	public class AnnularSerializer : CodeDomSerializer
	{
		public override object Deserialize(IDesignerSerializationManager manager, object codeDomObject)
		{
			CodeDomSerializer baseClassSerializer = (CodeDomSerializer)manager.GetSerializer(typeof(Annular).BaseType, typeof(CodeDomSerializer));	
			return baseClassSerializer.Deserialize(manager, codeDomObject);
		}

		public override object Serialize(IDesignerSerializationManager manager, object value)
		{
			CodeDomSerializer baseClassSerializer = (CodeDomSerializer)manager.GetSerializer(typeof(Annular).BaseType, typeof(CodeDomSerializer));
			object codeObject = baseClassSerializer.Serialize(manager, value);

			// The value properties are hidden from default serialization. They are written
			// explicitly here so they still appear in designer code after the base statements.
			if (codeObject is CodeStatementCollection)
			{
				CodeStatementCollection baseInfo = (CodeStatementCollection)codeObject;
				PropertyDescriptorCollection props = TypeDescriptor.GetProperties(value);

				// Serialize properties used to facilitate negative modification.
				SerializeProperty(manager, baseInfo, value, props.Find("InnerRadius", true));
				SerializeProperty(manager, baseInfo, value, props.Find("OuterRadius", true));
				SerializeProperty(manager, baseInfo, value, props.Find("StartValue", true));
				SerializeProperty(manager, baseInfo, value, props.Find("StopValue", true));
			}
			return codeObject;
		}


	}
}
