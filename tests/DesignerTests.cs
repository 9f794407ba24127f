/*
 * Runs the designer support on a real DesignSurface. On a gauge, BaseDesigner's verb opens the
 * configuration dialog, edits raise ComponentChanged, and Text and Font are filtered out of the
 * properties while RefreshRate stays. Gauges created in one host share a single ImageCollection
 * component, and the CodeDom serializers write the radius, width and value properties of bands and
 * ticks. Host gives each test its own surface; Serialize produces a component's statements and
 * Assigned reduces them to the property names they assign.
 */
using System;
using System.CodeDom;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using GALDALOR.Instruments.Common;
using Xunit;

namespace GALDALOR.Instruments.Common.Tests
{
	/// <summary>
	/// Designer glue on a design surface: the verb, dirty changes, the shared image collection,
	/// the filtered properties and the code serializers.
	/// </summary>
	public class DesignerTests
	{
		private static IDesignerHost Host()
		{
			TestGauge.CloseMessageBoxesOnThisThread();
			DesignSurface surface = new DesignSurface(typeof(UserControl));
			return (IDesignerHost)surface.GetService(typeof(IDesignerHost));
		}

		[Fact]
		public void GaugeGetsTheBaseDesignerWithItsVerbAndDirtyChanges()
		{
			IDesignerHost host = Host();
			TestGauge gauge = (TestGauge)host.CreateComponent(typeof(TestGauge));
			BaseDesigner designer = Assert.IsType<BaseDesigner>(host.GetDesigner(gauge));
			Assert.Equal("Advanced Configuration", designer.Verbs[0].Text);
			// WhenDialogOpens must be started before Invoke, because Invoke shows the dialog
			// modally and only returns after the timer closes it; roots then holds the root texts
			// and the selected node.
			System.Collections.Generic.List<string> roots = DialogTests.WhenDialogOpens();
			designer.Verbs[0].Invoke();
			Assert.Equal(new[] { "Annulars", "AngularTicks", "Captions", "selected Annulars" }, roots);

			int changes = 0;
			((IComponentChangeService)host.GetService(typeof(IComponentChangeService))).ComponentChanged += delegate { changes++; };
			((IBaseControl)gauge).SetDirty(false);
			gauge.Captions.Create().Text = "changed";
			Assert.Equal(1, changes);

			Assert.Null(TypeDescriptor.GetProperties(gauge)["Text"]);
			Assert.Null(TypeDescriptor.GetProperties(gauge)["Font"]);
			Assert.NotNull(TypeDescriptor.GetProperties(gauge)["RefreshRate"]);
		}

		[Fact]
		public void ImageUsingGaugesShareOneImageCollection()
		{
			IDesignerHost host = Host();
			TestGauge first = (TestGauge)host.CreateComponent(typeof(TestGauge));
			TestGauge second = (TestGauge)host.CreateComponent(typeof(TestGauge));
			Assert.NotNull(first.Images);
			Assert.Same(first.Images, second.Images);
			// The shared collection is sited in the host's container as "ImageCollection1", which
			// is why both gauges receive the same object.
			Assert.Same(first.Images, host.Container.Components["ImageCollection1"]);
		}

		private static CodeStatementCollection Serialize(IDesignerHost host, object component)
		{
			DesignerSerializationManager manager = new DesignerSerializationManager(host);
			using(manager.CreateSession())
			{
				// Mono's designer loader hands the manager its CodeDom provider; a bare manager
				// has none for the base Shape serializer.
				Type provider = typeof(CodeDomSerializer).Assembly.GetType("System.ComponentModel.Design.Serialization.CodeDomSerializationProvider");
				// The provider type is looked up by name and created through its non-public
				// constructor. Where no such type exists, the manager keeps only the providers it
				// already had.
				if(provider != null)
					((IDesignerSerializationManager)manager).AddSerializationProvider((IDesignerSerializationProvider)Activator.CreateInstance(provider, true));
				CodeDomSerializer serializer = (CodeDomSerializer)manager.GetSerializer(component.GetType(), typeof(CodeDomSerializer));
				// Serializes this one component and returns the statements it generated, which
				// Assigned then reads.
				return (CodeStatementCollection)serializer.Serialize(manager, component);
			}
		}

		private static string Assigned(CodeStatementCollection code)
		{
			string names = "";
			foreach(CodeStatement s in code)
			{
				CodeAssignStatement assign = s as CodeAssignStatement;
				// Only assignments to a property count, and each name is followed by a space, so
				// the Assert.Contains calls match substrings of one long string.
				if(assign != null && assign.Left is CodePropertyReferenceExpression)
					names += ((CodePropertyReferenceExpression)assign.Left).PropertyName + " ";
			}
			return names;
		}

		[Fact]
		public void SerializersWriteTheHiddenProperties()
		{
			IDesignerHost host = Host();
			TestGauge gauge = (TestGauge)host.CreateComponent(typeof(TestGauge));
			Annular band = gauge.Annulars.Create();
			// StopValue is changed so it must be written, and InnerRadius and OuterRadius must
			// appear beside it even though they were left at their values.
			band.StopValue = 4;
			string bandCode = Assigned(Serialize(host, band));
			Assert.Contains("InnerRadius", bandCode);
			Assert.Contains("OuterRadius", bandCode);
			Assert.Contains("StopValue", bandCode);

			AngularTick tick = gauge.Ticks.Create();
			string tickCode = Assigned(Serialize(host, tick));
			foreach(string name in new[] { "InnerRadius", "OuterRadius", "Width", "LabelRadius" })
				Assert.Contains(name, tickCode);
		}
	}
}
