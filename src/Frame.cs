using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace BSXAnimBrowser
{
    //one picture of the frame table
    public class Frame
    {
        public Rectangle BBox_real; //tight box of the pixels that are not transparent
        private Bitmap m_bitmap;

        //reads w x h ARGB pixels, rows top to bottom
        public Frame(int w, int h, BinaryReader br)
        {
            m_bitmap = new Bitmap(w, h, PixelFormat.Format32bppArgb);
            int minX = w, minY = h, maxX = -1, maxY = -1;

            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int argb = br.ReadInt32();
                    m_bitmap.SetPixel(x, y, Color.FromArgb(argb));
                    if ((argb >> 24) == 0) //alpha 0 = transparent
                        continue;
                    if (x < minX) minX = x;
                    if (y < minY) minY = y;
                    if (x > maxX) maxX = x;
                    if (y > maxY) maxY = y;
                }
            }

            if (maxX >= 0)
                BBox_real = Rectangle.FromLTRB(minX, minY, maxX + 1, maxY + 1);
        }

        //draws so that the centre of BBox_real lands on (x,y) of g's current transform
        public void PaintCentered(Graphics g, int x, int y)
        {
            float left = x - BBox_real.X - BBox_real.Width / 2f;
            float top = y - BBox_real.Y - BBox_real.Height / 2f;
            g.DrawImage(m_bitmap, left, top, m_bitmap.Width, m_bitmap.Height);
        }
    }
}
