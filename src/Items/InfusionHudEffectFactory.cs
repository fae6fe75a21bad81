using System;
using System.Collections.Generic;
using UnityEngine;

namespace AdagasCruzadas.Items
{
    /// <summary>
    /// Uma StatusEffect por infusão, só para o HUD: o próprio jogo pinta o ícone e o timer na
    /// barra do personagem, sem precisar mexer no HUD. `Sync` ajusta a ttl ao tempo restante.
    /// </summary>
    static class InfusionHudEffectFactory
    {
        /// <summary>
        /// One effect per Id, created once and reused by every ObjectDB.
        /// </summary>
        static readonly Dictionary<InfusionId, StatusEffect> HudEffects = new Dictionary<InfusionId, StatusEffect>();

        public static void EnsureRegistered(ObjectDB db)
        {
            if (db == null) return;

            foreach (InfusionDefinition def in InfusionDefinition.All)
            {
                // Effects are only created after their item clone exists, since the icon comes
                // from that clone.
                if (HudEffects.ContainsKey(def.Id)) continue;

                GameObject sourceClone = InfusionFactory.GetClone(def.ClonePrefabName);
                if (sourceClone == null) continue;

                StatusEffect effect = ScriptableObject.CreateInstance<StatusEffect>();
                effect.name = "AC_SE_Hud_" + def.Id.ToString();
                effect.m_name = def.NameToken;
                // Same tinted icon as the item.
                effect.m_icon = sourceClone.GetComponent<ItemDrop>().m_itemData.GetIcon();
                effect.m_ttl = InfusionDefinition.DurationSeconds;
                HudEffects[def.Id] = effect;
            }

            foreach (StatusEffect effect in HudEffects.Values)
            {
                if (!db.m_StatusEffects.Contains(effect)) db.m_StatusEffects.Add(effect);
            }
        }

        public static StatusEffect Get(InfusionId id)
        {
            StatusEffect effect;
            return HudEffects.TryGetValue(id, out effect) ? effect : null;
        }

        /// <summary>
        /// Garante que só a entrada da infusão ativa esteja na barra, com a ttl do tempo restante.
        /// </summary>
        public static void Sync(SEMan seMan, InfusionId? active, float remainingSeconds)
        {
            if (seMan == null) return;
            foreach (KeyValuePair<InfusionId, StatusEffect> pair in HudEffects)
            {
                StatusEffect effect = pair.Value;
                // Only the active Id with time left is shown; a null or expired Id clears all of
                // them.
                bool shouldShow = active.HasValue && pair.Key == active.Value && remainingSeconds > 0f;
                // Lookup is by name hash, so it matches the name set on the effect when it was
                // created.
                bool isActive = seMan.HaveStatusEffect(effect.NameHash());

                if (shouldShow && !isActive)
                {
                    // Set only when the effect is added; an entry already showing keeps its own
                    // countdown.
                    effect.m_ttl = remainingSeconds;
                    seMan.AddStatusEffect(effect, true);
                }
                else if (!shouldShow && isActive)
                {
                    seMan.RemoveStatusEffect(effect, true);
                }
            }
        }
    }
}
