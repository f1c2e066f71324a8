/*
 * Asynchronous TCP client that exchanges frames in the ProtocolBase format. Socket completions
 * hand their work to the main thread through Loom.QueueOnMainThread, where the send queue, receive
 * buffers and registered handlers are used. Each Send copies its bytes into a SendBuff and queues
 * it, with only the queue head in flight at a time. Received bytes accumulate in a RecvBuff,
 * Process dispatches every complete frame to the handler registered for its type id, and an
 * unfinished tail is moved to the start of a pooled buffer before the next receive is posted.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using System.Net.Sockets;
using System.Collections.Concurrent;
using ZFramework.Utilities;

public class TcpClient
{
    public class RecvBuff
    {
        public byte[] buff = new byte[65536];
        /// <summary>
        /// wptr marks the end of received bytes and rptr the next unprocessed byte, so Length is
        /// the pending count.
        /// </summary>
        public int wptr = 0, rptr = 0;

        public int Length
        {
            get { return wptr - rptr; }
        }

        public void Clear()
        {
            rptr = 0;
            wptr = 0;
        }
    }

    /// <summary>
    /// Cleared RecvBuffs kept for reuse by AllocBuffer after compaction.
    /// </summary>
    protected Queue<RecvBuff> idle_buffers = new Queue<RecvBuff>();

    private RecvBuff AllocBuffer()
    {
        if (idle_buffers.Count > 0)
            return idle_buffers.Dequeue();
        else
            return new RecvBuff();
    }

    public class SendBuff
    {
        public byte[] buff;
        public int offset;
        public int length;

        public SendBuff(byte[] buff, int offset, int length)
        {
            // Copies the bytes, so the caller may reuse its array once Send returns.
            this.buff = new byte[length];
            Array.Copy(buff, offset, this.buff, 0, length);
            this.offset = 0;
            this.length = length;
        }
    }

    protected Socket clientSocket;
    protected Queue<SendBuff> sendBuffers = new Queue<SendBuff>();

    public bool Connected
    {
        get
        {
            if (clientSocket == null)
                return false;

            return clientSocket.Connected;
        }
    }

    public string ip { get; protected set; }
    public int port { get; protected set; }

    public byte[] sendBuff = new byte[65536];
    private MemoryStream sendStream;

    public delegate bool MsgHandler(byte[] buffer);

    protected Dictionary<ushort, MsgHandler> message_handler = new Dictionary<ushort, MsgHandler>();

    public void RegisterMsg(ushort id, MsgHandler handler)
    {
        // Registering the same id again replaces the earlier handler.
        message_handler[id] = handler;
    }

    public TcpClient()
    {
        sendStream = new MemoryStream(sendBuff);
        sendStream.SetLength(0);
    }

    public void Connect(string ipString, int port, Action<bool> callback)
    {
        DebugLog.Log("Try to Connect to " + ipString + ":" + port);
        try
        {
            // Reconnecting closes the old socket and drops its unsent data.
            if (clientSocket != null)
                Close();
            this.ip = ipString;
            this.port = port;
            clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            clientSocket.BeginConnect(ipString, port, (ar2) =>
            {
                try
                {
                    // Runs on a socket thread; a failed connect throws here and is handled below,
                    // and in both cases the user callback is queued to the main thread.
                    clientSocket.EndConnect(ar2);
                    var f = AllocBuffer();
                    clientSocket.BeginReceive(f.buff, 0, f.buff.Length, SocketFlags.None, OnReceive, f);
                    Loom.QueueOnMainThread(() => { callback(true); });
                }
                catch (Exception e)
                {
					Debug.LogException(e);
                    DebugLog.Log("Connect to " + ipString + ":" + port + " Failed.");
                    this.Close();
                    Loom.QueueOnMainThread(() => { callback(false); });
                    return;
                }

                DebugLog.Log("Connect to " + ipString + ":" + port + " Succeed.");
            }, null);
        }
        catch (Exception)
        {
            clientSocket = null;
            // If BeginConnect itself throws, the callback runs at once on the calling thread.
            callback(false);
        }
    }

    public void Close()
    {
        if (clientSocket != null)
        {

            clientSocket.Close();
            clientSocket = null;
        }
        sendBuffers.Clear();
    }

    public void Send(byte[] buffer, int length)
    {
        Send(buffer, 0, length);
    }

    public void Send(byte[] buffer, int offset, int length)
    {
        // Data given while disconnected is dropped without notice.
        if (clientSocket.Connected == false)
        {
            return;
        }
        
        try
        {
            sendBuffers.Enqueue(new SendBuff(buffer, offset, length));

            if (sendBuffers.Count > 1)  //队列形式发送，如果有数据在发送，则先让数据发送完
                return;

            // Sends from the copied SendBuff at the queue head. A partial send resumes from the
            // copy, whose offset starts at 0 and counts only bytes already sent.
            var head = sendBuffers.Peek();
            clientSocket.BeginSend(head.buff, head.offset, head.length, SocketFlags.None, OnSend, null);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    protected void OnSend(IAsyncResult ar)
    {
        Loom.QueueOnMainThread(() =>
        {
            // A partial send moves the window: of 100 queued bytes with 60 sent, offset becomes 60
            // and length 40, and the remaining 40 are sent again.
            var bytesSend = clientSocket.EndSend(ar);
            var buf = sendBuffers.Peek();
            buf.offset += bytesSend;
            buf.length -= bytesSend;

            if (buf.length > 0)
            {
                clientSocket.BeginSend(buf.buff, buf.offset, buf.length, SocketFlags.None, OnSend, null);
                return;
            }

            // The head leaves the queue only when fully sent, keeping frames in order with one
            // send outstanding.
            sendBuffers.Dequeue();
            if (sendBuffers.Count == 0) //没有要发送的了，那就暂时不再Send
                return;

            var nextBuf = sendBuffers.Peek();
            clientSocket.BeginSend(nextBuf.buff, nextBuf.offset, nextBuf.length, SocketFlags.None, OnSend, null);
        });
    }

    protected void OnReceive(IAsyncResult ar)
    {
        Loom.QueueOnMainThread(() =>
        {
            bool bReceived = false;
            try
            {
                // Close sets the socket to null, so a completion arriving after it does nothing.
                if (clientSocket == null) {
                    return;
                }
                var f = ar.AsyncState as RecvBuff;

                // A graceful close yields 0 bytes, so the connection is closed and no receive is
                // posted again.
                var received = clientSocket.EndReceive(ar);
                if (received == 0)
                {
                    Close();
                    return;
                }
                f.wptr += received;
                bReceived = true;

                Process(f);

                // Compacts the buffer: with wptr 30 and Process having consumed 20, the 10
                // leftover bytes move to offset 0 of a pooled buffer and the old one is cleared
                // and pooled. If everything was consumed the buffer is reset in place, and if
                // nothing was, reading continues after wptr.
                if (f.rptr != 0 && f.Length != 0)
                {
                    var new_buff = AllocBuffer();
                    Array.Copy(f.buff, f.rptr, new_buff.buff, 0, f.Length);
                    new_buff.wptr = f.Length;
                    f.Clear();
                    idle_buffers.Enqueue(f);
                    f = new_buff;
                }
                else if (f.Length == 0)
                {
                    f.Clear();
                }

                clientSocket.BeginReceive(f.buff, f.wptr, f.buff.Length - f.wptr, SocketFlags.None, OnReceive, f);
            }
            catch (Exception e)
            {
				Debug.LogException(e);
                // A bad frame or a failing handler leaves no receive posted, so the link is closed
                // as on a graceful close and its owner sees it is no longer connected. A late
                // completion of a socket already closed fails in EndReceive and closes nothing.
                if (bReceived)
                {
                    Close();
                }
            }
        });
    }

    protected virtual void Process(RecvBuff recvBuf)    //缓冲：处理消息时，如果发现没缓冲完，则靠OnReceive中的code,来继续处理。
    {
        // Loops while at least a 6-byte header is pending.
        while (recvBuf.Length >= Marshal.SizeOf(typeof(ProtocolBase.NullMsg)))
        {
            var nullMsg = (ProtocolBase.NullMsg) ProtocolBase.BytesToStruct(recvBuf.buff, recvBuf.rptr,
                typeof(ProtocolBase.NullMsg));

            // A negative size, or one that could never fit the 65536-byte buffer, throws, which
            // makes OnReceive close the link.
            if (nullMsg.head.size < 0 ||
                nullMsg.head.size > recvBuf.buff.Length - Marshal.SizeOf(typeof(int)))
                throw new Exception("Invalid message size:" + nullMsg.head.size);

            // An incomplete frame waits for more data: size 20 means 24 bytes in total, so with 10
            // pending the loop stops.
            if (recvBuf.Length < nullMsg.getTotalSize())
                break;

            MsgHandler handler;
            if (message_handler.TryGetValue(nullMsg.head.type, out handler))
            {
                // The handler gets a copy of all pending bytes from this frame onward, which may
                // include later frames, so it must rely on its own header size; its bool result is
                // not used here.
                var bytes = new byte[recvBuf.Length];
                Array.Copy(recvBuf.buff, recvBuf.rptr, bytes, 0, recvBuf.Length);
                handler(bytes);
            }
            else
                DebugLog.LogWarning("Unkown message type id:" + nullMsg.head.type);
            // Skips to the next frame whether or not a handler was found.
            recvBuf.rptr += nullMsg.getTotalSize();
        }
    }
}
