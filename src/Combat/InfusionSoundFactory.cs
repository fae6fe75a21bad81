using AdagasCruzadas.Items;
using UnityEngine;

namespace AdagasCruzadas.Combat
{
    /// <summary>
    /// The sound played when an infusion is applied:
    /// <list type="bullet">
    /// <item>spirit plays the named prefab <c>sfx_staffspiritcaller_summon</c>;</item>
    /// <item>fire, frost, lightning, poison and slow take it from the game's matching status effect's
    /// <c>m_startEffects</c> (slow uses poison's);</item>
    /// <item>otherwise it comes from the start effects of the source item's consume status effect.</item>
    /// </list>
    /// The chosen prefab is instantiated with everything visual stripped off, and removed again by
    /// <see cref="SoundCleanup"/> once its audio has played.
    /// </summary>
    internal static class InfusionSoundFactory
    {
        public static void PlayApplySound(InfusionDefinition definition, Vector3 position)
        {
            // Sources are tried in order and the first that actually spawns audio wins; if none
            // do, nothing plays.
            if (TryPlayNamed(definition, position))
            {
                return;
            }
            if (TryPlay(GetElementalStatusSfx(definition), position))
            {
                return;
            }
            TryPlay(GetSourceMeadSfx(definition), position);
        }

        private static string GetNamedSound(InfusionDefinition definition) => definition.Id == InfusionId.Spirit ? "sfx_staffspiritcaller_summon" : null;

        private static EffectList GetElementalStatusSfx(InfusionDefinition definition)
        {
            int hash;
            switch (definition.Id)
            {
                case InfusionId.Fire: hash = SEMan.s_statusEffectBurning; break;
                case InfusionId.Frost: hash = SEMan.s_statusEffectFrost; break;
                case InfusionId.Lightning: hash = SEMan.s_statusEffectLightning; break;
                case InfusionId.Poison: hash = SEMan.s_statusEffectPoison; break;
                // Slow has no status effect of its own here and borrows poison's start sound.
                case InfusionId.Slow: hash = SEMan.s_statusEffectPoison; break;
                default: return null;
            }
            StatusEffect status = ObjectDB.instance != null ? ObjectDB.instance.GetStatusEffect(hash) : null;
            return status != null ? status.m_startEffects : null;
        }

        private static EffectList GetSourceMeadSfx(InfusionDefinition definition)
        {
            GameObject source = ObjectDB.instance != null ? ObjectDB.instance.GetItemPrefab(definition.SourcePrefabName) : null;
            ItemDrop drop = source != null ? source.GetComponent<ItemDrop>() : null;
            StatusEffect consume = drop != null ? drop.m_itemData.m_shared.m_consumeStatusEffect : null;
            return consume != null ? consume.m_startEffects : null;
        }

        /// <summary>
        /// Plays the sound prefab named for the infusion, if it has one and the prefab carries audio.
        /// </summary>
        private static bool TryPlayNamed(InfusionDefinition definition, Vector3 position)
        {
            string name = GetNamedSound(definition);
            if (name == null || ZNetScene.instance == null)
            {
                return false;
            }
            GameObject prefab = ZNetScene.instance.GetPrefab(name);
            if (prefab == null || !HasAudio(prefab))
            {
                return false;
            }
            SpawnAudioOnly(prefab, position);
            return true;
        }

        private static bool TryPlay(EffectList list, Vector3 position)
        {
            if (list?.m_effectPrefabs == null)
            {
                return false;
            }
            foreach (EffectList.EffectData effect in list.m_effectPrefabs)
            {
                // Only the first enabled prefab with audio is played; the rest of the list is
                // ignored.
                if (effect?.m_prefab == null || !effect.m_enabled || !HasAudio(effect.m_prefab))
                {
                    continue;
                }
                SpawnAudioOnly(effect.m_prefab, position);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Either the game's sound component or a plain AudioSource counts, including on inactive
        /// children.
        /// </summary>
        private static bool HasAudio(GameObject prefab) => prefab.GetComponentInChildren<ZSFX>(true) != null || prefab.GetComponentInChildren<AudioSource>(true) != null;

        /// <summary>
        /// Instantiates the prefab for its sound only: particles and renderers are destroyed, lights and
        /// their light scripts are disabled, and audio is set not to loop.
        /// </summary>
        private static void SpawnAudioOnly(GameObject prefab, Vector3 position)
        {
            GameObject clone = Object.Instantiate(prefab, position, Quaternion.identity);
            foreach (ParticleSystem particles in clone.GetComponentsInChildren<ParticleSystem>(true))
            {
                Object.Destroy(particles);
            }
            foreach (Renderer renderer in clone.GetComponentsInChildren<Renderer>(true))
            {
                Object.Destroy(renderer);
            }
            foreach (Light light in clone.GetComponentsInChildren<Light>(true))
            {
                // Lights are disabled rather than destroyed, unlike particles and renderers.
                light.enabled = false;
            }
            foreach (MonoBehaviour behaviour in clone.GetComponentsInChildren<MonoBehaviour>(true))
            {
                string typeName = behaviour.GetType().Name;
                // Matched by type name so these light scripts cannot switch the disabled lights
                // back on.
                if (typeName == "LightLod" || typeName == "LightFlicker")
                {
                    behaviour.enabled = false;
                }
            }
            foreach (AudioSource audio in clone.GetComponentsInChildren<AudioSource>(true))
            {
                // Without this a looping source would keep the clone alive until the lifetime cap.
                audio.loop = false;
            }
            clone.AddComponent<SoundCleanup>();
        }

        /// <summary>
        /// Destroys an audio-only clone once its sound source finishes.
        /// </summary>
        private class SoundCleanup : MonoBehaviour
        {
            // How long to wait for the audio to start before giving up.
            private const float StartGrace = 0.75f;
            /// <summary>
            /// Hard cap in seconds, so a clone never outlives this even if a source keeps playing.
            /// </summary>
            private const float MaxLifetime = 5f;

            private AudioSource[] _sources;
            private float _age;
            private bool _started;

            private void Awake() => _sources = GetComponentsInChildren<AudioSource>(true);

            private void Update()
            {
                _age += Time.deltaTime;
                if (_age >= MaxLifetime)
                {
                    Destroy(gameObject);
                    return;
                }
                foreach (AudioSource audio in _sources)
                {
                    if (audio != null && audio.isPlaying)
                    {
                        _started = true;
                        // While any source plays, the clone is kept.
                        return;
                    }
                }
                // Removed once audio has started and stopped, or at 0.75 s if it never started.
                if (_started || _age >= StartGrace)
                {
                    Destroy(gameObject);
                }
            }
        }
    }
}
