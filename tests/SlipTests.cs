/*
 * Covers three checks made through a TestGauge. A band added to the gauge's collection takes the
 * collection's radii of 0.6 and 0.7 only where its own were not set, and keeps them through a save
 * and read. The config dialog's toolbar enables buttons according to the selected node. A band
 * with gradient extents and a picture round-trips through XMLPersist.
 */
using System;
using System.Windows.Forms;
using GALDALOR.Instruments.Common;
using Xunit;

namespace GALDALOR.Instruments.Common.Tests
{
	/// <summary>
	/// Unset band radii, the toolbar the selection handler manages, and a shape's attribute order.
	/// </summary>
	public class SlipTests
	{
		/// <summary>
		/// Writes one named value in string mode and returns the text, calling Close before
		/// DataString is read.
		/// </summary>
		internal static string Save(string name, object value)
		{
			XMLPersist xml = new XMLPersist(XMLMode.StringWrite, "");
			xml.AddValue(name, value);
			xml.Close();
			return xml.DataString;
		}

		[Fact]
		public void BandTakesTheCollectionRadiiAndKeepsOnesTheUserSet()
		{
			TestGauge gauge = TestGauge.Create();
			Annular band = gauge.Annulars.Create();
			Assert.Equal(0.6f, band.InnerRadius);
			Assert.Equal(0.7f, band.OuterRadius);
			Annular own = new Annular();
			own.InnerRadius = 0.3f;
			gauge.Annulars.Add(own);
			Assert.Equal(0.3f, own.InnerRadius);
			Assert.Equal(0.7f, own.OuterRadius);

			band.OuterRadius = 0.95f;
			TestGauge other = TestGauge.Create();
			// The object cast selects the overload that fills the existing collection in place.
			new XMLPersist(XMLMode.StringRead, Save("Bands", gauge.Annulars)).GetValue("Bands", (object)other.Annulars);
			Assert.Equal(0.6f, other.Annulars[0].InnerRadius);
			Assert.Equal(0.95f, other.Annulars[0].OuterRadius);
			Assert.Equal(0.3f, other.Annulars[1].InnerRadius);
		}

		[Fact]
		public void ToolbarOffersOnlyWhatTheSelectionAllows()
		{
			TestGauge gauge = TestGauge.Create();
			gauge.Captions.Create();
			gauge.Captions.Create();
			UIConfigDialog dlg = new UIConfigDialog(gauge);
			dlg.AddObject(gauge.Captions);
			TreeView tree = DialogTests.Tree(dlg);
			// The first caption is selected: it cannot move up, but it can move down past the
			// second, and nothing has been copied yet.
			tree.SelectedNode = tree.Nodes[0].Nodes[0];
			ToolBar bar = DialogTests.Bar(dlg);
			Assert.False(DialogTests.Button(bar, "Reorder Up").Enabled);
			Assert.True(DialogTests.Button(bar, "Reorder Down").Enabled);
			Assert.False(DialogTests.Button(bar, "Paste").Enabled);
			Assert.True(DialogTests.Button(bar, "Copy").Enabled);
		}

		[Fact]
		public void ShapeWithGradientExtentsAndPictureSavesAndReadsBack()
		{
			TestGauge gauge = TestGauge.Create();
			Annular band = gauge.Annulars.Create();
			band.GradientExtents = new RectangleFF(0, 0, 1, 0.5f);
			band.Picture = "dial";
			int boxes = TestGauge.NoticesClosed;
			string xml = Save("Band", band);
			// The timer counts each message box it closes, so an unchanged count shows that saving
			// the picture raised none.
			Assert.Equal(boxes, TestGauge.NoticesClosed);

			Annular back = gauge.Annulars.Create();
			new XMLPersist(XMLMode.StringRead, xml).GetValue("Band", (object)back);
			Assert.Equal("dial", back.Picture);
			Assert.Equal(0.5f, back.GradientExtents.Height);
		}
	}
}
