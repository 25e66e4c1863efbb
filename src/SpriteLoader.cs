using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace BSXAnimBrowser
{
    //one frame of an anim, pointing into the frame table
    public class AFrame
    {
        public Frame frame;
    }

    public class Anim
    {
        public string name;
        public List<AFrame> aframes = new List<AFrame>();
    }

    //reads a BSX file: frame table, then the anims that use it
    public class SpriteLoader
    {
        public bool bLoaded = false;
        public List<Anim> anims = new List<Anim>();

        /// <summary>
        /// Returns true only when the whole file parsed; on false, bLoaded is false and anims is
        /// empty.
        /// </summary>
        public bool Open(string path)
        {
            //whatever was loaded before is dropped, also when this load fails
            bLoaded = false;
            anims = new List<Anim>();

            try
            {
                using (BinaryReader br = new BinaryReader(File.OpenRead(path)))
                {
                    // A file shorter than four bytes gives a shorter string here and is refused as
                    // well.
                    if (Encoding.ASCII.GetString(br.ReadBytes(4)) != "BSX1")
                        return false;

                    // The frame table comes first because the anims refer to it by index.
                    Frame[] frames = new Frame[ReadCount(br)];
                    for (int ii = 0; ii < frames.Length; ii++)
                    {
                        int w = ReadCount(br);
                        // Frame is handed the reader right after the width and height, so its
                        // reads must follow them.
                        frames[ii] = new Frame(w, ReadCount(br), br);
                    }

                    // The anims are collected apart and only stored once all of them parsed, so a
                    // failure midway leaves anims empty.
                    List<Anim> loaded = new List<Anim>();
                    int animCnt = ReadCount(br);
                    for (int ii = 0; ii < animCnt; ii++)
                    {
                        Anim a = new Anim();
                        int nameLen = ReadCount(br);
                        // ReadBytes returns fewer bytes at the end of the stream instead of
                        // throwing, hence the length check.
                        byte[] name = br.ReadBytes(nameLen);
                        if (name.Length != nameLen) //file ended inside the name
                            return false;
                        a.name = Encoding.UTF8.GetString(name);

                        int aframeCnt = ReadCount(br);
                        for (int jj = 0; jj < aframeCnt; jj++)
                            a.aframes.Add(new AFrame { frame = frames[br.ReadInt32()] }); //a bad index throws
                        loaded.Add(a);
                    }
                    anims = loaded;
                }
            }
            catch (Exception) //missing file, early end, bad index or size
            {
                return false;
            }

            // Reached only after every read succeeded.
            bLoaded = true;
            return true;
        }

        //a count or size, never negative
        private static int ReadCount(BinaryReader br)
        {
            int n = br.ReadInt32();
            if (n < 0)
                throw new InvalidDataException("negative count");
            return n;
        }
    }
}
