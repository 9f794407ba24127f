/*
 * Shape is a filled, outlined polygon that draws itself with System.Drawing inside an instrument
 * control and saves its appearance to XML. A Set or Make method fills the closed point list, and
 * CalcLocalExtents then builds the bounding box and the GraphicsPath. Appearance setters and image
 * or gradient change events set _rebuild and ask for a repaint. OnPaint runs Build first when
 * _rebuild is set, then pushes the shape's own matrix onto the Graphics and draws the area and the
 * outline. Build owns the brush and pens, and Dispose releases them along with the matrix and
 * path.
 */
namespace GALDALOR.Instruments.Common
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Design;
	using System.ComponentModel;
	using GALDALOR.Instruments.Common;

	public class Shape : BaseCollectionObject, IDisposable
	{
		// Tracking
		Matrix _matrix;
		/// <summary>
		/// Closed outline: the last entry always repeats the first, so its length is one more than
		/// the number of distinct vertices.
		/// </summary>
		PointF[]         _points;
		/// <summary>
		/// Swaps the top and bottom bevel pens in RenderOutline; Build does not use it.
		/// </summary>
		bool             _pressed;
		/// <summary>
		/// Number of entries in _points, including the closing point.
		/// </summary>
		long             _size;

		// Rendering
		GraphicsPath     path;
		protected Pen    _solidPen;
		protected Pen    _raisedPen;
		protected Pen    _insetPen;
		protected Brush  _brush;
		/// <summary>
		/// Holds the tiled texture brush; it is also stored in _brush, so _brush is the reference
		/// Build and Dispose release.
		/// </summary>
		protected TextureBrush _texture;

		// User fill types
		protected ImageWrapper        _picture;
		/// <summary>
		/// Axis-aligned bounds of _points in shape-local units, before _matrix is applied.
		/// </summary>
		protected RectangleF          _localExtents;
		protected BorderType          _borderType;
		protected LinearGradientMode  _gradientMode = LinearGradientMode.BackwardDiagonal;

		// Updating
		protected bool   _rebuild = true;
		protected bool   _needsTransform = true;
		/// <summary>
		/// "[none]" is the default picture index; WriteXML and the Picture attribute treat it as
		/// the value that needs no saving.
		/// </summary>
		protected string _pictureIndex = "[none]";

		/// <summary>
		/// The default rectangle (-1,-1,2,2) is also the fallback that WriteXML and Build restore
		/// when the width or height is zero.
		/// </summary>
		RectangleFF _gradientRect         = new RectangleFF(-1,-1,2,2);
		protected   EnumHatchStyle _hatchStyle  = EnumHatchStyle.BackwardDiagonal;
		protected   Color _foreColor     = Color.White;
		protected   Color _backColor     = Color.Gray;
		protected   Color _borderColor   = Color.Black;
		protected   FillType _fillType        = FillType.Solid;
		
	    public Shape()
		{
			// This placeholder wrapper has no control behind it; Initialize or SetControl replaces
			// it once a control is known.
			_picture = new ImageWrapper(null);
			_picture.Updated += new EventHandler(OnImageChanged);		
		}

		public Shape(IBaseControl basecontrol, BaseCollection collection)
		{
			_picture = new ImageWrapper(null);
			_picture.Updated += new EventHandler(OnImageChanged);		


			Initialize(basecontrol, collection);
		}

		/// <summary>
		/// Subscribes to the gradient rectangle and creates the transform matrix, which must exist
		/// before any Rotate, Scale or OnPaint call. When a control is present it swaps in a
		/// control-bound image wrapper that carries the current picture index.
		/// </summary>
		protected override void Initialize(IBaseControl basecontrol, BaseCollection collection)
		{
			base.Initialize (basecontrol, collection);

			_gradientRect.Updated += new EventHandler(OnGradRectChanged);
			_matrix = new Matrix();

			if (_control != null)
			{
				_picture = new ImageWrapper(_control);
				_picture.Index = _pictureIndex;
				_picture.Updated += new EventHandler(OnImageChanged);		
			}
		}

		/// <summary>
		/// A non-null control gets a new bound wrapper. With a null control the existing wrapper is
		/// kept and is passed the null control.
		/// </summary>
		protected override void SetControl(IBaseControl control)
		{
			base.SetControl (control);
			if (control != null)
			{
				_picture = new ImageWrapper(control);
				_picture.Updated += new EventHandler(OnImageChanged);
				_picture.Index = _pictureIndex;
			}
			_picture.SetControl(control);
		}

		/// <summary>
		/// Explicit interface implementation, so it can only be called through an IDisposable
		/// reference. Removing a newly created delegate still unsubscribes, because delegates
		/// compare equal by target and method.
		/// </summary>
		void IDisposable.Dispose()
		{
			if (_picture != null)
				_picture.Updated -= new EventHandler(OnImageChanged);
			if (_matrix != null) _matrix.Dispose();
			if (path != null) path.Dispose();
			if (_brush != null) _brush.Dispose();
			if (_solidPen != null) _solidPen.Dispose();
			if (_insetPen != null) _insetPen.Dispose();
			if (_raisedPen != null) _raisedPen.Dispose();
		}

		/// <summary>
		/// Each AddValue call gets the default value alongside the current one. The gradient
		/// rectangle is reset before it is written, so a zero-sized rectangle is never saved.
		/// </summary>
		protected override void WriteXML(XMLPersist info)
		{
			info.AddValue("Name", _name);
			info.AddValue("BorderColor", _borderColor, Color.Black);
			info.AddValue("BackColor", _backColor, Color.Gray);
			info.AddValue("ForeColor", _foreColor, Color.White);
			info.AddValue("GradientMode", _gradientMode, LinearGradientMode.BackwardDiagonal);
			info.AddValue("BorderType", _borderType, BorderType.None);
			info.AddValue("FillType", _fillType, FillType.Solid);
			info.AddValue("HatchStyle", _hatchStyle, EnumHatchStyle.BackwardDiagonal);

			// Catch bad error settings
			if (_gradientRect.Width == 0 || _gradientRect.Height == 0)
			{
				_gradientRect.X = -1;
				_gradientRect.Y = -1;
				_gradientRect.Width = 2;
				_gradientRect.Height = 2;
			}

			info.AddValue("Picture", _pictureIndex, "[none]");

			info.AddValue("GradientExtents", (RectangleF)_gradientRect, new RectangleF(-1,-1,2,2));

			info.AddValue("Image", _picture);
		}

		/// <summary>
		/// Reads the values back with the same defaults WriteXML uses. The gradient rectangle is
		/// rebuilt as a new RectangleFF, so it has to be subscribed to OnGradRectChanged again, or
		/// later edits would not trigger a rebuild.
		/// </summary>
		protected override void ReadXML(XMLPersist info)
		{
			string name = "";
			info.GetValue("Name", ref name, "");
			Name = name;

			info.GetValue("BorderColor", ref _borderColor, Color.Black);
			info.GetValue("BackColor", ref _backColor, Color.Gray);
			info.GetValue("ForeColor", ref _foreColor, Color.White);
			_gradientMode = (LinearGradientMode)
				info.GetValue("GradientMode", _gradientMode, LinearGradientMode.BackwardDiagonal);
			_borderType = (BorderType)
				info.GetValue("BorderType", _borderType, BorderType.None);
			_fillType = (FillType)
				info.GetValue("FillType", _fillType, FillType.Solid);
			_hatchStyle = (EnumHatchStyle)
				info.GetValue("HatchStyle", _hatchStyle, EnumHatchStyle.BackwardDiagonal);
			
			// Try and use a temp variable to get around serialization problems...
			RectangleF r = new RectangleF(-1,-1,2,2);
			info.GetValue("GradientExtents", ref r, new RectangleF(-1,-1,2,2));
			_gradientRect = new RectangleFF(r.X, r.Y, r.Width, r.Height);
			_gradientRect.Updated += new EventHandler(OnGradRectChanged);

			info.GetValue("Picture", ref _pictureIndex, "[none]");
			// Loads into the existing wrapper, so the OnImageChanged subscription made earlier
			// stays in place.
			info.GetValue("Image", _picture);
		}

		#region Basic Set Transform

		/// <summary> 
		/// Resets this shape's transformation matrix to identity.
		/// </summary>
		public void Reset()
		{
			// The transform methods below mark _needsTransform. They do not trigger a repaint
			// themselves.
			_matrix.Reset ();
		
			_needsTransform = true;
		}

		/// <summary> 
		/// Appends a clockwise rotation of Angle degrees to this shape's transformation matrix by the specified amount in the specified order.
		/// </summary>
		public void Rotate(float Angle)
		{
			// With no MatrixOrder given, System.Drawing prepends the operation. It therefore acts
			// on shape points before any transform already in the matrix; for example, Translate
			// then Rotate rotates the points first and then translates them.
			_matrix.Rotate (Angle);

			_needsTransform = true;
		}

		/// <summary> 
		/// Appends the specified rotation to this shape's transformation matrix about the specified point in the specified order.
		/// </summary>
		public void RotateAt(float Angle, PointF Point)
		{
			_matrix.RotateAt (Angle, Point);
		
			_needsTransform = true;
		}

		/// <summary> 
		/// Appends the specified rotation to this shape's transformation matrix about the specified point in the specified order.
		/// </summary>
		public void RotateAt(float Angle, float X, float Y)
		{
			_matrix.RotateAt (Angle,new PointF(X,Y));

			_needsTransform = true;
		}

		/// <summary> 
		/// Appends a scale vector for this shape to its transformation matrix by prepending the specified scale vector in the specified order.
		/// </summary>
		public void Scale (float Scale)
		{
			_matrix.Scale (Scale, Scale);
			
			_needsTransform = true;
		}
		
		/// <summary> 
		/// Appends a scale vector for this shape to its transformation matrix by prepending the specified scale vector in the specified order.
		/// </summary>
		public void Scale(float X, float Y)
		{
			_matrix.Scale (X,Y);
			
			_needsTransform = true;
		}

		/// <summary> 
		/// Sets the translation of this shape in its local coordinate system.
		/// </summary>
		public void Translate(float X, float Y)
		{
			_matrix.Translate (X,Y);
			
			_needsTransform = true;
		}

		public void Shear(float X, float Y)
		{
			_matrix.Shear (X,Y);
			
			_needsTransform = true;
		}

		#endregion

		#region Basic Shape Creation (Setting Shape)

		[Category("Appearance")]
		[Description("The line style used to render the outline of this object.")]
		[DefaultValue(BorderType.None)]
		public BorderType BorderType
		{
			get {return _borderType;}
			set
			{
				// Each appearance setter only acts on a real change. It sets _rebuild so the next
				// paint recreates the brush and pens, then calls StaticUpdate to request that
				// paint.
				if (_borderType != value)
				{
					_rebuild = true;
					_borderType = value;
					StaticUpdate();
				}
			}
		}

		[Category("Appearance")]
		[Description("The style of brush used to render the area of this object.")]
		[DefaultValue(FillType.Solid)]
		public FillType FillType
		{
			get {return _fillType;}
			set
			{
				if (_fillType != value)
				{
					_rebuild = true;
					_fillType = value;
					StaticUpdate();
				}
			}
		}

		[DefaultValue(typeof(Color), "Black")]
		[Category("Appearance")]
		[Description("The color of the outline of this object.")]
		public Color BorderColor
		{
			get {return _borderColor;}
			set
			{
				if (_borderColor != value)
				{
					_rebuild = true;
					_borderColor = value;
					StaticUpdate();
				}
			}
		}

		[DefaultValue(typeof(Color), "Gray")]
		[Category("Appearance")]
		[Description("The background color used to render this object.")]
		public Color BackColor
		{
			get {return _backColor;}
			set
			{
				if (_backColor != value)
				{
					_rebuild = true;
					_backColor = value;
					StaticUpdate();
				}
			}
		}
		
		[DefaultValue(typeof(Color), "White")]
		[Category("Appearance")]
		[Description("The foreground color used to render this object.")]
		public Color ForeColor
		{
			get {return _foreColor;}
			set
			{
				if (_foreColor != value)
				{
					_rebuild = true;
					_foreColor = value;
					StaticUpdate();
				}
			}
		}



		[DefaultValue(EnumHatchStyle.BackwardDiagonal)]
		[Category("Appearance")]
		[Description("The hatch style used to render this object when the FillType is set to Hatch.")]
		public EnumHatchStyle HatchStyle
		{
			get { return _hatchStyle; }
			set
			{
				if (_hatchStyle != value)
				{
					_rebuild = true;
					_hatchStyle = value;
					StaticUpdate();
				}
			}
		}
		
		[Editor(typeof(GALDALOR.Instruments.Common.IconDropDown), typeof(System.Drawing.Design.UITypeEditor))]
		[TypeConverter(typeof(GALDALOR.Instruments.Common.IconDropDownConverter))]
		[Category("Appearance")]
		[Description("The index in the associated ImageList.")]
		[DefaultValue("[none]")]
		public string Picture
		{
			get {return _pictureIndex;}
			set 
			{
				// The index is stored even if the wrapper rejects it, so it is still saved to XML;
				// any exception from the wrapper is discarded.
				_pictureIndex = value;
				try {_picture.Index = value;}
				catch {}
			}
		}

		[Browsable(false)]
		[Description("The image used to render this object when the FillType is set to TextureClamped.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ImageWrapper Image
		{
			get {return _picture;}
		}



		[Category("Appearance")]
		[Description("The gradient style used to render this object when the FillType is set to Gradient.")]
		[DefaultValue(LinearGradientMode.BackwardDiagonal)]
		public LinearGradientMode GradientMode
		{
			get { return _gradientMode; }
			set 
			{
				// Unlike the other appearance setters, this one rebuilds and repaints even when
				// the value is unchanged.
				_rebuild = true;
				_gradientMode = value;
				StaticUpdate();
			}
		}

		[Category("Appearance")]
		[Description("The extents used to define the shape's gradient fill when the FillType is set to Gradient.")]
		public RectangleFF GradientExtents
		{
			get 
			{ return _gradientRect; }
			
			set
			{ 
				// Throw away bad extents
				if (value.Width > 0 && value.Height > 0)
				{
					_gradientRect.X = value.X;
					_gradientRect.Y = value.Y;
					_gradientRect.Width = value.Width;
					_gradientRect.Height = value.Height;
				}
			}
		}

		/// <summary>
		/// Returns true only when any field differs from the default rectangle (-1,-1,2,2).
		/// </summary>
		bool shouldSerializeGradientExtents()
		{
			if (_gradientRect.X != -1 || _gradientRect.Y != -1 || _gradientRect.Width != 2 || _gradientRect.Height != 2)
				return true;
			return false;
		}

		[Browsable(false)] 
		public RectangleF LocalExtents 
		{
			get { return _localExtents; }
		}



		[DefaultValue(false)]
		[Category("Appearance")]
		[Description("Gets or sets the pressed state of the shape. When pressed, the bevel effect is inverted.")]
		public bool Pressed
		{
			get {return _pressed;}
			set 
			{ 
				// No rebuild is needed, because RenderOutline picks the pens from _pressed at draw
				// time.
				_pressed = value;
				StaticUpdate();
			}
		}

		/// <summary> 
		/// Initializes the shape with the specified points.
		/// </summary>
		public void SetShape (params float[] args)
		{
			// Reads the floats as x,y pairs plus one slot for closing. For example, 6 floats give
			// _size 4: three vertices and then a copy of the first. With an odd count the last
			// float is ignored (7 floats also give 4). With no floats, the single slot keeps
			// (0,0).
			SetSize(args.Length / 2 + 1);	

			int i;
			for (i = 0; i < _size -1; i++)
			{
				_points[i].X = args[i*2];
				_points[i].Y = args[i*2+1];
			}

			// Close the loop automatically
			_points[i].X = _points[0].X;
			_points[i].Y = _points[0].Y;	

			CalcLocalExtents();
		}

		// Add the scaling variation
		public void SetScaledShape (float scaleX, float scaleY, params float[] args)
		{
			// Same pairing as SetShape, with each x multiplied by scaleX and each y by scaleY
			// before it is stored. The closing point copies the scaled first vertex.
			SetSize(args.Length / 2 + 1);	
			
			int i;
			for (i = 0; i < _size -1; i++)
			{
				_points[i].X = args[i*2] * scaleX;
				_points[i].Y = args[i*2+1] * scaleY;
			}
			
			// Close the loop automatically
			_points[i].X = _points[0].X;
			_points[i].Y = _points[0].Y;	

			CalcLocalExtents();
		}

		/// <summary> 
		/// Initializes this shape with the specified points.
		/// </summary>
		public void SetShape (PointF[] points)
		{
			// The closing entry copies points[0], so an empty array throws
			// IndexOutOfRangeException at that step.
			SetSize(points.Length + 1);	

			int i;
			for (i = 0; i < _size -1; i++)
			{
				_points[i].X = points[i].X;
				_points[i].Y = points[i].Y;
			}

			// Close the loop automatically
			_points[i].X = points[0].X;
			_points[i].Y = points[0].Y;	

			CalcLocalExtents();
		}

		/// <summary> 
		/// Creates a rectangle centered about the origin and closed about all ends.
		/// </summary>
		public void MakeRectangle(float Width, float Height)
		{
			// Centered on the origin. For example, Width 4 and Height 2 give corners (-2,-1),
			// (2,-1), (2,1), (-2,1) and local extents (-2,-1,4,2).
			SetSize (5);

			_points[0].X = -Width / 2.0f;
			_points[0].Y = -Height / 2.0f;
			_points[1].X = Width / 2.0f;
			_points[1].Y = -Height / 2.0f;
			_points[2].X = Width / 2.0f;
			_points[2].Y = Height / 2.0f;
			_points[3].X = -Width / 2.0f;
			_points[3].Y = Height / 2.0f;

			_points[4] = _points[0];

			CalcLocalExtents();
		}

		/// <summary> 
		/// Creates a generic rectangle with the given boundaries.
		/// </summary>
		public void MakeRectangle(float X, float Y, float Width, float Height)
		{
			// These corners run in the opposite direction from MakeRectangle(RectangleF). Edge
			// direction decides which bevel pen each edge gets in RenderOutline, so the two
			// overloads can shade the same box differently.
			SetSize (5);

			_points[0].X = X;
			_points[0].Y = Y;
			_points[1].X = X;
			_points[1].Y = Y + Height;
			_points[2].X = X + Width;
			_points[2].Y = Y + Height;
			_points[3].X = X + Width;
			_points[3].Y = Y;

			_points[4] = _points[0];

			CalcLocalExtents();
		}

		/// <summary> 
		/// Creates a rectangle with the given bounds, closed about all ends.
		/// </summary>
		public void MakeRectangle(RectangleF Rect)
		{
			SetSize (5);

			_points[0].X = Rect.Left;
			_points[0].Y = Rect.Top;
			_points[1].X = Rect.Right;
			_points[1].Y = Rect.Top;
			_points[2].X = Rect.Right;
			_points[2].Y = Rect.Bottom;
			_points[3].X = Rect.Left;
			_points[3].Y = Rect.Bottom;

			_points[4] = _points[0];

			CalcLocalExtents();
		}

		/// <summary>
		/// Centered on the origin.
		/// </summary>
		public void MakeCircle(float XRadius, float YRadius, int Steps)
		{
			MakeCircle(0, 0, XRadius, YRadius, Steps);
		}

		public void MakeCircle(float x, float y, float xr, float yr, int Steps) 
		{
			// Steps of zero or less becomes 10, and above 180 becomes 180. The array gets one
			// extra slot for the closing point.
			if (Steps <= 0) Steps = 10;
			if (Steps > 180) Steps = 180;
			SetSize (Steps + 1);

			// Sin gives X and Cos gives Y, so the first point sits at (x, y+yr). With Steps 4 the
			// increment is π/2, giving (x, y+yr), (x+xr, y), (x, y−yr), (x−xr, y), then the
			// closing copy.
			double Offset, AngInc = 2*Math.PI/ Steps;
			for (int i = 0; i < Steps; i++)
			{
				Offset = AngInc * i;
				_points[i].X = xr * (float)Math.Sin(Offset) + x;
				_points[i].Y = yr * (float)Math.Cos(Offset) + y;
			}
			_points[Steps] = _points[0];

			CalcLocalExtents();
		}

		/// <summary> 
		/// Creates a diamond with the given dimensions.
		/// </summary>
		public void MakeDiamond(float height, float width)
		{
			// Vertices sit at the edge midpoints of the box from (0,0) to (width,height), so the
			// diamond is not centered on the origin. Note that height comes before width in the
			// parameters.
			SetSize (5);

			_points[0].X = 0;
			_points[0].Y = height / 2;
			_points[1].X = width / 2;
			_points[1].Y = height;
			_points[2].X = width;
			_points[2].Y = height / 2;
			_points[3].X = width / 2;
			_points[3].Y = 0;

			_points[4] = _points[0];

			CalcLocalExtents();
		}
		#endregion

		#region Rendering

		/// <summary>
		/// Empty hook for derived shapes to override.
		/// </summary>
		public virtual void UpdateShape()
		{}

		/// <summary>
		/// Clears _rebuild first, then releases the brush and pens from the last build. Only the
		/// pens the current BorderType needs are created again, and RenderOutline uses only those.
		/// </summary>
		protected virtual void Build()
		{
			_rebuild = false;
			// The brush and pens of the last build are released before new ones are made.
			if (_brush != null) _brush.Dispose();
			if (_solidPen != null) _solidPen.Dispose();
			if (_insetPen != null) _insetPen.Dispose();
			if (_raisedPen != null) _raisedPen.Dispose();

			Color dark;

			// Set up the interior brush
			switch (_fillType)
			{
				case FillType.Gradient:
					// LinearGradientBrush throws on a rectangle with zero width or height, so a
					// degenerate rectangle is reset to the default before use.
					if (_gradientRect.Width == 0 || _gradientRect.Height == 0)
					{
						_gradientRect.X = -1;
						_gradientRect.Y = -1;
						_gradientRect.Width = 2;
						_gradientRect.Height = 2;
					}				
					_brush = new LinearGradientBrush((RectangleF)_gradientRect, _backColor, _foreColor, _gradientMode);
					break;

				case FillType.Hatch:
					_brush = new HatchBrush((HatchStyle)_hatchStyle, _foreColor, _backColor);
					break;

				case FillType.Solid:
					_brush = new SolidBrush(_backColor);
					break;

				case FillType.TextureTiled:
				{
					// With no image available, tiled and clamped texture fills fall back to a
					// solid brush in the back color.
					if (_picture.GetImage() == null)
					{
						_brush = new SolidBrush(_backColor);
						break;
					}

					_texture = new TextureBrush(_picture.GetImage(), WrapMode.Tile);
					// The negative Y factor mirrors the tile vertically. The scale is applied in
					// shape-local units, because the brush is used under the shape's transform.
					_texture.ScaleTransform(0.00425f, -0.0055f);
					_brush = _texture;
					break;
				}
				case FillType.TextureClamped:
				{
					if (_picture.GetImage() == null)
					{
						_brush = new SolidBrush(_backColor);
						break;
					}

					_brush = new TextureBrush(_picture.GetImage(), WrapMode.Clamp);
					break;
				}
			}

			// The three-argument FromArgb makes an opaque color and drops the back color's alpha.
			// For example, Gray (128,128,128) gives dark (64,64,64) and light (255,255,255),
			// because 256 is clamped to 255.
			dark = Color.FromArgb(_backColor.R / 2, _backColor.G / 2, _backColor.B / 2);

			Color light = Color.FromArgb(
				Math.Min(_backColor.R * 2, 255),
				Math.Min(_backColor.G * 2, 255),
				Math.Min(_backColor.B * 2, 255));

			// Set up the border pens
			switch (_borderType)
			{
				case BorderType.Solid:
					_solidPen = new Pen(_borderColor, 1);
					break;

				// Inset styles put the dark color on the top pen and the light color on the bottom
				// pen; the raised styles swap them. The thick variants use width 2 instead of 1.
				case BorderType.InsetThin:
				{
					_insetPen = new Pen(dark, 1);
					_insetPen.Alignment = PenAlignment.Left;
					_raisedPen = new Pen(light, 1);
					_raisedPen.Alignment = PenAlignment.Left;
					break;
				}

				case BorderType.InsetThick:
				{
					_insetPen = new Pen(dark, 2);
					_insetPen.Alignment = PenAlignment.Left;
					_raisedPen = new Pen(light, 2);
					_raisedPen.Alignment = PenAlignment.Left;
					break;
				}
				case BorderType.RaisedThin:
				{
					_insetPen = new Pen(light, 1);
					_insetPen.Alignment = PenAlignment.Left;
					_raisedPen = new Pen(dark, 1);
					_raisedPen.Alignment = PenAlignment.Left;
					break;
				}
				case BorderType.RaisedThick:
				{
					_insetPen = new Pen(light, 2);
					_insetPen.Alignment = PenAlignment.Left;
					_raisedPen = new Pen(dark, 2);
					_raisedPen.Alignment = PenAlignment.Left;
					break;
				}
			}
		}

		/// <summary>
		/// Clamped textures are drawn as a clipped image. Every other fill, including the solid
		/// fallback for a missing image, goes through FillPolygon with the brush from Build.
		/// </summary>
		protected virtual void RenderArea(Graphics g) 
		{
			switch(_fillType)
			{
				case FillType.None:
					return;

				case FillType.TextureClamped:
				{
					if (_picture.GetImage() == null)
						return; // Don't have an image to clamp into the shape

					// Set the clipping path 
					Region save = g.Clip;
					// Clips to the outline path so the image is drawn only inside the shape. The
					// previous clip is put back afterwards, and both regions are disposed.
					Region clip = new Region(path);
					g.Clip = clip;

					// Scaling seems to work correctly in this way
					g.DrawImage(_picture.GetImage(), _localExtents.X, _localExtents.Y + _localExtents.Height, _localExtents.Width, -_localExtents.Height);
					g.Clip = save;
					clip.Dispose();
					save.Dispose();
					break;
				}
				default:
				{
					g.FillPolygon(_brush, _points);
					break;
				}
			}		
		}

		/// <summary>
		/// The Graphics transform already includes _matrix, because OnPaint multiplied it on before
		/// this call.
		/// </summary>
		protected virtual void RenderOutline(Graphics g) 
		{
			if (_borderType == BorderType.None)
				return;

			// Make all the pens take on zero width
			Matrix m = g.Transform;
			// Angle is the negated rotation of the current transform. Removing that rotation
			// leaves only the per-axis scale, which is read by transforming the vector (1,1).
			double Angle = -Math.Atan2(m.Elements[1], m.Elements[0]);
			float penWidthX, penWidthY;
			
			m.Rotate((float)(-Angle) * 180.0f/3.14159f);

			PointF[] pts = new PointF[1];
			pts[0] = new PointF(1,1);
			m.TransformVectors(pts);
			m.Dispose();
			// The pens are scaled by the reciprocal of that scale. For example, a uniform scale of
			// 100 gives (100,100), so the pen scale is 0.01 and a width-1 pen draws about one
			// device pixel. A mirrored axis gives a negative factor.
			penWidthX = 1.0f / pts[0].X;
			penWidthY = 1.0f / pts[0].Y;

			switch (_borderType)
			{
				case BorderType.Solid:
					_solidPen.ResetTransform();
					_solidPen.ScaleTransform(penWidthX, penWidthY);
					g.DrawLines(_solidPen, _points);
					break;

				case BorderType.InsetThin:
				case BorderType.RaisedThin:
				case BorderType.InsetThick:
				case BorderType.RaisedThick:
				{
					_raisedPen.ResetTransform();
					_raisedPen.ScaleTransform(penWidthX, penWidthY);
					_insetPen.ResetTransform();
					_insetPen.ScaleTransform(penWidthX, penWidthY);

					Pen topPen, bottomPen;
					if (_pressed)
					{
						bottomPen = _insetPen;
						topPen = _raisedPen;
					}
					else
					{
						topPen = _insetPen;
						bottomPen = _raisedPen;					
					}

					// Draw the shape inset or raised	
					for (int i = 0; i < _size-1; i++)
					{
						// Each edge runs from one point to the next, and the closing point makes
						// the last edge return to the start.
						PointF P1 = _points[i];
						PointF P2 = _points[i+1];

						// Fudge factor Pi/2 added since this isn't a true circle
						double angle = Math.Atan2(P2.Y - P1.Y, P2.X-P1.X) + Angle + 1.5707D;
								
						// Catch negative angles
						if (angle < 0)
							angle += 2.0f * Math.PI;

						// Catch too large angles
						if (angle > 2.0f * Math.PI)
							angle -= 2.0f * Math.PI;

						// With no rotation, a left-to-right edge gives atan2 0 plus π/2, about
						// 1.57. That lies between π/4 and 5π/4, so the edge gets the top pen. A
						// right-to-left edge gives about 4.71, so it gets the bottom pen.
						if (angle < Math.PI/4.0f || angle > 5*Math.PI/4.0f)
							g.DrawLine(bottomPen, P1, P2);
						else
							g.DrawLine(topPen, P1, P2);
					}

					break;
				}
			}
		}

		protected override void OnPaint(Graphics g) 
		{
			// Builds lazily, so several property changes between paints cost only one rebuild.
			if (_rebuild)
				Build();

			// m transforms to parent frame
			Matrix m = g.Transform;		

			// set local render (rot xlate scale skew)
			g.MultiplyTransform(_matrix);
			
			// render into local frame
			RenderArea (g);
			RenderOutline (g);

			g.Transform = m;
			m.Dispose();
		}

		/// <summary>
		/// A new or changed image needs a new texture brush, so the next paint rebuilds.
		/// </summary>
		protected void OnImageChanged(object sender, EventArgs e)
		{
			_rebuild = true; 
		}

		/// <summary>
		/// Scans every point, including the closing duplicate, for min and max. It starts from
		/// ±100000000 sentinels. The GraphicsPath is then replaced, so it always follows the latest
		/// points.
		/// </summary>
		protected void CalcLocalExtents()
		{
			if (_size == 0)
				return;

			float maxX = -100000000, minX = 100000000;
			float maxY = -100000000, minY = 100000000;
			foreach (PointF P in _points)
			{
				if (P.X < minX)
					minX = P.X;
				if (P.X > maxX)
					maxX = P.X;
				if (P.Y < minY)
					minY = P.Y;
				if (P.Y > maxY)
					maxY = P.Y;
			}
			_localExtents = new RectangleF(minX, minY, maxX - minX, maxY - minY);

			if (path != null) path.Dispose();
			path = new GraphicsPath();
			path.AddLines (_points);
		}		

		/// <summary>
		/// Allocates a fresh zero-filled array. Callers must fill it and call CalcLocalExtents
		/// afterwards so the extents and path match the new points.
		/// </summary>
		protected void SetSize(int size)
		{
			_size = size;
			_points = new PointF[_size];

			_needsTransform = true;
		}
				
		#endregion

		/// <summary>
		/// Raised when the gradient rectangle changes. The gradient brush is rebuilt and a repaint
		/// is requested.
		/// </summary>
		private void OnGradRectChanged(object sender, EventArgs e)
		{
			_rebuild = true;
			StaticUpdate();
		}
	}
}
