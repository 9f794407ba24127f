using System;
using System.Windows.Forms;
using System.Drawing;

namespace GALDALOR.Instruments.Common
{
    #region Defines

	#region Usings

	#region Reads

	/// <summary>
	/// Selects the source or target for XMLPersist; the string modes are the ones used to hold
	/// designer data.
	/// </summary>
	public enum XMLMode 
	{
		StringRead,
		FileRead,
		StringWrite,
		FileWrite
	}
	#endregion

	public enum RotationDirectionEnum
	{
		Clockwise,
		CounterClockwise
	}

	#endregion
	#region Enums
	public enum BackgroundScale
	{
		CenteredSquare,
		LowerLeftDynamic
	}

	public enum LabelAlignment
	{
		Left,
		Center,
		Right,
		Auto,
	}

	public enum LabelType
	{
		Numeric,
		Text
	}

	/// <summary>
	/// Specifies which tick style to use.
	/// </summary>
	public enum TickStyle
	{
		/// <summary>
		/// Use a rectangle as the tick mark.
		/// </summary>
		Rectangle,
		/// <summary>
		/// Use a triangle as the tick mark.
		/// </summary>
		Triangle,
		/// <summary>
		/// Use a diamond as the tick mark.
		/// </summary>
		Diamond,
		/// <summary>
		/// Use an ellipse as the tick mark.
		/// </summary>
		Ellipse,
	}

	public enum DialStyle
	{
		None,
		Circle,
		Pointer,
		Pointer2,
		Picture
	}

	public enum MarkStyle
	{
		None,
		Circle,
		Triangle,
		Arrow,
		Picture
	}
	public enum DisplayDirection
	{
		Forward,
		Backward
	}

	public enum DisplayOrientation
	{
		AutoDetect,
		Horizontal,
		Vertical
	}

	public enum BevelTypeEnum
	{
		None,
		Raised,
		Inset,
		Solid
	}

	public enum BorderType
	{
		None,
		InsetThin,
		RaisedThin,
		InsetThick,
		RaisedThick,
		Solid
	}
	public enum DigitalLedDrawMode
	{
		InterpNone,
		InterpLow,
		InterpHigh,
		InterpDefault
	}

	public enum DigitalLedMode
	{
		Horizontal,
		Vertical
	}



	public enum NumericLedDisplayMode
	{
		AlphaNumeric,
		Numeric
	}

	public enum NeedleStyle
	{
		Pointer,
		Triangle,
		Arrow
	}

	public enum NeedleType {Value,Range}

	public enum MouseControlStyle
	{
		Follow,
		Increment
	}
	/// <summary>
	/// The values match System.Drawing.Drawing2D.HatchStyle, so a cast between the two enums gives
	/// the same pattern.
	/// </summary>
	public enum EnumHatchStyle
	{
		BackwardDiagonal = 3,
		Cross = 4,
		DarkDownwardDiagonal = 20,
		DarkHorizontal = 29,
		DarkUpwardDiagonal = 21,
		DarkVertical = 28,
		DashedDownwardDiagonal = 30,
		DashedHorizontal = 32,
		DashedUpwardDiagonal = 31,
		DashedVertical = 33,
		DiagonalBrick = 38,
		DiagonalCross = 5,
		Divot = 42,
		DottedDiamond = 44,
		DottedGrid = 43,
		ForwardDiagonal = 2,
		Horizontal = 0,
		HorizontalBrick = 39,
		LargeCheckerBoard = 50,
		LargeConfetti = 35,
		LightDownwardDiagonal = 18,
		LightHorizontal = 25,
		LightUpwardDiagonal = 19,
		LightVertical = 24,
		NarrowHorizontal = 27,
		NarrowVertical = 26,
		OutlinedDiamond = 51,
		Percent05 = 6,
		Percent10 = 7,
		Percent20 = 8,
		Percent25 = 9,
		Percent30 = 10,
		Percent40 = 11,
		Percent50 = 12,
		Percent60 = 13,
		Percent70 = 14,
		Percent75 = 15,
		Percent80 = 16,
		Percent90 = 17,
		Plaid = 41,
		Shingle = 45,
		SmallCheckerBoard = 49,
		SmallConfetti = 34,
		SolidDiamond = 52,
		Sphere = 47,
		Trellis = 46,
		Vertical = 1,
		Wave = 37,
		Weave = 40,
		ZigZag = 36
	}

	public enum LEDMode
	{
		Value,
		Bitwise
	}

	public enum LEDShapeStyle
	{
		Rectangle,
		Ellipse,
		Diamond,
		Custom
	}

	public enum FillType
	{
		None,
		Solid,
		Gradient,
		Hatch,
		TextureTiled,
		TextureClamped
	}

	public enum BandStyle
	{
		Rectangle,
		Ellipse,
		UserDefined,
	}

	/// <summary>
	/// Specifies the display style for a linear needle.
	/// </summary>
	public enum LinearNeedleStyle
	{
		/// <summary>
		/// Use a pointer as the display style.
		/// </summary>
		Pointer,
		/// <summary>
		/// Use a triangle as the display style.
		/// </summary>
		Triangle,
		/// <summary>
		/// Use an arrow as the display style.
		/// </summary>
		Arrow,
		/// <summary>
		/// Use a circle as the display style.
		/// </summary>
		Circle,
		/// <summary>
		/// Use a rectangle as the display style.
		/// </summary>
		Rectangle
	}

	#endregion

    #endregion

}
