using System.Drawing;
using System.Windows.Forms.Design;

namespace GALDALOR.Instruments.Common
{
    #region IScale

    /// <summary>
    /// Maps between values and drawing positions or angles; implementations are expected to honour
    /// LogScale in both directions.
    /// </summary>
    public interface IScale
    {
        double MinValue {get; set;}
        double MaxValue {get; set;}
        bool LogScale {get; set;}
        float GetPosition(double Value);
        float GetAngleFromPoint(PointF point);
        double GetValueFromPoint(PointF point);
        double GetValueFromAngle(float angle);
    }
	#endregion

	#region ITrackRectangleFFInfo

	public interface ITrackRectangleFFInfo 
	{
		void Configure(string context, TrackRectangleFF bar); //Interface routine to simplify badgering our control list
	}
	#endregion

	#region ITrack2DBarInfo

	public interface ITrack2DBarInfo 
	{
		void Configure(string context, Track2DBar bar);
	}
	#endregion

	#region IFlashTrackInfo

	/// <summary>
	/// Handles the setting up of our collection based properties.
	/// </summary>
	public interface IFlashTrackInfo 
	{
		/// <summary>
		/// Called by FlashTrackBarValueEditor with the property name, so the control can set the
		/// range of the slider for that property.
		/// </summary>
		void Configure(string context, FlashTrackBar bar); //Interface routine to simplify badgering our control list
	}
    #endregion


}
