/*
 * Checks SpriteLoader.Open on files written by BsxFile. The tests cover anims sharing Frame
 * objects by index, UTF-8 names, opaque bounding boxes, the refusal of each malformed file
 * together with clearing the previous load, and PaintCentered putting the opaque box's centre on
 * the target point.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;

namespace BSXAnimBrowser.Tests
{
    public class SpriteLoaderTests
    {
        //6 x 5 frame, opaque only in (1,2)-(4,3)
        static readonly int[] Margin = BsxFile.Frame(6, 5, new Rectangle(1, 2, 4, 2), Color.Red);
        /// <summary>
        /// No pixel is opaque, so maxX stays -1 and BBox_real is left as Rectangle.Empty.
        /// </summary>
        static readonly int[] Clear = BsxFile.Frame(2, 2, Rectangle.Empty, Color.Red);

        static SpriteLoader Load(string path)
        {
            SpriteLoader sprites = new SpriteLoader();
            Assert.True(sprites.Open(path));
            return sprites;
        }

        [Fact]
        public void OpenReadsAnimsOverSharedFrames()
        {
            // The é makes the name's byte length (5) differ from its character count (4), so the
            // name is read as UTF-8 bytes.
            SpriteLoader sprites = Load(BsxFile.Write(2, Margin, Clear, 2, "walk", 3, new[] { 0, 1, 0 }, "idlé", 1, 1));

            Assert.True(sprites.bLoaded);
            Assert.Equal(new[] { "walk", "idlé" }, sprites.anims.Select(a => a.name));
            Assert.Equal(new[] { 3, 1 }, sprites.anims.Select(a => a.aframes.Count));
            // Indices point into one frame table, so repeated indices give the same Frame
            // instance.
            Assert.Same(sprites.anims[0].aframes[0].frame, sprites.anims[0].aframes[2].frame);
            Assert.Same(sprites.anims[0].aframes[1].frame, sprites.anims[1].aframes[0].frame);
            // The opaque pixels span x 1..4 and y 2..3, so FromLTRB(1,2,5,4) gives (1,2,4,2).
            Assert.Equal(new Rectangle(1, 2, 4, 2), sprites.anims[0].aframes[0].frame.BBox_real);
            Assert.Equal(Rectangle.Empty, sprites.anims[1].aframes[0].frame.BBox_real);
        }

        [Fact]
        public void OpenRefusesBadFilesAndDropsTheLastLoad()
        {
            string good = BsxFile.Write(1, Margin, 1, "walk", 1, 0);
            string badSignature = good + ".bad";
            byte[] bytes = File.ReadAllBytes(good);
            bytes[3] = (byte)'2';
            File.WriteAllBytes(badSignature, bytes);

            // Cases in order: no file, "BSX2" header, a 2 x 2 frame with one pixel, a 10-byte name
            // with no bytes, then negative frame count, width, anim count and aframe count, and an
            // index past the table.
            string[] bad =
            {
                Path.Combine(Path.GetTempPath(), "missing.bsx"),
                badSignature,
                BsxFile.Write(1, 2, 2, 5), //ends inside the pixels
                BsxFile.Write(0, 1, 10), //ends inside the name
                BsxFile.Write(-1),
                BsxFile.Write(1, -2, 2),
                BsxFile.Write(0, -1),
                BsxFile.Write(0, 1, "walk", -1),
                BsxFile.Write(1, Margin, 1, "walk", 1, 1), //frame index outside the table
            };
            foreach (string path in bad)
            {
                // Each case starts from a good load, so the asserts show that a failed Open clears
                // what was loaded.
                SpriteLoader sprites = Load(good);
                Assert.False(sprites.Open(path), path);
                Assert.False(sprites.bLoaded);
                Assert.Empty(sprites.anims);
            }
        }

        [Fact]
        public void PaintCenteredPutsTheOpaqueCentreOnThePoint()
        {
            Frame f = Load(BsxFile.Write(1, Margin, 1, "walk", 1, 0)).anims[0].aframes[0].frame;
            Bitmap bmp = new Bitmap(40, 20);
            // left = 20 - 1 - 2 = 17 and top = 10 - 2 - 1 = 7, so the opaque pixels land at x
            // 18..21, y 9..10.
            using (Graphics g = Graphics.FromImage(bmp))
                f.PaintCentered(g, 20, 10);

            //the 4 x 2 opaque block spans x 18..21 and y 9..10, centred on (20,10)
            for (int y = 0; y < bmp.Height; y++)
                for (int x = 0; x < bmp.Width; x++)
                    Assert.Equal(x >= 18 && x < 22 && y >= 9 && y < 11, bmp.GetPixel(x, y).A != 0);
        }
    }
}
