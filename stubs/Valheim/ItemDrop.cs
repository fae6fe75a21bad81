// Stand-in for the game's items and melee attack (the game can't run here): an item's data, shared
// by every instance of that item, and a swing that builds a hit from the weapon's damage.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    [Serializable]
    public class ItemData
    {
        public int m_stack = 1;
        public SharedData m_shared = new SharedData();
        public GameObject m_dropPrefab;
        public Dictionary<string, string> m_customData = new Dictionary<string, string>();

        /// <summary>A new instance of the item; m_shared stays shared, custom data is copied.</summary>
        public ItemData Clone()
        {
            var copy = (ItemData)MemberwiseClone();
            copy.m_customData = new Dictionary<string, string>(m_customData);
            return copy;
        }

        /// <summary>
        /// Always the first icon here; the game returns the icon for the item's variant.
        /// </summary>
        public Sprite GetIcon() => m_shared.m_icons.Length > 0 ? m_shared.m_icons[0] : null;

        public HitData.DamageTypes GetDamage() => m_shared.m_damages;

        public enum ItemType { None, Material, Consumable, OneHandedWeapon, TwoHandedWeapon, Bow }

        public enum AnimationState { Unarmed, OneHanded, TwoHandedClub, Bow, Atgeir, TwoHandedAxe, Knives, Greatsword, DualKnives }

        [Serializable]
        public class SharedData
        {
            public string m_name = "";
            public string m_description = "";
            public ItemType m_itemType = ItemType.Material;
            public AnimationState m_animationState;
            public Skills.SkillType m_skillType;
            public Sprite[] m_icons = new Sprite[0];
            public float m_weight = 1f;
            public float m_timedBlockBonus = 1.5f;
            public HitData.DamageTypes m_damages;
            public Attack m_attack = new Attack();
            public StatusEffect m_attackStatusEffect;
            public float m_food;
            public float m_foodStamina;
            public float m_foodEitr;
            public float m_foodBurnTime;
            public float m_foodRegen;
            public StatusEffect m_consumeStatusEffect;
        }
    }
}

[Serializable]
public class Attack
{
    public string m_attackAnimation = "";
    public float m_attackStamina = 20f;
    public float m_attackHealthReturnHit;
    Humanoid m_character;
    ItemDrop.ItemData m_weapon;
    int m_currentAttackCainLevel;

    internal Attack Clone() => (Attack)MemberwiseClone();

    /// <summary>One melee swing: the weapon's damage, modified, dealt to the target.</summary>
    internal void Start(Humanoid character, ItemDrop.ItemData weapon, int chainLevel, Character target)
    {
        m_character = character;
        m_weapon = weapon;
        m_currentAttackCainLevel = chainLevel;
        var hit = new HitData { m_damage = weapon.GetDamage() };
        ModifyDamage(hit);
        target.Damage(hit);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ModifyDamage(HitData hitData, float damageFactor = 1f) => hitData.m_damage.Modify(damageFactor);
}

public class HitData
{
    public DamageTypes m_damage;
    public int m_statusEffectHash;

    public float GetTotalDamage() => m_damage.GetTotalDamage();

    [Serializable]
    public struct DamageTypes
    {
        public float m_blunt, m_slash, m_pierce, m_fire, m_frost, m_lightning, m_poison, m_spirit;

        public void Modify(float multiplier)
        {
            m_blunt *= multiplier;
            m_slash *= multiplier;
            m_pierce *= multiplier;
            m_fire *= multiplier;
            m_frost *= multiplier;
            m_lightning *= multiplier;
            m_poison *= multiplier;
            m_spirit *= multiplier;
        }

        public float GetTotalDamage() => m_blunt + m_slash + m_pierce + m_fire + m_frost + m_lightning + m_poison + m_spirit;
    }
}

public class Skills
{
    public enum SkillType { None, Swords, Knives, Clubs, Polearms, Spears, Axes, Bows, Crossbows }

    readonly Dictionary<SkillType, float> m_levels = new Dictionary<SkillType, float>();

    public float GetSkillLevel(SkillType skillType) => m_levels.TryGetValue(skillType, out float level) ? level : 0f;

    public void SetSkillLevel(SkillType skillType, float level) => m_levels[skillType] = level;
}
