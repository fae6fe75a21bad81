using System.Collections.Generic;
using AdagasCruzadas.Items;
using UnityEngine;

namespace AdagasCruzadas.Combat.StatusEffects
{
    /// <summary>
    /// Os status que a Família 2 aplica no alvo, pelo nome em TargetStatusEffectName: lentidão
    /// (AC_SE_Slowed) e sangramento (AC_SE_Bleed). Created once and added to every ObjectDB.
    /// </summary>
    internal static class InfusionStatusEffectFactory
    {
        // seconds each effect lasts on the target after a hit.
        private const float SlowedTtl = 4f;
        private const float BleedTtl = 6f;

        private static readonly Dictionary<string, StatusEffect> Effects = new Dictionary<string, StatusEffect>();

        public static void EnsureRegistered(ObjectDB db)
        {
            if (db == null) return;

            foreach (InfusionDefinition def in InfusionDefinition.All)
            {
                if (def.Family != InfusionFamily.Status) continue;

                if (!Effects.TryGetValue(def.TargetStatusEffectName, out StatusEffect effect))
                {
                    effect = Create(def);
                    Effects[def.TargetStatusEffectName] = effect;
                }
                if (!db.m_StatusEffects.Contains(effect)) db.m_StatusEffects.Add(effect);
            }
        }

        private static StatusEffect Create(InfusionDefinition def)
        {
            SE_Stats effect = ScriptableObject.CreateInstance<SE_Stats>();
            effect.name = def.TargetStatusEffectName;
            effect.m_name = def.NameToken;
            if (def.Id == InfusionId.Slow)
            {
                effect.m_ttl = SlowedTtl;
                effect.m_speedModifier = -def.SlowPercent;
            }
            else
            {
                // The whole BaseDamage is taken over the ttl.
                effect.m_ttl = BleedTtl;
                effect.m_healthOverTime = -def.BaseDamage;
            }
            return effect;
        }
    }
}
