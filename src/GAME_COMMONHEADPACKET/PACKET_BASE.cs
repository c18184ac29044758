/*
 * Builds and parses packets through one byte cursor, m_uiOffset. Encoding writes into the
 * 8192-byte m_byBuffer: EncodeTPacket lays down a Len and Type_ID header, the typed Encode
 * overloads append after it, and InsertPacketLen overwrites the first four bytes with the final
 * offset before GetBuffer or GetPacket and GetPacketLen are read out. Decoding reads from a
 * caller-supplied array: MasterDecode puts the cursor at 8, past the header, and each DecodeT
 * method reads at the cursor and advances it, so fields must be read in the order they were
 * written.
 */
using System;
using System.Text;
using UnityEngine;
using GAME_PROTOCOL;

namespace GAME_COMMONHEADPACKET
{
    public class PACKET_BASE
    {
        public uint Len;
        /// <summary>
        /// Shared read and write cursor; after encoding it equals the number of valid bytes in
        /// m_byBuffer.
        /// </summary>
        public int m_uiOffset;
        protected byte[] m_byBuffer;
        public object m_lock = new object();

        public PACKET_BASE()
        {
            Len = 0;
            Type_ID = TCP_PACKET.NONE;
            m_uiOffset = 0;
            m_byBuffer = new byte[8192];
        }

        public PACKET_BASE(TCP_PACKET _type)
        {
            Len = 0;
            Type_ID = _type;
            m_byBuffer = new byte[8192];
            // Starts the buffer with the header so later Encode calls append after it.
            this.EncodeTPacket();
        }

        public TCP_PACKET Type_ID
        {
            get;
            private set;
        }

        public virtual void MasterDecode(byte[] buff)
        {
            // Skips the header written by EncodeTPacket; an override can read its own fields from
            // this point on.
            m_uiOffset = 8;
        }

        public void ShowBuffer(string type, byte[] buff)
        {
            StringBuilder sb = new StringBuilder();
            // Prints only the first m_uiOffset bytes of buff, as decimal values separated by
            // spaces.
            for (int i = 0; i < m_uiOffset; ++i)
            {
                sb.AppendFormat("{0} ", buff[i]);
            }

            Debug.LogFormat("{0} : {1}",type, sb.ToString());
        }

        private void BaseEncode(int size, byte[] aSrc)
        {
            // The buffer never grows: a write that would pass 8192 bytes makes Buffer.BlockCopy
            // throw ArgumentException.
            Buffer.BlockCopy(aSrc, 0, m_byBuffer, m_uiOffset, size);
            m_uiOffset += size;
        }
        public void EncodeTPacket()
        {
            m_uiOffset = 0;
            // Len is written as it stands, zero unless set; InsertPacketLen later overwrites these
            // bytes.
            Encode(Len);
            Encode((uint)Type_ID);
        }

        public void Encode(bool value)
        {
            this.BaseEncode(value.Size(), value.GetBytes());
        }

        public bool DecodeTbool(byte[] data)
        {
            bool value = BitConverter.ToBoolean(data, m_uiOffset);
            m_uiOffset += value.Size();
            return value;
        }

        public void Encode(char value)
        {
            this.BaseEncode(value.Size(), value.GetBytes());
        }

        public char DecodeTchar(byte[] data)
        {
            char value = BitConverter.ToChar(data, m_uiOffset);
            m_uiOffset += value.Size();
            return value;
        }

        public void Encode(byte value)
        {
            this.BaseEncode(value.Size(), value.GetBytes());
        }

        public byte DecodeTbyte(byte[] data)
        {
            byte value = data[m_uiOffset];
            m_uiOffset += value.Size();
            return value;
        }

        public void Encode(short value)
        {
            this.BaseEncode(value.Size(), value.GetBytes());
        }

        public short DecodeTshort(byte[] data)
        {
            short value = System.BitConverter.ToInt16(data, m_uiOffset);
            m_uiOffset += value.Size();
            return value;
        }

        public void Encode(ushort value)
        {
            this.BaseEncode(value.Size(), value.GetBytes());
        }

        public ushort DecodeTushort(byte[] data)
        {
            ushort value = BitConverter.ToUInt16(data, m_uiOffset);
            m_uiOffset += value.Size();
            return value;
        }

        public void Encode(int value)
        {
            this.BaseEncode(value.Size(), value.GetBytes());
        }

        public int DecodeTint(byte[] data)
        {
            int value = System.BitConverter.ToInt32(data, m_uiOffset);
            m_uiOffset += value.Size();
            return value;
        }

        public void Encode(uint value)
        {
            this.BaseEncode(value.Size(), value.GetBytes());
        }

        public float DecodeTfloat(byte[] data)
        {
            float value = System.BitConverter.ToSingle(data, m_uiOffset);
            m_uiOffset += value.Size();
            return value;
        }

        public void Encode(float value)
        {
            this.BaseEncode(value.Size(), value.GetBytes());
        }


        public uint DecodeTuint(byte[] data)
        {
            uint value = BitConverter.ToUInt32(data, m_uiOffset);
            m_uiOffset += value.Size();
            return value;
        }

        public void Encode(long value)
        {
            this.BaseEncode(value.Size(), value.GetBytes());
        }

        public long DecodeTlong(byte[] data)
        {
            long value = BitConverter.ToInt64(data, m_uiOffset);
            m_uiOffset += value.Size();
            return value;
        }

        public void Encode(ulong value)
        {
            this.BaseEncode(value.Size(), value.GetBytes());
        }

        public ulong DecodeTulong(byte[] data)
        {
            ulong value = BitConverter.ToUInt64(data, m_uiOffset);
            m_uiOffset += value.Size();
            return value;
        }

        public byte[] DecodeTArray(byte[] data, ushort typeSize)
        {
            // Copies typeSize bytes from the cursor; the cursor itself is left where it was.
            byte[] valueData = new byte[typeSize];
            Buffer.BlockCopy(data, m_uiOffset, valueData, 0, valueData.Length);

            return valueData;
        }

        public ushort DecodeArrayCount(byte[] data)
        {
            return DecodeTushort(data);
        }

        public ushort DecodeVectorCount(byte[] data)
        {
            return DecodeTushort(data);
        }

        public void EncodeTstring(string n)
        {
            // The prefix is the UTF-16 byte count, not the character count: "ab" gives 4 bytes and
            // a prefix of 4, which DecodeTstring reads back.
            byte[] nameLen = System.Text.Encoding.Unicode.GetBytes(n);

            Encode((ushort)nameLen.Length);
            BaseEncode(nameLen.Length, nameLen);
        }

        public void Tstring(string str)
        {
            // UTF-8 bytes with no length prefix, unlike EncodeTstring.
            byte[] temp1 = System.Text.Encoding.UTF8.GetBytes(str);
            BaseEncode(temp1.Length, temp1);
        }

        public string DecodeTstring(byte[] data)
        {
            ushort strSize = DecodeTushort(data);
            // An empty string consumes only its length prefix.
            if (strSize == 0)
            {
                return string.Empty;
            }

            byte[] valueData = new byte[strSize];
            Buffer.BlockCopy(data, m_uiOffset, valueData, 0, strSize);
            m_uiOffset += strSize;

            string str = System.Text.Encoding.Unicode.GetString(valueData);
            return str;
        }

        /// <summary>
        /// Encode1, Encode2, Encode4 and Encode8 write into the given array at the cursor without
        /// moving it.
        /// </summary>
        public void Encode1(byte[] pDes, byte n)
        {
            pDes[m_uiOffset] = n;
        }

        public void Encode2(byte[] pDes, ushort n)
        {
            // Little-endian on any platform: 0x1234 puts 0x34 at the cursor and 0x12 after it.
            pDes[m_uiOffset + 1] = (byte)(n >> 8);
            pDes[m_uiOffset] = (byte)n;
        }
        
        private void Encode4(byte[] pDes, uint n)
        {
            pDes[m_uiOffset + 3] = (byte)(n >> 24);
            pDes[m_uiOffset + 2] = (byte)(n >> 16);
            pDes[m_uiOffset + 1] = (byte)(n >> 8);
            pDes[m_uiOffset] = (byte)n;
        }

        private void Encode8(byte[] pDes, ulong n)
        {
            pDes[m_uiOffset + 7] = (byte)(n >> 56);
            pDes[m_uiOffset + 6] = (byte)(n >> 48);
            pDes[m_uiOffset + 5] = (byte)(n >> 40);
            pDes[m_uiOffset + 4] = (byte)(n >> 32);
            pDes[m_uiOffset + 3] = (byte)(n >> 24);
            pDes[m_uiOffset + 2] = (byte)(n >> 16);
            pDes[m_uiOffset + 1] = (byte)(n >> 8);
            pDes[m_uiOffset] = (byte)n;
        }

        /// <summary>
        /// Moves the cursor without reading or writing; a negative offset moves it back.
        /// </summary>
        public void IncOffSet(int offset)
        {
            m_uiOffset += offset;
        }

        public void InsertPacketLen()
        {
           // Call after the last Encode: the current offset, header included, goes into bytes 0 to
           // 3 low byte first, so 300 becomes 44, 1, 0, 0.
           m_byBuffer[0] = (byte)((int)m_uiOffset);
           m_byBuffer[1] = (byte)((int)m_uiOffset >> 8);
           m_byBuffer[2] = (byte)((int)m_uiOffset >> 16);
           m_byBuffer[3] = (byte)((int)m_uiOffset >> 24);
        }

        public byte[] GetBuffer()
        {
            return m_byBuffer;
        }

        public int GetPacketLen()
        {
            return m_uiOffset;
        }

        public virtual byte[] GetPacket()
        {
             // Returns the whole 8192-byte array; only the first GetPacketLen() bytes belong to
             // the packet.
             return m_byBuffer;
        }
    }
}
