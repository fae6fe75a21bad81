/*
 * Runs the login handshake between a server and a client ZNet joined by in-memory ZRpc links.
 * Either end can instead be driven by the test through raw RPC calls. The tests check that a login
 * completes only when both sides exchange the same plug-in version, and that a missing or
 * different version ends in ErrorVersion.
 */
using UnityEngine;
using Xunit;

namespace AdagasCruzadas.Tests
{
    public class VersionCheckTests : GameTest
    {
        readonly ZNet _server;
        readonly ZNet _client;

        public VersionCheckTests()
        {
            _server = Net(true);
            _client = Net(false);
        }

        static ZNet Net(bool isServer)
        {
            var go = new GameObject(isServer ? "server" : "client");
            // The object stays inactive while the component is added, so m_isServer is already set
            // when Unity runs Awake on activation.
            go.SetActive(false);
            var net = go.AddComponent<ZNet>();
            net.m_isServer = isServer;
            go.SetActive(true);
            return net;
        }

        /// <summary>Joins the two ends; a null side is an end driven by the test, which has no plug-in.</summary>
        static (ZNetPeer, ZNetPeer) Connect(ZNet server, ZNet client)
        {
            ZNetPeer serverPeer = new ZNetPeer(new ZRpc(server)), clientPeer = new ZNetPeer(new ZRpc(client));
            ZRpc.Connect(serverPeer.m_rpc, clientPeer.m_rpc);
            // Only an end backed by a ZNet registers its handlers here; the other peer is left for
            // the test to call directly.
            if (server != null) server.OnNewConnection(serverPeer);
            if (client != null) client.OnNewConnection(clientPeer);
            return (serverPeer, clientPeer);
        }

        [Fact]
        public void TheSameVersionOnBothSidesLogsIn()
        {
            (ZNetPeer server, ZNetPeer client) = Connect(_server, _client);
            _client.SendPeerInfo(client.m_rpc);
            Assert.True(server.m_loggedIn);
            Assert.True(client.m_loggedIn);
            Assert.Equal(ZNet.ConnectionStatus.None, ZNet.GetConnectionStatus());
        }

        [Fact]
        public void TheServerRefusesAClientWithoutThePluginOrWithAnotherVersion()
        {
            // A null version stands for a client without the plug-in, which never sends the
            // version RPC and goes straight to PeerInfo.
            foreach (string version in new[] { null, "0.2.0" })
            {
                (ZNetPeer server, ZNetPeer client) = Connect(_server, null);
                var errors = new System.Collections.Generic.List<int>();
                client.m_rpc.Register<int>("Error", (rpc, error) => errors.Add(error));
                if (version != null)
                {
                    client.m_rpc.Invoke("AdagasCruzadas_Version", version);
                    // A mismatched version is refused as soon as it arrives, before PeerInfo is
                    // sent.
                    Assert.Equal(new[] { (int)ZNet.ConnectionStatus.ErrorVersion }, errors);
                }
                client.m_rpc.Invoke("PeerInfo", new ZPackage());
                Assert.Equal((int)ZNet.ConnectionStatus.ErrorVersion, errors[errors.Count - 1]);
                Assert.False(server.m_loggedIn);
            }
        }

        [Fact]
        public void AClientStopsAtAServerThatNeverAnswersEvenAfterAnEarlierLogin()
        {
            (ZNetPeer _, ZNetPeer earlier) = Connect(_server, _client);
            _client.SendPeerInfo(earlier.m_rpc);
            Assert.True(earlier.m_loggedIn);

            (ZNetPeer silent, ZNetPeer client) = Connect(null, _client);
            silent.m_rpc.Invoke("PeerInfo", new ZPackage());
            Assert.False(client.m_loggedIn);
            Assert.Equal(ZNet.ConnectionStatus.ErrorVersion, ZNet.GetConnectionStatus());
        }
    }
}
