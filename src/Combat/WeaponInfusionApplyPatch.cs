using AdagasCruzadas.Items;
using HarmonyLib;

namespace AdagasCruzadas.Combat
{
    /// <summary>
    /// Applies a consumed infusion potion to the equipped weapon instead of the normal consume. For a
    /// registered infusion potion the prefix does the work itself and skips the original.
    /// </summary>
    [HarmonyPatch(typeof(Player), "ConsumeItem")]
    internal static class WeaponInfusionApplyPatch
    {
        private static bool Prefix(Player __instance, Inventory inventory, ItemDrop.ItemData item, ref bool __result)
        {
            InfusionDefinition def = InfusionRegistry.Find(item);
            if (def == null)
            {
                // Other items go through the normal consume untouched.
                return true;
            }

            // Only drawn weapons can be infused; sheathed ones make the attempt fail.
            ItemDrop.ItemData weapon = InfusableWeapons.GetEquipped(__instance, false);
            if (weapon == null)
            {
                __instance.Message(MessageHud.MessageType.Center, "$adagascruzadas_infusion_needweapon");
                __result = false;
                // Returning false with a false result means the potion is kept and nothing is
                // consumed.
                return false;
            }

            string conflict = InfusionConflict.Find(weapon, def);
            if (conflict != null)
            {
                // Names the occupied channel in the current game language.
                global::Localization loc = global::Localization.instance;
                __instance.Message(MessageHud.MessageType.Center, loc.Localize("$adagascruzadas_infusion_conflict") + " (" + loc.Localize(conflict) + ")");
                __result = false;
                return false;
            }

            ActiveInfusion current = WeaponInfusionState.GetActive(weapon);
            // A different infusion's HUD icon is removed first so two infusion timers never show
            // together; reapplying the same one keeps its icon.
            if (current != null && current.Definition.Id != def.Id)
            {
                StatusEffect currentHud = InfusionHudEffectFactory.Get(current.Definition.Id);
                if (currentHud != null)
                {
                    __instance.GetSEMan().RemoveStatusEffect(currentHud, true);
                }
            }

            WeaponInfusionState.Apply(weapon, def);
            // The potion is removed only after the checks passed and the infusion was applied.
            inventory.RemoveOneItem(item);

            StatusEffect hud = InfusionHudEffectFactory.Get(def.Id);
            if (hud != null)
            {
                // Sync leaves the template's ttl at the time that was left when it last showed it.
                hud.m_ttl = InfusionDefinition.DurationSeconds;
                __instance.GetSEMan().AddStatusEffect(hud, true);
            }

            InfusionSoundFactory.PlayApplySound(def, __instance.transform.position);
            // Skips the game's own consume so the potion's normal effect never starts.
            __result = false;
            return false;
        }
    }
}
