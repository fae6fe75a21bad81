using HarmonyLib;
using UnityEngine;

namespace AdagasCruzadas.Combat
{
    /// <summary>
    /// Multiplicador de dano do combo das adagas duplas, por elo da cadeia de ataque
    /// (`___m_currentAttackCainLevel`, limitado a 0–2): 1º golpe ×1.3, 2º ×2.0, 3º ×1.5.
    /// </summary>
    [HarmonyPatch(typeof(Attack), "ModifyDamage")]
    static class DualDaggerComboDamagePatch
    {
        /// <summary>
        /// Index is the attack chain level; e.g. a base 10 damage on the second hit becomes 20.
        /// </summary>
        static readonly float[] ChainMultipliers = {1.3f, 2.0f, 1.5f};

        static void Postfix(HitData hitData, int ___m_currentAttackCainLevel, ItemDrop.ItemData ___m_weapon)
        {
            if (!DualDaggerRegistry.IsDualDagger(___m_weapon)) return;

            // Clamped so levels above 2 use the ×1.5 of the last hit and negative values use the
            // first.
            int chain = Mathf.Clamp(___m_currentAttackCainLevel, 0, ChainMultipliers.Length - 1);
            hitData.m_damage.Modify(ChainMultipliers[chain]);
        }
    }
}
