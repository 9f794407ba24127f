/*
 * Checks CaptionCollection through a gauge's Captions. It covers lookup by name, by position and
 * by the caption object, and the ArgumentException each lookup raises on a miss or on a key of any
 * other type. It also covers removal by position, by object and all at once, and that captions
 * later in the collection paint over earlier ones.
 */
using System;
using System.Drawing;
using GALDALOR.Instruments.Common;
using Xunit;

namespace GALDALOR.Instruments.Common.Tests
{
	/// <summary>
	/// CaptionCollection: lookups and their errors, removal and painting order.
	/// </summary>
	public class CaptionCollectionTests
	{
		[Fact]
		public void LookupsFindByNamePositionAndObjectAndRefuseMisses()
		{
			TestGauge gauge = TestGauge.Create();
			CaptionCollection captions = gauge.Captions;
			Caption first = captions.Create();
			Caption second = new Caption();
			// Add returns the new index, 1, because Create already placed the first caption at 0;
			// PutName through IBaseObject then gives the caption a name to look up.
			Assert.Equal(1, captions.Add(second));
			((IBaseObject)second).PutName("Title");

			Assert.Same(second, captions["Title"]);
			Assert.Same(first, captions[0]);
			Assert.Same(second, captions[second]);
			Assert.Equal(new object[] { first, second }, new System.Collections.Generic.List<object>(System.Linq.Enumerable.Cast<object>(captions)));
			// Every kind of miss throws ArgumentException: an unknown name, index 2 of a two-item
			// list, -1, a caption that was never added, and a double key.
			Assert.Throws<ArgumentException>(() => captions["Missing"]);
			Assert.Throws<ArgumentException>(() => captions[2]);
			Assert.Throws<ArgumentException>(() => captions[-1]);
			Assert.Throws<ArgumentException>(() => captions[new Caption()]);
			Assert.Throws<ArgumentException>(() => captions[1.0]);
		}

		[Fact]
		public void RemoveAndRemoveAllEmptyTheCollection()
		{
			TestGauge gauge = TestGauge.Create();
			CaptionCollection captions = gauge.Captions;
			Caption first = captions.Create();
			Caption second = captions.Create();
			captions.Create();
			// Removing position 0 shifts the rest down, so the second caption is now at index 0.
			captions.Remove(0);
			Assert.Equal(2, captions.Count);
			Assert.Same(second, captions[0]);
			captions.Remove(second);
			Assert.Single(captions);
			captions.RemoveAll();
			Assert.Empty(captions);
		}

		[Fact]
		public void CaptionsPaintInCollectionOrder()
		{
			TestGauge gauge = TestGauge.Create();
			Caption under = gauge.Captions.Create();
			Caption over = gauge.Captions.Create();
			under.Text = over.Text = "MM";
			under.Font = over.Font = new Font("Arial", 20f, FontStyle.Bold);
			under.Color = Color.Blue;
			over.Color = Color.Red;
			// Both captions draw the same text at the same default spot. Red showing and no strong
			// blue left (B over 180 with R under 100) means the red caption, added second, was
			// painted last.
			Bitmap bmp = Pixels.Render(gauge.Captions);
			Assert.True(Pixels.Count(bmp, Pixels.Red) > 20);
			Assert.Equal(0, Pixels.Count(bmp, c => c.B > 180 && c.R < 100));
		}
	}
}
