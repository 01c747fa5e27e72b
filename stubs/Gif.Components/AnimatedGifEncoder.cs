// Stand-in for Gif.Components (not served here). Each frame is encoded as a GIF by System.Drawing;
// its colour table and picture data are then written as one frame of an animated GIF89a file,
// with the frame delay and, when asked, the loop count.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Gif.Components
{
    public class AnimatedGifEncoder
    {
        private Stream _out;
        private int _delay;
        private int _repeat = -1;
        private bool _first = true;

        /// <summary>Opens the file; false when it cannot be created.</summary>
        public bool Start(string file)
        {
            try
            {
                _out = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.None);
                _first = true;
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>Delay between frames in milliseconds; GIF counts hundredths of a second.</summary>
        public void SetDelay(int ms)
        {
            _delay = (int)Math.Round(ms / 10.0);
        }

        /// <summary>-1 plays once, 0 loops for ever, n loops n times.</summary>
        public void SetRepeat(int iter)
        {
            _repeat = iter;
        }

        public bool AddFrame(Image im)
        {
            if (im == null || _out == null)
            {
                return false;
            }
            byte[] gif;
            using (var ms = new MemoryStream())
            {
                im.Save(ms, ImageFormat.Gif);
                gif = ms.ToArray();
            }
            int pos = 6;
            int width = gif[pos] | gif[pos + 1] << 8;
            int height = gif[pos + 2] | gif[pos + 3] << 8;
            int packed = gif[pos + 4];
            pos += 7;
            byte[] colorTable = null;
            int tableBits = 0;
            if ((packed & 0x80) != 0)
            {
                tableBits = packed & 0x07;
                colorTable = new byte[3 << (tableBits + 1)];
                Array.Copy(gif, pos, colorTable, 0, colorTable.Length);
                pos += colorTable.Length;
            }
            while (gif[pos] == 0x21)
            {
                pos += 2;
                pos = SkipSubBlocks(gif, pos);
            }
            if (gif[pos] != 0x2C)
            {
                throw new InvalidDataException("No image in the encoded frame.");
            }
            int descriptor = pos;
            int imagePacked = gif[pos + 9];
            pos += 10;
            if ((imagePacked & 0x80) != 0)
            {
                tableBits = imagePacked & 0x07;
                colorTable = new byte[3 << (tableBits + 1)];
                Array.Copy(gif, pos, colorTable, 0, colorTable.Length);
                pos += colorTable.Length;
            }
            int dataStart = pos;
            pos = SkipSubBlocks(gif, pos + 1);

            if (_first)
            {
                WriteHeader(width, height);
                _first = false;
            }
            // Graphic control extension: no disposal, the delay, no transparency.
            _out.Write(new byte[] { 0x21, 0xF9, 0x04, 0x00, (byte)(_delay & 0xFF), (byte)(_delay >> 8), 0x00, 0x00 }, 0, 8);
            _out.Write(gif, descriptor, 9);
            _out.WriteByte((byte)(colorTable != null ? 0x80 | tableBits : 0));
            if (colorTable != null)
            {
                _out.Write(colorTable, 0, colorTable.Length);
            }
            _out.Write(gif, dataStart, pos - dataStart);
            return true;
        }

        private void WriteHeader(int width, int height)
        {
            var header = new byte[] { (byte)'G', (byte)'I', (byte)'F', (byte)'8', (byte)'9', (byte)'a',
                (byte)(width & 0xFF), (byte)(width >> 8), (byte)(height & 0xFF), (byte)(height >> 8), 0x70, 0x00, 0x00 };
            _out.Write(header, 0, header.Length);
            if (_repeat >= 0)
            {
                var loop = new byte[] { 0x21, 0xFF, 0x0B, (byte)'N', (byte)'E', (byte)'T', (byte)'S', (byte)'C', (byte)'A', (byte)'P', (byte)'E',
                    (byte)'2', (byte)'.', (byte)'0', 0x03, 0x01, (byte)(_repeat & 0xFF), (byte)(_repeat >> 8), 0x00 };
                _out.Write(loop, 0, loop.Length);
            }
        }

        private static int SkipSubBlocks(byte[] gif, int pos)
        {
            while (gif[pos] != 0)
            {
                pos += gif[pos] + 1;
            }
            return pos + 1;
        }

        /// <summary>Ends the file and closes it; false when nothing was started.</summary>
        public bool Finish()
        {
            if (_out == null)
            {
                return false;
            }
            _out.WriteByte(0x3B);
            _out.Dispose();
            _out = null;
            return true;
        }
    }
}
