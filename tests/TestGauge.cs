using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GALDALOR.Instruments.Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GALDALOR.Instruments.Common.Tests
{
	/// <summary>
	/// The caller's part in the tests: a checked gauge holding bands, ticks and captions on a
	/// linear scale from 0 to 10 over 270 degrees (x = r sin(angle), y = r cos(angle), Y up).
	/// </summary>
	[LicenseProvider(typeof(BaseLicenseProvider))]
	public class TestGauge : BaseControl, IScale, IUsesImages
	{
		[ThreadStatic]
		private static Timer _noticeCloser;
		public static int NoticesClosed;
		public AnnularCollection Annulars;
		public AngularTickCollection Ticks;
		private double _min = 0, _max = 10;
		private bool _log;

		/// <summary>
		/// The first checked gauge of a process shows the evaluation notice; a timer started
		/// before it closes the notice as a person would press OK.
		/// </summary>
		public static TestGauge Create()
		{
			CloseMessageBoxesOnThisThread();
			return new TestGauge();
		}

		/// <summary>A Windows Forms timer ticks only on its own thread's message loop.</summary>
		public static void CloseMessageBoxesOnThisThread()
		{
			if(_noticeCloser == null)
			{
				_noticeCloser = new Timer();
				_noticeCloser.Interval = 50;
				_noticeCloser.Tick += new EventHandler(CloseMessageBoxes);
				_noticeCloser.Start();
			}
		}

		private static void CloseMessageBoxes(object sender, EventArgs e)
		{
			foreach(Form f in new System.Collections.ArrayList(Application.OpenForms))
			{
				if(f.GetType().Name.Contains("MessageBox"))
				{
					NoticesClosed++;
					f.Close();
				}
			}
		}

		public TestGauge() : base(BackgroundScale.CenteredSquare, false)
		{
			Annulars = new AnnularCollection(this, this, 0.6f, 0.7f);
			Ticks = new AngularTickCollection(this, this, 0.2f, 0.8f, 0.9f, 0.65f);
		}

		public override Type GetBaseControlType() { return typeof(TestGauge); }
		public CaptionCollection Captions { get { return _captions; } }
		public ImageCollection Images { get; set; }
		public int StaticPaints, DynamicPaints;
		/// <summary>The values the scale was asked to place, in order.</summary>
		public System.Collections.Generic.List<double> Asked = new System.Collections.Generic.List<double>();

		/// <summary>Centred unit-radius frame, Y up.</summary>
		protected override void OnPaintStatic(Graphics g)
		{
			StaticPaints++;
			g.Clear(Color.White);
			g.TranslateTransform(Width / 2f, Height / 2f);
			float r = Math.Min(Width, Height) / 2f;
			g.ScaleTransform(r, -r);
			((IBaseObject)Annulars).OnPaint(g);
			((IBaseObject)Ticks).OnPaint(g);
			((IBaseObject)_captions).OnPaint(g);
		}

		protected override void OnPaintDynamic(Graphics g) { DynamicPaints++; }

		protected override void ConfigureDialog(UIConfigDialog dlg)
		{
			dlg.AddObject(Annulars);
			dlg.AddObject(Ticks);
			dlg.AddObject(_captions);
			dlg.SetSelectedObject(null);
		}

		#region IScale
		public double MinValue { get { return _min; } set { _min = value; } }
		public double MaxValue { get { return _max; } set { _max = value; } }
		public bool LogScale { get { return _log; } set { _log = value; } }
		public float GetPosition(double Value)
		{
			Asked.Add(Value);
			double f = _log ? (Math.Log10(Value) - Math.Log10(_min)) / (Math.Log10(_max) - Math.Log10(_min))
				: (Value - _min) / (_max - _min);
			return (float)(-135 + 270 * f);
		}
		public float GetAngleFromPoint(PointF point) { return (float)(Math.Atan2(point.X, point.Y) * 180 / Math.PI); }
		public double GetValueFromPoint(PointF point) { return GetValueFromAngle(GetAngleFromPoint(point)); }
		public double GetValueFromAngle(float angle)
		{
			double f = (angle + 135) / 270;
			return _log ? Math.Pow(10, Math.Log10(_min) + f * (Math.Log10(_max) - Math.Log10(_min))) : _min + f * (_max - _min);
		}
		#endregion
	}

	/// <summary>
	/// Paints into bitmaps and reads pixels back.
	/// </summary>
	public static class Pixels
	{
		public static Bitmap Draw(TestGauge gauge)
		{
			gauge.Size = new Size(200, 200);
			Bitmap bmp = new Bitmap(200, 200);
			gauge.DrawToBitmap(bmp, new Rectangle(0, 0, 200, 200));
			return bmp;
		}

		/// <summary>Paints an object in a 100 pixel unit-radius frame (or another scale), Y up, on white.</summary>
		public static Bitmap Render(IBaseObject o, float scale = 50)
		{
			Bitmap bmp = new Bitmap(100, 100);
			using(Graphics g = Graphics.FromImage(bmp))
			{
				g.Clear(Color.White);
				g.TranslateTransform(50, 50);
				g.ScaleTransform(scale, -scale);
				o.OnPaint(g);
			}
			return bmp;
		}

		public static int Count(Bitmap bmp, Rectangle area, Func<Color, bool> match)
		{
			int n = 0;
			for(int x = area.Left; x < area.Right; x++)
				for(int y = area.Top; y < area.Bottom; y++)
					if(match(bmp.GetPixel(x, y))) n++;
			return n;
		}

		public static int Count(Bitmap bmp, Func<Color, bool> match) { return Count(bmp, new Rectangle(Point.Empty, bmp.Size), match); }

		public static bool Same(Bitmap a, Bitmap b)
		{
			for(int x = 0; x < a.Width; x++)
				for(int y = 0; y < a.Height; y++)
					if(a.GetPixel(x, y).ToArgb() != b.GetPixel(x, y).ToArgb()) return false;
			return true;
		}

		public static bool Red(Color c) { return c.R > 180 && c.G < 100 && c.B < 100; }
		public static bool Dark(Color c) { return c.R < 90 && c.G < 90 && c.B < 90; }
		public static bool White(Color c) { return c.R > 250 && c.G > 250 && c.B > 250; }
	}

	/// <summary>
	/// The property grid's part for drop-down editors: it runs a given action on the dropped
	/// control, as a person's mouse would, and records the close.
	/// </summary>
	public class TestEditorService : System.Windows.Forms.Design.IWindowsFormsEditorService, IServiceProvider, ITypeDescriptorContext
	{
		public Action<Control> OnDropDown;
		public bool Closed;
		public object Instance;
		public PropertyDescriptor Property;

		public TestEditorService(object instance, string property)
		{
			Instance = instance;
			Property = TypeDescriptor.GetProperties(instance)[property];
		}

		public void CloseDropDown() { Closed = true; }
		public void DropDownControl(Control control) { if(OnDropDown != null) OnDropDown(control); }
		public DialogResult ShowDialog(Form dialog) { return dialog.ShowDialog(); }
		public object GetService(Type serviceType) { return serviceType == typeof(System.Windows.Forms.Design.IWindowsFormsEditorService) ? this : null; }
		public IContainer Container { get { return null; } }
		object ITypeDescriptorContext.Instance { get { return Instance; } }
		public PropertyDescriptor PropertyDescriptor { get { return Property; } }
		public void OnComponentChanged() { }
		public bool OnComponentChanging() { return true; }

		/// <summary>Sends a mouse event to a control's protected handler, as Windows would.</summary>
		public static void Mouse(Control c, string handler, int x, int y)
		{
			c.GetType().GetMethod(handler, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
		}
	}
}
