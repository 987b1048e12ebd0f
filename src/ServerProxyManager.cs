/*
 * Runs a client connection to a game server: a ServerProxy that connects from a worker thread,
 * plus an optional UDP channel with its own receive and ping threads. Open starts a coroutine
 * state that waits for the connect attempt and then either enters the connected state or raises
 * OnError. Messages from the proxy and from UDP both reach ProcessMessage, which routes them by id
 * to handlers registered through Subscribe. The two UDP handshake ids are the exception and are
 * handled here instead. UDP datagrams are queued under a mutex by the receive thread and drained
 * on the main thread in Update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using UnityEngine;
using System.IO;
using System.Net.Sockets;
using BaseLib;

public class ServerProxyManager : MonoBehaviour
{
    enum Status
    {
        Connected,
        Disconnected,
        Error,
    }


    public int mPort;

    public string mIP = string.Empty;

    /// <summary>
    /// When false, every message is still pulled from its source but then dropped, not kept for
    /// later.
    /// </summary>
    public bool Processing = true;

    //simulate lag
    public bool SimulateLag;
    public bool PacketTracking;
    public float Lag;

    /// <summary>
    /// Each callback runs at most once and is then set to null, so listeners must assign it again
    /// before every Open or retry.
    /// </summary>
    public Delegates.Void OnConnect;
    public Delegates.Void OnDisconnect;
    public Delegates.Void OnError;

    ServerProxy mProxy = new ServerProxy();
    Status mStatus = Status.Disconnected;
    Status mConnectThreadStatus = Status.Disconnected;
    /// <summary>
    /// Guards mUdpBuffer, which the receive thread fills and Update drains.
    /// </summary>
    Mutex mMutex = new Mutex();
    /// <summary>
    /// Indexed by UserMessage value; ids of 22 and above are never dispatched, and subscribing one
    /// throws IndexOutOfRangeException.
    /// </summary>
    Delegates.Message[] mMessageHandlers = new Delegates.Message[22];

    //*********************** udp operation
    //in order to get rid of the suffered impact from processing packets,
    //receiving data from udp is running using thread.
    //however do not process packets using thread, because thread is not supported by web player
    NetBuffer mUdpBuffer = new NetBuffer(false);
    Socket mUdpSocket = null;
    bool mUdpActivated = false;
    bool mUdpActivating = false;
    /// <summary>
    /// Arrives in the UdpActivate reply and is written at the front of every UDP datagram sent.
    /// </summary>
    int mUdpSessionId = 0;
    /// <summary>
    /// Caps the scout datagrams sent per activation; the same value is also written as the ping
    /// message id in PingThread and matched in ReceiveFunc.
    /// </summary>
    const int MaxUdpScoutMessages = 10;
    /// <summary>
    /// Size of the ring of ping send times and round trips that rtt averages.
    /// </summary>
    const int KeptPingRecord = 32;
    int mUdpMessageCount = 0;
    public int udpMsgCount { get { return mUdpMessageCount; } }
    Thread mPingThread = null;
    float mUdpPingTimer = 0;
    Thread mReceiveThread = null;

    // Packet information
    int mPacketCount = 0;
    int mPacketNumber = 0;
    public int PacketCount { get { return mPacketCount; } }
    public int PacketNumber { get { return mPacketNumber; } }

    public bool Connected { get { return mStatus == Status.Connected; } }
    public bool udpActivated { get { return mUdpActivated; } }

    void Update()
    {
        if (mStatus == Status.Connected)
        {
            mProxy.Update(Time.deltaTime);
        }

        // Handlers run here on the main thread, never on the receive thread, so all queued
        // datagrams are processed in this frame.
        if(mMutex.WaitOne())
        {
            while (true)
            {
                ushort size = 0;
                BinaryReader br = mUdpBuffer.Extract(out size);
                if (br != null)
                {
                    ProcessMessage(br);
                    mUdpMessageCount++;
                }
                else break;
            }
            mMutex.ReleaseMutex();
        }

        // OnMsgUdpActivate sends one scout, and up to ten more follow here, one per frame, until a
        // successful UdpSetup clears mUdpActivating.
        if (mUdpActivating && mUdpScoutMessageCount < MaxUdpScoutMessages)
        {
            SendUdpScoutMessage();
            mUdpScoutMessageCount++;
        }

        if (mUdpActivated)
        {
            // This uses scaled Time.deltaTime, so a timeScale of zero stops these ticks.
            mUdpPingTimer -= Time.deltaTime;
            if (mUdpPingTimer < 0)
            {
                //to prevent the udp channel from being timed out
                NetPacket pack = NetPacket.Create(UserMessage.Tick, true);
                Send(pack, true);
                mUdpPingTimer = 0.2f;
            }
        }
    }

    void OnDestroy()
    {
        // Close disables the component, so a manager that is already closed is not closed again
        // here.
        if (enabled)
        {
            Close(false);
        }
    }

    public void Send(NetPacket pack , bool forceUdp = false)
    {
        // Finish returns the total size; over UDP the whole buffer goes from index 0 after the
        // session id is pushed at position 0, while the proxy gets only the bytes after
        // pack.offset.
        int packetSize = pack.Finish();

        // forceUdp skips the activation and socket checks; scouts and ticks use it, and they run
        // only while activating or activated, when a socket has been created.
        if(forceUdp || (pack.udp && mUdpActivated && mUdpSocket != null))
        {
            pack.Seek(0);
            pack.Push(mUdpSessionId);
            mUdpSocket.Send(pack.buffer, 0, packetSize, SocketFlags.None);
            pack.Release();
            return;
        }

        mProxy.Send(pack.buffer, pack.offset, packetSize - pack.offset);
        pack.Release();
    }

    public void Subscribe(UserMessage messageId, Delegates.Message callback)
    {
        // One handler per id, so subscribing again replaces the previous handler.
        mMessageHandlers[(int)messageId] = callback;
    }

    public void Unsubscribe(UserMessage messageId)
    {
        mMessageHandlers[(int)messageId] = null;
    }

    public void Open()
    {
        enabled = true;        
        // Removing before adding stops repeated Open calls from attaching the handlers twice.
        mProxy.OnMessage -= OnMessage;
        mProxy.OnServerDisconnect -= RaiseOnDisconnect;
        mProxy.OnMessage += OnMessage;
        mProxy.OnServerDisconnect += RaiseOnDisconnect;

        // A connect attempt starts even when already connected, and in that case OnConnect is also
        // raised right away.
        Coroutines.Append(gameObject, StateWithoutConnection(), "Without", 0);

        if (mStatus == Status.Connected)
            RaiseOnConnect();
    }

    public void Close(bool raiseEvent = false)
    {
        UnityEngine.Debug.Log("closing connection");
        mProxy.OnMessage -= OnMessage;
        mProxy.OnServerDisconnect -= RaiseOnDisconnect;

        // The UDP-off notice goes out over TCP before the proxy closes.
        DeactivateUdp();

        mProxy.Close();
        enabled = false;
        Coroutines.Clear(gameObject, false);

        mStatus = Status.Disconnected;

        if (raiseEvent)
        {
            if (OnDisconnect != null)
            {
                OnDisconnect();
            }
            OnDisconnect = null;
        }   
    }

    public void RetryConnect()
    {
        // Starts another attempt without re-attaching the proxy events, so it depends on an
        // earlier Open.
        Coroutines.Append(gameObject, StateWithoutConnection(), "Without", 0);
    }

    public void Initialize(string ip , int port)
    {
        mIP = ip;
        mPort = port;
    }

    void OnMessage(BinaryReader reader)
    {
        ProcessMessage(reader);
    }

    void ProcessMessage(BinaryReader br)
    {
        if (!Processing)
        {
            return;
        }

        // The first 16-bit field is skipped, and the second is the message id.
        br.ReadUInt16();
        ushort msgId = br.ReadUInt16();

        if ((UserMessage)msgId == UserMessage.UdpActivate)
        {
            OnMsgUdpActivate(br);            
        }
        else if ((UserMessage)msgId == UserMessage.UdpSetup)
        {
            OnMsgUdpSetup(br);
        }
        else if (msgId < mMessageHandlers.Length && mMessageHandlers[msgId] != null && (mMessageHandlers[msgId].Target == null || !mMessageHandlers[msgId].Target.Equals(null)))
        {
            mMessageHandlers[msgId](br);
        }
    }

    void RaiseOnDisconnect()
    {
        mStatus = Status.Disconnected;

        if (OnDisconnect != null)
        {
            OnDisconnect();
        }            
        OnDisconnect = null;        

        // Close runs without raising, so OnDisconnect fires only once, here.
        Close();
    }

    void RaiseOnConnect()
    {
        if (OnConnect != null)
        {
            OnConnect();
        }
        OnConnect = null;
    }

    void RaiseOnError()
    {
        if (OnError != null)
        {
            OnError();
        }
        OnError = null;
    }

    // activate udp
    public void ActivateUdp()
    {
		// Does nothing while a handshake is pending or finished; otherwise it asks the server for
		// UDP with flag 1, and the answer comes back as a UdpActivate message.
		if (mUdpActivated || mUdpActivating)
			return;
		
        NetPacket pack = NetPacket.Create(UserMessage.UdpActivate, false);
        pack.Push((ushort)1);
        Send(pack, false);
    }
    void OnMsgUdpActivate(BinaryReader br)
    {
        if (mUdpActivating || mUdpActivated)   // shoule not receive this message
        {
            return;
        }
        // Set before the socket is built, so a repeated reply is ignored.
        mUdpActivating = true;

        // receive the following pakcet
        ushort port = br.ReadUInt16();
        mUdpSessionId = br.ReadInt32();       //session Id

        mUdpSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        IPEndPoint ie = null;
        IPAddress addr = null;
        // mIP may be a literal address or a host name; for a name, the first DNS result is used,
        // and the lookup blocks the main thread.
        if (IPAddress.TryParse(mIP, out addr))
        {
            ie = new IPEndPoint(addr, port);
        }
        else
        {
            var addrList = Dns.GetHostEntry(mIP);
            ie = new IPEndPoint(addrList.AddressList[0], port);
        }
        
        // Connecting a datagram socket fixes its default peer, so Send and Receive need no
        // endpoint.
        mUdpSocket.Connect(ie);
        mUdpScoutMessageCount = 0;
        SendUdpScoutMessage();
        
        // Both are background threads, so they do not keep the process alive; their loops end once
        // mUdpSocket is null.
        mReceiveThread = new Thread(ReceiveFunc);
        mReceiveThread.IsBackground = true;
        mReceiveThread.Start();
        
        mPingThread = new Thread(PingThread);
        mPingThread.IsBackground = true;
        mPingThread.Start();
    }

    void OnMsgUdpSetup(BinaryReader br)
    {
        // A value of zero or less leaves the handshake pending, so scouts carry on until the cap.
        bool success = br.ReadInt16() > 0;
        if (success)
        {
            mUdpActivated = success;
            mUdpActivating = false;
        }
    }

    int mUdpScoutMessageCount = 0;
    void SendUdpScoutMessage()
    {
        NetPacket pack = NetPacket.Create(UserMessage.UdpSetup, true);
        Send(pack, true);
    }

    public void DeactivateUdp()
    {
        Debug.Log("udp deactivating");
        // The flags are cleared first so the receive loop stops; the off request (flag 0) then
        // goes through the proxy.
        mUdpActivated = false;
        mUdpActivating = false;

        NetPacket pack = NetPacket.Create(UserMessage.UdpActivate, false);
        pack.Push((ushort)0);
        Send(pack, false);

        if (mUdpSocket != null)
        {
            // Nulling the field before Close makes the ping and receive loops exit at their next
            // check; the threads are not joined.
            Socket s = mUdpSocket;
            mUdpSocket = null;
            s.Close();
            mReceiveThread = null;
            mPingThread = null;
        }
    }

    void ReceiveFunc()
    {
        MonoBehaviour.print("receive Ping!");
        byte[] readBuffer = new byte[8192];
        var ms = new MemoryStream(readBuffer);
        var br = new BinaryReader(ms);

        // Poll(-1) waits with no timeout; closing the socket during the wait throws, the exception
        // is printed, and the loop condition then ends the thread.
        while (mUdpSocket != null && (mUdpActivated || mUdpActivating))
        {
            try
            {
                if (mUdpSocket.Poll(-1, SelectMode.SelectRead) && mUdpSocket != null)
                {
                    int recvSize = mUdpSocket.Receive(readBuffer);

                    if (recvSize > 0)
                    {
                        bool filterOut = false;

                        var size = recvSize;
                        // A 6-byte datagram with that id at offset 2 is a ping reply, and its slot
                        // (0 to 31) records the DateTime ticks elapsed since that slot was sent.
                        if (size == 6)
                        {
                            ms.Seek(2, System.IO.SeekOrigin.Begin);
                            var msgId = br.ReadUInt16();
                            if (msgId == MaxUdpScoutMessages)
                            {
                                var pingSlot = br.ReadInt16();
                                if (pingSlot >= 0 && pingSlot < KeptPingRecord)
                                {
                                    mPingRTT[pingSlot] = System.DateTime.Now.Ticks - mPingRecord[pingSlot];
                                }
                            }
                        }

                        if (filterOut == false)
                        {
                            if (mMutex.WaitOne())
                            {
                                mUdpBuffer.Push(readBuffer, size);
                                mMutex.ReleaseMutex();
                            }
                        }
                    }
                }
            }
            catch (System.Exception exception)
            {
                MonoBehaviour.print(exception.ToString());
            }
        }
    }
    /// <summary>
    /// 50 ms in DateTime ticks (10,000 per millisecond), so at most 20 pings are sent per second.
    /// </summary>
    long mPingInterval = 50 * 10000;
    long[] mPingRecord = new long[KeptPingRecord];
    long[] mPingRTT = new long[KeptPingRecord];
    long mPingSendTime = 0;
    short mPingID = 0;

    /// <summary>
    /// Averages all 32 slots and converts ticks to milliseconds; slots with no reply yet count as
    /// 0, so a single 40 ms sample gives 400000/32/10000 = 1.
    /// </summary>
    public int rtt
    {
        get
        {
            var t = 0L;
            for (int i = 0; i < KeptPingRecord; ++i)
                t += mPingRTT[i];
            t /= KeptPingRecord;
            t /= 10000L;
            return (int)t;
        }
    }

    void PingThread()
    {
        MonoBehaviour.print("send Ping!");
        byte[] sendBuffer = new byte[128];
        var ms = new MemoryStream(sendBuffer);
        var bw = new BinaryWriter(ms);

        bw.Write((int)0);
        bw.Write((ushort)8);
        bw.Write((ushort)MaxUdpScoutMessages);
        bw.Write((short)0);

        Socket socket;
        // Loops without sleeping, checking the clock on each pass, until the socket field is
        // nulled.
        while ((socket = mUdpSocket) != null)
        {
            var now = System.DateTime.Now.Ticks;
            if (now - mPingSendTime > mPingInterval)
            {
                // The slot steps through 1 to 31 and then wraps to 0, so the first ping uses slot
                // 1.
                mPingID++;
                if (mPingID >= KeptPingRecord)
                    mPingID = 0;
                
                ms.Seek(0, System.IO.SeekOrigin.Begin);
                // The session id overwrites the first four bytes and leaves the fixed fields
                // written above in place.
                bw.Write(mUdpSessionId);
                
                ms.Seek(8, System.IO.SeekOrigin.Begin);
                bw.Write(mPingID);
                
                // The send time is stored per slot for ReceiveFunc to subtract.
                mPingRecord[mPingID] = now;
                try
                {
                    socket.Send(sendBuffer, 0, 12, SocketFlags.None);
                }
                catch (System.ObjectDisposedException)
                {
                    // DeactivateUdp closed the socket; the loop then reads null and ends.
                }
                mPingSendTime = now;
            }
        }
    }

    void TryConnectThread()
    {
        // Runs on a worker thread so the blocking connect happens off the main thread; the
        // coroutine reads this status after Join succeeds.
        mConnectThreadStatus = Status.Disconnected;
        if(mProxy.Connect(mIP, mPort))
        {
            mConnectThreadStatus = Status.Connected;
        }
        else
        {
            mConnectThreadStatus = Status.Error;
        }
    }

    IEnumerable StateWithConnection()
    {
        OnScreenLogger.LogMessage("Connected to server.", Color.white);
        mStatus = Status.Connected;
        RaiseOnConnect();
        yield return CoroutineUtils.OnExit;
    }
    
    IEnumerator StateWithoutConnectionByCustom()
    {
        Thread connectingThread = new Thread(new ThreadStart(TryConnectThread));
        connectingThread.Start();
        yield return CoroutineUtils.OnEnter;
        // Join(1000) still blocks the main thread for up to a second on each pass while the
        // attempt runs.
        while (!connectingThread.Join(1000))
        {
            yield return CoroutineUtils.OnUpdate;
        }
        if (mConnectThreadStatus == Status.Connected)
        {
            Coroutines.Append(gameObject, StateWithConnection(), "With", 0);
        }
        else
        {
            // After a failure, Connected stays false and Update no longer pumps the proxy.
            mStatus = Status.Error;
            RaiseOnError();
        }
    }



    IEnumerable StateWithoutConnection()
    {
        Thread connectingThread = new Thread(new ThreadStart(TryConnectThread));
        connectingThread.Start();
        yield return CoroutineUtils.OnEnter;
        // Same wait as above; this IEnumerable form is the one Open and RetryConnect hand to
        // Coroutines.
        while (!connectingThread.Join(1000))
        {
            yield return CoroutineUtils.OnUpdate;
        }
        if (mConnectThreadStatus == Status.Connected)
        {
            Coroutines.Append(gameObject, StateWithConnection(), "With", 0);
        }
        else
        {
            mStatus = Status.Error;
            RaiseOnError();
        }
    }

    void OnServerConnectErrorButtonOK(object data)
    {
        OnScreenLogger.LogMessage("Connect Failed.", Color.white);
    }
}
