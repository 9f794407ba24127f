/*
 * Draws one set of tick marks on a circular scale. For each value from start to stop it rotates a
 * single filled outline to that value's angle on the owning scale, paints it, and can place a
 * label at a separate radius. Setup fills in any dimension still marked -1 from the owning
 * collection's defaults, and BuildOutline turns the style, width and radii into the polygon that
 * every tick reuses. Property setters rebuild the outline where the geometry changes and then call
 * StaticUpdate. ReadXML and WriteXML persist the settings, and the nested serializer adds the
 * designer-hidden dimension and range properties to generated code.
 */
using System;
using System.CodeDom;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;

namespace GALDALOR.Instruments.Common
{
	/// <summary>
	/// Implements a filled-in shape which is used to create tic marks on a control scale.  
	/// </summary>
	[DesignerSerializer(typeof(AngularTickSerializer), typeof(CodeDomSerializer))]
	[ToolboxItem(false), DesignTimeVisible(false)]
	public class AngularTick: Shape,IFlashTrackInfo
	{
		/// <summary>
		/// Assigned in Initialize from the owning collection and null before that; OnPaint uses it
		/// for angles and the log flag, and SetupAutoTick reads and may widen its MinValue and
		/// MaxValue.
		/// </summary>
		private IScale _scale;
		private TickStyle _style;
		private LabelAlignment _labelAlign;
		private LabelType _labelType;
		private Color _labelColor;
		private Font _font;
		private bool _visible;
		private bool _labelRotated;
		private bool _labelVisible;
		private bool _autoTick;
		private bool _labelAntialias;
		private int _autoCount;
		private int _autoSubCount;
		private float _width;
		/// <summary>
		/// Holds the first argument of Setup, which serves as the default tick width both in Setup
		/// and in the XML methods.
		/// </summary>
		private float _iradius;
		private float _innerRadius;
		/// <summary>
		/// The three _default* radii come from Setup and are the values that WriteXML and ReadXML
		/// pair with each persisted radius.
		/// </summary>
		private float _defaultInnerRadius;
		private float _outerRadius;
		private float _defaultOuterRadius;
		private float _labelRadius;
		private float _defaultLabelRadius;
		private float _delta;
		private double _startValue;
		private double _stopValue;
		private string _textString;
		private TextRenderingHint _textRendering;
		private StringFormat sFormat;
		/// <summary>
		/// Start-sign handshake state: 0 initially, 1 once IsStartValueNegative was set true before
		/// any StartValue assignment, and 2 after StartValue has been assigned.
		/// </summary>
		private int _negativeStartValueFlag;
		private int _negativeStopValueFlag;
		/// <summary>
		/// Starts with one empty entry so that text-mode labels in OnPaint can always index element
		/// 0 before TextLabel is set.
		/// </summary>
		private string[] _labelText = new string[]{""};

		/// <summary>
		/// Default constructor.
		/// </summary>
		public AngularTick():base()
		{
			// Init sets the size fields to -1, the "not yet set" marker that Setup later replaces.
			Init();
			_textRendering = TextRenderingHint.SystemDefault;
			// Near/Near alignment makes DrawString put the text's top-left corner at the origin;
			// OnPaint then shifts it by the measured size to centre or align it.
			sFormat = new StringFormat(StringFormat.GenericDefault);
			sFormat.LineAlignment = StringAlignment.Near;
			sFormat.Alignment = StringAlignment.Near;
		}


		/// <summary>
		/// Override basecontrol initilization.
		/// </summary>
		/// <param name="basecontrol">The owner control.</param>
		/// <param name="collection">The owner collection.</param>
		protected override void Initialize(IBaseControl basecontrol,BaseCollection collection)
		{
			base.Initialize(basecontrol,collection);
			// The cast means a tick can only be initialized by an AngularTickCollection; any other
			// collection type throws InvalidCastException here.
			_scale = ((AngularTickCollection)collection).ParentScale;
		}

		/// <summary>
		/// Only fields still at -1 take the defaults, so values already loaded or set are kept.
		/// Example: if _width is -1 and ir is 0.1, the width becomes 0.1, while an inner radius of
		/// 0.7 set earlier stays 0.7.
		/// </summary>
		internal void Setup(float ir,float innerrad,float outerrad,float labelrad)
		{
			_iradius			= ir;
			_defaultInnerRadius	= innerrad;
			_defaultOuterRadius	= outerrad;
			_defaultLabelRadius	= labelrad;
			if(_width==-1)
			{
				_width = _iradius;
			}
			if(_innerRadius == -1)
			{
				_innerRadius = _defaultInnerRadius;
			}
			if(_outerRadius==-1)
			{
				_outerRadius = _defaultOuterRadius;
			}
			if(_labelRadius == -1)
			{
				_labelRadius = _defaultLabelRadius;
			}
			// The outline depends on width and radii, so it is rebuilt after the defaults are
			// applied.
			BuildOutline();
		}

		/// <summary>
		/// Overridden WriteXML to persist specific properties.
		/// </summary>
		/// <param name="info"></param>
		protected override void WriteXML(XMLPersist info)
		{
			// Each value is paired with the same default that ReadXML uses for the same key, so
			// the two lists must be changed together.
			info.AddValue("LabelColor",_labelColor,Color.Black);
			info.AddValue("StartValue",_startValue,0.0);
			info.AddValue("StopValue",_stopValue,10.0);
			info.AddValue("Visible",_visible,true);
			info.AddValue("Width",_width,_iradius);
			info.AddValue("Style",_style,TickStyle.Rectangle);
			info.AddValue("AutoTick",_autoTick,false);
			info.AddValue("AutoCount",_autoCount,6);
			info.AddValue("AutoSubCount",_autoSubCount,0);
			info.AddValue("Delta",_delta,1f);
			info.AddValue("LabelVisible",_labelVisible,true);
			info.AddValue("LabelAntiAlias",_labelAntialias,false);
			info.AddValue("InnerRadius",_innerRadius,_defaultInnerRadius);
			info.AddValue("OuterRadius",_outerRadius,_defaultOuterRadius);
			info.AddValue("LabelRadius",_labelRadius,_defaultLabelRadius);
			info.AddValue("LabelRotated",_labelRotated,false);
			info.AddValue("LabelType",_labelType,LabelType.Numeric);
			info.AddValue("TextLabel",_textString);
			info.AddValue("LabelAlign",_labelAlign,LabelAlignment.Center);
			// The base values are written between this class's values and Font, and ReadXML reads
			// them back in the same order.
			base.WriteXML(info);
			info.AddValue("Font",_font,new Font("Arial",10F));
		}

		/// <summary>
		/// Override ReadXML to load persisted properties.
		/// </summary>
		/// <param name="info"></param>
		protected override void ReadXML(XMLPersist info)
		{
			info.GetValue("LabelColor",ref _labelColor,Color.Black);
			info.GetValue("StartValue",ref _startValue,0.0);
			info.GetValue("StopValue",ref _stopValue,10.0);
			info.GetValue("Visible",ref _visible,true);
			// The Width default is _iradius, so it matches Setup only if Setup ran before loading;
			// otherwise it is 0.
			info.GetValue("Width",ref _width,_iradius);
			_style = (TickStyle)info.GetValue("Style",_style,TickStyle.Rectangle);
			info.GetValue("AutoTick",ref _autoTick,false);
			info.GetValue("AutoCount",ref _autoCount,6);
			info.GetValue("AutoSubCount",ref _autoSubCount,0);
			info.GetValue("Delta",ref _delta,1f);
			info.GetValue("LabelVisible",ref _labelVisible,true);
			info.GetValue("LabelAntiAlias",ref _labelAntialias,false);
			info.GetValue("InnerRadius",ref _innerRadius,_defaultInnerRadius);
			info.GetValue("OuterRadius",ref _outerRadius,_defaultOuterRadius);
			info.GetValue("LabelRadius",ref _labelRadius,_defaultLabelRadius);
			info.GetValue("LabelRotated",ref _labelRotated,false);
			_labelType = (LabelType)info.GetValue("LabelType",_labelType,LabelType.Numeric);
			String s = "";
			info.GetValue("TextLabel",ref s,"");
			// Assigned through the property so _labelText is re-split from the loaded string,
			// which also triggers StaticUpdate.
			TextLabel = s;
			_labelAlign = (LabelAlignment)info.GetValue("LabelAlign",_labelAlign,LabelAlignment.Center);
			base.ReadXML(info);
			info.GetValue("Font",ref _font,new Font("Arial",10F));			
			// Style, width and radii may all have changed, so the shared outline is rebuilt once
			// at the end.
			BuildOutline();
		}

		/// <summary>
		/// The outline is built pointing along +Y at angle 0, and OnPaint rotates it per tick.
		/// pWidth is half the tick's width relative to its length: width 0.1, inner 0.8 and outer
		/// 1.0 give pWidth 0.02, so a rectangle spans x -0.02..0.02 and y 0.8..1.0.
		/// </summary>
		private void BuildOutline()
		{
			float pWidth;
			pWidth = _width * (_outerRadius - _innerRadius);
			switch(_style)
			{
				// Any style without a case leaves the previous shape in place.
				default:
					break;
				case TickStyle.Rectangle:
					SetShape(new float[]
						{ 
							-pWidth,_innerRadius,
							-pWidth,_outerRadius,pWidth,
							_outerRadius,pWidth,_innerRadius}
						);
				break;
				// The base lies on the inner radius and the apex on the outer radius.
				case TickStyle.Triangle:
					SetShape(new float[]
						{ 
							-pWidth,_innerRadius,0,
							_outerRadius,pWidth,_innerRadius 
						});
					break;
				// Points at the inner and outer radii, with the widest points halfway between
				// them.
				case TickStyle.Diamond:
					SetShape(new float[]
						{
							0f,_innerRadius,
							-pWidth,(_outerRadius + _innerRadius)*0.5f,
							0,_outerRadius,
							pWidth,(_outerRadius + _innerRadius)*0.5f});
					break;
				// Twenty points on an ellipse centred at the mid radius, with a half-width of
				// pWidth and a half-height of half the tick length; i=0 lies on the outer radius
				// and i=10 on the inner.
				case TickStyle.Ellipse:
					PointF[] vp = new PointF[20];
					for(int i=0;i<20;i++)
					{
						double theta = 2*Math.PI*i/20;
						vp[i].X = pWidth*(float)Math.Sin(theta);
						vp[i].Y = (_outerRadius + _innerRadius + (_outerRadius-_innerRadius)*(float)Math.Cos(theta))*0.5f;
					}
					SetShape(vp);
					break;
			}
		}

		/// <summary>
		/// Initialize tick mark properties.
		/// </summary>
		internal void Init()
		{
			// The tick fill uses the inherited _backColor, which the BackColor property below
			// exposes.
			_backColor		= Color.Black;		// Default tick color
			_labelColor		= Color.Black;		// Default label color 
			_startValue		= 0.0;				// Default starting value
			_stopValue		= 10.0;				// Default ending value
			_visible		= true;				// Default visibility
			_autoTick		= false;			// Manual tick mark calculation
			_autoCount		= 6;				// Maximum automatic tick count
			_autoSubCount	= 0;				// Minor tick count
			_delta			= 1f;				// Default delta change
			_labelVisible	= true;				// Label visible
			_labelAntialias = false;			// Don't use label antialiasing
			_font 			= new Font("Arial",10f);				// Default font
			// -1 marks these four sizes as unset until Setup supplies defaults.
			_width			= -1F;
			_innerRadius	= -1F;	     		// Default dimensions
			_outerRadius	= -1F;
			_labelRadius	= -1F;
			_labelRotated	= false;
			_style			= TickStyle.Rectangle;
			_labelAlign	    = LabelAlignment.Center;
			_labelType      = LabelType.Numeric;
			_textString     = "";
			_textRendering  = TextRenderingHint.SystemDefault;
		}

		/// <summary>
		/// Style of the tickmark.
		/// </summary>
		[Description("The shape of the tick to display"),DefaultValue(TickStyle.Rectangle)]
		public TickStyle Style
		{
			get
			{
				return _style;
			}
			set
			{
				// Changing the style changes the polygon, so the outline must be rebuilt before
				// repainting.
				_style = value;
				BuildOutline();
				StaticUpdate();
			}
		}
		/// <summary>
		/// Width for each tickmark.
		/// </summary>
		[Description("The width of each tick"),
		EditorAttribute(typeof(FlashTrackBarValueEditor),typeof(System.Drawing.Design.UITypeEditor)),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public float Width
		{
			get
			{
				return _width;
			}
			set
			{
				// Negative sizes are clamped to 0, and the outline is rebuilt because the
				// half-width depends on this value.
				if(value < 0)
				{
					value = 0;
				}
				_width = value;
				BuildOutline();
				StaticUpdate();
			}
		}
		/// <summary>
		/// The inner radius of a tickset.
		/// </summary>
		[Description("The inner radius of the tick set."),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		EditorAttribute(typeof(FlashTrackBarValueEditor),typeof(System.Drawing.Design.UITypeEditor))]
		public float InnerRadius
		{
			get
			{
				return _innerRadius;
			}
			set
			{
				if(value < 0)
				{
					value = 0;
				}
				_innerRadius = value;
				BuildOutline();
				StaticUpdate();
			}
		}
		/// <summary>
		/// The outer radius of a tickset.
		/// </summary>
		[Description("The outer radius of a tick set."),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		EditorAttribute(typeof(FlashTrackBarValueEditor),typeof(System.Drawing.Design.UITypeEditor))]
		public float OuterRadius
		{
			get
			{
				return _outerRadius;
			}
			set
			{
				if(value < 0)
				{
					value = 0;
				}
				_outerRadius=value;
				BuildOutline();
				StaticUpdate();
			}
		}

		/// <summary>
		/// Beginning value for the tickset.
		/// </summary>
		[Description("Starting value for this tick set."),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),DefaultValue(0.0),
		EditorAttribute(typeof(FlashTrackBarValueEditor),typeof(System.Drawing.Design.UITypeEditor)),Bindable(true)]
		public double StartValue
		{
			get
			{
				return _startValue;
			}
			set
			{
				// If IsStartValueNegative was set true first (flag 1), a positive incoming value
				// is negated, so IsStartValueNegative=true followed by StartValue=5 stores -5.
				// After the first assignment the flag stays 2 and positive values are never
				// negated again.
				if(_negativeStartValueFlag == 1 && value > 0) value = -value;
				_negativeStartValueFlag = 2;
				_startValue	= value;
				StaticUpdate();
			}
		}

		/// <summary>
		/// Hack to handle design time initialization of negative start values.	
		/// </summary>
		[Description("Design-time property used to overcome .NET inability to properly persist negative real values at design time."),Browsable(false),DefaultValue(false)]
		public bool IsStartValueNegative
		{
			get
			{
				// Derived from the stored value, so serialization writes true only for negative
				// starts.
				return _startValue < 0;
			}
			set
			{
				// Once StartValue has been assigned, setting true flips a positive value, so
				// StartValue=5 followed by IsStartValueNegative=true stores -5. Before that, true
				// is only remembered for the next StartValue assignment. Setting false does
				// nothing, and no repaint is requested.
				if(_negativeStartValueFlag == 2)
				{
					if(value && _startValue > 0)
					{
						_startValue = -_startValue;
					}
				}
				else
				{
					if(value)
					{
						_negativeStartValueFlag = 1;
					}
				}
			}
		}

		/// <summary>
		/// Ending value for a tickset.
		/// </summary>
		[Bindable(true),Description("Ending value for a tick set."),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),DefaultValue(10.0),
		EditorAttribute(typeof(FlashTrackBarValueEditor),typeof(System.Drawing.Design.UITypeEditor))]
		public double StopValue
		{
			get
			{
				return _stopValue;
			}
			set
			{
				// Uses the same two-step sign handshake as StartValue, with IsStopValueNegative
				// and _negativeStopValueFlag.
				if(_negativeStopValueFlag == 1 && value > 0) value = -value;
				_negativeStopValueFlag = 2;
				_stopValue = value;
				StaticUpdate();
			}
		}
		
		/// <summary>
		/// Hack to handle design time initialization of negative stop values.
		/// </summary>
		[Description("Design-time property used to overcome .NET inability to properly persist negative real values at design time."),Browsable(false),DefaultValue(false)]
		public bool IsStopValueNegative
		{
			get
			{
				return _stopValue < 0;
			}
			set
			{
				// Mirrors IsStartValueNegative: it flips a positive stored value after StopValue
				// was assigned, or otherwise arms the flag for the next assignment.
				if(_negativeStopValueFlag == 2)
				{
					if(value && _stopValue > 0)
					{
						_stopValue = -_stopValue;
					}
				}
				else
				{
					if(value)
					{
						_negativeStopValueFlag = 1;
					}
				}
			}
		}
		/// <summary>
		/// Visibility setting for this tickset.
		/// </summary>
		[Description("Determines whether this tick set is visible."),DefaultValue(true)]
		public bool Visible
		{
			get{return _visible;}
			set
			{
				_visible = value;
				StaticUpdate();
			}
		}
		/// <summary>
		/// Enable to automatically calculate the number of tickmarks.
		/// </summary>
		[DefaultValue(false),Description("Flag to automatically calculate tick intervals.")]
		public bool AutoTick
		{
			get{return _autoTick;}
			set
			{
				_autoTick	= value;
				StaticUpdate();
			}
		}
		/// <summary>
		/// The number of tick marks to automatically calculate.
		/// </summary>
		[DefaultValue(6),Description("The maximum number of tick marks to be used when automatcally calculating the tick interval.")]
		public int AutoCount
		{
			get{return _autoCount;}
			set
			{
				_autoCount	= value;
				StaticUpdate();
			}
		}
		/// <summary>
		/// The number of minor tick marks to automatically draw.
		/// </summary>
		[DefaultValue(0),Description("The number of minor tick marks when automatically calculating the tick interval.")]
		public int AutoSubCount
		{
			get{return _autoSubCount;}
			set
			{
				_autoSubCount = value;
				StaticUpdate();
			}
		}
		/// <summary>
		/// The interval between tickmarks for this tickset.
		/// </summary>
		[DefaultValue(1.0),Description("The interval between each tick mark")]
		public float Delta
		{
			get{return _delta;}
			set
			{
				// Zero or negative input becomes 1, because the linear loop in OnPaint steps by
				// _delta and would never reach the stop value otherwise.
				if(value <= 0)
				{
					value = 1f;
				}
				_delta = value;
				StaticUpdate();
			}
		}
		/// <summary>
		/// The color of this tickset.
		/// </summary>
		[Category("Appearance"),DefaultValue(typeof(Color),"Black"),Description("Gets or sets the background color used to render this object.")]
		public new Color BackColor
		{
			get
			{
				return _backColor;
			}
			set
			{
				// Sets the inherited _rebuild flag before the colour changes, which none of the
				// other setters here do.
				_rebuild = true;
				_backColor = value;
				StaticUpdate();
			}
		}
		/// <summary>
		/// The label alignment method used for displaying the tick mark labels.
		/// </summary>
		[Description("The alignment to use for each tick label"),DefaultValue(LabelAlignment.Center),
		Category("Label")]
		public LabelAlignment LabelAlign
		{
			get
			{
				return _labelAlign;
			}
			set
			{
				_labelAlign = value;
				StaticUpdate();
			}
		}
		/// <summary>
		/// Integer, Textual or General label type.
		/// </summary>
		[Category("Label"),Description("The label type to use for display"),DefaultValue(GALDALOR.Instruments.Common.LabelType.Numeric)]
		public LabelType LabelType
		{
			get
			{
				return _labelType;
			}
			set
			{
				_labelType = value;
				StaticUpdate();
			}
		}
		/// <summary>
		/// List of the labels separated by commas.
		/// </summary>
		[Category("Label"),Description("The labels to use for display"),DefaultValue("")]
		public string TextLabel
		{
			get{return _textString;}
			set
			{
				_textString = value;
                // Split always returns at least one element ("" gives one empty entry), so
                // _labelText is never empty; a null value throws here.
                _labelText = _textString.Split(',');
				StaticUpdate();
			}
		}
		/// <summary>
		/// The radius of the tick labels.
		/// </summary>
		[Description("The radius at which the labels are displayed about the center of the scale."),Category("Label"),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		EditorAttribute(typeof(FlashTrackBarValueEditor),typeof(System.Drawing.Design.UITypeEditor))]
		public float LabelRadius
		{
			get
			{
				return _labelRadius;
			}
			set
			{
				if(value < 0)
				{
					value = 0;
				}
				_labelRadius = value;
				StaticUpdate();
			}
		}
		/// <summary>
		/// Flag to indicate tick label rotation.
		/// </summary>
		[DefaultValue(false),Category("Label"),Description("Selects the orientation style of the labels.")]
		public bool LabelRotated
		{
			get
			{
				return _labelRotated;
			}
			set
			{
				_labelRotated = value;
				StaticUpdate();
			}
		}
		/// <summary>
		/// The color used to draw this tickset.
		/// </summary>
		[Category("Label"),Description("The color of tick marks and tick labels.")]
		public Color LabelColor
		{
			get
			{
				return _labelColor;
			}
			set
			{
				_labelColor = value;
				StaticUpdate();
			}
		}
		/// <summary>
		/// Visibility of labels for this tickset.
		/// </summary>
		[Category("Label"),DefaultValue(true),Description("Determines whether labels for this tick set are visible.")]
		public bool LabelVisible
		{
			get
			{
				return _labelVisible;
			}
			set
			{
				_labelVisible = value;
				StaticUpdate();
			}
		}
		/// <summary>
		/// Antialias setting for rendering the labels for this tickset.
		/// </summary>
		[Category("Label"), DefaultValue(false), Description("The value indicating whether the label renders with antialiasing."), Browsable(false), Obsolete("This property has been deprecated.  Use TextRendering instead")]
		public bool LabelAntiAlias
		{
			get
			{
				return _labelAntialias;
			}
			set
			{
				_labelAntialias = value;
			}
		}

		/// <summary>
		/// The value indicating the quality of text rendering for this control.
		/// </summary>
		[DefaultValue(System.Drawing.Text.TextRenderingHint.SystemDefault),Description("The quality of text rendering for this control."),Category("Label")]
		public System.Drawing.Text.TextRenderingHint TextRendering
		{
			get{return _textRendering;}
			set
			{
				_textRendering = value;
				StaticUpdate();
			}
		}

		/// <summary>
		/// Font for the labels of this tickset.
		/// </summary>
		[Category("Label"),Description("The font used to display the tick labels.")]
		public Font Font
		{
			get
			{
				return _font;
			}
			set
			{
				_font = value;
				StaticUpdate();
			}
		}
		/// <summary>
		/// Renders this tickmark collection onto the basecontrol.
		/// </summary>
		/// <param name="g"></param>	
		protected override void OnPaint(Graphics g)
		{
			// For every tick the scale supplies an angle in degrees, Reset and Rotate(-position)
			// turn the shared outline to that angle, and base.OnPaint draws it. The Graphics
			// transform is saved first and restored after each label.
			if(_visible)
			{
				g.TextRenderingHint = _textRendering;
				System.Drawing.Drawing2D.Matrix oMatrix = g.Transform ;
				double x,stepsize;
				if(_autoTick == true)
				{
					// Auto mode recomputes _delta, _startValue and _stopValue from the scale on
					// every paint, overwriting any values that were set by hand.
					SetupAutoTick();
				}
				if(_scale.LogScale)
				{
					// On a log scale a non-positive start is replaced by 1 in the field itself, so
					// the change persists after painting.
					if(_startValue<=0)
						_startValue=1;
					if(Delta <= 0)
						_delta = 1f;
					x = _startValue;
					// i is the decade exponent of x, and each tick within a decade is Delta times
					// 10^i.
					double i = Math.Floor(Math.Log10(_startValue)); 
					double step = this.Delta;
					stepsize=0;
					while(x<=_stopValue)
					{
						float	position;
						PointF	labelpos;

						position	= _scale.GetPosition(x);
						Reset();
						Rotate(-position);
						base.OnPaint(g);
						if(_labelVisible)
						{
							string	tickLabel = x.ToString("G5");
							SizeF	size;
							// X uses sine and Y uses cosine, so angle 0 points along +Y, like the
							// outline; 3.14159/180 converts degrees to radians.
							labelpos	= new PointF(_labelRadius*(float)Math.Sin(position*3.14159f/180f),_labelRadius*(float)Math.Cos(position*3.14159f/180f));
							g.TranslateTransform(labelpos.X,labelpos.Y,System.Drawing.Drawing2D.MatrixOrder.Prepend);
							// Scaling by 0.02 and flipping Y lets text measured in font units be
							// drawn upright in the scale's small world coordinates.
							g.ScaleTransform(.02f,-.02f);
							size		= g.MeasureString(tickLabel,_font);
							if(_labelRotated==true)
							{
								g.RotateTransform(position,System.Drawing.Drawing2D.MatrixOrder.Prepend);
							}
							// Log-scale labels are always numeric and centred, and LabelAlign and
							// LabelType are ignored here.
							g.TranslateTransform(-size.Width/2F,-size.Height/2F);
							using(SolidBrush labelBrush = new SolidBrush(_labelColor))
								g.DrawString(tickLabel,_font,labelBrush,0,0,sFormat);
							g.Transform = oMatrix;
						}

						// Trace with start 1, Delta 1 and stop 100: ticks at 1..9, then 9+1
						// reaches 10 so the decade advances and x=10, then 20..90, then 100. With
						// Delta 2 the first branch skips from each power of ten, giving
						// 1,3,5,7,9,10,30,50,70,90,100.
						stepsize = step * Math.Pow(10,i);
						if(x == Math.Pow(10,i) && step != 1)
						{
							x = x + stepsize;
						}
						else if(x+stepsize>=Math.Pow(10,i+1))
						{
							i = i+1;
							x = Math.Pow(10,i);
						}
						else 
						{
							x = x + stepsize;
						}
					}

				}
				else
				{
					int labelIndex = 0;
					
					// The half-step margin keeps the last tick despite float accumulation: with
					// start 0, stop 1 and delta 0.1, the tenth sum may be slightly above 1, and
					// the limit of 1.05 still includes it.
					for(x=_startValue;x<=(_stopValue+_delta*0.5f);x+=_delta)
					{
						float	position;
						PointF	labelpos;

						position	= _scale.GetPosition(x);
						Reset();
						Rotate(-position);
						base.OnPaint(g);
						if(_labelVisible==true)
						{
							string	tickLabel;
							
							if(_labelType == GALDALOR.Instruments.Common.LabelType.Numeric)
							{
								tickLabel = x.ToString("G5");
							}
							else
							{
								// Text labels cycle and wrap around: with "Lo,Hi" and five ticks
								// they read Lo, Hi, Lo, Hi, Lo.
								tickLabel = _labelText[labelIndex++];
								if(labelIndex >= _labelText.Length)
								{
									labelIndex = 0;
								}
							}
							SizeF	size;
							labelpos	= new PointF(_labelRadius*(float)Math.Sin(position*3.14159f/180f),_labelRadius*(float)Math.Cos(position*3.14159f/180f));
							g.TranslateTransform(labelpos.X,labelpos.Y,System.Drawing.Drawing2D.MatrixOrder.Prepend);
							g.ScaleTransform(.02f,-.02f);
							size =	g.MeasureString(tickLabel,_font);
							if(_labelRotated==true)
							{
								g.RotateTransform(position,System.Drawing.Drawing2D.MatrixOrder.Prepend);
							}
							float offsetX = -size.Width*0.5f;
							float offsetY = -size.Height*0.5f;
							// Alignment applies only to unrotated labels; rotated labels are
							// always centred.
							if(_labelRotated == false)
							{
								switch(_labelAlign)
								{
									case LabelAlignment.Left:
										offsetX = 0;
										break;
									case LabelAlignment.Center:
										offsetX = -size.Width*0.5F;
										break;											 
									case LabelAlignment.Right:
										offsetX = -size.Width;
										break;
									case LabelAlignment.Auto:
									{
										// The angle is truncated to a whole degree within one
										// turn. Angles in the top and bottom sectors centre the
										// label; 46..135 starts the text half a digit width before
										// the anchor; 226..315 ends it half a digit width past the
										// anchor. A negative angle matches no range and stays
										// centred.
										int j = (int)(position%360);
										SizeF	size1;
										size1 =	g.MeasureString("8",_font);
										if((j >= 0 && j <= 45) || (j > 315 && j <= 360) || (j > 135 && j <= 225))
										{
											offsetX = -size.Width*0.5f;
										}
										else if(j > 45 && j <= 135)
										{
											offsetX = -size1.Width*0.5f;
										}
										else if(j > 225 && j <= 315)
										{
											offsetX = -size.Width + size1.Width*0.5f;
										}
										break;
									}
								}
							}
							g.TranslateTransform(offsetX,offsetY);
							using(SolidBrush labelBrush = new SolidBrush(_labelColor))
								g.DrawString(tickLabel,_font,labelBrush,0,0,sFormat);
							g.Transform = oMatrix;
						}
					}
				}
			}
		}
		/// <summary>
		/// Sets the slider range the designer editor offers for each property: size properties use
		/// relative ranges, the start and stop values follow the scale's range, and any other
		/// context keeps 0..10.
		/// </summary>
		void IFlashTrackInfo.Configure(string context,FlashTrackBar bar)
		{
			bar.Min = 0;
			bar.Max = 10;
			bar.ShowGradient = true;
			bar.ShowPercentage = false;
			bar.ShowValue = true;
			if(context=="Width")
			{
				bar.Min = 0.1;
				bar.Max = 0.5;
				bar.UsesRelativeScale = true;
			}
			else if(context=="LabelRadius")
			{
				bar.Min = 0.5;
				bar.Max = 1.5;
				bar.UsesRelativeScale = true;
			}
			else if( context == "InnerRadius" )
			{
				bar.Min = 0.1;
				bar.Max = 1;
				bar.UsesRelativeScale = true;
			}
			else if(context == "OuterRadius")
			{
				bar.Min = 0.1;
				bar.Max = 1;
				bar.UsesRelativeScale = true;
			}
			else if(context=="StartValue")
			{
				bar.Min = _scale.MinValue;
				bar.Max = _scale.MaxValue;
			}
			else if(context=="StopValue")
			{
				bar.Min = _scale.MinValue;
				bar.Max = _scale.MaxValue;
			}
		}

		/// <summary>
		/// Picks a "nice" step of 1, 2 or 5 times a power of ten. Example: scale 0..100 with
		/// AutoCount 6 gives division 16.67, normalized to 1.667 with power 1, so u=1 and the step
		/// is 10; that yields 11 ticks, which is at least 6, so u becomes 2. Delta is then 20, and
		/// start -20 and stop 120 are clamped to 0 and 100.
		/// </summary>
		private void SetupAutoTick()
		{
			double division, power=0.0, variationFactor;
			long leftTickValue, rightTickValue;
			double u;

			// With AutoCount 0 the previous delta, start and stop are left unchanged.
			if(AutoCount == 0)						
				return;
			// An empty range is widened by 1 on each side of the scale itself, so the scale's
			// values change.
			if(_scale.MinValue == _scale.MaxValue)	
			{
				_scale.MinValue -= 1.0;
				_scale.MaxValue += 1.0;
			}
			division = (_scale.MaxValue - _scale.MinValue) /(double) AutoCount;
			// These two loops bring division into the range just above 1 up to below 10 and record
			// the power of ten removed.
			while(division >= 10.0) 
			{
				division = division / 10.0;
				power++;
			}
			while(division <=  1.0) 
			{
				division = division * 10.0;
				power--;
			}
			if(division >= 4) 
				u = 5.0;
			else if(division >= 1.85 && division < 4) 
				u = 2.0;
			else 
				u = 1.0;
			variationFactor = u * System.Math.Pow(10,power);

			int count = (int)System.Math.Floor((_scale.MaxValue-_scale.MinValue)/variationFactor);
			if(System.Math.IEEERemainder(_scale.MaxValue-_scale.MinValue,variationFactor)==0.0)
				count ++;
			// If the chosen step still gives AutoCount ticks or more, it moves to the next nice
			// step: 1 to 2, 2 to 5, and 5 to 1 at the next power.
			if(count>=AutoCount)
			{
				if(u==1.0)
					u = 2.0;
				else if(u==2.0)
					u = 5.0;
				else
				{
					u = 1.0;
					power++;
				}
			}

			// The major step is divided by AutoSubCount+1, so minor ticks are drawn as part of the
			// same evenly spaced set.
			_delta = (float)(u * System.Math.Pow(10,power) /(double)(AutoSubCount + 1));
			// The casts truncate toward zero, and the next two lines compensate so that positive
			// lefts and negative rights are bumped outward.
			leftTickValue = (long)(_scale.MinValue / Delta);
			rightTickValue = (long)(_scale.MaxValue / Delta);
			if(leftTickValue > 0) leftTickValue++;
			if(rightTickValue < 0) rightTickValue--;

			// Start and stop are placed one step beyond the range, then pulled back to zero when
			// the range does not cross it, and then pulled inside the scale's limits.
			_startValue = Delta * (leftTickValue-1);
			_stopValue = Delta * (rightTickValue+1);
			if(_scale.MinValue >= 0 && _startValue < 0)	
				_startValue = 0;
			if(_scale.MaxValue <= 0 && _stopValue > 0)	
				_stopValue = 0;
			if(_startValue<_scale.MinValue)	
				_startValue += Delta;
			if(_stopValue>_scale.MaxValue)	
				_stopValue -= Delta;
		}
	}

	/// <summary>
	/// Code serializer that also emits the dimension and range properties of an AngularTick.
	/// </summary>
	public class AngularTickSerializer : CodeDomSerializer
	{
		/// <summary>
		/// Reading is left entirely to the serializer registered for the base type.
		/// </summary>
		public override object Deserialize(IDesignerSerializationManager manager, object codeDomObject)
		{
			CodeDomSerializer baseClassSerializer = (CodeDomSerializer)manager.GetSerializer(typeof(AngularTick).BaseType, typeof(CodeDomSerializer));
			return baseClassSerializer.Deserialize(manager, codeDomObject);
		}

		public override object Serialize(IDesignerSerializationManager manager, object value)
		{
			CodeDomSerializer baseClassSerializer = (CodeDomSerializer)manager.GetSerializer(typeof(AngularTick).BaseType, typeof(CodeDomSerializer));
			object codeObject = baseClassSerializer.Serialize(manager, value);
			// Anything other than a statement collection is returned unchanged, without the extra
			// properties.
			if ((codeObject is CodeStatementCollection) == true)
			{
				CodeStatementCollection statements = (CodeStatementCollection)codeObject;
				PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(value);
				// These six properties are marked DesignerSerializationVisibility.Hidden, which
				// excludes them from standard designer code, so they are emitted explicitly here.
				this.SerializeProperty(manager, statements, value, properties.Find("InnerRadius",true));
				this.SerializeProperty(manager, statements, value, properties.Find("OuterRadius",true));
				this.SerializeProperty(manager, statements, value, properties.Find("Width",true));
				this.SerializeProperty(manager, statements, value, properties.Find("StartValue",true));
				this.SerializeProperty(manager, statements, value, properties.Find("StopValue",true));
				this.SerializeProperty(manager, statements, value, properties.Find("LabelRadius",true));
			}
			return codeObject;
		}
	}
}
