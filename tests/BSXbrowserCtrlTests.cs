/*
 * Drives a BSXbrowserCtrl subclass through simulated clicks, mouse moves and off-screen rendering.
 * The tests check the (anim, frame) pair each change event reports and the colours painted in the
 * thumbnail grid. Each test builds a fresh Browser that loads four anims over five solid 8 x 8
 * frames, so a cell's colour tells which frame is drawn there. Cells are taken to be 80 px
 * squares, three to a row.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace BSXAnimBrowser.Tests
{
    public class BSXbrowserCtrlTests
    {
        static readonly Color[] Colours = { Color.Red, Color.Lime, Color.Blue, Color.Yellow, Color.Magenta };

        //250 wide: 3 boxes of 80 a row
        class Browser : BSXbrowserCtrl
        {
            /// <summary>
            /// Holds the latest (selectedAnim, selectedFrame) from the event; it stays null until
            /// the event fires.
            /// </summary>
            public Tuple<int, int> last;

            public Browser()
            {
                Size = new Size(250, 400);
                MyAnimChangedDelegate += (s, e) =>
                {
                    EventArgsBSX sel = (EventArgsBSX)e;
                    last = Tuple.Create(sel.selectedAnim, sel.selectedFrame);
                };
                //anims 0 walk [0,1], 1 idle [2], 2 run [4,3,2,1,0], 3 jump [3]
                int[] frames = Colours.SelectMany(c => BsxFile.Frame(8, 8, new Rectangle(0, 0, 8, 8), c)).ToArray();
                Assert.True(LoadBSX(BsxFile.Write(Colours.Length, frames,
                    4, "walk", 2, new[] { 0, 1 }, "idle", 1, 2, "run", 5, new[] { 4, 3, 2, 1, 0 }, "jump", 1, 3)));
            }

            public void ClickAt(int x, int y, MouseButtons button = MouseButtons.Left)
            {
                // Calls the protected handler directly, so no shown window or real input is
                // needed.
                OnMouseClick(new MouseEventArgs(button, 1, x, y, 0));
            }

            public void MoveTo(int x, int y)
            {
                OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, x, y, 0));
            }

            //the colour the control draws at the centre of box (col,row)
            public Color CellCentre(int col, int row)
            {
                // Renders the control off-screen and samples the middle of a cell, e.g. (1,1)
                // reads pixel (120,120).
                Bitmap bmp = new Bitmap(Width, Height);
                DrawToBitmap(bmp, new Rectangle(0, 0, Width, Height));
                return bmp.GetPixel(col * 80 + 40, row * 80 + 40);
            }
        }

        [Fact]
        public void LoadLaysOutFirstFramesAsThumbnails()
        {
            Browser b = new Browser();

            // The test expects two rows of 80 for four anims plus a further 80, 240 in all.
            Assert.Equal(2 * 80 + 80, b.AutoScrollMinSize.Height);
            // The first frame index of walk, idle, run and jump; anim ii sits at column ii % 3,
            // row ii / 3, so jump is at (0,1).
            int[] firstFrames = { 0, 2, 4, 3 };
            for (int ii = 0; ii < firstFrames.Length; ii++)
                Assert.Equal(Colours[firstFrames[ii]].ToArgb(), b.CellCentre(ii % 3, ii / 3).ToArgb());

            //a file with fewer anims, loaded while anim 2 is open, starts with nothing selected
            b.ClickAt(200, 40);
            // The click at (200,40) opened anim 2; the new file holds only one anim, and the event
            // is expected to report -1, -1.
            Assert.True(b.LoadBSX(BsxFile.Write(1, BsxFile.Frame(8, 8, new Rectangle(0, 0, 8, 8), Color.Red), 1, "one", 1, 0)));
            Assert.Equal(Tuple.Create(-1, -1), b.last);
        }

        [Fact]
        public void HoverAnimatesTheThumbnail()
        {
            Browser b = new Browser();
            // A small interval lets the hover animation step within the 5 s wait below.
            b.thumbAnimInterval = 10;
            // (40,40) is the middle of cell (0,0), walk, whose frames are 0 and then 1.
            b.MoveTo(40, 40);

            Stopwatch sw = Stopwatch.StartNew();
            // Pumps messages so timer ticks can run, stopping when frame 1's colour shows or after
            // 5000 ms.
            while (b.CellCentre(0, 0).ToArgb() != Colours[1].ToArgb() && sw.ElapsedMilliseconds < 5000)
                Application.DoEvents();
            Assert.Equal(Colours[1].ToArgb(), b.CellCentre(0, 0).ToArgb());
        }

        [Fact]
        public void LeftClickOpensAnAnim()
        {
            Browser b = new Browser();
            b.ClickAt(200, 40);
            // Column 2 of row 0 is anim 2; only the anim is opened, so the frame is -1.
            Assert.Equal(Tuple.Create(2, -1), b.last);
        }

        [Fact]
        public void LeftClickBelowTheHeaderSelectsAFrame()
        {
            Browser b = new Browser();
            b.ClickAt(200, 40);
            b.ClickAt(120, 200); //column 1 of the second frame row
            // Frame 4 is expected: below an 80 px header, y 200 is the second frame row, which
            // starts at index 3, and column 1 adds one.
            Assert.Equal(Tuple.Create(2, 4), b.last);
        }

        [Fact]
        public void HeaderClickAndRightClickGoBack()
        {
            Browser b = new Browser();
            b.ClickAt(200, 40);
            // A click at (10,10), inside the header, is expected to close the anim.
            b.ClickAt(10, 10);
            Assert.Equal(Tuple.Create(-1, -1), b.last);

            b.ClickAt(200, 40);
            b.ClickAt(120, 200, MouseButtons.Right);
            Assert.Equal(Tuple.Create(-1, -1), b.last);
        }

        [Fact]
        public void AnimOnlyModeStaysInTheAnimGrid()
        {
            Browser b = new Browser();
            // With frame selection off, clicking anim 1 and then anim 2 reports each one, so the
            // anim grid stays in place.
            b.canSelectFrames = false;
            b.ClickAt(120, 40);
            Assert.Equal(Tuple.Create(1, -1), b.last);
            b.ClickAt(200, 40);
            Assert.Equal(Tuple.Create(2, -1), b.last);
        }

        [Fact]
        public void SetAndRemoveSelectionRaiseTheEvent()
        {
            Browser b = new Browser();
            b.SetSelection(2, 3);
            Assert.Equal(Tuple.Create(2, 3), b.last);
            b.RemoveSelection();
            Assert.Equal(Tuple.Create(-1, -1), b.last);
        }

        [Fact]
        public void FailedLoadShowsNoThumbnail()
        {
            Browser b = new Browser();
            // After the failed load, cell (0,0) is expected to be DarkGray instead of walk's red
            // thumbnail.
            Assert.False(b.LoadBSX("missing.bsx"));
            Assert.Equal(Color.DarkGray.ToArgb(), b.CellCentre(0, 0).ToArgb());
        }
    }
}
