/*
 * Checks that loading the plug-in through the BepInEx chainloader logs its load line and installs
 * exactly the expected Harmony patches under its GUID, and that destroying its GameObject removes
 * all of them before the plug-in is loaded again.
 */
using System.Linq;
using BepInEx.Bootstrap;
using HarmonyLib;
using Xunit;

namespace AdagasCruzadas.Tests
{
    public class PluginStartTests : GameTest
    {
        [Fact]
        public void LoadsThroughTheChainloaderAndUnpatchesWhenDestroyed()
        {
            Assert.Contains(BepInEx.Logging.Logger.Lines, l => l.EndsWith("AdagasCruzadas 0.3.0 carregado."));
            var patched = Harmony.GetAllPatchedMethods().Where(m => Harmony.GetPatchInfo(m).Owners.Contains(AdagasCruzadasPlugin.PluginGUID)).Select(m => m.DeclaringType.Name + "." + m.Name).ToList();
            // Both lists are sorted ordinally, so the check does not depend on the order in which
            // Harmony reports patched methods.
            Assert.Equal(new[] { "Attack.ModifyDamage", "Localization.SetupLanguage", "ObjectDB.Awake", "ObjectDB.CopyOtherDB", "Player.ConsumeItem", "Player.Update", "VisEquipment.SetLeftHandEquipped",
                "VisEquipment.SetRightHandEquipped", "ZNet.OnNewConnection", "ZNet.RPC_PeerInfo", "ZNetScene.Awake" }, patched.OrderBy(n => n, System.StringComparer.Ordinal));

            UnityEngine.Object.Destroy(PluginObject);
            Assert.DoesNotContain(Harmony.GetAllPatchedMethods(), m => Harmony.GetPatchInfo(m).Owners.Contains(AdagasCruzadasPlugin.PluginGUID));

            // Loads the plug-in again and stores its new object in PluginObject.
            PluginObject = Chainloader.LoadPlugins(typeof(AdagasCruzadasPlugin).Assembly).Single().gameObject;
        }
    }
}
