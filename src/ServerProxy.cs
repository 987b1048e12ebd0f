/*
 * Tracks latency and packet loss for a NetPeer connection and passes its receive and disconnect
 * callbacks on as events. UpdatePing adds a timestamped PingStatus every PingInterval seconds and
 * keeps only the newest NumSampledPings. HandlePing reads the echoed timestamp from a reply, sets
 * the latency from it and clears the lost flag of the matching entry. Both then recount the loss
 * over the sampled window.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using BaseLib;

public class ServerProxy : NetPeer
{    
    public class PingStatus
    {
        public float mTimeStamp;
        /// <summary>
        /// Each sample starts as lost, and only a reply carrying the same timestamp clears it.
        /// </summary>
        public bool mLost = true;

        public PingStatus(float timeStamp)
        {
            mTimeStamp = timeStamp;
        }
    }

    public static float PingInterval = 0.5f;
    public static int NumSampledPings = 12;

    protected bool mPingEnabled = false;
    protected float mPingDelta = 0;
    protected float mLatency = 0;
    protected int mPacketLoss = 0;
    protected List<PingStatus> mPings = new List<PingStatus>();

    public void SetPingEnabled(bool enabled)
    {
        mPingEnabled = enabled;
    }

    public float GetLatency()
    {
        return mLatency;
    }

    public int GetPacketLoss()
    {
        return mPacketLoss;
    }

    protected void HandlePing(byte[] packet)
    {
        MemoryStream ms = new MemoryStream(packet);
        BinaryReader reader = new BinaryReader(ms);
        // The two 16-bit header fields ahead of the timestamp are read and discarded.
        reader.ReadUInt16();
        reader.ReadUInt16();
        float timeStamp = reader.ReadSingle();
        // Latency is the Time.time elapsed since the echoed stamp, in milliseconds and clamped at
        // zero; for example, sent at 10.00 and read at 10.08 gives 80.
        mLatency = Mathf.Max(Time.time - timeStamp, 0) * 1000;
        foreach(PingStatus status in mPings)
        {
            // A reply whose entry was already trimmed from the list updates only the latency.
            if(Mathf.Approximately(status.mTimeStamp, timeStamp))
            {
                status.mLost = false;
                break;
            }
        }
        RecalcPacketLoss();
        reader.Close();
        ms.Close();
    }

    protected void UpdatePing(float deltaTime)
    {
        if (mPingEnabled)
        {
            mPingDelta += deltaTime;
            // With PingInterval 0.5, a sample is taken on the first frame after more than 0.5 s
            // has built up; any surplus is dropped by the reset to zero.
            if (mPingDelta > PingInterval)
            {
                float timeStamp = Time.time;
                mPings.Add(new PingStatus(timeStamp));
                while (mPings.Count > NumSampledPings)
                {
                    mPings.RemoveAt(0);
                }
                RecalcPacketLoss();
                mPingDelta = 0;
            }
        }
    }

    protected void RecalcPacketLoss()
    {
        mPacketLoss = 0;
        int c = mPings.Count;
        // The newest entry is left out because its reply may still be pending, so with 12 samples
        // the loss ranges from 0 to 11.
        for(int i = 0; i < c - 1; ++i) {
            if(mPings[i].mLost) {
                mPacketLoss++;
            }
        }
    }

    public delegate void MessageHandler(BinaryReader reader);
    public delegate void DisconnectHandler();
    public event MessageHandler OnMessage;
    public event DisconnectHandler OnServerDisconnect;

    /// <summary>
    /// Subscribers get the same reader in turn, so each one sees the stream where the previous one
    /// left it.
    /// </summary>
    protected override void OnReceive(BinaryReader reader)
    {
        if (OnMessage != null)
        {
            OnMessage(reader);
        }
    }

    protected override void OnUpdate(float deltaTime)
    {
    }

    protected override void OnDisconnect()
    {
        if (OnServerDisconnect != null)
        {
            OnServerDisconnect();
        }
    }
}
