using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GALDALOR.Instruments.Common
{
	#region FlashTrackBar

	/// <summary>
	/// The slider that FlashTrackBarValueEditor drops down: a bar filled from Min to Value, set by
	/// clicking or dragging along X.
	/// </summary>
	[ToolboxItem(false)]
	public class FlashTrackBar : System.Windows.Forms.Control
	{
		#region Private Data Members

		/// <summary>
		/// The value being edited, boxed in the property's own type until a drag sets a double.
		/// </summary>
		internal object _value;
		private double _min = 0;
		private double _max = 10;
		private bool _showGradient;
		private bool _showPercentage;
		private bool _showValue;
		private bool _usesRelativeScale;
		private bool _dragging;
		private Brush _backBrush;

		#endregion
		#region Constructors
		/// <summary>
		/// Opaque, so OnPaint fills the whole surface; ResizeRedraw repaints it after a resize.
		/// </summary>
		public FlashTrackBar()
		{
			ForeColor = Color.White;
			BackColor = Color.Black;
			Size = new Size(100,20);

			SetStyle( ControlStyles.Opaque, true );
			SetStyle( ControlStyles.ResizeRedraw, true );
		}
		#endregion
		#region Public Properties

		/// <summary>
		/// The value as a double. Setting it in code repaints and raises nothing.
		/// </summary>
		public double Value
		{
			get{return Convert.ToDouble(_value);}
			set
			{
				_value = value;
				Invalidate();
			}
		}

		[DefaultValue(0.0)]
		public double Min
		{
			get{return _min;}
			set{_min = value; Invalidate();}
		}

		[DefaultValue(10.0)]
		public double Max
		{
			get{return _max;}
			set{_max = value; Invalidate();}
		}

		[DefaultValue(false)]
		public bool ShowGradient
		{
			get{return _showGradient;}
			set{_showGradient = value; Invalidate();}
		}

		[DefaultValue(false)]
		public bool ShowPercentage
		{
			get{return _showPercentage;}
			set{_showPercentage = value; Invalidate();}
		}

		[DefaultValue(false)]
		public bool ShowValue
		{
			get{return _showValue;}
			set{_showValue = value; Invalidate();}
		}

		/// <summary>
		/// True for radii and widths, which are fractions of the gauge radius and show two
		/// decimals.
		/// </summary>
		[DefaultValue(false)]
		public bool UsesRelativeScale
		{
			get{return _usesRelativeScale;}
			set{_usesRelativeScale = value; Invalidate();}
		}

		/// <summary>Raised with the bar as sender while dragging, and with a null sender on mouse up.</summary>
		[Description("Raised when the Value changes through the mouse")]
		public event EventHandler ValueChanged;

		#endregion
		#region Overides of .Net Objects
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);
			Capture = true;
			_dragging = true;
			SetScreenValue(e.X);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove (e);
			if (_dragging)
			{
				SetScreenValue(e.X);
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp (e);
			if (_dragging)
			{
				Capture = false;
				_dragging = false;
				// The null sender tells the editor to close the drop-down.
				if (ValueChanged != null) ValueChanged(null, EventArgs.Empty);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);
			if (_backBrush == null)
			{
				_backBrush = new SolidBrush(Color.Gray);
			}
			Rectangle client = ClientRectangle;
			// Example: Min 0, Max 10, Value 2.5 and width 100 fill 25 pixels.
			double percent = (Value - _min) / (_max - _min);
			percent = Math.Max(0.0, Math.Min(1.0, percent));
			Rectangle bar = client;
			bar.Width = (int)(percent * client.Width);

			e.Graphics.FillRectangle(_backBrush, client);
			if (bar.Width > 0 && bar.Height > 0)
			{
				Brush barBrush;
				if (_showGradient)
					barBrush = new LinearGradientBrush(client, Color.Gray, BackColor, LinearGradientMode.Horizontal);
				else
					barBrush = new SolidBrush(BackColor);
				e.Graphics.FillRectangle(barBrush, bar);
				barBrush.Dispose();
			}

			string drawString = null;
			if (_showPercentage)
				drawString = (percent * 100).ToString("F0") + "%";
			else if (_showValue)
				drawString = _usesRelativeScale ? Value.ToString("F2") : Value.ToString("G5");
			if (drawString != null)
			{
				SizeF drawSize = e.Graphics.MeasureString(drawString, Font);
				using(SolidBrush textBrush = new SolidBrush(ForeColor))
					e.Graphics.DrawString(drawString, Font, textBrush,
						(client.Width - drawSize.Width)/2, (client.Height - drawSize.Height)/2);
			}
		}

		/// <summary>
		/// The cached brush is dropped here and recreated on the next paint.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
			if (_backBrush != null)
			{
				_backBrush.Dispose();
				_backBrush = null;
			}
		}
		#endregion
		#region Private Methods

		/// <summary>
		/// Maps a pixel X to a value within Min..Max, repaints and raises ValueChanged with the
		/// bar as sender. Example: width 100, range 0 to 10, x 25 gives 2.5.
		/// </summary>
		private void SetScreenValue(int x)
		{
			double percent = (double)Math.Max(0, Math.Min(ClientRectangle.Width, x)) / ClientRectangle.Width;
			Value = _min + percent * (_max - _min);
			if (ValueChanged != null) ValueChanged(this, EventArgs.Empty);
		}

		#endregion
	}
	#endregion
}
