using System;
using System.Drawing;
using System.IO;
using System.Text;

namespace BSXAnimBrowser.Tests
{
    //writes BSX files for the tests into a temporary folder
    static class BsxFile
    {
        //"BSX1", then each item: an int32, int32s, or a string as length and UTF-8 bytes
        public static string Write(params object[] items)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bsx");
            using (BinaryWriter bw = new BinaryWriter(File.Create(path)))
            {
                bw.Write(Encoding.ASCII.GetBytes("BSX1"));
                foreach (object o in items)
                {
                    if (o is string s)
                    {
                        bw.Write(Encoding.UTF8.GetByteCount(s));
                        bw.Write(Encoding.UTF8.GetBytes(s));
                    }
                    else if (o is int[] values)
                    {
                        foreach (int v in values)
                            bw.Write(v);
                    }
                    else
                        bw.Write((int)o);
                }
            }
            return path;
        }

        //a w x h frame: colour inside opaque, transparent elsewhere
        public static int[] Frame(int w, int h, Rectangle opaque, Color colour)
        {
            int[] values = new int[2 + w * h];
            values[0] = w;
            values[1] = h;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    values[2 + x + y * w] = opaque.Contains(x, y) ? colour.ToArgb() : 0;
            return values;
        }
    }
}
