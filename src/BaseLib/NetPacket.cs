using System;
using System.Collections.Generic;

namespace BaseLib
{
    /// <summary>
    /// Outgoing message: bytes 0-3 are kept for the UDP session id, then [u16 size][u16 id][payload]
    /// from offset. Little-endian. Packets are pooled: Release after sending.
    /// </summary>
    public class NetPacket
    {
        static readonly Stack<NetPacket> sPool = new Stack<NetPacket>();

        public byte[] buffer = new byte[256];
        public int offset = 4;
        public bool udp;
        int mPos;

        public static NetPacket Create(UserMessage id, bool udp)
        {
            NetPacket pack = null;
            lock (sPool)
            {
                if (sPool.Count > 0)
                    pack = sPool.Pop();
            }
            if (pack == null)
                pack = new NetPacket();
            pack.udp = udp;
            pack.mPos = pack.offset + 2;
            pack.Push((ushort)id);
            return pack;
        }

        public void Release()
        {
            lock (sPool)
            {
                if (sPool.Count < 64)
                    sPool.Push(this);
            }
        }

        public void Seek(int position)
        {
            mPos = position;
        }

        /// <summary>
        /// Writes the size (from offset to the end, header included) and returns the end position.
        /// </summary>
        public int Finish()
        {
            int end = mPos;
            mPos = offset;
            Push((ushort)(end - offset));
            mPos = end;
            return end;
        }

        void Put(ulong value, int count)
        {
            if (mPos + count > buffer.Length)
                Array.Resize(ref buffer, Math.Max(buffer.Length * 2, mPos + count));
            for (int i = 0; i < count; i++)
                buffer[mPos++] = (byte)(value >> (8 * i));
        }

        public void Push(byte value) { Put(value, 1); }
        public void Push(bool value) { Put(value ? 1UL : 0UL, 1); }
        public void Push(short value) { Put((ushort)value, 2); }
        public void Push(ushort value) { Put(value, 2); }
        public void Push(int value) { Put((uint)value, 4); }
        public void Push(long value) { Put((ulong)value, 8); }
        public void Push(float value) { Put((uint)BitConverter.ToInt32(BitConverter.GetBytes(value), 0), 4); }

        /// <summary>u16 length in chars, then UTF-16 chars (see ReadUnicodeLengthString).</summary>
        public void Push(string value)
        {
            if (value == null)
                value = string.Empty;
            Put((ushort)value.Length, 2);
            foreach (char c in value)
                Put(c, 2);
        }

        /// <summary>i32 length, then the bytes (a null array counts as empty).</summary>
        public void Push(byte[] data)
        {
            int count = data == null ? 0 : data.Length;
            Push(count);
            Push(data, 0, count);
        }

        /// <summary>Raw bytes, no length.</summary>
        public void Push(byte[] data, int index, int count)
        {
            if (mPos + count > buffer.Length)
                Array.Resize(ref buffer, Math.Max(buffer.Length * 2, mPos + count));
            if (count > 0)
                Buffer.BlockCopy(data, index, buffer, mPos, count);
            mPos += count;
        }
    }
}
