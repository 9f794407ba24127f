/*
 * Abstract Windows Forms control base that validates a license and then paints in two layers.
 * OnPaint rebuilds a cached bitmap through OnPaintStatic only while _initialized is set, which
 * happens at construction, on resize and in StaticUpdate. On every paint it draws that bitmap and
 * then calls OnPaintDynamic with the transform that OnPaintStatic left behind. Update requests are
 * throttled: DynamicUpdate and StaticUpdate only set _needsUpdate and raise Dirty, and the timer
 * turns a pending request into at most one Invalidate per tick. The explicit IBaseControl members
 * forward to protected virtuals, so subclasses change behavior by overriding those.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Windows.Forms;

namespace GALDALOR.Instruments.Common
{
	#region BaseControl class

	[Serializable, Designer(typeof(BaseDesigner))]
	public abstract class BaseControl : Control, IBaseControl
	{
        #region Instance variables
        /// <summary>
        /// Fires OnTimedEvent every _interval milliseconds for the life of the control.
        /// </summary>
        internal Timer _updateTimer;
        protected Background _background;
        protected CaptionCollection _captions;
        /// <summary>
        /// Cached rendering of the static layer, sized to Bounds; it is replaced, and the old one
        /// disposed, whenever OnPaint sees _initialized set.
        /// </summary>
        internal Bitmap _staticBitmap;
		/// <summary>
		/// Transform left on the static bitmap's Graphics after OnPaintStatic, replayed on the
		/// screen Graphics so dynamic drawing shares its coordinate system.
		/// </summary>
		internal Matrix _savedXForm;
        internal bool _initializing;
        /// <summary>
        /// While true, the next OnPaint redraws the static bitmap; OnPaint clears it.
        /// </summary>
        internal bool _initialized = true;
        /// <summary>
        /// Set once Dirty has been raised, so further requests do not raise it again until
        /// SetDirty(false) clears it.
        /// </summary>
        protected bool _dirty;
        /// <summary>
        /// Timer period in milliseconds; the default 33 matches the default rate of 30, since
        /// 1000/30 is 33 in integer division.
        /// </summary>
        internal int _interval;
        /// <summary>
        /// Pending-repaint flag, consumed by OnTimedEvent.
        /// </summary>
        protected bool _needsUpdate;
        internal int _refreshRate = 30;
		protected bool _antiAlias;
		private SmoothingMode _smoothingMode;
        /// <summary>
        /// Standard control event.
        /// </summary>
        internal event EventHandler Dirty;
		#endregion 

		/// <summary>
		/// Called from the base constructor, before any derived constructor body runs, to name the
		/// type whose license LicenseManager checks.
		/// </summary>
		public abstract Type GetBaseControlType();

		#region Creation, initialization, destruction
        protected BaseControl(BackgroundScale scaletype,bool notInLibrary):base()
        {
			// notInLibrary selects which license type is validated; LicenseManager.Validate throws
			// when no valid license is granted, so construction stops before any field is set up.
			if(!notInLibrary)
			{
				BaseLicense license = (BaseLicense)LicenseManager.Validate(GetBaseControlType(),this);
			}
			else
			{ 
				MarqueeLicense license = (MarqueeLicense)LicenseManager.Validate(GetBaseControlType(),this);
			}

			_background = new Background(this,scaletype);
            _captions = new CaptionCollection(this);
            ResizeRedraw = true;
            _initialized = true;
            // Runs after the background and captions exist; the default sets a 250x250 size.
            InitializeComponent();

            //Perform double buffering, etc. 
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);   
			SetStyle(ControlStyles.Opaque,false );

            // The timer runs from the start at the default rate; RefreshRate changes its interval.
            _updateTimer = new Timer();
            _updateTimer.Tick +=new EventHandler(OnTimedEvent);
            _needsUpdate = false;
            _interval = 33;
            _updateTimer.Interval = _interval;
            // Enabled here, so repaint requests are serviced even if RefreshRate is never set.
            _updateTimer.Enabled = true;
            _smoothingMode = SmoothingMode.Default;
        }

        /// <summary>
        /// Stops and releases the redraw timer with the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing)
                _updateTimer.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only sets the flag that IBaseControl.IsInitializing reports.
        /// </summary>
        protected virtual void BeginInit()	
		{
			_initializing = true;
		}

		protected virtual void EndInit()	
		{	
			_initializing = false;
		}

        #endregion  
		#region Event Handling

		bool IBaseControl.IsInitializing()
		{
			return _initializing;
		}

		void IBaseControl.AddDirtyHandler(EventHandler handler)
		{
			AddDirtyHandler(handler);
		}

		protected  virtual void AddDirtyHandler(EventHandler handler)
		{
			Dirty += handler;
		}

		void IBaseControl.RemoveDirtyHandler(EventHandler handler)
		{
			RemoveDirtyHandler(handler);
		}

		protected virtual void RemoveDirtyHandler(EventHandler handler)
		{
			Dirty -= handler;
		}

		void IBaseControl.SetDirty(bool flag)
		{
			SetDirty(flag);
		}

		/// <summary>
		/// Trace: with a handler attached and _dirty false, SetDirty(true) raises Dirty and sets
		/// _dirty; a second SetDirty(true) does nothing. With no handler attached, _dirty stays
		/// false. SetDirty(false) only clears the flag and never raises the event.
		/// </summary>
		protected virtual void SetDirty(bool flag)
		{
			if(!flag)
			{
				_dirty = false;
				return;
			}
			if(Dirty!=null && !_dirty)
			{
				Dirty(this,null);
				_dirty = true;
			}
		}

		void IBaseControl.DynamicUpdate()
		{
			DynamicUpdate();
		}

		/// <summary>
		/// Requests a repaint of the dynamic layer only; the cached static bitmap is reused.
		/// </summary>
		protected virtual void DynamicUpdate()
		{
			_needsUpdate = true;
			SetDirty(true);
		}

		void IBaseControl.StaticUpdate()
		{
			StaticUpdate();
		}

		/// <summary>
		/// Also sets _initialized, so the repaint the timer issues rebuilds the static bitmap.
		/// </summary>
		protected virtual void StaticUpdate()
		{
			_needsUpdate = true;
			_initialized=true;
			SetDirty(true);
		}
		#endregion

		#region Background
		Background IBaseControl.GetBackground()
		{
			return GetBackground();
		}

		protected virtual Background GetBackground()
		{
			return _background;
		}
		#endregion

		#region ISupportXML implementation and support

		void IBaseControl.WriteXML(XMLPersist info)
		{
			WriteXML(info);
		}

		protected virtual void WriteXML(XMLPersist info)
		{
		}

		void IBaseControl.ReadXML(XMLPersist info)
		{
			ReadXML(info);
		}

		protected virtual void ReadXML(XMLPersist info)
		{
		}

		#endregion
		#region Event Handlers
		/// <summary>
		/// Perform a refresh operation, but check refresh rate first.
		/// </summary>
		protected virtual void OnTimedEvent(Object source, EventArgs e)
		{
			// Coalesces any number of requests between ticks into one Invalidate; at 30 updates
			// per second that is at most one every 33 ms.
			if(_needsUpdate)
			{
				_needsUpdate = false;
				Invalidate();
			}
		}

		/// <summary>
		/// Always tell the control to paint an "Init" paint.
		/// </summary>
		protected override void OnResize(EventArgs pe)
		{
			// The cached bitmap has the old size, so the static layer must be redrawn at the new
			// Bounds.
			_initialized = true;
			Invalidate();
			base.OnResize(pe);
		}

		/// <summary>
		/// We don't want the OnPaintBackground method to do anything.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pe)
		{
		}

        /// <summary>
        /// Set the continuous update
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // Click and focus changes only queue a dynamic repaint through the timer.
            DynamicUpdate();
        }

        /// <summary>
        /// Set the continuous update
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            DynamicUpdate();
        }
        /// <summary>
        /// Set the continuous update
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            DynamicUpdate();
        }
       /// <summary>
        /// The OnPaint override.
        /// </summary>
		protected override void OnPaint(PaintEventArgs pe)
		{

			// Pass order: rebuild the static bitmap if flagged, draw it at the origin, restore the
			// saved transform, then overlay the dynamic layer. The bitmap takes the screen
			// Graphics' resolution.
			if(_initialized)
			{
				_initialized = false;
				if(_staticBitmap!=null) _staticBitmap.Dispose();
				_staticBitmap = new Bitmap(Bounds.Width,Bounds.Height,pe.Graphics);
				Graphics gr = Graphics.FromImage(_staticBitmap);
				OnPaintStatic(gr);
				if(_savedXForm!=null) _savedXForm.Dispose();
				_savedXForm = gr.Transform;
				gr.Dispose();
			}
			Graphics g = pe.Graphics;
			// Smoothing is set here on the screen Graphics only, before the bitmap is drawn and
			// the dynamic layer painted.
			g.SmoothingMode = this.SmoothingMode;
			g.DrawImageUnscaled(_staticBitmap,0,0);
			if(_savedXForm!=null)
				g.Transform = _savedXForm;
			OnPaintDynamic(g);
		}
        /// <summary>
        /// This method is called when the graphics for the raster image are drawn.
        /// </summary>
        /// <param name="g">Graphics class used to draw onto the image</param>
		protected virtual void OnPaintStatic(Graphics g)
		{
		}
        /// <summary>
        /// This method is called when the graphics for the control are redrawn.  Overriding
        /// this method allows a developer to overlay dynamic items on top of the raster image.
        /// </summary>
        /// <param name="g">Graphics class for the on-screen display</param>
		protected virtual void OnPaintDynamic(Graphics g)
		{
		}
		#endregion
        #region Initialization code

        protected virtual void InitializeComponent()
        {
            this.Size = new Size(250,250);
        }
		#endregion

		#region Public properties

        [Category("Behavior"),
        Description("The maximum update rate that this control will be redrawn."), 
        DefaultValue(30)]
        public int RefreshRate
        {
            get {return _refreshRate;}
            set
            {
                // Values outside 1 to 60 are ignored. For example, 60 gives an interval of 1000/60
                // = 16 ms. The timer is disabled and re-enabled so the new interval takes effect.
                if(value>0 && value <=60)
                {
                    _refreshRate = value;
                    _interval = 1000/_refreshRate;
                    _updateTimer.Enabled=false;
                    _updateTimer.Interval = _interval;
                    _updateTimer.Enabled=true;
                }
            }
        }

		[Category("Appearance"),
		Description("The rendering quality for this control."),
		DefaultValue(SmoothingMode.Default)]
		public SmoothingMode SmoothingMode
		{
			get{return _smoothingMode;}
			set
			{
				// Invalid is rejected and an unchanged value does nothing; a change calls
				// StaticUpdate so the cached layer is repainted.
				if(_smoothingMode!=value && value!=SmoothingMode.Invalid)
				{
					_smoothingMode = value;
					StaticUpdate();
				}
			}
        }

 		[Browsable(false),
		Category("Appearance"),
		Description("The value indicating whether antialiasing will be applied to the lines and curves of the control.")]
		[Obsolete("This property has been deprecated.  Use SmoothingMode instead",false)]
		private bool AntiAlias
		{
			get{return _antiAlias;}
			set{_antiAlias = value;}
		}

		#endregion
        #region public methods

        /// <summary>
        /// Temporarily resizes the control so the paint runs at the requested size. Resizing sets
        /// _initialized, so the static layer is rebuilt for the image, and restoring the size
        /// rebuilds it again for the screen. For example, name "gauge" with ImageFormat.Png saves
        /// "gauge.png".
        /// </summary>
        public void SaveImage(string name,System.Drawing.Imaging.ImageFormat format,int width,int height)
        {
            int oldwidth = this.Width;
            int oldheight = this.Height;
            Bitmap b = new Bitmap(width,height);
            this.Width = width;
            this.Height = height;
            PaintEventArgs pev = new PaintEventArgs(Graphics.FromImage(b),new Rectangle(0,0,width,height));
            InvokePaint(this,pev);
            this.Width = oldwidth;
            this.Height = oldheight;
            b.Save(name + "." + format.ToString().ToLower(),format);
            pev.Graphics.Dispose();
            b.Dispose();
        }
        /// <summary>
        /// Renders at the current size; the extension comes from the format name in lower case.
        /// </summary>
        public void SaveImage(string name,System.Drawing.Imaging.ImageFormat format)
        {
            Bitmap b = new Bitmap(this.Width,this.Height);
            PaintEventArgs pev = new PaintEventArgs(Graphics.FromImage(b),new Rectangle(0,0,this.Width,this.Height));
            InvokePaint(this,pev);
            b.Save(name + "." + format.ToString().ToLower(),format);
            pev.Graphics.Dispose();
            b.Dispose();
        }
        #endregion
        #region Config dialog

		/// <summary>
		/// Calls ConfigureDialog through the interface so a subclass override fills the dialog
		/// before it is shown modally; the dialog is disposed after it closes.
		/// </summary>
		internal void ShowConfigDialog()
		{
			UIConfigDialog dlg = new UIConfigDialog(this);
			IBaseControl control = this;
			dlg.Control = control;
			control.ConfigureDialog(dlg);
			dlg.ShowDialog();
			dlg.Dispose();
		}
		void IBaseControl.ConfigureDialog(UIConfigDialog dlg)
		{
			ConfigureDialog(dlg);
		}
		protected virtual void ConfigureDialog(UIConfigDialog dlg)
		{
		}
		#endregion

	}
	#endregion

}
