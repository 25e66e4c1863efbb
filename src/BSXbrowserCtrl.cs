using System;
using System.Drawing;
using System.Windows.Forms;

namespace BSXAnimBrowser
{
    public partial class BSXbrowserCtrl : UserControl
    {
        public float maxScaling
        {
            get { return m_maxScale;  }
            set { m_maxScale = value; }
        }
        public int thumbAnimInterval
        {
            // Interval is in milliseconds and must be positive for the Forms timer.
            get { return m_localTimer.Interval; }
            set { m_localTimer.Interval = value; }
        }
        //private vars
        private int m_lastScrollPosY = 0;
        private int m_boxesCntX = 0;
        private int m_boxesCntY = 0;
        public SpriteLoader sprites = new SpriteLoader();
        private int m_selectedAnimIdx = 0;
        private int m_selectedFrameIdx = 0;
        private int m_animBoxSize = 80; //the box that encapsulates an anim thumbnail
        private bool m_canSelectFrames = true; //is that allowed to select ingame frames
        private float m_maxScale = 2f; //the max additional scaleing of the frame
        private Size m_gridSize;
        private Timer m_localTimer;
        private int m_localTimerCounter = 0;
        private int m_hoveredAnim = -1;

        public int animBoxSize
        {
            get { return m_animBoxSize; }
            // The layout depends on box size, so columns, rows and scroll height are recomputed.
            set { m_animBoxSize = value; Invalidate(); ComputeSizes(); }
        }
        public bool canSelectFrames //if true than user can access to ingame frames (othervise only the anims)
        {
            get { return m_canSelectFrames; }
            set { m_canSelectFrames = value;    Invalidate(); }
        }

        //constructor
        public BSXbrowserCtrl()
        {
            InitializeComponent();

            DoubleBuffered = true; //avoid drawing flickering
            ResizeRedraw = true;
            
            // Width 0 disables horizontal scrolling. The height is replaced by ComputeSizes once
            // sprites load.
            AutoScrollMinSize = new Size(0, Height);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true); // reduces flickering
            Dock = System.Windows.Forms.DockStyle.Fill;
            m_gridSize = new Size(Width,Height);
            m_selectedAnimIdx = -1; //none selected
            m_selectedFrameIdx = -1; //none selected
            m_canSelectFrames = true;

            //-----------------------------
            //local timer
            m_localTimer = new Timer(); //timer to animate the anim thumbnails
            m_localTimer.Interval = 500;    //half second interval
            m_localTimer.Start();
            // A Forms timer ticks on this thread's message loop, so subscribing after Start misses
            // no tick.
            m_localTimer.Tick += M_localTimer_Tick; //on tick
            m_localTimerCounter = 0;
            m_hoveredAnim = -1; //none
            //-----------------------------
        }

        private void M_localTimer_Tick(object sender,EventArgs e)
        {
            m_localTimerCounter++;
            // Keeps the counter bounded. Only its value modulo a frame count is used.
            if (m_localTimerCounter >= 100)
                m_localTimerCounter = 0;

            //animate only current mouse-hovered anim-thumbnail
            if (m_hoveredAnim >= 0)
                Invalidate();
        }
        //function to compute position and layout

        private void ComputeSizes()
        {
            // There is no layout without sprites. The counts stay as they were until something is
            // loaded.
            if (sprites.bLoaded == false)
                return;

            if (m_canSelectFrames && m_selectedAnimIdx >= 0)
            {
                // Math.Max keeps at least one column, so the divisions below never divide by zero
                // when the control is narrower than one box.
                m_boxesCntX = Math.Max(1, Width / m_animBoxSize); //how many box can we put on one row of the width
                // Frames need ceil(count / perRow) rows. With Width 250 and box 80 that is 3 per
                // row, so 7 frames give 2 full rows plus 1 leftover, making 3 rows.
                m_boxesCntY = sprites.anims[m_selectedAnimIdx].aframes.Count / m_boxesCntX; // how many of these anim boxes can we put on a column
                if (sprites.anims[m_selectedAnimIdx].aframes.Count % m_boxesCntX > 0) //is there any leftover?
                    m_boxesCntY++; //add another line for the leftover boxes

                m_gridSize.Width = m_boxesCntX * m_animBoxSize;
                // One extra box height is added for the header row that sits above the frame grid.
                // The 3 rows above give 3*80+80 = 320.
                m_gridSize.Height = m_boxesCntY * m_animBoxSize + m_animBoxSize; // total height size of anim boxes
            }
            else
            {
                m_boxesCntX = Math.Max(1, Width / m_animBoxSize); //how many box can we put on one row of the width
                m_boxesCntY = sprites.anims.Count / m_boxesCntX; // how many of these anim boxes can we put on a column
                if (sprites.anims.Count % m_boxesCntX > 0) //is there any leftover?
                    m_boxesCntY++; //add another line for the leftover boxes

                m_gridSize.Width = m_boxesCntX * m_animBoxSize;
                m_gridSize.Height = m_boxesCntY * m_animBoxSize + m_animBoxSize; // total height size of anim boxes
            }

            // A zero width leaves only vertical scrolling. The height covers every row plus the
            // extra box row.
            AutoScrollMinSize = new Size(0, m_gridSize.Height);
        }
        public bool LoadBSX(string path)
        {
            bool b = sprites.Open(path);

            // The old selection may not exist in the new file, so nothing is selected after a load.
            m_selectedAnimIdx = -1;
            m_selectedFrameIdx = -1;

            // Recomputed even if Open failed. ComputeSizes then returns early unless the loader
            // reports loaded.
            ComputeSizes();
            Invalidate();

            OnAnimChanged(new EventArgsBSX(m_selectedAnimIdx, m_selectedFrameIdx));

            return b;
        }
        //change anim-frame selection
        public void SetSelection(int animIdx,int frameIdx)
        {
            //no anim there just can select
            if (animIdx <0 && frameIdx>=0)
            {
                m_selectedAnimIdx = -1; //none selected
                m_selectedFrameIdx = -1; //none selected
                return;
            }

            int scrly = 0;

            if (animIdx >= 0 && frameIdx >= 0) //in this case we can select frames
                scrly = (frameIdx / m_boxesCntX) * m_animBoxSize;

            m_selectedAnimIdx = animIdx;
            m_selectedFrameIdx = frameIdx;

            ComputeSizes();

            AutoScrollPosition = new Point(0, scrly); //go to the begining

            Invalidate();

            //----On anim changed----
            OnAnimChanged(new EventArgsBSX(m_selectedAnimIdx, m_selectedFrameIdx));
        }
        public void RemoveSelection()
        {
            int scrly = 0;

            // Scrolls so the row of the anim that was open comes to the top of the anim grid.
            if (m_selectedAnimIdx >= 0) //in this case we can select frames
                scrly = (m_selectedAnimIdx / m_boxesCntX) * m_animBoxSize;

            m_selectedAnimIdx = -1; //-1-> not selected
            m_selectedFrameIdx = -1;

            ComputeSizes();

            AutoScrollPosition = new Point(0, scrly); //go to the begining

            Invalidate();

            //----On anim changed----
            OnAnimChanged(new EventArgsBSX(m_selectedAnimIdx, m_selectedFrameIdx));
        }

        //-----------------------
        //access for user events
        public class EventArgsBSX : EventArgs
        {
            private int m_selectedAnim;
            private int m_selectedFrame;

            public EventArgsBSX(int selanm, int selframe)
            {
                m_selectedAnim = selanm;
                m_selectedFrame = selframe;
            }

            public int selectedAnim
            {
                get { return m_selectedAnim; }
            }

            public int selectedFrame
            {
                get { return m_selectedFrame; }
            }
        }
        //user can use
        public event EventHandler MyAnimChangedDelegate;

        /// <summary>
        /// The host always receives the current selection fields. The passed argument is not
        /// forwarded. -1 means none.
        /// </summary>
        protected virtual void OnAnimChanged(EventArgs e)
        {
            if (MyAnimChangedDelegate != null)
            {
                MyAnimChangedDelegate(this, new EventArgsBSX(m_selectedAnimIdx, m_selectedFrameIdx));
            }
        }
        //--------------

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (m_selectedAnimIdx >= 0)
            {
                // While an anim is open no thumbnail is animated, and the timer stops forcing
                // repaints.
                m_hoveredAnim = -1;
                return;
            }

            //make an additional translation to the position by the inverse curr scoll pos
            Point localpp = new Point(e.X - AutoScrollPosition.X, e.Y - AutoScrollPosition.Y);

            int bXidx = localpp.X / m_animBoxSize;
            int bYidx = localpp.Y / m_animBoxSize;

            int bIdxOffsetGlobal = bXidx + bYidx * m_boxesCntX;

            //frame boxes are less than the full window width
            if (bXidx >= m_boxesCntX || bYidx >= m_boxesCntY)
            {
                m_hoveredAnim = -1; //none
                return;
            }

            if (m_selectedAnimIdx == -1)
            {
                if (bIdxOffsetGlobal >= sprites.anims.Count) //there isn't as much
                {
                    m_hoveredAnim = -1; //none
                    return;
                }

                //we are inside the control bottoms and there are boxes
                m_hoveredAnim = bIdxOffsetGlobal;
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            m_hoveredAnim = -1; //none
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            e.Graphics.ResetTransform();
            e.Graphics.Clear(System.Drawing.Color.DarkGray);

            if(sprites.bLoaded==false)
            {
                Rectangle rc = new Rectangle(0, 0, Width, Height);
                e.Graphics.FillRectangle(Brushes.DarkGray, rc);
                using (Font fnt = new Font("Arial", 8, FontStyle.Regular))
                    e.Graphics.DrawString("Sprites not loaded!", fnt, Brushes.Red, 0, 0);
                return;
            }

            //0.) save last scrool pos if we are in anim scrolling mode
            if (m_selectedAnimIdx < 0)
                m_lastScrollPosY = -AutoScrollPosition.Y;

            //1.) DRAW BACKGROUND
            Brush darkBrush = new SolidBrush(Color.FromArgb(80, 80, 80));
            Brush lightBrush = new SolidBrush(Color.FromArgb(100, 100, 100));
            Font labelFont = new Font("arial", 6);

            //2.) DRAW ANIM BOXES
            if (m_selectedAnimIdx < 0 || m_canSelectFrames==false) //we just work with anims - not with selection of frames
            {
                for (int ii = 0; ii < sprites.anims.Count; ii++)
                {
                    //adjust position with scrolling (only y shifting)
                    int px = (AutoScrollPosition.X) + (ii % m_boxesCntX) * m_animBoxSize;
                    int py = (AutoScrollPosition.Y) + (ii / m_boxesCntX) * m_animBoxSize;
                                        
                    Brush curb = lightBrush;
                    // Shifting the column parity by the row parity gives a checkerboard. For
                    // example, ii=4 with 3 per row is col 1, row 1, so (1+1)%2=0 and it gets darkBrush.
                    if ((((ii % m_boxesCntX) + ((ii / m_boxesCntX) % 2)) % 2) == 0)
                        curb = darkBrush;

                    Rectangle rc = new Rectangle(px, py, m_animBoxSize, m_animBoxSize);
                    
                    // The clip limits the fill, thumbnail and label to this cell.
                    e.Graphics.SetClip(rc);
                    e.Graphics.FillRectangle(curb, rc);

                    //DRAW ANIM OR THUMBNAIL
                    if (sprites.anims[ii].aframes.Count > 0)
                    {
                        //get frame (with animation index)
                        Frame f = sprites.anims[ii].aframes[0].frame;

                        //animate if it is in hover movement
                        if (m_hoveredAnim == ii)
                        {
                            // The counter runs 0..99. For example, counter 37 with 5 frames shows
                            // frame 2.
                            int localAnimIdx = (m_localTimerCounter % sprites.anims[ii].aframes.Count);
                           
                            f = sprites.anims[ii].aframes[localAnimIdx].frame;
                        }

                        // Fits the larger side of the frame's box into one cell. A 20px frame in
                        // an 80px box would scale by 4, which the cap below clamps to m_maxScale.
                        float scale = (float)m_animBoxSize / Math.Max(f.BBox_real.Width, f.BBox_real.Height); //scale it to the size of the box
                        
                        if (scale > m_maxScale)
                            scale = m_maxScale;

                        // reset/pre/post scaling and translating
                        e.Graphics.TranslateTransform(px + rc.Width / 2, py + rc.Height / 2);
                        e.Graphics.ScaleTransform(scale, scale);
                        f.PaintCentered(e.Graphics,0,0);
                        e.Graphics.ResetTransform();

                        e.Graphics.DrawString(ii.ToString()+"."+sprites.anims[ii].name, labelFont, Brushes.Black, rc.X, rc.Bottom - 10);
                    }

                    // Reached only when frames cannot be selected, since otherwise an anim
                    // selection switches the view to frame mode.
                    if (ii == m_selectedAnimIdx)
                        using (Pen pen = new Pen(Brushes.Red, 3))
                            e.Graphics.DrawRectangle(pen, new Rectangle(px + 1, py + 1, m_animBoxSize - 3, m_animBoxSize - 3));


                    px += m_animBoxSize;
                }
            }

            //3.) DRAW FRAME BOXES
            if(m_selectedAnimIdx >= 0 && m_canSelectFrames) //need the anim boxes
            {
                //3.a.) draw back anim frame at the top
                if (sprites.anims[m_selectedAnimIdx].aframes.Count > 0)
                {
                    int xx = AutoScrollPosition.X;
                    int yy = AutoScrollPosition.Y;
                    
                    // Drawn one pixel short so the header box stays visibly apart from the first
                    // frame row.
                    e.Graphics.FillRectangle(darkBrush, xx,yy,Width,m_animBoxSize-1); //a square thingy

                    sprites.anims[m_selectedAnimIdx].aframes[0].frame.PaintCentered(e.Graphics, xx + m_animBoxSize / 2,yy + m_animBoxSize / 2);
                    e.Graphics.DrawString(m_selectedAnimIdx.ToString() + "." + sprites.anims[m_selectedAnimIdx].name, labelFont, Brushes.Black, m_animBoxSize, yy+1);
                    e.Graphics.DrawString("Click or RMB-back", labelFont, Brushes.DarkRed, xx+m_animBoxSize, yy + 12);
                }

                //3.b.) draw frames
                for (int ii = 0; ii < sprites.anims[m_selectedAnimIdx].aframes.Count; ii++)
                {
                    int px = (AutoScrollPosition.X) + (ii % m_boxesCntX) * m_animBoxSize;
                    // Shifted down one box to leave room for the header row.
                    int py = (AutoScrollPosition.Y) + (ii / m_boxesCntX) * m_animBoxSize + m_animBoxSize;

                    Brush curb = lightBrush;
                    if ((((ii % m_boxesCntX) + ((ii / m_boxesCntX) % 2)) % 2) == 0)
                        curb = darkBrush;

                    Rectangle rcd = new Rectangle(px, py, m_animBoxSize, m_animBoxSize);

                    e.Graphics.SetClip(rcd);
                    e.Graphics.FillRectangle(curb, rcd);

                    //border
                    if (ii == m_selectedFrameIdx)
                        using (Pen pen = new Pen(Brushes.Red, 3))
                            e.Graphics.DrawRectangle(pen, new Rectangle(px + 1, py + 1, m_animBoxSize - 3, m_animBoxSize - 3));

                    //DRAW FRAME
                    Frame f = sprites.anims[m_selectedAnimIdx].aframes[ii].frame;
                    float scale = (float)m_animBoxSize / Math.Max(f.BBox_real.Width, f.BBox_real.Height); //scale it to the size of the box

                    if (scale > m_maxScale)
                        scale = m_maxScale;

                    // reset/pre/post scaling and translating
                    e.Graphics.TranslateTransform(px + rcd.Width / 2, py + rcd.Height / 2);
                    e.Graphics.ScaleTransform(scale, scale);
                    f.PaintCentered(e.Graphics, 0, 0);
                    e.Graphics.ResetTransform();

                    e.Graphics.DrawString(ii.ToString(), labelFont, Brushes.Black, rcd.X, rcd.Bottom - 10);
                }
            }
            lightBrush.Dispose();
            darkBrush.Dispose();
            labelFont.Dispose();
            //---DONE DRAW---
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // A width change can change the column count and with it the rows and scroll height.
            ComputeSizes();

            Invalidate();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);

            //make an additional translation to the position by the inverse curr scoll pos
            Point localpp = new Point(e.X - AutoScrollPosition.X, e.Y - AutoScrollPosition.Y);
                       
            //handle selection
            if(e.Button==MouseButtons.Right) //remove selection
            {
                m_selectedAnimIdx = -1; //-1-> not selected
                m_selectedFrameIdx = -1;

                ComputeSizes();

                // Restores the anim-grid scroll offset saved in OnPaint before the frames were
                // opened.
                AutoScrollPosition = new Point(0, m_lastScrollPosY); //go to the begining

                Invalidate();
                    //----On anim changed----
                    OnAnimChanged(new EventArgsBSX(m_selectedAnimIdx, m_selectedFrameIdx));
            }
            else if (e.Button == MouseButtons.Left) //left click
            {
                int bXidx = localpp.X / m_animBoxSize;
                int bYidx = localpp.Y / m_animBoxSize;

                int bIdxOffsetGlobal = bXidx + bYidx * m_boxesCntX;
                
                //--anim selection---
                if (m_selectedAnimIdx == -1 || m_canSelectFrames==false)
                {
                    //frame boxes are less than the full window width
                    if (bXidx >=m_boxesCntX || bYidx >= m_boxesCntY)
                    {
                        // A click outside the grid drops the anim selection.
                        bIdxOffsetGlobal = -1;
                        m_selectedAnimIdx = -1;
                        Invalidate();
                        OnAnimChanged(new EventArgsBSX(m_selectedAnimIdx, m_selectedFrameIdx));
                        return;
                    }

                    if(bIdxOffsetGlobal >= sprites.anims.Count) //there isn't as much
                    {
                        m_selectedAnimIdx = -1;
                        Invalidate();
                        OnAnimChanged(new EventArgsBSX(m_selectedAnimIdx, m_selectedFrameIdx));
                        return;
                    }
                              
                    m_selectedAnimIdx = bIdxOffsetGlobal;

                    ComputeSizes();

                    //always show from start
                    if (m_canSelectFrames==true)
                        AutoScrollPosition = new Point(0, 0); //go to the begining

                    Invalidate();

                    //----On anim changed----
                    OnAnimChanged(new EventArgsBSX(m_selectedAnimIdx, m_selectedFrameIdx));
                }
                //---frame sellection----
                else if (m_selectedAnimIdx >= 0 && m_canSelectFrames==true) //select an anim and there are frames....
                {
                    // The top box row in content coordinates is the header. A click there leaves
                    // frame mode and returns to the anim grid.
                    if(localpp.Y < m_animBoxSize) //upper box selected -> "back" to anim selection
                    {
                        m_selectedAnimIdx = -1; //-1-> not selected
                        m_selectedFrameIdx = -1;

                        ComputeSizes();

                        AutoScrollPosition = new Point(0, m_lastScrollPosY); //go to the begining

                        Invalidate();
                        //----On anim changed----
                        OnAnimChanged(new EventArgsBSX(m_selectedAnimIdx, m_selectedFrameIdx));

                        return;
                    }

                    //frame boxes are less than the full window width
                    if (bXidx >= m_boxesCntX || bYidx >= (m_boxesCntY+1))
                    {
                        bIdxOffsetGlobal = -1;
                        m_selectedFrameIdx = -1;
                        Invalidate();
                        OnAnimChanged(new EventArgsBSX(m_selectedAnimIdx, m_selectedFrameIdx));
                        return;
                    }

                    // Frames are drawn one row lower than their index implies, so the header row's
                    // worth of boxes (m_boxesCntX) is taken off. With 3 per row, a click on column
                    // 1 of content row 2 gives 1+2*3 = 7, which is frame 4.
                    bIdxOffsetGlobal = bIdxOffsetGlobal - m_boxesCntX; //subtrach the anim selector boxes

                    if (bIdxOffsetGlobal >= sprites.anims[m_selectedAnimIdx].aframes.Count) //there isn't as much
                        return;

                    m_selectedFrameIdx = bIdxOffsetGlobal;

                    ComputeSizes();
                    Invalidate();

                    //----On anim changed----
                    OnAnimChanged(new EventArgsBSX(m_selectedAnimIdx, m_selectedFrameIdx));
                }
            }
        }        
    }
}
