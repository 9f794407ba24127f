/*
 * Checks BaseControl behaviour through TestGauge, which counts its static and dynamic paints.
 * Rendering goes through DrawToBitmap, or through a shown form whose message loop is pumped for a
 * fixed time. Static updates, resizes and smoothing changes rebuild the cached static layer, while
 * dynamic updates repaint only the dynamic layer. Further tests cover the refresh timer, SaveImage
 * sizes and the Dirty notification.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using GALDALOR.Instruments.Common;
using Xunit;

namespace GALDALOR.Instruments.Common.Tests
{
	/// <summary>
	/// The gauge base control: the cached static layer, the redraw timer, smoothing, saving an
	/// image and the Dirty notification.
	/// </summary>
	public class BaseControlTests
	{
		/// <summary>
		/// DrawToBitmap runs the control's paint path off-screen.
		/// </summary>
		private static void Paint(TestGauge gauge)
		{
			gauge.DrawToBitmap(new Bitmap(gauge.Width, gauge.Height), new Rectangle(0, 0, gauge.Width, gauge.Height));
		}

		[Fact]
		public void StaticLayerIsCachedUntilStaticUpdateOrResize()
		{
			TestGauge gauge = TestGauge.Create();
			Paint(gauge);
			// Kept so the test can check later that the replaced bitmap has been disposed.
			Bitmap first = gauge._staticBitmap;
			Paint(gauge);
			Assert.Equal(1, gauge.StaticPaints);
			// Two paints draw the dynamic layer twice but build the static layer only once.
			Assert.Equal(2, gauge.DynamicPaints);
			((IBaseControl)gauge).DynamicUpdate();
			Paint(gauge);
			Assert.Equal(1, gauge.StaticPaints);
			((IBaseControl)gauge).StaticUpdate();
			Paint(gauge);
			Assert.Equal(2, gauge.StaticPaints);
			// The rebuilt layer releases the bitmap it replaces.
			Assert.Throws<ArgumentException>(() => first.Width);
			gauge.Size = new Size(120, 80);
			Paint(gauge);
			Assert.Equal(3, gauge.StaticPaints);
		}

		private static int PaintsAfterUpdates(TestGauge gauge)
		{
			Form form = new Form();
			form.Controls.Add(gauge);
			form.Show();
			// Pumps messages for 300 ms so the first paints after showing finish before counting
			// starts. It then queues three updates and pumps for 400 ms.
			DateTime end = DateTime.Now.AddMilliseconds(300);
			while(DateTime.Now < end) Application.DoEvents();
			int before = gauge.DynamicPaints;
			((IBaseControl)gauge).DynamicUpdate();
			((IBaseControl)gauge).DynamicUpdate();
			((IBaseControl)gauge).StaticUpdate();
			end = DateTime.Now.AddMilliseconds(400);
			while(DateTime.Now < end) Application.DoEvents();
			form.Close();
			return gauge.DynamicPaints - before;
		}

		[Fact]
		public void RefreshRateRunsTheTimerThatTurnsPendingUpdatesIntoOneRepaint()
		{
			// The timer runs at the default rate without RefreshRate being set.
			TestGauge idle = TestGauge.Create();
			// Three updates in quick succession still produce only one dynamic paint.
			Assert.Equal(1, PaintsAfterUpdates(idle));

			TestGauge gauge = TestGauge.Create();
			gauge.RefreshRate = 0;
			gauge.RefreshRate = 61;
			// After 0 and then 61, the rate reads 30.
			Assert.Equal(30, gauge.RefreshRate);
			gauge.RefreshRate = 20;
			Assert.Equal(20, gauge.RefreshRate);
			// 20 per second is a timer interval of 1000 / 20 = 50 ms.
			Assert.Equal(50, gauge._updateTimer.Interval);
			Assert.Equal(1, PaintsAfterUpdates(gauge));
			// Closing the form disposed the gauge, and its timer with it.
			Assert.False(gauge._updateTimer.Enabled);
		}

		[Fact]
		public void SmoothingModeRefusesInvalidAndRebuildsTheStaticLayer()
		{
			TestGauge gauge = TestGauge.Create();
			Paint(gauge);
			gauge.SmoothingMode = SmoothingMode.Invalid;
			// SmoothingMode.Invalid is not taken; the mode reads Default.
			Assert.Equal(SmoothingMode.Default, gauge.SmoothingMode);
			gauge.SmoothingMode = SmoothingMode.AntiAlias;
			Assert.Equal(SmoothingMode.AntiAlias, gauge.SmoothingMode);
			Paint(gauge);
			// A new smoothing mode rebuilds the static layer.
			Assert.Equal(2, gauge.StaticPaints);
		}

		[Fact]
		public void SaveImageWritesTheRequestedSizeAndKeepsTheControlSize()
		{
			TestGauge gauge = TestGauge.Create();
			gauge.Captions.Create().Color = Color.Red;
			string name = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			// The file name has no extension; the saved file is found under name plus ".png".
			gauge.SaveImage(name, ImageFormat.Png, 120, 60);
			using(Bitmap saved = new Bitmap(name + ".png"))
			{
				Assert.Equal(new Size(120, 60), saved.Size);
				Assert.True(Pixels.Count(saved, Pixels.Red) > 0);
			}
			Assert.Equal(new Size(250, 250), gauge.Size);
			// Without a size, the image takes the control's own 250 by 250.
			gauge.SaveImage(name, ImageFormat.Bmp);
			using(Bitmap saved = new Bitmap(name + ".bmp"))
				Assert.Equal(new Size(250, 250), saved.Size);
			File.Delete(name + ".png");
			File.Delete(name + ".bmp");
		}

		[Fact]
		public void DirtyIsRaisedOnceUntilReset()
		{
			TestGauge gauge = TestGauge.Create();
			IBaseControl control = gauge;
			int raised = 0;
			EventHandler handler = delegate { raised++; };
			control.AddDirtyHandler(handler);
			control.DynamicUpdate();
			gauge.Captions.Create().Text = "changed";
			// Two changes raise Dirty only once.
			Assert.Equal(1, raised);
			control.SetDirty(false);
			control.StaticUpdate();
			// Resetting Dirty allows the next change to raise it again.
			Assert.Equal(2, raised);
			control.SetDirty(false);
			control.RemoveDirtyHandler(handler);
			control.StaticUpdate();
			Assert.Equal(2, raised);
		}
	}
}
