/*
 * Exercises caption painting and XML reading, tick defaults and painting, the two drag editors,
 * renaming inside an image collection and the configuration dialog's image list, each through a
 * fresh TestGauge as a gauge would use the library. The drawing checks count pixels of one colour
 * inside rectangles of the 200 pixel bitmap that Pixels.Draw returns. The editor checks hand a
 * TestEditorService to EditValue and script mouse events in its OnDropDown callback. No state is
 * shared between tests.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GALDALOR.Instruments.Common;
using Xunit;

namespace GALDALOR.Instruments.Common.Tests
{
	/// <summary>
	/// One test for each piece the build was missing, through the library as a gauge uses it.
	/// </summary>
	public class BuildGapTests
	{
		[Fact]
		public void CaptionPaintsAtItsPositionAndReadsBackFromXml()
		{
			TestGauge gauge = TestGauge.Create();
			Caption cap = gauge.Captions.Create();
			cap.Text = "Hi";
			cap.Color = Color.Red;
			cap.Position = new PointFF(0.5f, 0.5f);
			cap.Font = new Font("Arial", 14f, FontStyle.Bold);

			// On a frame from -1 to 1 across 200 pixels, (0.5, 0.5) lands at pixel x = 1.5/2*200 =
			// 150 and y = 0.5/2*200 = 50, so the text sits in the rectangle checked next and must
			// not reach the lower half.
			Bitmap bmp = Pixels.Draw(gauge);
			// (0.5, 0.5) with Y up is the upper-right quadrant of the 200 pixel gauge.
			Assert.True(Pixels.Count(bmp, new Rectangle(100, 0, 100, 100), Pixels.Red) > 20);
			Assert.Equal(0, Pixels.Count(bmp, new Rectangle(0, 100, 200, 100), Pixels.Red));

			TestGauge other = TestGauge.Create();
			// Saves the first gauge's captions to XML text and reads them into the second gauge's
			// existing collection; GetValue's return is ignored because the test then reads
			// other.Captions directly.
			new XMLPersist(XMLMode.StringRead, SlipTests.Save("Captions", gauge.Captions)).GetValue("Captions", (object)other.Captions);
			Caption back = other.Captions[0];
			Assert.Equal("Hi", back.Text);
			// Compares ARGB numbers because Color equality also compares the colour's name, which
			// a colour read back from stored data need not keep.
			Assert.Equal(Color.Red.ToArgb(), back.Color.ToArgb());
			Assert.Equal(0.5f, back.Position.X);
			Assert.Equal(0.5f, back.Position.Y);
			Assert.True(back.Font.Bold);
			Assert.Equal(14f, back.Font.Size);
		}

		[Fact]
		public void TicksTakeTheCollectionDefaultsAndPaint()
		{
			TestGauge gauge = TestGauge.Create();
			AngularTick tick = gauge.Ticks.Create();
			// Create takes the collection defaults (width 0.2, radii 0.8, 0.9 and label 0.65). A
			// tick passed to Add keeps the InnerRadius it already had, 0.5, but still gets the
			// collection's OuterRadius, 0.9.
			Assert.Equal(0.2f, tick.Width);
			Assert.Equal(0.8f, tick.InnerRadius);
			Assert.Equal(0.9f, tick.OuterRadius);
			Assert.Equal(0.65f, tick.LabelRadius);
			AngularTick own = new AngularTick();
			own.InnerRadius = 0.5f;
			gauge.Ticks.Add(own);
			Assert.Equal(0.5f, own.InnerRadius);
			Assert.Equal(0.9f, own.OuterRadius);

			// Only the created tick is left and its label is hidden, so every dark pixel comes
			// from tick marks. At radius 0.85 on a 100 pixel half-width, -135 degrees gives (100 -
			// 60, 100 + 60) = (40, 160) and 0 degrees gives (100, 15); each rectangle is 8 pixels
			// centred on one of these points.
			gauge.Ticks.Remove(own);
			tick.LabelVisible = false;
			Bitmap bmp = Pixels.Draw(gauge);
			// Value 0 sits at -135 degrees (lower left), value 5 at 0 degrees (top), at radius 0.85.
			Assert.True(Pixels.Count(bmp, new Rectangle(36, 156, 8, 8), Pixels.Dark) > 10);
			Assert.True(Pixels.Count(bmp, new Rectangle(96, 11, 8, 8), Pixels.Dark) > 10);
			// The square at the bottom centre lies in the gap between the two ends of the scale,
			// so it must stay free of tick marks.
			Assert.Equal(0, Pixels.Count(bmp, new Rectangle(90, 180, 20, 20), Pixels.Dark));
		}

		[Fact]
		public void DragOnFlashTrackBarWritesThePropertyThroughItsEditor()
		{
			TestGauge gauge = TestGauge.Create();
			Annular band = gauge.Annulars.Create();
			TestEditorService svc = new TestEditorService(band, "InnerRadius");
			float during = -1;
			// The callback runs while EditValue shows the bar. Reading InnerRadius between the
			// move and the mouse-up shows that the property is written during the drag and not
			// only when the editor closes.
			svc.OnDropDown = delegate(Control bar)
			{
				TestEditorService.Mouse(bar, "OnMouseDown", 50, 5);
				TestEditorService.Mouse(bar, "OnMouseMove", 20, 5);
				during = band.InnerRadius;
				TestEditorService.Mouse(bar, "OnMouseUp", 20, 5);
			};
			// At 1.5 units over 100 pixels, the final pixel 20 gives 20 * 0.015 = 0.3; the press
			// at pixel 50 would have given 0.75.
			object result = new FlashTrackBarValueEditor().EditValue(svc, svc, band.InnerRadius);
			// InnerRadius runs 0 to 1.5 across the 100 pixel bar.
			Assert.Equal(0.3f, during, 3);
			// The result must come back as float, the property's own type, rather than the double
			// that FlashTrackBar works in.
			Assert.IsType<float>(result);
			Assert.Equal(0.3f, (float)result, 3);
			Assert.True(svc.Closed);
		}

		[Fact]
		public void DragOnTrack2DBarWritesTheCaptionPositionThroughItsEditor()
		{
			TestGauge gauge = TestGauge.Create();
			Caption cap = gauge.Captions.Create();
			TestEditorService svc = new TestEditorService(cap, "Position");
			svc.OnDropDown = delegate(Control bar)
			{
				// The press point does not count, only the last point does. Assuming the same 100
				// pixel bar, pixel (75, 25) maps to X = 0.75*2 - 1 = 0.5 and Y = 1 - 0.25*2 = 0.5.
				TestEditorService.Mouse(bar, "OnMouseDown", 10, 90);
				TestEditorService.Mouse(bar, "OnMouseMove", 75, 25);
				TestEditorService.Mouse(bar, "OnMouseUp", 75, 25);
			};
			new Track2DBarValueEditor().EditValue(svc, svc, cap.Position);
			// The bar is the gauge frame: X -1 to 1 left to right, Y 1 at the top to -1.
			Assert.Equal(0.5f, cap.Position.X, 3);
			Assert.Equal(0.5f, cap.Position.Y, 3);
			Assert.True(svc.Closed);
		}

		[Fact]
		public void ImageRenamedThroughItsCollectionGetsAUniqueName()
		{
			// A folder named by a new GUID keeps these files apart from other runs.
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(dir);
			new Bitmap(4, 4).Save(Path.Combine(dir, "needle.png"));
			new Bitmap(4, 4).Save(Path.Combine(dir, "face.png"));
			ImageCollection images = new ImageCollection();
			images.AddImage(Path.Combine(dir, "needle.png"));
			ImageObject face = images.AddImage(Path.Combine(dir, "face.png"));

			// "needle.png" already belongs to the first image, so the collection appends the first
			// free number. The indexer must find the object under its new name, which shows that
			// the lookup follows the rename.
			face.Name = "needle.png";
			Assert.Equal("needle.png1", face.Name);
			Assert.Same(face, images["needle.png1"]);
			Directory.Delete(dir, true);
		}

		[Fact]
		public void ConfigurationDialogOpensWithItsNineImages()
		{
			UIConfigDialog dlg = new UIConfigDialog(TestGauge.Create());
			dlg.Show();
			// imageList1 is private, so it is read by reflection after Show has built the dialog.
			ImageList list = (ImageList)typeof(UIConfigDialog).GetField("imageList1",
				System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(dlg);
			Assert.Equal(9, list.Images.Count);
			Assert.Equal(new Size(16, 16), list.Images[8].Size);
			dlg.Close();
		}
	}
}
