/*
 * Two-axis position control. A click or drag maps the mouse point linearly into the XMin–XMax and
 * YMin–YMax ranges and stores it in Value. OnPaint maps the value back to pixels and draws a small
 * box there over a gray fill, with the coordinates or Text centred on top. The mouse handlers
 * share the dragging flag and mouse capture. During a drag only the overridable OnValueChanged
 * hook runs, and ValueChanged itself is raised once, when the drag ends.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace GALDALOR.Instruments.Common
{
	#region 2DBar

	/// <summary>
	/// This is a custom control.
	/// Performs like a Bar, plus a cursor that moves across the surface to indicate location
	/// along the X and Y axes, measured by percentage.
	/// </summary>
	[ToolboxItem(false)]
	public class Track2DBar : System.Windows.Forms.Control
	{
		#region Private Data Members

		private bool m_ShowPosition;
		private bool m_ShowValue;
		/// <summary>
		/// True from a button press until the release; also cleared when AllowUserEdit is turned
		/// off.
		/// </summary>
		private bool m_bDragging;
		private double m_XMin;
		private double m_YMin;
		private PointFF m_Value;
		private bool m_AllowUserEdit=true;

		/// <summary>
		/// Set true here and in InitializeValues and never changed in this class, so BackColor and
		/// BackgroundImage changes keep the cached back brush.
		/// </summary>
		private bool m_DesignMode=true;
		private double m_XMax = 10;
		private double m_YMax = 10;

		// Brushes to handle current format
		private Brush m_BackBrush;
		/// <summary>
		/// Black, created on the first paint and reused afterwards.
		/// </summary>
		private Brush m_BoxBrush;

		#endregion
		#region Constuctors
		public Track2DBar()
		{
			InitializeProperties();
			InitializeValues();

			// redraw each time screen is updated
			SetStyle( ControlStyles.Opaque, true );
			// Opaque skips the background erase because OnPaint fills the whole client area
			// itself, and ResizeRedraw repaints the control after every resize.
			SetStyle( ControlStyles.ResizeRedraw, true );
		}

		/// <summary>
		/// Initializes all of the controls properties
		/// </summary>
		private void InitializeProperties()
		{
			ForeColor = System.Drawing.Color.White;
			BackColor = System.Drawing.Color.Black;
			Size = new System.Drawing.Size(100,100);
			Text = "Track2DBar";
		}

		/// <summary>
		/// Sets all configured settings to the values that they should be in upon creation
		/// </summary>
		private void InitializeValues()
		{
			m_XMin = 0.0;
			m_XMax = 10.0;
			m_YMin = 0.0;
			m_YMax = 10.0;

			m_ShowPosition = false;
			m_ShowValue = false;
			m_AllowUserEdit = true;
			m_DesignMode = true;

			m_bDragging = false;
		}

		#endregion
		#region Public Properties
		[System.ComponentModel.DefaultValue(true)]
		public bool AllowUserEdit
		{
			get{return m_AllowUserEdit;}
			set
			{
				if (value != m_AllowUserEdit)
				{
					m_AllowUserEdit = value;

					if (!m_AllowUserEdit) 
					{
						// Ending a drag here means the later mouse-up returns early, so
						// ValueChanged is not raised for that drag.
						Capture = false;
						m_bDragging = false;
					}
				}
			}
		}

		[System.ComponentModel.DefaultValue(10)]
		public double XMax
		{
			get{return m_XMax;}
			set
			{
				if (m_XMax != value)
				{
					// Update Core Object
					m_XMax = value;
					// Update Visible Object
					Invalidate();
				}
			}
		}

		[System.ComponentModel.DefaultValue(0)]
		public double XMin
		{
			get{return m_XMin;}
			set
			{
				if (m_XMin != value)
				{
					// Update Core Object
					m_XMin = value;
					// Update Visible Object
					Invalidate();
				}
			}
		}

		[System.ComponentModel.DefaultValue(10)]
		public double YMax
		{
			get{return m_YMax;}
			set
			{
				if (m_YMax != value)
				{
					// Update Core Object
					m_YMax = value;
					// Update Visible Object
					Invalidate();
				}
			}
		}

		[System.ComponentModel.DefaultValue(0)]
		public double YMin
		{
			get{return m_YMin;}
			set
			{
				if (m_YMin != value)
				{
					// Update Core Object
					m_YMin = value;
					// Update Visible Object
					Invalidate();
				}
			}
		}

		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.RefreshProperties(RefreshProperties.Repaint)]
		public bool ShowPosition
		{
			get{return m_ShowPosition;}
			set
			{
				if (value != m_ShowPosition)
				{
					m_ShowPosition = value;
					// ShowPosition and ShowValue exclude each other, and RefreshProperties.Repaint
					// makes the grid re-read the flag that was cleared.
					if (m_ShowPosition) m_ShowValue = false;
					Invalidate();
				}
			}
		}

		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.RefreshProperties(RefreshProperties.Repaint)]
		public bool ShowValue
		{
			get{return m_ShowValue;}
			set
			{
				if (value != m_ShowValue)
				{
					m_ShowValue = value;

					if(m_ShowValue) m_ShowPosition = false;
					Invalidate();
				}
			}
		}

		[System.ComponentModel.DefaultValue(0)]
		[System.ComponentModel.Editor(typeof(Track2DBarValueEditor),typeof(UITypeEditor))]
		public PointFF Value
		{
			get{return m_Value;}
			set
			{
				if ((object)value != (object)m_Value)
				{
					m_Value = value;
					// Only the hook runs here; ValueChanged is not raised when Value is set in
					// code.
					OnValueChanged(EventArgs.Empty);
					Invalidate();
				}
			}
		}

		
		/// <summary>Occurs when the value is updated.</summary>
		[System.ComponentModel.Description("Raised when the Value displayed changes")]
		public event EventHandler ValueChanged;

		#endregion
		#region Overides of .Net Objects
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);
			if (!m_AllowUserEdit) return;
			Capture = true;
			m_bDragging = true;
			// The value is set on press, so a single click moves the cursor without any drag.
			SetScreenValue(new Point(e.X, e.Y));
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove (e);
			if (!m_AllowUserEdit) return;
			if (m_bDragging)
			{
				SetScreenValue(new Point(e.X, e.Y));
				// SetScreenValue writes m_Value directly and bypasses the setter, so the hook is
				// called here; DoEvents lets pending paints run between moves.
				OnValueChanged(EventArgs.Empty);
				Application.DoEvents();
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp (e);
			if (!m_AllowUserEdit) return;
			if (m_bDragging)
			{
				Capture = false;
				m_bDragging = false;
				OnValueChanged(EventArgs.Empty);
				// ValueChanged is raised once per finished drag, with a null sender.
				OnDropDownClose(EventArgs.Empty);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);
			if (m_BackBrush == null)
			{
				m_BackBrush = new SolidBrush(Color.Gray);
			}
			Rectangle cursor = ClientRectangle;
			cursor.Width = 5;
			cursor.Height = 5;
			// With XMin 0, XMax 10, Value.X 2.5 and a width of 100, percentX is 0.25 and xval is
			// 25.
			float percentX = ((float)Value.X-(float)XMin)/((float)XMax - (float)XMin);
			float percentY = ((float)Value.Y-(float)YMin)/((float)YMax - (float)YMin);
			int xval = (int)(percentX * ClientRectangle.Width);
			int yval = (int)(percentY * ClientRectangle.Height);
			// Only the upper side is clamped, pinning the box 2 pixels inside the right or bottom
			// edge; values below the minimum give negative coordinates.
			if (xval>ClientRectangle.Width-2)xval=ClientRectangle.Width-2;
			if (yval>ClientRectangle.Height-2)yval=ClientRectangle.Height-2;
			cursor.X = xval;
			cursor.Y = yval;
			if (m_BoxBrush == null)
				m_BoxBrush = new SolidBrush(Color.Black);
			String cstring = Text;
			String drawString = null;
			RectangleF drawRect = new RectangleF();
			// The coordinates take precedence over Text, and with both flags off a non-empty Text
			// is drawn instead.
			if(m_ShowPosition || m_ShowValue || cstring.Length > 0)
			{
				if (m_ShowPosition || m_ShowValue)
				{
					// G3 keeps three significant digits, so 3.14159 shows as "3.14".
					drawString = "(" + m_Value.X.ToString("G3") + ", " + m_Value.Y.ToString("G3") + ")";
				}
				else
				{
					drawString = cstring;
				}
				SizeF drawSize = e.Graphics.MeasureString(drawString,Font);
				drawRect.Width = drawSize.Width;
				drawRect.Height = drawSize.Height;
				drawRect.X = (ClientRectangle.Width - drawRect.Width)/2;
				drawRect.Y = (ClientRectangle.Height - drawRect.Height)/2;
			}

			// The order is background, then cursor box, then text, so the text is drawn over the
			// box.
			e.Graphics.FillRectangle(m_BackBrush, ClientRectangle);
			e.Graphics.FillRectangle(m_BoxBrush, cursor);
			e.Graphics.Flush();
			if (drawString != null && drawString.Length > 0)
			{
				using(System.Drawing.SolidBrush textBrush = new System.Drawing.SolidBrush(ForeColor))
					e.Graphics.DrawString(drawString,
						this.Font,
						textBrush, 
						drawRect );
			}
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged (e);
			Invalidate();
		}

		protected override void OnBackColorChanged(EventArgs e)
		{
			base.OnBackColorChanged (e);
			// Remove any cached color
			if ((this.m_BackBrush!=null))
			{
				if (m_DesignMode==false)
				{
					this.m_BackBrush.Dispose();
					this.m_BackBrush=null;
				}

			}
		}

		protected override void OnBackgroundImageChanged(EventArgs e)
		{
			base.OnBackgroundImageChanged (e);
			// Remove any cached color
			if ((this.m_BackBrush!=null))
			{
				if (m_DesignMode==false)
				{
					this.m_BackBrush.Dispose();
					this.m_BackBrush=null;
				}

			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
			if ( m_BackBrush != null )
			{
				m_BackBrush.Dispose();
				// The brush is recreated in gray on the next paint.
				m_BackBrush = null;
			}
		}

		#region new Events

		protected virtual void OnValueChanged(EventArgs e)
		{
		}

		protected void OnDropDownClose(EventArgs e)
		{
			if (ValueChanged != null)
			{
				ValueChanged(null,e);
			}
		}

		#endregion
		#endregion
		#region Private Methods

		private void SetScreenValue(Point p)
		{
			Rectangle bounds = this.ClientRectangle;
			// Points outside the client area are ignored, so dragging off the control keeps the
			// last value inside it.
			if (bounds.Contains(p))
			{
				float percentX = (float)p.X/(float)ClientRectangle.Width;
				// Y is measured from the top, so y 0 gives YMin. With a width of 100 and a range
				// of 0–10, a click at x 25 gives 0.25, which maps to 2.5.
				float percentY = (float)p.Y/(float)ClientRectangle.Height;
				float newX = (float)(percentX*(float)(m_XMax-m_XMin)) + (float)m_XMin;
				float newY = (float)(percentY*(float)(m_YMax-m_YMin)) + (float)m_YMin;
				if (newX != m_Value.X || newY !=m_Value.Y)
				{
					m_Value.X = newX;
					m_Value.Y = newY;
					Invalidate();
				}
			}
		}

		#endregion
	}
	#endregion
}
