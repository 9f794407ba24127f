using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;

namespace GALDALOR.Instruments.Common
{
	#region Caption class

	/// <summary>
	/// A text drawn on the gauge, held in a CaptionCollection. It draws in the frame the tick
	/// labels use: unit radius about the centre, Y up.
	/// </summary>
	[ToolboxItem(false), DesignTimeVisible(false)]
	public class Caption : BaseCollectionObject, ITrack2DBarInfo
	{
		#region Instance variables
		private string _text = "Caption";
		private Font _font = new Font("Arial",10f);
		private Color _color = Color.Black;
		private PointFF _position;
		#endregion

		#region Creation
		public Caption()
		{
			_position = new PointFF(0,0);
			_position.Updated += new EventHandler(OnPositionUpdated);
		}
		#endregion

		#region Public properties
		[Category("Appearance"),DefaultValue("Caption"),Description("The text of the caption.")]
		public string Text
		{
			get{return _text;}
			set
			{
				_text = value;
				StaticUpdate();
			}
		}

		[Category("Appearance"),Description("The font used to display the caption.")]
		public Font Font
		{
			get{return _font;}
			set
			{
				_font = value;
				StaticUpdate();
			}
		}

		[Category("Appearance"),DefaultValue(typeof(Color),"Black"),Description("The color of the caption text.")]
		public Color Color
		{
			get{return _color;}
			set
			{
				_color = value;
				StaticUpdate();
			}
		}

		/// <summary>
		/// The centre of the text, in the gauge frame (-1 to 1, Y up).
		/// </summary>
		[Category("Appearance"),Description("The position of the caption's centre on the gauge.")]
		[Editor(typeof(Track2DBarValueEditor), typeof(UITypeEditor))]
		public PointFF Position
		{
			get{return _position;}
			set
			{
				_position.Updated -= new EventHandler(OnPositionUpdated);
				_position = value;
				_position.Updated += new EventHandler(OnPositionUpdated);
				StaticUpdate();
			}
		}
		#endregion

		#region Rendering
		private void OnPositionUpdated(object sender, EventArgs e)
		{
			StaticUpdate();
		}

		/// <summary>
		/// The text is put at its point, scaled by .02 with Y flipped so it stands upright, and
		/// centred on that point, as AngularTick draws a label.
		/// </summary>
		protected override void OnPaint(Graphics g)
		{
			Matrix m = g.Transform;
			g.TranslateTransform(_position.X,_position.Y,MatrixOrder.Prepend);
			g.ScaleTransform(.02f,-.02f);
			// Measured in the text's own frame: libgdiplus fails on a font measured at the
			// gauge's full scale.
			SizeF size = g.MeasureString(_text,_font);
			g.TranslateTransform(-size.Width/2F,-size.Height/2F);
			using(SolidBrush brush = new SolidBrush(_color))
				g.DrawString(_text,_font,brush,0,0);
			g.Transform = m;
		}
		#endregion

		#region Persistence
		/// <summary>
		/// Attributes are written before the Position and Font elements.
		/// </summary>
		protected override void WriteXML(XMLPersist info)
		{
			info.AddValue("Name", _name);
			info.AddValue("Text", _text, "Caption");
			info.AddValue("Color", _color, Color.Black);
			info.AddValue("Position", (PointF)_position, new PointF(0,0));
			info.AddValue("Font", _font, new Font("Arial",10f));
		}

		protected override void ReadXML(XMLPersist info)
		{
			string name = "";
			info.GetValue("Name", ref name, "");
			Name = name;
			info.GetValue("Text", ref _text, "Caption");
			info.GetValue("Color", ref _color, Color.Black);
			PointF p = new PointF(0,0);
			info.GetValue("Position", ref p, new PointF(0,0));
			_position.X = p.X;
			_position.Y = p.Y;
			info.GetValue("Font", ref _font, new Font("Arial",10f));
		}
		#endregion

		#region ITrack2DBarInfo Members
		/// <summary>
		/// Sets the bar to the gauge frame: X from -1 to 1, Y from 1 at the top to -1 at the bottom.
		/// </summary>
		void ITrack2DBarInfo.Configure(string context, Track2DBar bar)
		{
			bar.XMin = -1;
			bar.XMax = 1;
			bar.YMin = 1;
			bar.YMax = -1;
		}
		#endregion
	}
	#endregion
}
