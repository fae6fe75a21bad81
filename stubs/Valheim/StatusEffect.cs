// Stand-in for the game's status effects (the game can't run here): an effect template, the copy
// of it that a character's SEMan holds and counts down, and the effect lists that name prefabs.
using System;
using System.Collections.Generic;
using UnityEngine;

public class StatusEffect : ScriptableObject
{
    public string m_name = "";
    public Sprite m_icon;
    public float m_ttl;
    public EffectList m_startEffects = new EffectList();
    public float m_time;

    public int NameHash() => name.GetStableHashCode();

    public float GetRemainingTime() => m_ttl - m_time;
}

public class SE_Stats : StatusEffect
{
    public float m_speedModifier;
    public float m_healthOverTime;
}

[Serializable]
public class EffectList
{
    public EffectData[] m_effectPrefabs = new EffectData[0];

    [Serializable]
    public class EffectData
    {
        public GameObject m_prefab;
        public bool m_enabled = true;
    }
}

public class SEMan
{
    public static readonly int s_statusEffectBurning = "Burning".GetStableHashCode();
    public static readonly int s_statusEffectFrost = "Frost".GetStableHashCode();
    public static readonly int s_statusEffectLightning = "Lightning".GetStableHashCode();
    public static readonly int s_statusEffectPoison = "Poison".GetStableHashCode();

    readonly List<StatusEffect> m_statusEffects = new List<StatusEffect>();

    /// <summary>Adds a copy of the template, or with resetTime restarts the one already there.</summary>
    public StatusEffect AddStatusEffect(StatusEffect statusEffect, bool resetTime = false)
    {
        StatusEffect existing = GetStatusEffect(statusEffect.NameHash());
        if (existing != null)
        {
            if (resetTime) existing.m_time = 0f;
            return existing;
        }
        StatusEffect copy = UnityEngine.Object.Instantiate(statusEffect);
        copy.name = statusEffect.name;
        copy.m_time = 0f;
        m_statusEffects.Add(copy);
        return copy;
    }

    public StatusEffect AddStatusEffect(int nameHash, bool resetTime = false)
    {
        StatusEffect template = ObjectDB.instance.GetStatusEffect(nameHash);
        return template != null ? AddStatusEffect(template, resetTime) : null;
    }

    public bool HaveStatusEffect(int nameHash) => GetStatusEffect(nameHash) != null;

    public StatusEffect GetStatusEffect(int nameHash) => m_statusEffects.Find(se => se.NameHash() == nameHash);

    public List<StatusEffect> GetStatusEffects() => m_statusEffects;

    public bool RemoveStatusEffect(StatusEffect statusEffect, bool quiet = false) => m_statusEffects.RemoveAll(se => se.NameHash() == statusEffect.NameHash()) > 0;

    internal void Update(float dt)
    {
        foreach (StatusEffect se in m_statusEffects) se.m_time += dt;
        m_statusEffects.RemoveAll(se => se.m_ttl > 0f && se.m_time >= se.m_ttl);
    }
}

/// <summary>The game's sound effect component; the stand-in's sounds are AudioSources.</summary>
public class ZSFX : MonoBehaviour { }

/// <summary>The game's light flicker script, which switches its light on and off.</summary>
public class LightFlicker : MonoBehaviour { }
