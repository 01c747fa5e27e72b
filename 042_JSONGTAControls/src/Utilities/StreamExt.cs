/*
 * Stream helpers for reading exact byte ranges and for building a sampled byte signature from a
 * stream's length plus a few evenly spaced chunks.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace JSON.GTA.Controls.Utilities
{
    public static class StreamExt
    {
        /// <summary>
        /// Throws unless one Read call returns the whole range; it does not loop for the remainder.
        /// </summary>
        public static byte[] ReadBytes(this Stream stream, long position, long length)
        {
            stream.Position = position;
            var bytes = new byte[length];
            if (stream.Read(bytes, 0, bytes.Length) != bytes.Length)
            {
                throw new Exception("仅读取到部分数据");
            }
            return bytes;
        }

        public static void WriteBytes(this Stream stream, byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
        }
        /// <summary>
        /// Streams shorter than partCnt*partLength are returned whole. Otherwise the output is the
        /// 8-byte length, then partCnt chunks at Length/partCnt*i, then the final partLength bytes.
        /// For example, length 1000 with 4 parts of 10 reads offsets 0, 250, 500, 750 and 990,
        /// giving 58 bytes.
        /// </summary>
        public static byte[] ReadPartBytes(this Stream stream, int partCnt, int partLength)
        {
            if (stream.Length < partLength * partCnt)
            {
                return ReadBytes(stream, 0, stream.Length);
            }
            else
            {
                using (var newStream = new MemoryStream())
                {

                    newStream.Write(BitConverter.GetBytes(stream.Length), 0, 8);
                    for (var i = 0; i < partCnt; i++)
                    {
                        WriteBytes(newStream, ReadBytes(stream, stream.Length / partCnt * i, partLength));
                    }
                    WriteBytes(newStream, ReadBytes(stream, stream.Length - partLength, partLength));
                    return newStream.ToArray();
                }
            }
        }
        /// <summary>
        /// Opens the file read-only and closes it once sampling finishes.
        /// </summary>
        public static byte[] ReadPartBytes(this string file, int partCnt, int partLength) 
        {
            using (var stream = File.OpenRead(file))
            {
                return ReadPartBytes(stream, partCnt, partLength);
            }
        }
    }

}
