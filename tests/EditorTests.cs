/*
 * Drives the property-grid editors and converters against Edited, a component whose properties the
 * editors write. FlashTrackBarValueEditor returns the property's own numeric type and leaves other
 * types alone, and FlashTrackBar paints its fill and label. TrackRectangleFFValueEditor normalises
 * a reversed drag and reports it to the designer, while IconDropDown lists and paints the gauge's
 * images. The PointFF, RectangleFF and XML converters turn values into text and
 * InstanceDescriptors and back. TestEditorService stands in for the grid, calling OnDropDown with
 * the editor's control and recording that it closed.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms;
using GALDALOR.Instruments.Common;
using Xunit;

namespace GALDALOR.Instruments.Common.Tests
{
	/// <summary>
	/// The caller's part for the value editors: an object whose properties the editors set up
	/// and write.
	/// </summary>
	public class Edited : Component, IFlashTrackInfo, ITrackRectangleFFInfo
	{
		public int Int { get; set; }
		public double Double { get; set; }
		public byte Byte { get; set; }
		public short Short { get; set; }
		public long Long { get; set; }
		public decimal Decimal { get; set; }
		/// <summary>
		/// Starts as (1, 1, 2, 2); the drag test compares the editor's result with this original
		/// object by reference.
		/// </summary>
		public RectangleFF Area { get; set; } = new RectangleFF(1, 1, 2, 2);

		/// <summary>
		/// Range 0 to 100, so a click at pixel 40 gives 40 in every numeric case of the theory
		/// below. The context argument is ignored.
		/// </summary>
		void IFlashTrackInfo.Configure(string context, FlashTrackBar bar) { bar.Min = 0; bar.Max = 100; }
		/// <summary>
		/// Leaves the bar's own range, which the drag test below reads as 10 units over 100 pixels.
		/// </summary>
		void ITrackRectangleFFInfo.Configure(string context, TrackRectangleFF bar) { }
	}

	/// <summary>
	/// Value editors, image pickers and type converters, as the property grid drives them.
	/// </summary>
	public class EditorTests
	{
		[Theory]
		[InlineData("Int", 40)]
		[InlineData("Double", 40.0)]
		[InlineData("Byte", (byte)40)]
		[InlineData("Short", (short)40)]
		[InlineData("Long", 40L)]
		public void FlashTrackBarEditorReturnsThePropertysOwnType(string property, object expected)
		{
			Edited edited = new Edited();
			TestEditorService svc = new TestEditorService(edited, property);
			svc.OnDropDown = delegate(Control bar)
			{
				TestEditorService.Mouse(bar, "OnMouseDown", 40, 5);
				TestEditorService.Mouse(bar, "OnMouseUp", 40, 5);
			};
			// Starts from 0 of the expected type so the editor sees the property's real type;
			// Convert.ChangeType turns int 0 into 0.0, (byte)0 and so on.
			object start = Convert.ChangeType(0, expected.GetType());
			FlashTrackBarValueEditor editor = new FlashTrackBarValueEditor();
			Assert.Equal(UITypeEditorEditStyle.DropDown, editor.GetEditStyle(svc));
			// Assert.Equal on object compares type as well as value, so 40 as an int would not
			// equal 40L.
			Assert.Equal(expected, editor.EditValue(svc, svc, start));
			Assert.True(svc.Closed);
		}

		[Fact]
		public void FlashTrackBarEditorLeavesOtherTypesAlone()
		{
			TestEditorService svc = new TestEditorService(new Edited(), "Decimal");
			svc.OnDropDown = delegate(Control bar) { TestEditorService.Mouse(bar, "OnMouseDown", 40, 5); };
			// A decimal gets no conversion and comes back as 3; with a null context the value also
			// comes back unchanged.
			Assert.Equal(3m, new FlashTrackBarValueEditor().EditValue(svc, svc, 3m));
			Assert.Equal(5, new FlashTrackBarValueEditor().EditValue(null, svc, 5));
			// With several components selected the grid passes them as an array.
			TestEditorService many = new TestEditorService(new Edited(), "Double");
			many.Instance = new object[] { new Edited(), new Edited() };
			// With an array instance the value comes back as given, 4.0.
			Assert.Equal(4.0, new FlashTrackBarValueEditor().EditValue(many, many, 4.0));
		}

		[Fact]
		public void FlashTrackBarShowsItsValueAsTheLabelsDo()
		{
			FlashTrackBar bar = new FlashTrackBar();
			bar.Size = new Size(200, 20);
			bar.Max = 1.5;
			// With Max 1.5, a value of 0.5 fills a third of the 200 pixel bar, so pixel 20 is
			// inside the fill and pixel 180 is outside it.
			bar._value = 0.5f;
			bar.ShowValue = true;
			bar.UsesRelativeScale = true;
			Bitmap relative = new Bitmap(200, 20);
			bar.DrawToBitmap(relative, new Rectangle(0, 0, 200, 20));
			// A third of the bar is filled; "0.50" and "0.5" differ.
			Assert.True(Pixels.Dark(relative.GetPixel(20, 2)));
			Assert.False(Pixels.Dark(relative.GetPixel(180, 2)));
			bar.UsesRelativeScale = false;
			Bitmap plain = new Bitmap(200, 20);
			bar.DrawToBitmap(plain, new Rectangle(0, 0, 200, 20));
			Assert.False(Pixels.Same(relative, plain));
			// Percentage text and the gradient fill must change the drawing again.
			bar.ShowPercentage = true;
			bar.ShowGradient = true;
			Bitmap percent = new Bitmap(200, 20);
			bar.DrawToBitmap(percent, new Rectangle(0, 0, 200, 20));
			Assert.False(Pixels.Same(plain, percent));
		}

		[Fact]
		public void LeftwardDownwardDragOnTrackRectangleIsNormalised()
		{
			TestGauge.CloseMessageBoxesOnThisThread();
			// A DesignSurface supplies the component change service, and adding Edited to the
			// host's container sites it so the edit can be reported.
			IDesignerHost host = (IDesignerHost)new DesignSurface(typeof(UserControl)).GetService(typeof(IDesignerHost));
			Edited edited = new Edited();
			host.Container.Add(edited);
			string changed = null;
			((IComponentChangeService)host.GetService(typeof(IComponentChangeService))).ComponentChanged +=
				delegate(object sender, ComponentChangedEventArgs e) { changed = e.Member.Name; };
			RectangleFF original = edited.Area;
			TestEditorService svc = new TestEditorService(edited, "Area");
			svc.OnDropDown = delegate(Control bar)
			{
				TestEditorService.Mouse(bar, "OnMouseDown", 75, 25);
				TestEditorService.Mouse(bar, "OnMouseMove", 25, 75);
				TestEditorService.Mouse(bar, "OnMouseUp", 25, 75);
			};
			// The editor writes the property itself and returns the original object. The drag runs
			// from (7.5, 7.5) down to (2.5, 2.5), so the rectangle is normalised to location 2.5
			// and size 5.
			Assert.Same(original, new TrackRectangleFFValueEditor().EditValue(svc, svc, edited.Area));
			// Pixels (75, 25) to (25, 75) are (7.5, 7.5) to (2.5, 2.5) with Y up.
			Assert.Equal(new RectangleF(2.5f, 2.5f, 5, 5), (RectangleF)edited.Area);
			Assert.True(svc.Closed);
			// The edit reached the designer as a change of the property.
			Assert.Equal("Area", changed);
		}

		[Fact]
		public void IconDropDownListsTheCollectionAndReturnsTheChoice()
		{
			TestGauge gauge = TestGauge.Create();
			gauge.Images = new ImageCollection();
			gauge.Images.Images.Add(new ImageObject());
			gauge.Images.Images.Add(new ImageObject());
			Shape shape = new Shape(gauge, null);
			TestEditorService svc = new TestEditorService(shape, "Picture");
			// The callback reads choice each time it runs, so changing it between calls changes
			// the item picked.
			int choice = 2;
			svc.OnDropDown = delegate(Control c)
			{
				ListBoxEditorCtrl list = (ListBoxEditorCtrl)c;
				// The list is "[none]" followed by the image names, so index 2 is "Image1".
				Assert.Equal(new object[] { "[none]", "Image", "Image1" }, new System.Collections.ArrayList(list.Items).ToArray());
				list.SelectedIndex = choice;
				TestEditorService.Mouse(list, "OnMouseUp", 1, 1);
			};
			IconDropDown editor = new IconDropDown();
			Assert.Equal("Image1", editor.EditValue(svc, svc, "[none]"));
			Assert.True(svc.Closed);
			choice = 0;
			Assert.Equal("[none]", editor.EditValue(svc, svc, "Image"));
			// Closing the list without a choice keeps the picture.
			choice = -1;
			// Index -1 means no item is selected, and the editor returns the value it was given.
			Assert.Equal("Image", editor.EditValue(svc, svc, "Image"));
		}

		[Fact]
		public void PickersPaintAPreview()
		{
			TestGauge gauge = TestGauge.Create();
			gauge.Images = new ImageCollection();
			Bitmap red = new Bitmap(20, 20);
			using(Graphics g = Graphics.FromImage(red)) g.Clear(Color.Red);
			gauge.Images.Images.Add(new ImageObject());
			gauge.Images[0].Image = red;
			Shape shape = new Shape(gauge, null);
			shape.Picture = "Image";
			// Paints the editor's preview into a white 20 by 20 bitmap; more than 300 red pixels
			// of 400 means the red image filled most of it.
			Func<UITypeEditor, object, object, Bitmap> paint = delegate(UITypeEditor editor, object instance, object value)
			{
				Bitmap bmp = new Bitmap(20, 20);
				using(Graphics g = Graphics.FromImage(bmp))
				{
					g.Clear(Color.White);
					editor.PaintValue(new PaintValueEventArgs(new TestEditorService(instance, "Text"), value, g, new Rectangle(0, 0, 20, 20)));
				}
				return bmp;
			};
			Assert.True(new IconDropDown().GetPaintValueSupported(null));
			Assert.True(Pixels.Count(paint(new IconDropDown(), shape, "Image"), Pixels.Red) > 300);
			// "[none]" paints nothing, so every pixel stays white.
			Assert.Equal(0, Pixels.Count(paint(new IconDropDown(), shape, "[none]"), c => !Pixels.White(c)));
			// IconDropDownParent paints the image from the wrapper it receives, whether the
			// instance is the shape or the gauge.
			Assert.True(Pixels.Count(paint(new IconDropDownParent(), shape, shape.Image), Pixels.Red) > 300);
			Assert.True(Pixels.Count(paint(new IconDropDownParent(), gauge, shape.Image), Pixels.Red) > 300);
			shape.Picture = "[none]";
			Assert.Equal(0, Pixels.Count(paint(new IconDropDownParent(), shape, shape.Image), c => !Pixels.White(c)));
		}

		[Fact]
		public void ConvertersGiveTheirText()
		{
			Assert.Equal("Image", new IconDropDownConverter().ConvertTo(null, null, "Image", typeof(string)));
			Assert.Equal("(Image)", new ImageWrapperConvertor().ConvertTo(null, null, new ImageWrapper(null), typeof(string)));

			PointFFConverter points = new PointFFConverter();
			Assert.Equal("1.5, -2", points.ConvertTo(new PointFF(1.5f, -2), typeof(string)));
			PointFF p = (PointFF)points.ConvertFrom("1.5, -2");
			Assert.Equal(new PointF(1.5f, -2), (PointF)p);
			// Text with only one number cannot form a PointFF and throws; three numbers likewise
			// fail for a rectangle.
			Assert.ThrowsAny<Exception>(() => points.ConvertFrom("1.5"));

			RectangleFFConverter rects = new RectangleFFConverter();
			Assert.Equal("1, -2, 3, 4", rects.ConvertTo(new RectangleFF(1, -2, 3, 4), typeof(string)));
			Assert.Equal(new RectangleF(1, -2, 3, 4), (RectangleF)(RectangleFF)rects.ConvertFrom("1, -2, 3, 4"));
			Assert.ThrowsAny<Exception>(() => rects.ConvertFrom("1, 2, 3"));

			// Equal values compare equal, and the text reads back where the decimal mark is a comma.
			System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			// Under de-DE a comma is the decimal mark. The finally block restores the thread's
			// culture so later tests on this thread are unaffected.
			System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
			try
			{
				Assert.Equal(new PointFF(1.5f, -2), points.ConvertFrom(points.ConvertToString(new PointFF(1.5f, -2))));
				Assert.Equal(new RectangleFF(1.5f, -2, 3, 4), rects.ConvertFrom(rects.ConvertToString(new RectangleFF(1.5f, -2, 3, 4))));
			}
			finally
			{
				System.Threading.Thread.CurrentThread.CurrentCulture = culture;
			}

			XMLDataConverter data = new XMLDataConverter();
			Assert.True(data.CanConvertFrom(typeof(string)));
			// Wraps the text unchanged as XMLData, and converting back to string returns the same
			// text.
			Assert.Equal("<Root/>", ((XMLDataType)data.ConvertFrom("<Root/>")).XMLData);
			Assert.Equal("<Root/>", data.ConvertTo(new XMLDataType("<Root/>"), typeof(string)));
		}

		[Fact]
		public void InstanceDescriptorsRebuildNegativeValues()
		{
			PointFFConverter points = new PointFFConverter();
			Assert.True(points.CanConvertTo(typeof(InstanceDescriptor)));
			InstanceDescriptor pd = (InstanceDescriptor)points.ConvertTo(new PointFF(-1.5f, 2), typeof(InstanceDescriptor));
			// The arguments are X, Y and two flags marking X and Y as negative. The flag makes the
			// coordinate negative whether -1.5 or only 1.5 is written, as the next check shows.
			Assert.Equal(new object[] { -1.5f, 2f, true, false }, new System.Collections.ArrayList(pd.Arguments).ToArray());
			Assert.Equal(new PointF(-1.5f, 2), (PointF)(PointFF)pd.Invoke());
			// The designer may write only the magnitude; the flag restores the sign.
			Assert.Equal(new PointF(-1.5f, 2), (PointF)new PointFF(1.5f, 2, true, false));

			RectangleFFConverter rects = new RectangleFFConverter();
			InstanceDescriptor rd = (InstanceDescriptor)rects.ConvertTo(new RectangleFF(-1, 2, 3, 4), typeof(InstanceDescriptor));
			Assert.Equal(new RectangleF(-1, 2, 3, 4), (RectangleF)(RectangleFF)rd.Invoke());
			// The two flags cover X and Y only; width and height stay 3 and 4.
			Assert.Equal(new RectangleF(-1, -2, 3, 4), (RectangleF)new RectangleFF(1, 2, 3, 4, true, true));
		}
	}
}
