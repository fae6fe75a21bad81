using AdagasCruzadas.Items;
using HarmonyLib;

namespace AdagasCruzadas.Combat
{
    /// <summary>
    /// Every half second, keeps the local player's infusion HUD status in step with the active infusion
    /// of the equipped weapon and its remaining time.
    /// </summary>
    [HarmonyPatch(typeof(Player), "Update")]
    internal static class InfusionHudSyncPatch
    {
        private const float Interval = 0.5f;
        private static float _timer;

        private static void Postfix(Player __instance)
        {
            // Only the local player has a HUD to keep in sync.
            if (__instance != Player.m_localPlayer)
            {
                return;
            }
            _timer -= UnityEngine.Time.deltaTime;
            if (_timer > 0f)
            {
                return;
            }
            // The shared timer is reset only after it runs out, so syncing happens at most twice a
            // second.
            _timer = Interval;
            ActiveInfusion active = WeaponInfusionState.GetActive(InfusableWeapons.GetEquipped(__instance, false));
            // Sheathed weapons are excluded here, so sheathing clears the HUD timer even though
            // the aura stays.
            InfusionHudEffectFactory.Sync(__instance.GetSEMan(), active?.Definition.Id, active != null ? WeaponInfusionState.GetRemainingSeconds(active) : 0f);
        }
    }
}
