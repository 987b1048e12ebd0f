/*
 * Keeps one TCP connection: a background thread reads the socket into a stream NetBuffer, and the
 * owner's thread drains whole messages in Update. mInbox is locked on itself, while mSocket and
 * mLost are locked by mLock. Connect or Attach starts reading, Update must be called regularly,
 * and a lost link is reported only from Update.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace BaseLib
{
    /// <summary>
    /// One TCP connection. A background thread reads the socket into a stream buffer; Update (the
    /// owner's thread) hands each whole message to OnReceive, and calls OnDisconnect once after the
    /// other end has closed.
    /// </summary>
    public abstract class NetPeer
    {
        readonly object mLock = new object();
        readonly NetBuffer mInbox = new NetBuffer(true);
        Socket mSocket;
        bool mLost;

        /// <summary>
        /// Blocking; true when connected (also when this peer is connected already).
        /// </summary>
        public bool Connect(string ip, int port)
        {
            lock (mLock)
            {
                if (mSocket != null)
                    return true;
            }
            Socket socket = null;
            try
            {
                IPAddress addr;
                // A host name takes its first IPv4 address; if there is none, the null address
                // makes the endpoint throw and Connect return false.
                if (!IPAddress.TryParse(ip, out addr))
                    addr = Array.Find(Dns.GetHostEntry(ip).AddressList, a => a.AddressFamily == AddressFamily.InterNetwork);
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                socket.NoDelay = true;
                socket.Connect(new IPEndPoint(addr, port));
            }
            catch (Exception)
            {
                if (socket != null)
                    socket.Close();
                return false;
            }
            Attach(socket);
            return true;
        }

        /// <summary>
        /// Takes a connected socket (the relay's accepted ones) and starts reading it.
        /// </summary>
        public void Attach(Socket socket)
        {
            lock (mLock)
            {
                mSocket = socket;
                // Cleared so that a loss flagged for an earlier socket is not reported against
                // this one.
                mLost = false;
            }
            // Drops bytes left from a previous connection, so framing restarts at a message
            // boundary.
            lock (mInbox)
                mInbox.Clear();
            Thread thread = new Thread(() => ReceiveLoop(socket));
            thread.IsBackground = true;
            thread.Start();
        }

        void ReceiveLoop(Socket socket)
        {
            byte[] buf = new byte[8192];
            while (true)
            {
                int n;
                // An exception counts like a zero-byte read: the connection is treated as closed.
                try { n = socket.Receive(buf); }
                catch (Exception) { n = 0; }
                if (n <= 0)
                    break;
                lock (mInbox)
                    mInbox.Push(buf, n);
            }
            lock (mLock)
            {
                // After Close or a later Attach, the old thread's end is ignored, so a deliberate
                // close raises no OnDisconnect.
                if (mSocket == socket)
                    mLost = true;
            }
        }

        /// <summary>
        /// Does nothing when not connected.
        /// </summary>
        public void Send(byte[] buf, int offset, int len)
        {
            Socket socket = mSocket;
            if (socket == null)
                return;
            try
            {
                lock (socket)
                {
                    // Send may take fewer bytes than asked: with len 100 and 60 sent, the last 40
                    // go out from offset+60.
                    while (len > 0)
                    {
                        int n = socket.Send(buf, offset, len, SocketFlags.None);
                        offset += n;
                        len -= n;
                    }
                }
            }
            catch (Exception)
            {
                lock (mLock)
                {
                    if (mSocket == socket)
                        mLost = true;
                }
            }
        }

        public void Close()
        {
            Socket socket;
            // mLost is reset so Update does not report a deliberate close as a disconnect.
            lock (mLock)
            {
                socket = mSocket;
                mSocket = null;
                mLost = false;
            }
            if (socket != null)
            {
                // Shutting down and closing makes the reader's Receive return or throw, which ends
                // its thread; a Shutdown error on a dead socket is ignored.
                try { socket.Shutdown(SocketShutdown.Both); }
                catch (Exception) { }
                socket.Close();
            }
        }

        public void Update(float deltaTime)
        {
            while (mSocket != null)
            {
                BinaryReader br;
                ushort size;
                lock (mInbox)
                    br = mInbox.Extract(out size);
                if (br == null)
                    break;
                OnReceive(br);
            }
            OnUpdate(deltaTime);
            bool lost;
            // Messages that arrived before the loss are delivered above first; the loss counts
            // only while a socket is still attached.
            lock (mLock)
                lost = mLost && mSocket != null;
            if (lost)
            {
                // Closing first leaves mSocket null, so OnDisconnect can call Connect again.
                Close();
                OnDisconnect();
            }
        }

        /// <summary>The reader stands at the size field of the message.</summary>
        protected abstract void OnReceive(BinaryReader reader);

        protected abstract void OnUpdate(float deltaTime);

        protected abstract void OnDisconnect();
    }
}
