using System;
using System.IO;

namespace BaseLib
{
    /// <summary>
    /// Collects received bytes and hands out whole [u16 size][u16 id][payload] messages. A stream
    /// buffer (TCP) keeps a partial message for the next push; a datagram buffer keeps only the
    /// whole messages of each datagram.
    /// </summary>
    public class NetBuffer
    {
        bool mStream;
        byte[] mData = new byte[4096];
        int mStart;
        int mEnd;

        public NetBuffer(bool stream)
        {
            mStream = stream;
        }

        public void Push(byte[] data, int size)
        {
            if (!mStream)
            {
                // Keep the whole messages only.
                int whole = 0;
                while (whole + 4 <= size)
                {
                    int len = data[whole] | (data[whole + 1] << 8);
                    if (len < 4 || whole + len > size)
                        break;
                    whole += len;
                }
                size = whole;
            }
            if (mStart > 0 && mEnd + size > mData.Length)
            {
                Buffer.BlockCopy(mData, mStart, mData, 0, mEnd - mStart);
                mEnd -= mStart;
                mStart = 0;
            }
            if (mEnd + size > mData.Length)
                Array.Resize(ref mData, Math.Max(mData.Length * 2, mEnd + size));
            Buffer.BlockCopy(data, 0, mData, mEnd, size);
            mEnd += size;
        }

        /// <summary>
        /// The next whole message, read from its size field, or null.
        /// </summary>
        public BinaryReader Extract(out ushort size)
        {
            size = 0;
            if (mEnd - mStart < 2)
                return null;
            ushort len = (ushort)(mData[mStart] | (mData[mStart + 1] << 8));
            if (len < 4)
            {
                // Not a message: the stream cannot be framed any more.
                mStart = mEnd = 0;
                return null;
            }
            if (mEnd - mStart < len)
                return null;
            byte[] msg = new byte[len];
            Buffer.BlockCopy(mData, mStart, msg, 0, len);
            mStart += len;
            if (mStart == mEnd)
                mStart = mEnd = 0;
            size = len;
            return new BinaryReader(new MemoryStream(msg));
        }

        public void Clear()
        {
            mStart = mEnd = 0;
        }
    }
}
