using UnityEngine;

/// <summary>
/// A MonoBehaviour that keeps a TcpClient connected while it works: StartWork connects, a lost
/// or silent link (no heartbeat answer within timeout seconds) is connected again, and a heartbeat
/// goes out every heartbeatInterval seconds. Subclasses register their messages on Client in Init,
/// send the heartbeat, and call OnHeartbeatAck when it is answered.
/// </summary>
public abstract class ActiveClient : MonoBehaviour
{
    /// <summary>
    /// Seconds to wait before trying again after a failed connect.
    /// </summary>
    const float RetryInterval = 5.0f;

    protected float heartbeatInterval = 5.0f;
    protected float timeout = 15.0f;

    public TcpClient Client { get; protected set; } = new TcpClient();

    public bool isWorking { get; protected set; }

    private string m_strIP;
    private int m_n32Port;
    private bool m_bConnecting;
    private float m_fRetryTime;
    private float m_fLastHeartbeat;
    private float m_fLastAck;

    public virtual void Init()
    {
    }

    /// <summary>
    /// Connects to the address and keeps the link up until StopWork.
    /// </summary>
    public void StartWork(string ip, int port)
    {
        m_strIP = ip;
        m_n32Port = port;
        isWorking = true;
        Client.Close();
        Connect();
    }

    public void StopWork()
    {
        isWorking = false;
        Client.Close();
    }

    protected void Update()
    {
        if (!isWorking || m_bConnecting)
        {
            return;
        }
        float now = Time.realtimeSinceStartup;
        if (!Client.Connected)
        {
            if (now >= m_fRetryTime)
            {
                Connect();
            }
            return;
        }
        if (now - m_fLastAck > timeout)
        {
            DebugLog.Log("Heartbeat timeout, reconnect to " + m_strIP + ":" + m_n32Port);
            Client.Close();
            Connect();
            return;
        }
        if (now - m_fLastHeartbeat >= heartbeatInterval)
        {
            m_fLastHeartbeat = now;
            SendHeartbeat();
        }
    }

    protected abstract void SendHeartbeat();

    /// <summary>
    /// Called on the main thread after each connect attempt.
    /// </summary>
    protected virtual void OnConnect(bool success)
    {
    }

    protected void OnHeartbeatAck()
    {
        m_fLastAck = Time.realtimeSinceStartup;
    }

    private void Connect()
    {
        m_bConnecting = true;
        Client.Connect(m_strIP, m_n32Port, (bool success) =>
        {
            m_bConnecting = false;
            float now = Time.realtimeSinceStartup;
            m_fLastAck = now;
            m_fLastHeartbeat = now;
            if (!success)
            {
                m_fRetryTime = now + RetryInterval;
            }
            // A StopWork during the attempt drops the link it made.
            if (!isWorking)
            {
                Client.Close();
                return;
            }
            OnConnect(success);
        });
    }
}
