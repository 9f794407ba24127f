/*
 * Builds a sample gauge on BaseControl and a form that shows it beside a PropertyGrid. The
 * constructor fills the tick, band and caption collections. OnPaintStatic sets a centred,
 * unit-radius, Y-up frame and paints those collections in it, and OnPaintDynamic draws the needle
 * in the frame left behind. The collections are given the gauge as their IScale, so both the
 * collections and the needle can turn values into angles through GetPosition. Setting Value asks
 * only for a dynamic update, not a static one.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace GALDALOR.Instruments.Common.Example
{
	#region DialGauge class

	/// <summary>
	/// A linear dial from 0 to 10 over 270 degrees, built on BaseControl: one tick set, one band,
	/// one caption and a needle. Angles follow the library's convention: x = r sin(angle),
	/// y = r cos(angle), Y up.
	/// </summary>
	[LicenseProvider(typeof(BaseLicenseProvider))]
	public class DialGauge : BaseControl, IScale, IUsesImages
	{
		#region Instance variables
		private AngularTickCollection _ticks;
		private AnnularCollection _annulars;
		/// <summary>
		/// Starts at 3 to match the DefaultValue on Value, so the property grid shows it as
		/// unchanged.
		/// </summary>
		private double _value = 3;
		private double _minValue = 0;
		private double _maxValue = 10;
		private bool _logScale;
		private ImageCollection _images = new ImageCollection();
		#endregion

		#region Creation
		public DialGauge() : base(BackgroundScale.CenteredSquare, false)
		{
			// Each tick set added here takes these defaults for any dimension it leaves unset:
			// width 0.2, inner radius 0.8, outer radius 0.9 and label radius 0.65, in units of the
			// gauge radius.
			_ticks = new AngularTickCollection(this, this, 0.2f, 0.8f, 0.9f, 0.65f);
			AngularTick ticks = _ticks.Create();
			ticks.Font = new Font("Arial", 7f);
			((IBaseObject)ticks).PutName("Major ticks");
			// The band defaults lie at 0.92 and 0.97, just outside the ticks' outer radius of 0.9.
			_annulars = new AnnularCollection(this, this, 0.92f, 0.97f);
			Annular band = _annulars.Create();
			// Only the start is set, so the band's stop value is the Annular default.
			band.StartValue = 8;
			band.BackColor = Color.Red;
			((IBaseObject)band).PutName("Red zone");
			// _captions is not declared in this class, so the caption collection comes from
			// BaseControl.
			Caption caption = _captions.Create();
			caption.Text = "Dial";
			// With Y up, (0, -0.7) lies below the centre, at seven tenths of the radius.
			caption.Position = new PointFF(0, -0.7f);
			((IBaseObject)caption).PutName("Title");
		}

		public override Type GetBaseControlType()
		{
			return typeof(DialGauge);
		}
		#endregion

		#region Public properties
		[Category("Behavior"), DefaultValue(3.0), Description("The value the needle shows.")]
		public double Value
		{
			get{return _value;}
			set
			{
				_value = value;
				DynamicUpdate();
			}
		}

		/// <summary>
		/// The property exists only for the grid to show and to carry the editor. The getter
		/// returns fixed text and the setter discards anything written.
		/// </summary>
		[Category("Behavior"), Description("Opens the configuration dialog for the ticks, bands and caption.")]
		[Editor(typeof(ElipseConfigEditor), typeof(UITypeEditor))]
		public string Configuration
		{
			get{return "(Advanced)";}
			set{}
		}
		#endregion

		#region Painting
		/// <summary>
		/// Sets the centred unit-radius frame with Y up, then paints the bands, ticks and captions.
		/// </summary>
		protected override void OnPaintStatic(Graphics g)
		{
			g.SmoothingMode = SmoothingMode;
			g.Clear(Color.White);
			// Moves the origin to the centre of the control. For 300 by 300, r is 150, and the
			// negative Y scale maps frame point (0, 1) to pixel (150, 0), the top centre.
			g.TranslateTransform(Width / 2f, Height / 2f);
			float r = Math.Min(Width, Height) / 2f;
			g.ScaleTransform(r, -r);
			// The face disc has radius 1, so it touches the shorter side of the control.
			g.FillEllipse(Brushes.WhiteSmoke, -1f, -1f, 2f, 2f);
			((IBaseObject)_annulars).OnPaint(g);
			((IBaseObject)_ticks).OnPaint(g);
			((IBaseObject)_captions).OnPaint(g);
		}

		/// <summary>
		/// Draws the needle at the value's angle, in the frame OnPaintStatic left.
		/// </summary>
		protected override void OnPaintDynamic(Graphics g)
		{
			// GetPosition gives degrees, measured clockwise from straight up. For example, value 5
			// on 0..10 gives 0, so the needle ends at (0, 0.75).
			double a = GetPosition(_value) * Math.PI / 180;
			using(Pen pen = new Pen(Color.DarkRed, 0.03f))
			{
				g.DrawLine(pen, 0f, 0f, 0.75f * (float)Math.Sin(a), 0.75f * (float)Math.Cos(a));
			}
			// The hub is drawn after the needle so that it covers the needle's root.
			g.FillEllipse(Brushes.Black, -0.06f, -0.06f, 0.12f, 0.12f);
		}
		#endregion

		#region Config dialog
		protected override void ConfigureDialog(UIConfigDialog dlg)
		{
			dlg.AddObject(_ticks);
			dlg.AddObject(_annulars);
			dlg.AddObject(_captions);
			dlg.AddObject(_images);
			dlg.SetSelectedObject(null);
		}
		#endregion

		#region IUsesImages implementation
		[Browsable(false)]
		public ImageCollection Images
		{
			get{return _images;}
			set{_images = value;}
		}
		#endregion

		#region IScale implementation
		[Browsable(false)]
		public double MinValue
		{
			get{return _minValue;}
			set{_minValue = value;}
		}

		[Browsable(false)]
		public double MaxValue
		{
			get{return _maxValue;}
			set{_maxValue = value;}
		}

		[Browsable(false)]
		public bool LogScale
		{
			get{return _logScale;}
			set{_logScale = value;}
		}

		/// <summary>
		/// The angle in degrees for a value: -135 at MinValue to 135 at MaxValue.
		/// </summary>
		public float GetPosition(double Value)
		{
			double fraction;
			if(_logScale)
				fraction = (Math.Log10(Value) - Math.Log10(_minValue)) / (Math.Log10(_maxValue) - Math.Log10(_minValue));
			else
				fraction = (Value - _minValue) / (_maxValue - _minValue);
			// For example, linear value 8 on 0..10 gives fraction 0.8 and an angle of 81. Log
			// value 10 on 1..1000 gives fraction 1/3 and an angle of -45.
			return (float)(-135 + 270 * fraction);
		}

		public float GetAngleFromPoint(PointF point)
		{
			// The arguments are swapped, (x, y), so the angle is measured from +Y toward +X,
			// matching x = r sin, y = r cos. Point (1, 0) gives 90.
			return (float)(Math.Atan2(point.X, point.Y) * 180 / Math.PI);
		}

		public double GetValueFromPoint(PointF point)
		{
			return GetValueFromAngle(GetAngleFromPoint(point));
		}

		public double GetValueFromAngle(float angle)
		{
			// This is the inverse of GetPosition: angle 0 gives fraction 0.5, which is value 5 on
			// 0..10. Nothing clamps the result, so angles beyond ±135 give values outside
			// MinValue..MaxValue.
			double fraction = (angle + 135) / 270;
			if(_logScale)
				return Math.Pow(10, Math.Log10(_minValue) + fraction * (Math.Log10(_maxValue) - Math.Log10(_minValue)));
			return _minValue + fraction * (_maxValue - _minValue);
		}
		#endregion
	}
	#endregion

	#region ExampleForm class

	/// <summary>
	/// The gauge beside a property grid showing it.
	/// </summary>
	public class ExampleForm : Form
	{
		public ExampleForm()
		{
			Text = "Instruments.Common example";
			ClientSize = new Size(620, 320);
			DialGauge gauge = new DialGauge();
			gauge.Location = new Point(10, 10);
			gauge.Size = new Size(300, 300);
			PropertyGrid grid = new PropertyGrid();
			grid.Location = new Point(320, 10);
			grid.Size = new Size(290, 300);
			// The grid edits the gauge directly, including the Configuration entry that opens the
			// dialog.
			grid.SelectedObject = gauge;
			Controls.Add(gauge);
			Controls.Add(grid);
		}

		/// <summary>
		/// Windows Forms needs a single-threaded apartment for its COM-based parts, such as
		/// drop-downs and the clipboard.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.Run(new ExampleForm());
		}
	}
	#endregion
}
