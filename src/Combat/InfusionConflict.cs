using AdagasCruzadas.Items;

namespace AdagasCruzadas.Combat
{
    /// <summary>
    /// Finds what the weapon already carries on the channel an infusion family would use: elemental
    /// damage of the same type, an attack status effect, or health return on hit.
    /// </summary>
    internal static class InfusionConflict
    {
        /// <param name="weapon">The equipped weapon; null means nothing to conflict with.</param>
        /// <param name="def">The infusion being applied.</param>
        /// <returns>A localizable name of the occupied channel, or null when free.</returns>
        public static string Find(ItemDrop.ItemData weapon, InfusionDefinition def)
        {
            if (weapon?.m_shared == null || def == null)
            {
                return null;
            }

            // Only the direct-damage family compares element types; status and vampirism conflict
            // with any existing effect on their channel.
            switch (def.Family)
            {
                case InfusionFamily.DirectDamage:
                    return FindElemental(weapon, def);
                case InfusionFamily.Status:
                    // Returns the existing effect's own name token, so the message names whatever
                    // the weapon already carries.
                    return weapon.m_shared.m_attackStatusEffect != null ? weapon.m_shared.m_attackStatusEffect.m_name : null;
                case InfusionFamily.Vampirism:
                    Attack attack = weapon.m_shared.m_attack;
                    // Any positive health return on hit blocks vampirism; zero counts as free.
                    return attack != null && attack.m_attackHealthReturnHit > 0f ? "$item_healthhitreturn" : null;
                default:
                    return null;
            }
        }

        private static string FindElemental(ItemDrop.ItemData weapon, InfusionDefinition def)
        {
            // Uses the weapon's current damage, so a matching element from any source blocks the
            // same element again.
            HitData.DamageTypes damage = weapon.GetDamage();
            switch (def.DamageType)
            {
                case ElementalDamageType.Fire: return damage.m_fire > 0 ? "$inventory_fire" : null;
                case ElementalDamageType.Frost: return damage.m_frost > 0 ? "$inventory_frost" : null;
                case ElementalDamageType.Lightning: return damage.m_lightning > 0 ? "$inventory_lightning" : null;
                case ElementalDamageType.Spirit: return damage.m_spirit > 0 ? "$inventory_spirit" : null;
                case ElementalDamageType.Poison: return damage.m_poison > 0 ? "$inventory_poison" : null;
                default: return null;
            }
        }
    }
}
