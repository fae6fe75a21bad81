using BepInEx;
using HarmonyLib;

namespace AdagasCruzadas
{
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    internal class AdagasCruzadasPlugin : BaseUnityPlugin
    {
        public const string PluginGUID = "com.mayhem.adagascruzadas";
        public const string PluginName = "AdagasCruzadas";
        public const string PluginVersion = "0.3.0";

        internal static BepInEx.Logging.ManualLogSource Log;

        /// <summary>
        /// The Harmony id is the plugin GUID, so UnpatchAll(PluginGUID) in OnDestroy removes only
        /// the patches this plugin applied.
        /// </summary>
        private readonly Harmony _harmony = new Harmony(PluginGUID);

        private void Awake()
        {
            // Log must be set before PatchAll, since patched methods may log as soon as they run.
            Log = Logger;
            _harmony.PatchAll();
            Log.LogInfo($"{PluginName} {PluginVersion} carregado.");
        }

        private void OnDestroy()
        {
            _harmony.UnpatchAll(PluginGUID);
        }
    }
}
