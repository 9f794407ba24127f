/*
 * Checks Annular bands on TestGauge instances. The first test reads a band's LocalExtents as its
 * values and order change. The others check how the negative-value flags combine with the values,
 * whether red pixels appear in a rendered band, and an XML round trip of a band's values, look and
 * name.
 */
using System;
using System.Drawing;
using GALDALOR.Instruments.Common;
using Xunit;

namespace GALDALOR.Instruments.Common.Tests
{
	/// <summary>
	/// Annular bands: the outline from the scale's positions, the designer's negative values and
	/// persistence.
	/// </summary>
	public class AnnularTests
	{
		/// <summary>
		/// Compares all four sides to two decimal places.
		/// </summary>
		private static void AssertExtents(Annular band, float left, float top, float right, float bottom)
		{
			RectangleF e = band.LocalExtents;
			Assert.Equal(left, e.Left, 2);
			Assert.Equal(top, e.Top, 2);
			Assert.Equal(right, e.Right, 2);
			Assert.Equal(bottom, e.Bottom, 2);
		}

		[Fact]
		public void OutlineFollowsTheScalePositionsInEitherOrderAndCapsTheSweep()
		{
			TestGauge gauge = TestGauge.Create();
			Annular band = gauge.Annulars.Create();
			// Values 0 to 5 sweep from -135 to 0 degrees, radii 0.6 to 0.7.
			band.StopValue = 5;
			// -0.49497 is 0.7 cos(-135°), the lowest point of the outer arc. The left side, -0.7,
			// is that arc at -90°, and the right side, 0, is at 0°.
			AssertExtents(band, -0.7f, -0.49497f, 0f, 0.7f);
			band.StartValue = 5;
			band.StopValue = 0;
			// Swapping the two ends gives the same outline.
			AssertExtents(band, -0.7f, -0.49497f, 0f, 0.7f);
			// 0 to 20 would sweep 540 degrees; it is capped at a full ring.
			band.StopValue = 20;
			AssertExtents(band, -0.7f, -0.7f, 0.7f, 0.7f);
			// Equal ends leave a sliver at the top.
			band.StartValue = 5;
			band.StopValue = 5;
			// At 0 degrees the sliver runs straight up, from the inner radius 0.6 to the outer
			// radius 0.7.
			AssertExtents(band, 0f, 0.6f, 0f, 0.7f);
		}

		[Fact]
		public void NegativeDesignerFlagsNegateInEitherOrder()
		{
			Annular band = new Annular();
			band.IsStartValueNegative = true;
			// A flag set before the value negates the value as it is written.
			band.StartValue = 3;
			Assert.Equal(-3, band.StartValue);
			band.StopValue = 4;
			// A flag set after the value also negates the stored value.
			band.IsStopValueNegative = true;
			Assert.Equal(-4, band.StopValue);
			Assert.True(band.IsStopValueNegative);
			band.IsStopValueNegative = false;
			// Clearing the flag keeps the value negative.
			Assert.Equal(-4, band.StopValue);
		}

		[Fact]
		public void BandPaintsOnlyWhenVisible()
		{
			TestGauge gauge = TestGauge.Create();
			Annular band = gauge.Annulars.Create();
			band.BackColor = Color.Red;
			Assert.True(Pixels.Count(Pixels.Render(band), Pixels.Red) > 50);
			band.Visible = false;
			Assert.Equal(0, Pixels.Count(Pixels.Render(band), Pixels.Red));
		}

		[Fact]
		public void BandValuesAndLookReadBackFromXml()
		{
			TestGauge gauge = TestGauge.Create();
			Annular band = gauge.Annulars.Create();
			band.StartValue = -2;
			band.StopValue = 7.5;
			band.Visible = false;
			band.BackColor = Color.Red;
			band.FillType = FillType.Hatch;
			((IBaseObject)band).PutName("Zone");

			Annular back = TestGauge.Create().Annulars.Create();
			// Reads the saved text into a fresh band from another gauge.
			new XMLPersist(XMLMode.StringRead, SlipTests.Save("Band", band)).GetValue("Band", (object)back);
			Assert.Equal(-2, back.StartValue);
			Assert.Equal(7.5, back.StopValue);
			Assert.False(back.Visible);
			Assert.Equal(Color.Red.ToArgb(), back.BackColor.ToArgb());
			Assert.Equal(FillType.Hatch, back.FillType);
			Assert.Equal("Zone", ((IBaseObject)back).GetName());
		}
	}
}
