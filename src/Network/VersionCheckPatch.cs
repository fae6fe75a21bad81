/*
 * Makes both ends of a connection prove they run this plugin with an identical version string
 * before peer info is processed. On each new connection a string RPC is registered. The client
 * sends its version, and the server replies with its own version on a match or sends an Error RPC
 * otherwise. The server keeps accepted ZRpc objects in a set that it checks when RPC_PeerInfo
 * arrives, and the client keeps a flag set by the server's reply. Either side blocks peer info
 * when its check has not passed.
 */
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;
using static AdagasCruzadas.AdagasCruzadasPlugin;

namespace AdagasCruzadas.Network
{
    [HarmonyPatch(typeof(ZNet))]
    internal static class VersionCheckPatch
    {
        private const string RpcName = "AdagasCruzadas_Version";
        /// <summary>
        /// This status, converted to an int, is the argument of the Error RPC sent to a rejected
        /// peer.
        /// </summary>
        private const int ErrorVersion = (int)ZNet.ConnectionStatus.ErrorVersion;

        private static readonly HashSet<ZRpc> VerifiedPeers = new HashSet<ZRpc>();
        private static readonly FieldInfo ConnectionStatusField = AccessTools.Field(typeof(ZNet), "m_connectionStatus");
        private static bool _serverVerified;

        [HarmonyPostfix]
        [HarmonyPatch("OnNewConnection")]
        private static void OnNewConnectionPostfix(ZNet __instance, ZNetPeer peer)
        {
            // Removes entries for closed or null connections so the set does not keep them.
            VerifiedPeers.RemoveWhere(rpc => rpc == null || !rpc.IsConnected());

            // The RPC is registered on both server and client, so OnVersionRpc handles messages in
            // either direction.
            peer.m_rpc.Register<string>(RpcName, OnVersionRpc);

            if (!__instance.IsServer())
            {
                // Reset the previous login attempt's verdict: a peer whose version check has not
                // answered yet must not be treated as verified from an earlier (e.g. failed) login.
                _serverVerified = false;
                peer.m_rpc.Invoke(RpcName, PluginVersion);
            }
        }

        private static void OnVersionRpc(ZRpc rpc, string remoteVersion)
        {
            bool accepted = remoteVersion == PluginVersion;

            if (ZNet.instance != null && ZNet.instance.IsServer())
            {
                if (accepted)
                {
                    VerifiedPeers.Add(rpc);
                    rpc.Invoke(RpcName, PluginVersion);
                }
                else
                {
                    Log.LogWarning($"Cliente recusado: AdagasCruzadas {remoteVersion} (servidor: {PluginVersion}).");
                    rpc.Invoke("Error", ErrorVersion);
                }
            }
            else if (accepted)
            {
                _serverVerified = true;
            }
            else
            {
                Log.LogWarning($"Servidor com AdagasCruzadas {remoteVersion}, este cliente tem {PluginVersion}. Desconectando.");
                SetClientError();
            }
        }

        [HarmonyPrefix]
        [HarmonyPatch("RPC_PeerInfo")]
        private static bool PeerInfoPrefix(ZNet __instance, ZRpc rpc)
        {
            if (__instance.IsServer())
            {
                // Peer info from a client whose version message has not arrived, or did not match,
                // is refused, and the original method is skipped.
                if (VerifiedPeers.Contains(rpc))
                {
                    return true;
                }

                Log.LogWarning("Cliente sem AdagasCruzadas tentou conectar; recusado.");
                rpc.Invoke("Error", ErrorVersion);
                return false;
            }

            // If the server's matching reply has not arrived by the time its peer info does, the
            // client treats the server as lacking the plugin.
            if (_serverVerified)
            {
                return true;
            }

            Log.LogWarning("Servidor sem AdagasCruzadas (não respondeu à checagem de versão). Desconectando.");
            SetClientError();
            return false;
        }

        private static void SetClientError()
        {
            // The target passed is null, so the field is set as a static field.
            ConnectionStatusField.SetValue(null, ZNet.ConnectionStatus.ErrorVersion);
        }
    }
}
