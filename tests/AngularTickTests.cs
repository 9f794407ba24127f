/*
 * Checks AngularTick through TestGauge instances, with each test creating tick sets in
 * gauge.Ticks. Tests check placement through the values the gauge records during a render, and
 * appearance by comparing or counting the pixels of rendered bitmaps. The last test saves a tick
 * collection to XML and reads it into a second gauge.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GALDALOR.Instruments.Common;
using Xunit;

namespace GALDALOR.Instruments.Common.Tests
{
	/// <summary>
	/// Tick marks: where the ticks fall, their labels, automatic intervals, styles and
	/// persistence.
	/// </summary>
	public class AngularTickTests
	{
		/// <summary>
		/// Clears the gauge's Asked list, renders the one tick set and returns the list. The tests
		/// compare that list with the values where the ticks should fall.
		/// </summary>
		private static List<double> Placed(TestGauge gauge, AngularTick tick)
		{
			gauge.Asked.Clear();
			Pixels.Render(tick);
			return gauge.Asked;
		}

		[Fact]
		public void LinearTicksRunFromStartToStopByDelta()
		{
			TestGauge gauge = TestGauge.Create();
			AngularTick tick = gauge.Ticks.Create();
			tick.StopValue = 10;
			tick.Delta = 2.5f;
			Assert.Equal(new double[] { 0, 2.5, 5, 7.5, 10 }, Placed(gauge, tick));
			tick.Delta = 0;
			// A Delta of zero is not kept; it reads back as 1.
			Assert.Equal(1f, tick.Delta);
		}

		[Fact]
		public void LogTicksStepByDecade()
		{
			TestGauge gauge = TestGauge.Create();
			gauge.LogScale = true;
			gauge.MinValue = 1;
			gauge.MaxValue = 1000;
			AngularTick tick = gauge.Ticks.Create();
			tick.StartValue = 10;
			tick.StopValue = 1000;
			tick.Delta = 2;
			// Within each decade the step is Delta times that decade's base, so 10 to 90 steps by
			// 20. Each power of ten is placed, and the stop value 1000 ends the run.
			Assert.Equal(new double[] { 10, 30, 50, 70, 90, 100, 300, 500, 700, 900, 1000 }, Placed(gauge, tick));
			// A start at or below zero is forced to 1.
			tick.StartValue = 0;
			tick.StopValue = 20;
			tick.Delta = 1;
			// Steps are 1 within the first decade, then 10, with 20 as the stop.
			Assert.Equal(new double[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 20 }, Placed(gauge, tick));
		}

		[Fact]
		public void TextLabelsWrapAndMatchNumericText()
		{
			TestGauge gauge = TestGauge.Create();
			AngularTick tick = gauge.Ticks.Create();
			tick.Delta = 5;
			tick.Font = new Font("Arial", 14f);
			Bitmap numeric = Pixels.Render(tick);
			tick.LabelType = LabelType.Text;
			tick.TextLabel = "0,5,10";
			// Text labels that spell out the numeric labels render pixel for pixel the same as the
			// numbers.
			Assert.True(Pixels.Same(numeric, Pixels.Render(tick)));
			tick.TextLabel = "A,B,A";
			Bitmap three = Pixels.Render(tick);
			tick.TextLabel = "A,B";
			// The three ticks at 0, 5 and 10 take "A,B,A" and "A,B" alike, because the shorter
			// list starts over from its first label.
			Assert.True(Pixels.Same(three, Pixels.Render(tick)));
		}

		[Fact]
		public void LabelAlignmentMovesUnrotatedLabelsOnly()
		{
			TestGauge gauge = TestGauge.Create();
			AngularTick tick = gauge.Ticks.Create();
			tick.Delta = 5;
			tick.Font = new Font("Arial", 14f);
			Bitmap center = Pixels.Render(tick);
			tick.LabelAlign = LabelAlignment.Left;
			Assert.False(Pixels.Same(center, Pixels.Render(tick)));
			tick.LabelAlign = LabelAlignment.Right;
			Assert.False(Pixels.Same(center, Pixels.Render(tick)));
			// Auto centres the label at the top (0 degrees) and moves the one at 135 degrees.
			tick.LabelAlign = LabelAlignment.Auto;
			Assert.False(Pixels.Same(center, Pixels.Render(tick)));
			// A single tick at 5, which is 0 degrees on this 0..10 scale. There, Auto matches
			// Center.
			tick.StartValue = tick.StopValue = 5;
			Bitmap autoTop = Pixels.Render(tick);
			tick.LabelAlign = LabelAlignment.Center;
			Assert.True(Pixels.Same(autoTop, Pixels.Render(tick)));
			tick.LabelRotated = true;
			Bitmap rotated = Pixels.Render(tick);
			tick.LabelAlign = LabelAlignment.Right;
			// Once labels are rotated, alignment no longer changes the image.
			Assert.True(Pixels.Same(rotated, Pixels.Render(tick)));
		}

		[Fact]
		public void AutoTickChoosesAOneTwoFiveIntervalWithinAutoCount()
		{
			TestGauge gauge = TestGauge.Create();
			gauge.MaxValue = 100;
			AngularTick tick = gauge.Ticks.Create();
			tick.AutoTick = true;
			// On 0..100 the automatic interval is 20, which gives six ticks.
			Assert.Equal(new double[] { 0, 20, 40, 60, 80, 100 }, Placed(gauge, tick));
			tick.AutoSubCount = 1;
			Placed(gauge, tick);
			// With one sub-division, the Delta read after a render is 10, half of the main
			// interval.
			Assert.Equal(10f, tick.Delta);
			gauge.MaxValue = 10;
			tick.AutoSubCount = 0;
			Placed(gauge, tick);
			// On 0..10, the automatic Delta is 2.
			Assert.Equal(2f, tick.Delta);
			tick.AutoCount = 0;
			tick.Delta = 3;
			Placed(gauge, tick);
			// With AutoCount 0, a Delta set by hand is kept.
			Assert.Equal(3f, tick.Delta);
			// A scale with no range is widened by one on each side.
			gauge.MinValue = gauge.MaxValue = 5;
			tick.AutoCount = 6;
			Placed(gauge, tick);
			Assert.Equal(4, gauge.MinValue);
			Assert.Equal(6, gauge.MaxValue);
		}

		[Fact]
		public void TickStylesHaveTheirOutlines()
		{
			TestGauge gauge = TestGauge.Create();
			AngularTick tick = gauge.Ticks.Create();
			tick.StartValue = tick.StopValue = 5;
			tick.LabelVisible = false;
			tick.InnerRadius = 0.1f;
			tick.OuterRadius = 0.9f;
			tick.Width = 0.5f;
			Assert.Equal(-0.4f, tick.LocalExtents.Left, 4);
			// Bottom is the greatest Y, which in the Y-up frame is the outer radius, 0.9.
			Assert.Equal(0.9f, tick.LocalExtents.Bottom, 4);
			Func<TickStyle, int> area = delegate(TickStyle style)
			{
				tick.Style = style;
				return Pixels.Count(Pixels.Render(tick), Pixels.Dark);
			};
			// Each style is drawn as the single tick at 5 with the same radii and width, and its
			// dark pixels are counted.
			int rectangle = area(TickStyle.Rectangle), ellipse = area(TickStyle.Ellipse);
			int triangle = area(TickStyle.Triangle), diamond = area(TickStyle.Diamond);
			// 40 by 40 pixels; an ellipse fills about pi/4 of that, a triangle or diamond half.
			Assert.InRange(rectangle, 1500, 1700);
			Assert.InRange(ellipse / (double)rectangle, 0.72, 0.82);
			Assert.InRange(triangle / (double)rectangle, 0.45, 0.56);
			Assert.InRange(diamond / (double)rectangle, 0.45, 0.56);
		}

		[Fact]
		public void TickSetReadsBackFromXml()
		{
			TestGauge gauge = TestGauge.Create();
			AngularTick tick = gauge.Ticks.Create();
			tick.StartValue = -5;
			tick.Delta = 0.5f;
			tick.OuterRadius = 0.95f;
			tick.Style = TickStyle.Diamond;
			tick.LabelType = LabelType.Text;
			tick.TextLabel = "lo,hi";
			tick.LabelColor = Color.Red;
			tick.Font = new Font("Arial", 12f, FontStyle.Italic);

			TestGauge other = TestGauge.Create();
			new XMLPersist(XMLMode.StringRead, SlipTests.Save("Ticks", gauge.Ticks)).GetValue("Ticks", (object)other.Ticks);
			AngularTick back = other.Ticks[0];
			Assert.Equal(-5, back.StartValue);
			Assert.Equal(0.5f, back.Delta);
			Assert.Equal(0.95f, back.OuterRadius);
			// InnerRadius was never set on the saved set, yet it reads back as 0.8.
			Assert.Equal(0.8f, back.InnerRadius);
			Assert.Equal(TickStyle.Diamond, back.Style);
			Assert.Equal(LabelType.Text, back.LabelType);
			Assert.Equal("lo,hi", back.TextLabel);
			// Compared as ARGB, because Color equality also compares whether the colour is a named
			// one.
			Assert.Equal(Color.Red.ToArgb(), back.LabelColor.ToArgb());
			Assert.True(back.Font.Italic);
			Assert.Equal(12f, back.Font.Size);
		}
	}
}
