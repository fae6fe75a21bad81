// Stand-in for the game's networking (the game can't run here): a server or client ZNet with its
// world time and login, peers joined by an in-memory RPC connection, and the synced object data.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ZNet : MonoBehaviour
{
    public enum ConnectionStatus { None, ErrorVersion }

    public static ZNet instance { get; internal set; }
    private static ConnectionStatus m_connectionStatus;

    public bool m_isServer;
    double m_netTime;
    readonly List<ZNetPeer> m_peers = new List<ZNetPeer>();

    private void Awake()
    {
        instance = this;
        m_connectionStatus = ConnectionStatus.None;
    }

    private void Update() => m_netTime += Time.deltaTime;

    public double GetTimeSeconds() => m_netTime;

    public bool IsServer() => m_isServer;

    public static ConnectionStatus GetConnectionStatus() => m_connectionStatus;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnNewConnection(ZNetPeer peer)
    {
        m_peers.Add(peer);
        peer.m_rpc.Register<ZPackage>("PeerInfo", RPC_PeerInfo);
        peer.m_rpc.Register<int>("Error", RPC_Error);
    }

    /// <summary>Sends this side's peer info; the server answers a client's with its own.</summary>
    public void SendPeerInfo(ZRpc rpc) => rpc.Invoke("PeerInfo", new ZPackage());

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RPC_PeerInfo(ZRpc rpc, ZPackage pkg)
    {
        m_peers.Find(p => p.m_rpc == rpc).m_loggedIn = true;
        if (IsServer()) SendPeerInfo(rpc);
    }

    private void RPC_Error(ZRpc rpc, int error) => m_connectionStatus = (ConnectionStatus)error;
}

public class ZNetPeer
{
    public readonly ZRpc m_rpc;
    public bool m_loggedIn;

    public ZNetPeer(ZRpc rpc) => m_rpc = rpc;
}

public class ZPackage { }

/// <summary>One end of an in-memory connection; Invoke runs the handler that the other end registered.</summary>
public class ZRpc
{
    readonly ZNet m_net;
    readonly Dictionary<string, Action<ZRpc, object[]>> m_functions = new Dictionary<string, Action<ZRpc, object[]>>();
    ZRpc m_remote;

    /// <param name="net">The side that receives on this end; null for an end driven by hand.</param>
    public ZRpc(ZNet net) => m_net = net;

    public static void Connect(ZRpc a, ZRpc b)
    {
        a.m_remote = b;
        b.m_remote = a;
    }

    public bool IsConnected() => m_remote != null;

    public void Register<T>(string name, Action<ZRpc, T> f) => m_functions[name] = (rpc, args) => f(rpc, (T)args[0]);

    public void Invoke(string method, params object[] parameters) => m_remote?.Receive(method, parameters);

    void Receive(string method, object[] parameters)
    {
        if (!m_functions.TryGetValue(method, out Action<ZRpc, object[]> f)) return;
        ZNet previous = ZNet.instance;
        if (m_net != null) ZNet.instance = m_net;
        try
        {
            f(this, parameters);
        }
        finally
        {
            ZNet.instance = previous;
        }
    }
}

public class ZNetView : MonoBehaviour
{
    /// <summary>Whether this machine owns the object; the owner writes its ZDO, others read it.</summary>
    public bool m_isOwner = true;
    /// <summary>The object's network data; null while it is briefly unavailable.</summary>
    public ZDO m_zdo = new ZDO();

    public bool IsValid() => m_zdo != null;
    public ZDO GetZDO() => m_zdo;
    public bool IsOwner() => m_isOwner;
}

public class ZDO
{
    readonly Dictionary<string, int> m_ints = new Dictionary<string, int>();

    public void Set(string name, int value) => m_ints[name] = value;

    public int GetInt(string name, int defaultValue = 0) => m_ints.TryGetValue(name, out int value) ? value : defaultValue;
}
