/*
 * Drives UIConfigDialog the way a person would, through its private tree and toolbar reached by
 * reflection. Nodes are selected by an index path, buttons are clicked by their tooltip and labels
 * are edited, and then the gauge's collections and the tree are checked against each other.
 * WhenDialogOpens, also used by DesignerTests, polls Application.OpenForms from a WinForms timer
 * so it can read and close a dialog that another call is showing modally.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using GALDALOR.Instruments.Common;
using Xunit;

namespace GALDALOR.Instruments.Common.Tests
{
	/// <summary>
	/// The configuration dialog: the tree of a gauge's collections and the toolbar's commands.
	/// </summary>
	public class DialogTests
	{
		internal static T Field<T>(object o, string name)
		{
			// GetField returns null for an unknown name, so a wrong name fails here with a
			// NullReferenceException.
			return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}
		internal static TreeView Tree(UIConfigDialog dlg) { return Field<TreeView>(dlg, "Tree"); }
		internal static ToolBar Bar(UIConfigDialog dlg) { return Field<ToolBar>(dlg, "toolBar1"); }
		internal static ToolBarButton Button(ToolBar bar, string tip)
		{
			foreach(ToolBarButton b in bar.Buttons)
				if(b.ToolTipText == tip) return b;
			// Returns the first button whose tooltip matches; an unknown tooltip throws with that
			// text as the message.
			throw new ArgumentException(tip);
		}

		/// <summary>Clicks a toolbar button, as a person would.</summary>
		private static void Click(UIConfigDialog dlg, string tip)
		{
			ToolBar bar = Bar(dlg);
			// OnButtonClick is protected on ToolBar; invoking it raises ButtonClick, so the
			// dialog's handler runs as for a real click without the form being shown.
			typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(bar, new object[] { new ToolBarButtonClickEventArgs(Button(bar, tip)) });
		}

		private static void Select(UIConfigDialog dlg, params int[] path)
		{
			TreeNodeCollection nodes = Tree(dlg).Nodes;
			TreeNode node = null;
			// Each number picks a child of the previous node: (2) is the third root, and (2, 0) is
			// that root's first child.
			foreach(int i in path) { node = nodes[i]; nodes = node.Nodes; }
			Tree(dlg).SelectedNode = node;
		}

		private static List<string> Texts(CaptionCollection captions)
		{
			List<string> texts = new List<string>();
			foreach(Caption c in captions) texts.Add(c.Text);
			return texts;
		}

		/// <summary>
		/// Reads the tree of the next configuration dialog that opens, then closes it as a
		/// person would.
		/// </summary>
		internal static List<string> WhenDialogOpens()
		{
			List<string> roots = new List<string>();
			// A WinForms timer ticks from the message loop, so it still fires while the modal
			// dialog's loop is running, on the same thread.
			Timer inspect = new Timer();
			inspect.Interval = 100;
			inspect.Tick += delegate
			{
				// Copies OpenForms first because closing a form removes it from the collection
				// during the loop.
				foreach(Form f in new System.Collections.ArrayList(Application.OpenForms))
				{
					UIConfigDialog dlg = f as UIConfigDialog;
					if(dlg == null) continue;
					// Stops the timer before reading so that a later tick cannot add the texts a
					// second time.
					inspect.Stop();
					foreach(TreeNode n in Tree(dlg).Nodes) roots.Add(n.Text);
					roots.Add("selected " + Tree(dlg).SelectedNode.Text);
					dlg.Close();
				}
			};
			inspect.Start();
			return roots;
		}

		[Fact]
		public void EditorOpensTheDialogWithTheGaugesCollections()
		{
			TestGauge gauge = TestGauge.Create();
			gauge.Captions.Create();
			List<string> roots = WhenDialogOpens();
			TestEditorService svc = new TestEditorService(gauge, "RefreshRate");
			ElipseConfigEditor editor = new ElipseConfigEditor();
			Assert.Equal(System.Drawing.Design.UITypeEditorEditStyle.Modal, editor.GetEditStyle(svc));
			// The editor opens the dialog modally and returns the value it was given, 30,
			// unchanged.
			Assert.Equal(30, editor.EditValue(svc, svc, 30));
			Assert.Equal(new[] { "Annulars", "AngularTicks", "Captions", "selected Annulars" }, roots);
		}

		[Fact]
		public void ToolbarCommandsEditTheCollection()
		{
			TestGauge gauge = TestGauge.Create();
			gauge.Captions.Create().Text = "A";
			gauge.Captions.Create().Text = "B";
			UIConfigDialog dlg = new UIConfigDialog(gauge);
			((IBaseControl)gauge).ConfigureDialog(dlg);
			ToolBar bar = Bar(dlg);

			// With a collection node selected, Copy, Delete and Paste are disabled (nothing has
			// been copied yet), Insert New is shown and Reorder is hidden.
			Select(dlg, 2);
			Assert.False(Button(bar, "Copy").Enabled);
			Assert.False(Button(bar, "Delete").Enabled);
			Assert.False(Button(bar, "Paste").Enabled);
			Assert.True(Button(bar, "Insert New").Visible);
			Assert.False(Button(bar, "Reorder Up").Visible);

			Select(dlg, 2, 0);
			Assert.False(Button(bar, "Insert New").Visible);
			// Reorder Down swaps A and B in the collection, and the selection follows the moved
			// caption to index 1.
			Click(dlg, "Reorder Down");
			Assert.Equal(new[] { "B", "A" }, Texts(gauge.Captions));
			Assert.Same(gauge.Captions[1], Tree(dlg).SelectedNode.Tag);
			Click(dlg, "Reorder Up");
			Assert.Equal(new[] { "A", "B" }, Texts(gauge.Captions));

			Select(dlg, 2, 0);
			// Copy, then Paste on the collection node, appends a separate copy at the end, so
			// positions 0 and 2 hold equal texts but different objects.
			Click(dlg, "Copy");
			Select(dlg, 2);
			Assert.True(Button(bar, "Paste").Enabled);
			Click(dlg, "Paste");
			Assert.Equal(new[] { "A", "B", "A" }, Texts(gauge.Captions));
			Assert.NotSame(gauge.Captions[0], gauge.Captions[2]);
			// Insert New adds a caption and a matching tree node; the new caption's text is
			// "Caption".
			Click(dlg, "Insert New");
			Assert.Equal(4, gauge.Captions.Count);
			Assert.Equal(4, Tree(dlg).Nodes[2].Nodes.Count);

			// Deleting B at index 1 leaves A, A, Caption and selects the node that moves into
			// index 1.
			Select(dlg, 2, 1);
			Click(dlg, "Delete");
			Assert.Equal(new[] { "A", "A", "Caption" }, Texts(gauge.Captions));
			Assert.Same(gauge.Captions[1], Tree(dlg).SelectedNode.Tag);

			Select(dlg, 2, 0);
			// Cut removes the first A; Paste on the collection node puts it back at the end.
			Click(dlg, "Cut");
			Assert.Equal(new[] { "A", "Caption" }, Texts(gauge.Captions));
			Select(dlg, 2);
			Click(dlg, "Paste");
			Assert.Equal(new[] { "A", "Caption", "A" }, Texts(gauge.Captions));
		}

		[Fact]
		public void LabelEditRenamesAndImagesReorder()
		{
			TestGauge gauge = TestGauge.Create();
			gauge.Captions.Create();
			ImageCollection images = new ImageCollection();
			// Images.Add returns the new index, which reads the object back. The two get the
			// default names "Image" and "Image1".
			ImageObject a = images.Images[images.Images.Add(new ImageObject())];
			ImageObject b = images.Images[images.Images.Add(new ImageObject())];
			UIConfigDialog dlg = new UIConfigDialog(gauge);
			// Each AddObject adds one root in call order, so the captions are root 0 and the
			// images are root 1.
			dlg.AddObject(gauge.Captions);
			dlg.AddObject(images);
			MethodInfo edit = typeof(UIConfigDialog).GetMethod("Tree_AfterLabelEdit", BindingFlags.NonPublic | BindingFlags.Instance);

			TreeNode caption = Tree(dlg).Nodes[0].Nodes[0];
			// Calls the private label-edit handler directly with the new text; the caption takes
			// "Title" as its name and the node's text follows.
			edit.Invoke(dlg, new object[] { Tree(dlg), new NodeLabelEditEventArgs(caption, "Title") });
			Assert.Same(gauge.Captions[0], gauge.Captions["Title"]);
			Assert.Equal("Title", caption.Text);

			TreeNode second = Tree(dlg).Nodes[1].Nodes[1];
			// "Image" and "Image1" (the second image's own current name) are both taken, so the
			// name becomes "Image2".
			edit.Invoke(dlg, new object[] { Tree(dlg), new NodeLabelEditEventArgs(second, "Image") });
			Assert.Equal("Image2", b.Name);
			Assert.Equal("Image2", second.Text);
			Tree(dlg).SelectedNode = second;
			// Reorder Up moves the second image to index 0 in both the collection and the tree;
			// Delete then removes that selected image.
			Click(dlg, "Reorder Up");
			Assert.Same(b, images[0]);
			Assert.Equal("Image2", Tree(dlg).Nodes[1].Nodes[0].Text);
			Click(dlg, "Delete");
			Assert.Same(a, images[0]);
			Assert.Equal(1, images.Count);
		}

		/// <summary>A caption that counts the dialog's focus calls.</summary>
		private class FocusCaption : Caption
		{
			public int Lost;
			/// <summary>
			/// Counts the calls the dialog makes when this caption's node loses the selection.
			/// </summary>
			protected override void TreeLostFocus() { Lost++; }
		}

		[Fact]
		public void SelectionMovesFocusAndDeleteBesideAPlainNodeKeepsWorking()
		{
			TestGauge gauge = TestGauge.Create();
			FocusCaption a = new FocusCaption(), b = new FocusCaption();
			gauge.Captions.Add(a);
			gauge.Captions.Add(b);
			UIConfigDialog dlg = new UIConfigDialog(gauge);
			// AddObject returns the node it made for the captions; "Notes" is added under it after
			// the two caption nodes, at index 2.
			dlg.AddObject("plain", "Notes", dlg.AddObject(gauge.Captions));
			Select(dlg, 0, 0);
			// Moving the selection from a to b calls TreeLostFocus on a once and never on b.
			Select(dlg, 0, 1);
			Assert.Equal(1, a.Lost);
			Assert.Equal(0, b.Lost);
			// Deleting b, the selected caption, leaves "Notes" as the next child, now at index 1.
			Click(dlg, "Delete");
			Assert.Single(gauge.Captions);
			Assert.Equal("Notes", Tree(dlg).Nodes[0].Nodes[1].Text);
		}

		/// <summary>
		/// Cancelling the file dialog of "Insert New" under Images means no new image.
		/// </summary>
		[Fact]
		public void CancelledInsertNewAddsNoImage()
		{
			TestGauge gauge = TestGauge.Create();
			ImageCollection images = new ImageCollection();
			UIConfigDialog dlg = new UIConfigDialog(gauge);
			dlg.AddObject(images);
			((IBaseControl)gauge).ConfigureDialog(dlg);
			// Counts and closes every modal form; Insert New under the images opens a file dialog,
			// and closing it counts as a cancel.
			int cancelled = 0;
			Timer cancel = new Timer();
			cancel.Interval = 100;
			cancel.Tick += delegate
			{
				foreach(Form f in new System.Collections.ArrayList(Application.OpenForms))
				{
					if(!f.Modal) continue;
					cancelled++;
					f.Close();
				}
			};
			cancel.Start();
			Click(dlg, "Insert New");
			// Click returns only after the file dialog has closed, so the timer can stop here.
			cancel.Stop();
			Assert.Equal(1, cancelled);
			Assert.Equal(0, images.Count);
			Assert.Empty(Tree(dlg).Nodes[0].Nodes);
		}
	}
}
