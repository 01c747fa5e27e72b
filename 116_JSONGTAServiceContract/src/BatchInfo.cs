/*
 * Cuts a stream into fixed 25,600-byte chunks and carries one chunk, picked by its zero-based
 * position, as UTF-8 text. It also carries the chunk count, so the receiver can tell which chunk
 * is the last.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.Serialization;

namespace JSON.GTA.Service.Contract
{
    [DataContract]
    public class BatchInfo
    {
        public const int BatchLength = 1024 * 25;

        public BatchInfo(Guid id, int position, Stream stream)
        {
            if (id == Guid.Empty)
            {
                throw new ArgumentOutOfRangeException("id");
            }
            if (position < 0)
            {
                throw new ArgumentOutOfRangeException("postion");
            }
            Id = id;
            Position = position;

            // Example: a 60,000-byte stream gives TotalCount (60000 + 25599) / 25600 = 3, so the
            // positions are 0 to 2, and position 2 is read from byte 51,200.
            stream.Position = position * BatchLength;
            TotalCount = (stream.Length + BatchLength - 1) / BatchLength;
            var buffer = new byte[BatchLength];
            // Length is the number of bytes actually read, which is below BatchLength for a short
            // final chunk.
            var realLen = stream.Read(buffer, 0, buffer.Length);
            Value = Encoding.UTF8.GetString(buffer, 0, realLen);
            Length = realLen;
        }

        [DataMember]
        public Guid Id { get; private set; }

        [DataMember]
        public string Value { get; private set; }

        [DataMember]
        public int Position { get; private set; }

        [DataMember]
        public Int64 TotalCount { get; private set; }

        /// <summary>
        /// Not a DataMember, so it is computed from TotalCount and Position on whichever side holds
        /// the object. An empty stream gives TotalCount 0, so IsEnd is false even at position 0.
        /// </summary>
        public bool IsEnd
        {
            get
            {
                return TotalCount == Position + 1;
            }
        }

        [DataMember]
        public int Length { get; private set; }

        public byte[] GetValue()
        {
            return Encoding.UTF8.GetBytes(Value);
        }
    }
}
