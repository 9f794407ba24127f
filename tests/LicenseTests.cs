using System;
using System.ComponentModel;
using System.Windows.Forms;
using GALDALOR.Instruments.Common;
using Xunit;

namespace GALDALOR.Instruments.Common.Tests
{
	/// <summary>A gauge checked by the marquee provider, as a caller outside the library would mark it.</summary>
	[LicenseProvider(typeof(MarqueeLicenseProvider))]
	public class MarqueeGauge : BaseControl
	{
		public MarqueeGauge(bool notInLibrary) : base(BackgroundScale.LowerLeftDynamic, notInLibrary) { }
		public override Type GetBaseControlType() { return typeof(MarqueeGauge); }
	}

	/// <summary>A licence context in design mode with no saved key, as a new designer has.</summary>
	public class DesignContext : LicenseContext
	{
		public string Saved;
		public override LicenseUsageMode UsageMode { get { return LicenseUsageMode.Designtime; } }
		public override void SetSavedLicenseKey(Type type, string key) { Saved = key; }
	}

	/// <summary>
	/// The licence check: the evaluation notice, the design-time path and the marquee provider.
	/// No test makes or feeds a key that passes.
	/// </summary>
	public class LicenseTests
	{
		[Fact]
		public void CheckedGaugeShowsTheNoticeOnceAndStillWorks()
		{
			TestGauge gauge = TestGauge.Create();
			Assert.True(EvaluationNotice.Shown);
			Assert.True(TestGauge.NoticesClosed >= 1);
			int closed = TestGauge.NoticesClosed;
			TestGauge.Create();
			new MarqueeGauge(true);
			DateTime end = DateTime.Now.AddMilliseconds(200);
			while(DateTime.Now < end) Application.DoEvents();
			Assert.Equal(closed, TestGauge.NoticesClosed);
			gauge.Captions.Create().Color = System.Drawing.Color.Red;
			Assert.True(Pixels.Count(Pixels.Draw(gauge), Pixels.Red) > 0);
		}

		[Fact]
		public void DesignTimeWithoutASavedKeyGivesAnUnlicensedKey()
		{
			TestGauge.Create();
			DesignContext design = new DesignContext();
			License license = new BaseLicenseProvider().GetLicense(design, typeof(TestGauge), null, false);
			Assert.IsType<BaseLicense>(license);
			Assert.Equal("", license.LicenseKey);
			License marquee = new MarqueeLicenseProvider().GetLicense(design, typeof(MarqueeGauge), null, false);
			Assert.IsType<MarqueeLicense>(marquee);
			Assert.Equal("", marquee.LicenseKey);
			Assert.Null(design.Saved);
		}

		[Fact]
		public void RuntimeCheckOnThisMachineSavesAFailedKey()
		{
			TestGauge.Create();
			RuntimeContext runtime = new RuntimeContext();
			Assert.Equal("False;None", new BaseLicenseProvider().GetLicense(runtime, typeof(TestGauge), null, false).LicenseKey);
			Assert.Equal("False;None", runtime.Saved);
			Assert.Equal("False;None", new MarqueeLicenseProvider().GetLicense(runtime, typeof(MarqueeGauge), null, false).LicenseKey);
		}

		[Fact]
		public void NotInLibraryNeedsTheMarqueeProvider()
		{
			TestGauge.Create();
			Assert.NotNull(new MarqueeGauge(true));
			Assert.Throws<InvalidCastException>(() => new MarqueeGauge(false));
		}

		public class RuntimeContext : LicenseContext
		{
			public string Saved;
			public override void SetSavedLicenseKey(Type type, string key) { Saved = key; }
		}
	}
}
