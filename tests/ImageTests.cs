/*
 * Tests ImageCollection and ImageWrapper with small one-colour bitmaps saved to a temporary
 * folder. xUnit builds a new instance for each test, so each test gets its own folder, created in
 * the constructor and removed in Dispose. The tests cover unique naming through MakeName, the
 * lookups and their ArgumentException on a miss, a DataStream round trip that replaces existing
 * content, and a wrapper that follows its named entry unless it holds an image of its own.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using GALDALOR.Instruments.Common;
using Xunit;

namespace GALDALOR.Instruments.Common.Tests
{
	/// <summary>
	/// The image collection, its unique names and lookups, its data stream, and ImageWrapper.
	/// </summary>
	public class ImageTests : IDisposable
	{
		private readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

		public ImageTests() { Directory.CreateDirectory(_dir); }
		public void Dispose() { Directory.Delete(_dir, true); }

		internal string File(string name, Color color)
		{
			// Every file is 4 by 3 pixels, so (3, 2) is the far corner, and the name is used
			// exactly as given, with or without an extension.
			Bitmap bmp = new Bitmap(4, 3);
			using(Graphics g = Graphics.FromImage(bmp)) g.Clear(color);
			string path = Path.Combine(_dir, name);
			bmp.Save(path);
			return path;
		}

		[Fact]
		public void AddImageLoadsTheFileUnderAUniqueName()
		{
			ImageCollection images = new ImageCollection();
			ImageObject dial = images.AddImage(File("dial", Color.Red));
			// Rewrites the same file in blue. The second entry gets "dial1" and blue pixels, so
			// the collection holds what the file contained when it was added.
			ImageObject again = images.AddImage(File("dial", Color.Blue));
			Assert.Equal("dial", dial.Name);
			Assert.Equal("dial1", again.Name);
			Assert.Equal(Color.Blue.ToArgb(), ((Bitmap)again.Image).GetPixel(1, 1).ToArgb());
			// MakeName returns the first free numbered name: "dial" and "dial1" are taken, so both
			// calls give "dial2", and an unused name comes back as it is.
			Assert.Equal("dial2", images.MakeName("dial"));
			Assert.Equal("dial2", images.MakeName("dial1"));
			Assert.Equal("free", images.MakeName("free"));
			// A missing file throws and adds nothing, so the count stays 2.
			Assert.ThrowsAny<Exception>(() => images.AddImage(Path.Combine(_dir, "missing.png")));
			Assert.Equal(2, images.Count);
		}

		[Fact]
		public void LookupsEnumerationAndRemoval()
		{
			ImageCollection images = new ImageCollection();
			ImageObject a = images.AddImage(File("a", Color.Red));
			ImageObject b = images.AddImage(File("b", Color.Red));
			Assert.Same(b, images["b"]);
			Assert.Same(a, images[0]);
			Assert.Same(b, images[b]);
			Assert.Equal(new object[] { a, b }, new ArrayList(images.Images).ToArray());
			ArrayList seen = new ArrayList();
			// Enumerating the collection itself yields the same objects, in the same order, as its
			// Images list.
			foreach(object o in (IEnumerable)images) seen.Add(o);
			Assert.Equal(new object[] { a, b }, seen.ToArray());
			Assert.Throws<ArgumentException>(() => images["c"]);
			Assert.Throws<ArgumentException>(() => images[2]);
			Assert.Throws<ArgumentException>(() => images[new ImageObject()]);
			Assert.Throws<ArgumentException>(() => images[1.5]);
			images.Remove(a);
			Assert.Same(b, images[0]);
			images.RemoveAll();
			Assert.Equal(0, images.Count);
		}

		[Fact]
		public void DataStreamRoundTripKeepsNamesAndPixels()
		{
			ImageCollection images = new ImageCollection();
			images.AddImage(File("red.png", Color.Red));
			images.AddImage(File("blue.bmp", Color.Blue));
			XMLDataType data = images.DataStream;
			ImageCollection back = new ImageCollection();
			back.AddImage(File("old", Color.Green));
			// Setting DataStream replaces the old content: "old" is gone, two entries remain, and
			// the names survive, so "red.png" can still be looked up.
			back.DataStream = data;
			Assert.Equal(2, back.Count);
			Assert.Equal(Color.Red.ToArgb(), ((Bitmap)back["red.png"].Image).GetPixel(3, 2).ToArgb());
			Assert.Equal(Color.Blue.ToArgb(), ((Bitmap)back[1].Image).GetPixel(0, 0).ToArgb());
		}

		[Fact]
		public void WrapperPrefersItsLocalImageAndFollowsItsNamedEntry()
		{
			TestGauge gauge = TestGauge.Create();
			gauge.Images = new ImageCollection();
			ImageObject entry = gauge.Images.AddImage(File("face", Color.Red));
			Shape shape = new Shape(gauge, null);
			int updates = 0;
			// Choosing the picture raises Updated once, and the wrapper then returns the entry's
			// own image.
			shape.Image.Updated += delegate { updates++; };
			shape.Picture = "face";
			Assert.Equal(1, updates);
			Assert.Same(entry.Image, shape.Image.GetImage());
			// A 1 by 1 rectangle with a clamped texture fill paints the red image, giving over 500
			// red pixels in the render.
			shape.MakeRectangle(1, 1);
			shape.FillType = FillType.TextureClamped;
			Assert.True(Pixels.Count(Pixels.Render(shape), Pixels.Red) > 500);

			int dirty = 0;
			((IBaseControl)gauge).SetDirty(false);
			((IBaseControl)gauge).AddDirtyHandler(delegate { dirty++; });
			// Replacing the named entry's image updates the wrapper a second time and dirties the
			// gauge once.
			entry.Image = new Bitmap(File("blue", Color.Blue));
			Assert.Equal(2, updates);
			Assert.Equal(1, dirty);
			Bitmap local = new Bitmap(2, 2);
			// An image set on the wrapper itself takes precedence over the named entry.
			shape.Image.Image = local;
			Assert.Same(local, shape.Image.GetImage());
			shape.Image.Image = null;
			// Once the local image is cleared, a name the collection lacks leaves Index at
			// "[none]" and no image.
			shape.Picture = "gone";
			Assert.Equal("[none]", shape.Image.Index);
			Assert.Null(shape.Image.GetImage());
		}

		[Fact]
		public void WrapperWithoutAControlRefusesAName()
		{
			Shape shape = new Shape();
			// Without a gauge, Picture keeps its text but the wrapper's Index stays "[none]"; a
			// wrapper built with null throws NullReferenceException when given a name.
			shape.Picture = "face";
			Assert.Equal("face", shape.Picture);
			Assert.Equal("[none]", shape.Image.Index);
			Assert.Throws<NullReferenceException>(() => new ImageWrapper(null).Index = "face");
		}
	}
}
