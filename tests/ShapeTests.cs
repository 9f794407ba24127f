/*
 * Builds a Shape owned by a fresh TestGauge, shapes it through its public members, and paints it
 * with Pixels.Render into a 100 pixel bitmap on white, Y up, 50 pixels per unit unless a scale is
 * given. Each test then compares the result with another render, counts pixels of a colour, or
 * reads single pixels. Two bitmaps that Pixels.Same calls equal show that two calls built the same
 * outline and paint, while counts checked against ranges leave room for anti-aliased edges.
 */
using System;
using System.Drawing;
using GALDALOR.Instruments.Common;
using Xunit;

namespace GALDALOR.Instruments.Common.Tests
{
	/// <summary>
	/// Shapes: outline builders, transforms, fills, borders and gradient extents.
	/// </summary>
	public class ShapeTests
	{
		private static Shape NewShape()
		{
			// TestGauge.Create starts the notice-closing timer before the checked gauge is built,
			// so the evaluation notice cannot hold up whichever test runs first.
			return new Shape(TestGauge.Create(), null);
		}

		/// <summary>
		/// Each channel may differ by up to 29, so blended edge pixels still match; for example,
		/// (230, 20, 10) counts as red (255, 0, 0).
		/// </summary>
		private static bool Is(Color c, Color want) { return Math.Abs(c.R - want.R) < 30 && Math.Abs(c.G - want.G) < 30 && Math.Abs(c.B - want.B) < 30; }

		[Fact]
		public void SetShapeClosesTheLoopAndDropsAnOddValue()
		{
			Shape shape = NewShape();
			shape.FillType = FillType.None;
			shape.BorderType = BorderType.Solid;
			shape.BorderColor = Color.Red;
			shape.SetShape(0, 0, 1, 0, 1, 1);
			Assert.Equal(new RectangleF(0, 0, 1, 1), shape.LocalExtents);
			// Pixel (x, y) maps to local ((x − 50)/50, (50 − y)/50), so the 5 pixel box at (73,
			// 23) covers about x 0.46 to 0.54 and y 0.54 to 0.46, astride the line y = x.
			Bitmap closed = Pixels.Render(shape);
			// The closing edge runs from (1, 1) back to (0, 0).
			Assert.True(Pixels.Count(closed, new Rectangle(73, 23, 5, 5), Pixels.Red) > 0);
			// A seventh number has no partner, and the render shows it is dropped.
			shape.SetShape(0, 0, 1, 0, 1, 1, 7);
			Assert.True(Pixels.Same(closed, Pixels.Render(shape)));
			shape.SetShape(new PointF[] { new PointF(0, 0), new PointF(1, 0), new PointF(1, 1) });
			Assert.True(Pixels.Same(closed, Pixels.Render(shape)));
			// With both factors at 2, the halved points scale back to the same triangle, for
			// example (0.5, 0.5) × 2 = (1, 1).
			shape.SetScaledShape(2, 2, 0, 0, 0.5f, 0, 0.5f, 0.5f);
			Assert.True(Pixels.Same(closed, Pixels.Render(shape)));
		}

		[Fact]
		public void RectanglesCirclesAndDiamondsHaveTheirOutlines()
		{
			Shape shape = NewShape();
			shape.MakeRectangle(1, 1);
			Assert.Equal(new RectangleF(-0.5f, -0.5f, 1, 1), shape.LocalExtents);
			shape.BorderType = BorderType.RaisedThick;
			Bitmap centred = Pixels.Render(shape);
			// A rectangle given as centred extents paints exactly like the width and height form.
			shape.MakeRectangle(new RectangleF(-0.5f, -0.5f, 1, 1));
			Assert.True(Pixels.Same(centred, Pixels.Render(shape)));
			// The X, Y, width, height overload runs the other way round, so the bevel flips.
			shape.MakeRectangle(-0.5f, -0.5f, 1, 1);
			Assert.Equal(new RectangleF(-0.5f, -0.5f, 1, 1), shape.LocalExtents);
			Assert.False(Pixels.Same(centred, Pixels.Render(shape)));

			shape.BorderType = BorderType.None;
			// The pairs below paint alike, so a third argument of 0 acts as 10 and one of 500 acts
			// as 180.
			shape.MakeCircle(0.8f, 0.8f, 0);
			Bitmap ten = Pixels.Render(shape);
			shape.MakeCircle(0.8f, 0.8f, 10);
			Assert.True(Pixels.Same(ten, Pixels.Render(shape)));
			shape.MakeCircle(0.8f, 0.8f, 500);
			Bitmap most = Pixels.Render(shape);
			shape.MakeCircle(0.8f, 0.8f, 180);
			Assert.True(Pixels.Same(most, Pixels.Render(shape)));
			// Centre (0.5, 0) with radii 0.25 gives extents starting at 0.5 − 0.25 = 0.25 and 0 −
			// 0.25 = −0.25, each 2 × 0.25 = 0.5 wide.
			shape.MakeCircle(0.5f, 0, 0.25f, 0.25f, 4);
			Assert.Equal(new RectangleF(0.25f, -0.25f, 0.5f, 0.5f), shape.LocalExtents);

			// Unlike MakeRectangle, the diamond's extents start at the origin rather than being
			// centred on it.
			shape.MakeDiamond(1, 1);
			Assert.Equal(new RectangleF(0, 0, 1, 1), shape.LocalExtents);
			// The 1 by 1 box is 50 × 50 = 2500 pixels, and a diamond touching the middle of each
			// side covers half of that, 1250; the range allows 100 either way.
			Assert.InRange(Pixels.Count(Pixels.Render(shape), c => !Pixels.White(c)), 1150, 1350);
		}

		[Fact]
		public void TransformsAddUpUntilReset()
		{
			Shape shape = NewShape();
			shape.MakeRectangle(0.2f, 0.2f);
			shape.Translate(0.25f, 0);
			shape.Translate(0.25f, 0);
			// The two moves add up to 0.5, so the 0.2 square now centred at (0.5, 0) covers pixel
			// (75, 50), filled Gray because no colour was set.
			Assert.Equal(Color.Gray.ToArgb(), Pixels.Render(shape).GetPixel(75, 50).ToArgb());
			shape.Reset();
			Bitmap home = Pixels.Render(shape);
			Assert.Equal(Color.White.ToArgb(), home.GetPixel(75, 50).ToArgb());
			Assert.Equal(Color.Gray.ToArgb(), home.GetPixel(50, 50).ToArgb());
			shape.Scale(2);
			shape.Scale(1, 2);
			// 0.2 × 2 = 0.4 wide and 0.2 × 2 × 2 = 0.8 high makes 20 × 40 = 800 pixels, showing
			// that the two scales multiply.
			Assert.InRange(Pixels.Count(Pixels.Render(shape), c => !Pixels.White(c)), 750, 850);
			shape.Reset();
			// The centre swings about (0.5, 0) from (0, 0) to (0.5, −0.5), which is pixel (75,
			// 75).
			shape.RotateAt(90, 0.5f, 0);
			Assert.Equal(Color.Gray.ToArgb(), Pixels.Render(shape).GetPixel(75, 75).ToArgb());
		}

		[Fact]
		public void EachFillTypePaintsItsBrush()
		{
			Shape shape = NewShape();
			// A side of 1.6 spans pixels 10 to 90.
			shape.MakeRectangle(1.6f, 1.6f);
			shape.BackColor = Color.Blue;
			shape.ForeColor = Color.Yellow;
			Func<FillType, Bitmap> fill = delegate(FillType type) { shape.FillType = type; return Pixels.Render(shape); };

			Bitmap solid = fill(FillType.Solid);
			Assert.True(Is(solid.GetPixel(50, 50), Color.Blue));
			Bitmap gradient = fill(FillType.Gradient);
			// The corners sit near opposite ends of the gradient, where blue (B 255) and yellow (B
			// 0) differ.
			Assert.True(Math.Abs(gradient.GetPixel(12, 12).B - gradient.GetPixel(88, 88).B) > 100);
			// libgdiplus scales a hatch with the transform, so it is checked at pixel scale.
			shape.FillType = FillType.Hatch;
			// At scale 1 an 80 unit square is 80 × 80 = 6400 pixels, which bounds both counts.
			shape.MakeRectangle(80, 80);
			Bitmap hatch = Pixels.Render(shape, 1);
			shape.MakeRectangle(1.6f, 1.6f);
			Assert.InRange(Pixels.Count(hatch, c => Is(c, Color.Yellow)), 100, 6400);
			Assert.InRange(Pixels.Count(hatch, c => Is(c, Color.Blue)), 100, 6400);
			Assert.True(Pixels.Count(fill(FillType.None), c => !Pixels.White(c)) == 0);
			// Without an image the tiled texture falls back to the back colour; a clamped one has
			// nothing to clamp and paints nothing.
			Assert.True(Pixels.Same(solid, fill(FillType.TextureTiled)));
			Assert.True(Pixels.Count(fill(FillType.TextureClamped), c => !Pixels.White(c)) == 0);
			Bitmap red = new Bitmap(4, 4);
			using(Graphics g = Graphics.FromImage(red)) g.Clear(Color.Red);
			shape.Image.Image = red;
			// More than 2000 of the square's 6400 pixels turn red in either texture mode once a 4
			// by 4 red image is set.
			Assert.True(Pixels.Count(fill(FillType.TextureClamped), Pixels.Red) > 2000);
			Assert.True(Pixels.Count(fill(FillType.TextureTiled), Pixels.Red) > 2000);
		}

		[Fact]
		public void BordersDrawTheirPensAndPressedInvertsTheBevel()
		{
			Shape shape = NewShape();
			shape.MakeRectangle(1.6f, 1.6f);
			shape.FillType = FillType.None;
			shape.BorderType = BorderType.Solid;
			shape.BorderColor = Color.Red;
			Assert.True(Pixels.Count(Pixels.Render(shape), Pixels.Red) > 200);
			// The bevel's two sides come from this colour: half of it is (50, 25, 0) and double it
			// is (200, 100, 0).
			shape.BackColor = Color.FromArgb(100, 50, 0);
			shape.BorderType = BorderType.InsetThin;
			Bitmap inset = Pixels.Render(shape);
			Assert.True(Pixels.Count(inset, c => Is(c, Color.FromArgb(50, 25, 0))) > 50);
			Assert.True(Pixels.Count(inset, c => Is(c, Color.FromArgb(200, 100, 0))) > 50);
			shape.BorderType = BorderType.RaisedThin;
			Bitmap raised = Pixels.Render(shape);
			Assert.False(Pixels.Same(inset, raised));
			shape.Pressed = true;
			// Pressing a raised border paints exactly the inset border.
			Assert.True(Pixels.Same(inset, Pixels.Render(shape)));
			shape.BorderType = BorderType.RaisedThick;
			shape.Pressed = false;
			// With no fill, only border pixels are counted, so the thick bevel covers more of them
			// than the thin one.
			Assert.True(Pixels.Count(Pixels.Render(shape), c => !Pixels.White(c)) > Pixels.Count(raised, c => !Pixels.White(c)));
		}

		[Fact]
		public void GradientExtentsRefuseEmptySizes()
		{
			Shape shape = NewShape();
			// Zero width and negative height are both refused, leaving the extents a new shape
			// holds, (−1, −1, 2, 2).
			shape.GradientExtents = new RectangleFF(0, 0, 0, 1);
			shape.GradientExtents = new RectangleFF(0, 0, 1, -1);
			Assert.Equal(new RectangleF(-1, -1, 2, 2), (RectangleF)shape.GradientExtents);
			shape.GradientExtents = new RectangleFF(0, 0, 1, 0.5f);
			Assert.Equal(new RectangleF(0, 0, 1, 0.5f), (RectangleF)shape.GradientExtents);
		}
	}
}
