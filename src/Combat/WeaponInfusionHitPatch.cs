using AdagasCruzadas.Items;
using HarmonyLib;
using UnityEngine;

namespace AdagasCruzadas.Combat
{
    /// <summary>
    /// O que a infusão ativa da arma faz no golpe: a Família 1 soma o elemento (BaseDamage, com o
    /// bônus da perícia em facas), a Família 2 aplica o status no alvo com a chance dela, e o
    /// vampirismo cura o atacante com HealPercent do dano.
    /// </summary>
    [HarmonyPatch(typeof(Attack), "ModifyDamage")]
    static class WeaponInfusionHitPatch
    {
        static void Postfix(HitData hitData, ItemDrop.ItemData ___m_weapon, Humanoid ___m_character)
        {
            ActiveInfusion active = WeaponInfusionState.GetActive(___m_weapon);
            if (active == null) return;

            InfusionDefinition def = active.Definition;
            switch (def.Family)
            {
                case InfusionFamily.DirectDamage:
                    Skills.SkillType skill = ___m_weapon.m_shared.m_skillType;
                    float level = ___m_character != null ? ___m_character.GetSkillLevel(skill) : 0f;
                    AddElement(hitData, def.DamageType, def.BaseDamage * KnifeSkillBonus.Multiplier(skill, level));
                    break;
                case InfusionFamily.Status:
                    if (Random.value < def.Chance)
                        hitData.m_statusEffectHash = def.TargetStatusEffectName.GetStableHashCode();
                    break;
                case InfusionFamily.Vampirism:
                    if (___m_character != null)
                        ___m_character.Heal(hitData.GetTotalDamage() * def.HealPercent, true);
                    break;
            }
        }

        static void AddElement(HitData hitData, ElementalDamageType type, float amount)
        {
            switch (type)
            {
                case ElementalDamageType.Fire: hitData.m_damage.m_fire += amount; break;
                case ElementalDamageType.Frost: hitData.m_damage.m_frost += amount; break;
                case ElementalDamageType.Lightning: hitData.m_damage.m_lightning += amount; break;
                case ElementalDamageType.Spirit: hitData.m_damage.m_spirit += amount; break;
                case ElementalDamageType.Poison: hitData.m_damage.m_poison += amount; break;
            }
        }
    }
}
