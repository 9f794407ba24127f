using System;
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
			return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}
		internal static TreeView Tree(UIConfigDialog dlg) { return Field<TreeView>(dlg, "Tree"); }
		internal static ToolBar Bar(UIConfigDialog dlg) { return Field<ToolBar>(dlg, "toolBar1"); }
		internal static ToolBarButton Button(ToolBar bar, string tip)
		{
			foreach(ToolBarButton b in bar.Buttons)
				if(b.ToolTipText == tip) return b;
			throw new ArgumentException(tip);
		}
	}
}
