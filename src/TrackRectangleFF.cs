/*
 * Draws a rectangle given in a world coordinate range (XMin..XMax, YMin..YMax) that is mapped onto
 * the client area with Y growing upward, and lets the user drag out a new rectangle with the
 * mouse. A press sets the anchor corner through MoveTrackRect, moves stretch the width and height
 * from that anchor, and release normalizes the rectangle to a non-negative size and copies it into
 * Value. The working rectangle ftrackrectangle is shared by the mouse handlers and OnPaint.
 * OnPaint redraws it centred on a gray background, together with either the coordinates or the
 * control's Text. Subscribers to ValueChanged are called on mouse release.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;

////
/// TrackRectangleFF
//
// This control displays a black track rectangle, inside a
// client area with a simple text message.
//
// It is used by properties editors to choose a 
// track rectangle position.
//
////

namespace GALDALOR.Instruments.Common
{
    [ToolboxItem(false)]
    public class TrackRectangleFF : System.Windows.Forms.Control
	{
        /// <summary>
        /// The committed rectangle; only the Value setter and OnMouseUp write it.
        /// </summary>
        private RectangleFF fvalue;
        /// <summary>
        /// The rectangle being edited and drawn; during a drag its width and height can be
        /// negative.
        /// </summary>
        private RectangleFF ftrackrectangle = new RectangleFF();
        private double xmin, xmax, ymin, ymax;
        private bool fshowpos;
        private bool fshowvalue;
        /// <summary>
        /// True between a press and its release; it switches MoveTrackRect from placing the anchor
        /// to sizing the rectangle.
        /// </summary>
        private bool mouse_down;

        private bool fuserinput;
        /// <summary>
        /// Set true in InitData and not changed anywhere else in this class, so the colour and
        /// image handlers keep the brush.
        /// </summary>
        private bool reusebrush;

        // Events
        private System.EventHandler ValueDropDownClosed;

        // GDI objects
        private Brush backBrush;
        private Pen   trackPen;

		public TrackRectangleFF()
		{
			InitGUI();
            InitData();

            // Opaque skips the default background erase because OnPaint fills the whole client
            // area, and ResizeRedraw repaints after every resize so the scaling follows the new
            // size.
            SetStyle(ControlStyles.Opaque, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
		}

        #region Initialize Controls, Data Members
        private void InitGUI()
        {
            this.ForeColor = Color.White;
            this.BackColor = Color.Black;
            this.Size = new Size(100, 100);
            this.Text = "TrackRectangleFF";
        }

        private void InitData()
        {
            this.xmin = 0;
            this.xmax = 10;
            this.ymin = 0;
            this.ymax = 10;
            this.fshowpos = this.fshowvalue = false;
            this.fuserinput = true;
            this.reusebrush = true;
            this.mouse_down = false;
        }
        #endregion

        #region Public Properties
        [DefaultValue(true)]
        public bool AllowUserEdit
        {
            get
            {
                return this.fuserinput;
            }
            set
            {
                if(value!=this.fuserinput)
                {
                    this.fuserinput = value;

                    // Turning editing off mid-drag releases mouse capture and ends the drag; the
                    // partly dragged rectangle stays in ftrackrectangle and is not copied to
                    // Value.
                    if(!this.fuserinput)
                    {
                        this.Capture = false;
                        this.mouse_down = false;
                    }
                }
            }
        }

        [DefaultValue(10)]
        public double XMax
        {
            get
            {
                return this.xmax;
            }
            set
            {
                // Changing the range rescales the drawing only; Value and the track rectangle keep
                // their world coordinates.
                if(this.xmax!=value)
                {
                    this.xmax = value;
                    this.Invalidate();
                }
            }
        }

        [DefaultValue(0)]
        public double XMin
        {
            get
            {
                return this.xmin;
            }
            set
            {
                if(this.xmin!=value)
                {
                    this.xmin = value;
                    this.Invalidate();
                }
            }
        }

        [DefaultValue(10)]
        public double YMax
        {
            get
            {
                return this.ymax;
            }
            set
            {
                if(this.ymax!=value)
                {
                    this.ymax = value;
                    this.Invalidate();
                }
            }
        }

        [DefaultValue(0)]
        public double YMin
        {
            get
            {
                return this.ymin;
            }
            set
            {
                if(this.ymin!=value)
                {
                    this.ymin = value;
                    this.Invalidate();
                }
            }
        }

        [RefreshProperties(RefreshProperties.Repaint)]
        [DefaultValue(false)]
        public bool ShowPosition
        {
            get
            {
                return this.fshowpos;
            }
            set
            {
                if(value != this.fshowpos)
                {
                    this.fshowpos = value;
                    
                    // ShowPosition and ShowValue exclude each other: turning one on turns the
                    // other off, and either one makes OnPaint show the coordinates instead of
                    // Text.
                    if(this.fshowpos)
                        this.fshowvalue = false;

                    Invalidate();
                }
            }
        }

        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public bool ShowValue
        {
            get
            {
                return this.fshowvalue;
            }
            set
            {
                if(value != this.fshowvalue)
                {
                    this.fshowvalue = value;
                    
                    if(this.fshowvalue)
                        this.fshowpos = false;

                    this.Invalidate();
                }
            }
        }

        [DefaultValue(0)]
        [Editor(typeof(TrackRectangleFFValueEditor), typeof(UITypeEditor))]
        public RectangleFF Value
        {
            get
            {
                return this.fvalue;
            }
            set
            {
                // The setter copies each field into the track rectangle, so drags work on
                // ftrackrectangle and Value changes only on release.
                if(value != this.fvalue)
                {
                    this.fvalue = value;
                    this.ftrackrectangle.X = this.fvalue.X;
                    this.ftrackrectangle.Y = this.fvalue.Y;
                    this.ftrackrectangle.Width = this.fvalue.Width;
                    this.ftrackrectangle.Height = this.fvalue.Height;
                    // OnValueChanged is an empty virtual hook; it does not call ValueChanged
                    // subscribers, which run only from OnDropDownClose.
                    OnValueChanged(EventArgs.Empty);
                    Invalidate();
                }
            }
        }

        [Description("Raised when the Value displayed changes")]
        public event EventHandler ValueChanged
        {
            // Handlers are stored in ValueDropDownClosed, so they run on mouse release in
            // OnMouseUp and not when Value is set from code.
            add
            {
                this.ValueDropDownClosed += value;
            }
            remove
            {
                this.ValueDropDownClosed -= value;
            }
        }
        #endregion

        #region Overrides
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown( e);

            if(!this.fuserinput) return;

            // Capture keeps mouse moves and the release coming to this control when the pointer
            // leaves it. MoveTrackRect runs before mouse_down is set, so this press places the
            // anchor corner instead of resizing.
            this.Capture = true;
            MoveTrackRect(new Point(e.X, e.Y));
            this.mouse_down = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove (e);

            // Moves are ignored unless a drag started here while editing was allowed.
            if(!this.fuserinput || !this.mouse_down) return;
    
            MoveTrackRect(new Point(e.X, e.Y));
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            
            if(!this.fuserinput || !this.mouse_down) return;

            this.Capture = false;
            this.mouse_down = false;

            // A drag leftward or downward in world units leaves negative sizes; shifting the
            // origin by the size and negating the size covers the same area, with X and Y as the
            // minimum corner. Example: X = 6, Width = -4 becomes X = 2, Width = 4.
            if(this.ftrackrectangle.Width < 0){
                this.ftrackrectangle.X += this.ftrackrectangle.Width;
                this.ftrackrectangle.Width = -this.ftrackrectangle.Width;
            }

            if(this.ftrackrectangle.Height < 0){
                this.ftrackrectangle.Y += this.ftrackrectangle.Height;
                this.ftrackrectangle.Height = -this.ftrackrectangle.Height;
            }

            fvalue.X = this.ftrackrectangle.X;
            fvalue.Y = this.ftrackrectangle.Y;
            fvalue.Width = this.ftrackrectangle.Width;
            fvalue.Height = this.ftrackrectangle.Height;
            // Value is written field by field here, so its setter, with its comparison and
            // Invalidate, is bypassed.
            OnValueChanged(EventArgs.Empty);
            // This call is what notifies the ValueChanged subscribers.
            OnDropDownClose(EventArgs.Empty);
        }
        
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint (e);

            // The brush is created lazily and dropped by OnResize, so it is rebuilt on the next
            // paint; it is always gray, whatever BackColor is.
            if(this.backBrush == null)
            {
                this.backBrush = new SolidBrush(Color.Gray);
            }

            Rectangle trackrect = ClientRectangle;
            // Works on a copy so that normalizing a negative drag size for drawing leaves
            // ftrackrectangle unchanged.
            RectangleFF r = new RectangleFF(this.ftrackrectangle.X, this.ftrackrectangle.Y, this.ftrackrectangle.Width, this.ftrackrectangle.Height);

            if(r.Width < 0){
                r.X += r.Width;
                r.Width = -r.Width;
            }

            if(r.Height < 0){
                r.Y += r.Height;
                r.Height = -r.Height;
            }
         
            // World sizes scale by pixels per world unit. Example: with the range 0..10 on a
            // 100-pixel client, a Width of 5 draws 50 pixels wide.
            trackrect.Width  = (int)(r.Width/((float)XMax - (float)XMin)*(float)ClientRectangle.Width);
            trackrect.Height = (int)(r.Height/((float)YMax - (float)YMin)*(float)ClientRectangle.Height);
            
            // Position as a fraction of the range: X = 2.5 in the range 0..10 gives 0.25.
            float wnormx = ((float)r.X-(float)this.XMin)/((float)this.XMax - (float)this.XMin);
            float wnormy = ((float)r.Y-(float)this.YMin)/((float)this.YMax - (float)this.YMin);

            int wx = (int)(wnormx*(float)ClientRectangle.Width);
            // Screen Y runs downward, so the fraction is measured up from the bottom edge. Because
            // r.Y is the rectangle's lower edge, its pixel height is subtracted to reach the top.
            // Example: Y = 2.5 and Height = 5 on 100 pixels in the range 0..10 give 100 - 25 - 50
            // = 25.
            int wy = (int)((float)ClientRectangle.Height - wnormy*(float)ClientRectangle.Height) - trackrect.Height;

            // The clamps keep the top-left corner at least two pixels inside the right and bottom
            // edges. There is no lower clamp, so a rectangle left of XMin or reaching past YMax
            // starts outside the client area.
            if(wx>ClientRectangle.Width-2)
                wx=ClientRectangle.Width-2;

            if(wy>ClientRectangle.Height-2)
                wy=ClientRectangle.Height-2;

            trackrect.X = wx;
            trackrect.Y = wy;

            if(this.trackPen == null)
                this.trackPen = new Pen(Color.Black);

            string msg = this.Text;
            string s = null;
            RectangleF stringrect=new RectangleF();

            // Both ShowPosition and ShowValue show the normalized rectangle as (x, y, width,
            // height) with three significant digits in the current culture; otherwise Text is
            // drawn.
            if(this.fshowpos || this.fshowvalue || msg.Length>0)
            {
                if(fshowpos || fshowvalue)
                    s = "(" + r.X.ToString("G3") + ", " + r.Y.ToString("G3") + ", " + r.Width.ToString("G3") + ", " + r.Height.ToString("G3")+")";
                else
                    s = msg;

                SizeF sf= e.Graphics.MeasureString(s, this.Font);
                stringrect.Width = sf.Width;
                stringrect.Height = sf.Height;
                // Centres the text in the client area, where it can overlap the rectangle.
                stringrect.X = (ClientRectangle.Width - stringrect.Width)/2;
                stringrect.Y = (ClientRectangle.Height - stringrect.Height)/2;
            }


            // Draw the background
            e.Graphics.FillRectangle(backBrush, ClientRectangle);

            // draw track rect
            e.Graphics.DrawRectangle(trackPen, trackrect);

            e.Graphics.Flush();
    
            // draw the string
            if(s != null && s.Length>0)
                using(SolidBrush textBrush = new SolidBrush(ForeColor))
                    e.Graphics.DrawString(s, this.Font, textBrush, stringrect);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged (e);

            Invalidate();
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged (e);

            if(this.backBrush != null && !this.reusebrush)
            {
                this.backBrush.Dispose();
                this.backBrush = null;
            }
        }

        protected override void OnBackgroundImageChanged(EventArgs e)
        {
            base.OnBackgroundImageChanged (e);

            if(this.backBrush != null && !this.reusebrush)
            {
                this.backBrush.Dispose();
                this.backBrush = null;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize (e);

            // Unlike the colour handlers, this always drops the brush; OnPaint recreates it.
            if( this.backBrush != null )
            {
                this.backBrush.Dispose();
                this.backBrush = null;
            }
        }

        /// <summary>
        /// Empty hook called from the Value setter and from OnMouseUp; derived classes can override
        /// it.
        /// </summary>
        protected virtual void OnValueChanged(EventArgs e)
        {
        }

        /// <summary>
        /// Raises the ValueChanged handlers with a null sender.
        /// </summary>
        protected void OnDropDownClose(EventArgs e)
        {
            if(this.ValueDropDownClosed != null)
                this.ValueDropDownClosed(null, e);
        }
        #endregion
        
       private void MoveTrackRect(Point mousepoint)
        {
            Rectangle rcClient = ClientRectangle;

            // Points outside the client area are ignored, including the right and bottom edge
            // pixels that Rectangle.Contains excludes.
            if(rcClient.Contains(mousepoint))
            {
                float normwx = (float)mousepoint.X / (float)ClientRectangle.Width;
                // Inverts Y so that the top of the control maps to YMax. Example: on a 100x100
                // client with the range 0..10, the mouse at (25, 75) gives the fractions 0.25 and
                // 0.25, which is the world point (2.5, 2.5).
                float normwy = ((float)rcClient.Height - (float)mousepoint.Y) / ClientRectangle.Height;

                float x = (float) (normwx*(float)(xmax-xmin)) + (float)xmin;
                float y = (float) (normwy*(float)(ymax-ymin)) + (float)ymin;
                
                // During a drag the comparison is against the anchor, so the point becomes the
                // moving corner and the size is its offset from the anchor; without a drag the
                // point becomes the new anchor.
                if(x != this.ftrackrectangle.X || y != this.ftrackrectangle.Y)
                {
                    if(this.mouse_down)
                    {
                        this.ftrackrectangle.Width = x - this.ftrackrectangle.X;
                        this.ftrackrectangle.Height = y - this.ftrackrectangle.Y;
                    }
                    else
                    {
                        this.ftrackrectangle.X = x;
                        this.ftrackrectangle.Y = y;
                    }
                    
                    Invalidate();
                }
            }
        }
	}
}
