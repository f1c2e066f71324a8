/*
 * Defines the binary frame format read by TcpClient and the helpers that build and parse it. A
 * frame starts with a packed 6-byte header, a 4-byte int size and a 2-byte type id, where size
 * counts every byte after the size field. StructToBytes and BytesToStruct copy values through
 * unmanaged memory. Message either fills a fixed buffer and writes the size last in Result, or
 * reads fields in order from a received buffer with a moving cursor.
 */
using System;
using UnityEngine;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

public class ProtocolBase
{
    /// <summary>
    /// Capacity of each outgoing Message; the stream is fixed over that array, so writing past it
    /// throws.
    /// </summary>
    public const uint MAX_MESSAGE_SIZE = 65532;

    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct NullMsg
    {
        public msgHead head;

        public int getTotalSize()
        {
            // Adds the 4 bytes of the size field itself, so a header-only frame with size 2 totals
            // 6 bytes.
            return head.size + Marshal.SizeOf(head.size.GetType());
        }
    }

    [Serializable]
    [StructLayout(LayoutKind.Explicit, Pack = 1, Size = 6)]
    public struct msgHead
    {
        [FieldOffset(0)] public int size;

        [FieldOffset(4)] public ushort type;

        public msgHead(ushort id)
        {
            // Size 2 counts only the type field, the body being empty.
            size = 2;
            type = id;
        }

        public int length
        {
            get { return size + 4; }
        }
    }


    public static byte[] StructToBytes(object obj)
    {
        int size = Marshal.SizeOf(obj);
        IntPtr idp = Marshal.AllocHGlobal(size);
        Marshal.StructureToPtr(obj, idp, false);
        byte[] res = new byte[size];
        Marshal.Copy(idp, res, 0, size);
        Marshal.FreeHGlobal(idp);
        return res;
    }

    public static object BytesToStruct(byte[] buf, int startindex, Type type)
    {
        int size = Marshal.SizeOf(type);
        // A short buffer is only logged here; the copy below then throws on the out-of-range read.
        if (buf.Length - startindex < size)
        {
            DebugLog.LogError("BytesToStruct Error: buf length not match structure");
        }
        IntPtr idp = Marshal.AllocHGlobal(size);
        Marshal.Copy(buf, startindex, idp, size);
        var obj = Marshal.PtrToStructure(idp, type);
        Marshal.FreeHGlobal(idp);
        return obj;
    }

    public static object BytesToStruct(byte[] buff, Type type)
    {
        return BytesToStruct(buff, 0, type);
    }

    //消息类,提供各种消息发送类型的支持
    //-写入 |（数据大小）+（数据）
    //-读取 |（数据大小）+（数据）

    public class Message
    {
        /// <summary>
        /// Only the parameterless constructor creates this stream, so the Add methods, Result,
        /// Length and Close apply only to messages built for sending.
        /// </summary>
        private MemoryStream m_objMessage;
        private byte[] buff;
        /// <summary>
        /// Read cursor into buff; each Read method advances it past what it consumed.
        /// </summary>
        private int nRead;

        public Message()
        {
            buff = new byte[MAX_MESSAGE_SIZE];
            m_objMessage = new MemoryStream(buff);
            m_objMessage.Seek(0, SeekOrigin.Begin);
        }

        public Message(byte[] buff)
        {
            this.buff = buff;
            nRead = 0;
        }

        public void AddObject(object obj)
        {
            var data = ProtocolBase.StructToBytes(obj);
            m_objMessage.Write(data, 0, data.Length);
        }

        public void AddString(string obj)
        {
            byte[] b = System.Text.Encoding.UTF8.GetBytes(obj);
            AddBytes(b);
        }

        public void AddBytes(byte[] b)
        {
            // A 4-byte int length precedes the bytes, which is the layout ReadString and ReadBytes
            // expect.
            AddObject(b.Length);
            m_objMessage.Write(b, 0, b.Length);
        }

        public object ReadObject(Type type)
        {
            int size = Marshal.SizeOf(type);
            if (nRead + size > buff.Length)
            {
                Debug.LogError("Message read type:" + type + "  error, buff too short");
                return null;
            }
            var t = ProtocolBase.BytesToStruct(buff, nRead, type);
            nRead += size;
            return t;
        }

        public T ReadObject<T>()
        {
            return (T) ReadObject(typeof(T));
        }

        public ProtocolBase.msgHead ReadHead()
        {
            if (nRead != 0)
                throw new Exception("ReadHead not happened at the begining of the message!");
            return (ProtocolBase.msgHead) ReadObject(typeof(ProtocolBase.msgHead));
        }

        public short ReadShort()
        {
            // On a short buffer ReadObject returns null, and unboxing that to short throws.
            return (short) ReadObject(typeof(short));
        }

        public int ReadInt()
        {
            return (int) ReadObject(typeof(int));
        }

        public string ReadString()
        {
            int size = (int) ReadObject(typeof(int));
            // Rejects a negative or oversized length prefix before decoding, so a corrupt prefix
            // never reads past the buffer.
            if (size < 0 || size > buff.Length - nRead)
            {
                Debug.LogError("Message read string error, invalid length:" + size);
                return null;
            }
            string s = System.Text.Encoding.UTF8.GetString(buff, nRead, size);
            nRead += size;
            return s;
        }

        public byte[] ReadBytes()
        {
            int length = (int) ReadObject(typeof(int));
            if (length < 0 || length > buff.Length - nRead)
            {
                Debug.LogError("Message read bytes error, invalid length:" + length);
                return null;
            }
            byte[] s = new byte[length];
            System.Array.Copy(buff, nRead, s, 0, length);
            nRead += length;
            return s;
        }

        public byte[] Result()
        {
            // Overwrites the first 4 bytes with the count of bytes after them, so the message must
            // start with a header whose size is a placeholder: a 6-byte msgHead plus one int gives
            // Position 10 and size 6. The whole fixed buffer is returned, so only the first
            // Length() bytes are meaningful.
            int t = (int) m_objMessage.Position;
            m_objMessage.Seek(0, SeekOrigin.Begin);
            var thdr = ProtocolBase.StructToBytes(t - 4);
            m_objMessage.Write(thdr, 0, thdr.Length);
            m_objMessage.Seek(t, SeekOrigin.Begin);
            return buff;
        }

        public int Length()
        {
            return (int) m_objMessage.Position;
        }

        public void Close()
        {
            m_objMessage.Dispose();
        }
    }
}
