/*
 * Write stores one value of each kind, passing a default where the overload takes one, and
 * AssertRead reads every name back with matching overloads. The two round-trip tests run that same
 * pair through string mode and through a temporary file, so both paths meet identical
 * expectations. A value equal to its default is left out of the text, and reading a missing or
 * unparsable name yields the default. The last two tests cover a nested collection written before
 * same-named top values, and writing an int after a PointF, which throws.
 */
using System;
using System.Drawing;
using System.IO;
using GALDALOR.Instruments.Common;
using Xunit;

namespace GALDALOR.Instruments.Common.Tests
{
	/// <summary>
	/// XMLPersist: strings and files, defaults left out, each kind of value, and what a missing
	/// or unparsable value leaves.
	/// </summary>
	public class XMLPersistTests
	{
		private static void Write(XMLPersist xml)
		{
			xml.AddValue("Int", 42);
			// This value equals its default, so nothing is written for it.
			xml.AddValue("Skipped", 5, 5);
			xml.AddValue("Double", 2.5, 0.0);
			xml.AddValue("Bool", true, false);
			xml.AddValue("Text", "hello");
			xml.AddValue("Style", TickStyle.Diamond, TickStyle.Rectangle);
			xml.AddValue("Color", Color.Red);
			// Color.Equals treats a named colour and FromArgb(255, 0, 0) as different, yet the
			// test expects this value to be left out as a default.
			xml.AddValue("SameColor", Color.FromArgb(255, 0, 0), Color.Red);
			// Text that is later read as an int gives the unparsable case.
			xml.AddValue("Bad", "abc");
			xml.AddValue("Font", new Font("Arial", 12f, FontStyle.Bold | FontStyle.Underline));
			xml.AddValue("Point", new PointF(1.5f, -2f));
			xml.AddValue("Rect", new RectangleF(1, 2, 3, 4), new RectangleF(1, 0, 3, 0));
			Bitmap image = new Bitmap(3, 2);
			// A single red pixel at (2, 1) lets the read-back check both the size and the pixel
			// data.
			image.SetPixel(2, 1, Color.Red);
			xml.AddValue("Image", image);
			Caption caption = new Caption();
			caption.Text = "nested";
			xml.AddValue("Caption", caption);
			xml.Close();
		}

		private static void AssertRead(XMLPersist xml)
		{
			int i = 0;
			Assert.Equal(42, xml.GetValue("Int", ref i, 0));
			Assert.Equal(42, i);
			int skipped = 1;
			// Because Skipped was never written, the default is returned and the variable keeps
			// its 1.
			Assert.Equal(5, xml.GetValue("Skipped", ref skipped, 5));
			Assert.Equal(1, skipped);
			double d = 0;
			xml.GetValue("Double", ref d, 0.0);
			Assert.Equal(2.5, d);
			bool b = false;
			xml.GetValue("Bool", ref b, false);
			Assert.True(b);
			string s = "";
			xml.GetValue("Text", ref s, "");
			Assert.Equal("hello", s);
			Assert.Equal(TickStyle.Diamond, xml.GetValue("Style", TickStyle.Rectangle, TickStyle.Rectangle));
			// With the name missing, the third argument is returned, not the second.
			Assert.Equal(TickStyle.Ellipse, xml.GetValue("NoStyle", TickStyle.Rectangle, TickStyle.Ellipse));
			Color c = Color.Empty;
			xml.GetValue("Color", ref c, Color.Black);
			Assert.Equal(Color.Red.ToArgb(), c.ToArgb());
			Assert.Equal(Color.Blue, xml.GetValue("SameColor", ref c, Color.Blue));
			// A missing or unparsable value returns the default and leaves the variable alone.
			int bad = 7;
			Assert.Equal(3, xml.GetValue("Bad", ref bad, 3));
			Assert.Equal(7, bad);
			// The indexer takes a name and a default and behaves like GetValue without a variable.
			Assert.Equal(9, xml["Missing", 9]);
			Assert.Equal(42, xml["Int", 0]);
			Font f = null;
			xml.GetValue("Font", ref f, null);
			Assert.Equal(12f, f.Size);
			Assert.Equal(FontStyle.Bold | FontStyle.Underline, f.Style);
			PointF p = PointF.Empty;
			xml.GetValue("Point", ref p, PointF.Empty);
			Assert.Equal(new PointF(1.5f, -2f), p);
			xml.GetValue("NoPoint", ref p, new PointF(9, 9));
			Assert.Equal(new PointF(9, 9), p);
			RectangleF r = RectangleF.Empty;
			xml.GetValue("Rect", ref r, new RectangleF(1, 0, 3, 0));
			Assert.Equal(new RectangleF(1, 2, 3, 4), r);
			Image image = null;
			xml.GetValue("Image", ref image, null);
			Assert.Equal(new Size(3, 2), image.Size);
			Assert.Equal(Color.Red.ToArgb(), ((Bitmap)image).GetPixel(2, 1).ToArgb());
			Caption caption = new Caption();
			xml.GetValue("Caption", (object)caption);
			Assert.Equal("nested", caption.Text);
		}

		[Fact]
		public void ValuesRoundTripThroughAString()
		{
			XMLPersist xml = new XMLPersist(XMLMode.StringWrite, "");
			Write(xml);
			Assert.DoesNotContain("Skipped", xml.DataString);
			Assert.DoesNotContain("SameColor", xml.DataString);
			AssertRead(new XMLPersist(XMLMode.StringRead, xml.DataString));
		}

		[Fact]
		public void ValuesRoundTripThroughAFile()
		{
			// A GUID name keeps runs from sharing a file.
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
			Write(new XMLPersist(XMLMode.FileWrite, file));
			AssertRead(new XMLPersist(XMLMode.FileRead, file));
			File.Delete(file);
		}

		[Fact]
		public void AChildsOwnElementsDoNotHideALaterValueOfTheSameName()
		{
			TestGauge gauge = TestGauge.Create();
			Caption inner = gauge.Captions.Create();
			inner.Text = "inner";
			inner.Font = new Font("Arial", 8f);
			Caption top = new Caption();
			top.Text = "top";
			XMLPersist xml = new XMLPersist(XMLMode.StringWrite, "");
			// The collection's caption writes its own Text and Font, inner values that must not
			// answer the top-level reads below.
			xml.AddValue("Captions", gauge.Captions);
			xml.AddValue("Caption1", top);
			xml.AddValue("Font", new Font("Arial", 12f));
			xml.Close();
			XMLPersist read = new XMLPersist(XMLMode.StringRead, xml.DataString);
			Caption caption = new Caption();
			read.GetValue("Caption1", (object)caption);
			Assert.Equal("top", caption.Text);
			// The object overload returns the value, here the 12 point font written last rather
			// than the inner caption's 8 point one.
			Assert.Equal(12f, ((Font)read.GetValue("Font", (object)new Font("Arial", 10f))).Size);
		}

		[Fact]
		public void AnAttributeAfterAChildElementIsRefused()
		{
			// Starts the closing timer without making a gauge, so a message box raised here is
			// closed instead of holding up the test.
			TestGauge.CloseMessageBoxesOnThisThread();
			XMLPersist xml = new XMLPersist(XMLMode.StringWrite, "");
			xml.AddValue("Point", new PointF(1, 1));
			Assert.Throws<InvalidOperationException>(() => xml.AddValue("Late", 1, 0));
		}
	}
}
