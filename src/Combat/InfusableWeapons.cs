using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace AdagasCruzadas.Combat
{
    /// <summary>
    /// Which weapons an infusion may be applied to: weapons of the allowed skills whose animation pose
    /// is not a two-handed one.
    /// </summary>
    internal static class InfusableWeapons
    {
        /// <summary>
        /// Bows and crossbows count as infusable; the pose check below is what keeps two-handed
        /// melee weapons out.
        /// </summary>
        private static readonly HashSet<Skills.SkillType> AllowedSkills = new HashSet<Skills.SkillType>
        {
            Skills.SkillType.Knives,
            Skills.SkillType.Swords,
            Skills.SkillType.Spears,
            Skills.SkillType.Axes,
            Skills.SkillType.Bows,
            Skills.SkillType.Crossbows
        };

        // Animation poses of two-handed weapons.
        private static readonly HashSet<ItemDrop.ItemData.AnimationState> TwoHandedPoses = new HashSet<ItemDrop.ItemData.AnimationState>
        {
            ItemDrop.ItemData.AnimationState.Greatsword,
            ItemDrop.ItemData.AnimationState.TwoHandedAxe,
            ItemDrop.ItemData.AnimationState.TwoHandedClub,
            ItemDrop.ItemData.AnimationState.Atgeir
        };

        // Not exposed by the game, so read through reflection. Resolved once.
        private static readonly System.Reflection.FieldInfo HiddenRightItemField = AccessTools.Field(typeof(Humanoid), "m_hiddenRightItem");
        /// <summary>
        /// Either field may resolve to null if the game lacks it; the null-conditional reads below
        /// then just skip that hand.
        /// </summary>
        private static readonly System.Reflection.FieldInfo HiddenLeftItemField = AccessTools.Field(typeof(Humanoid), "m_hiddenLeftItem");

        /// <summary>
        /// Null weapon or null shared data means not infusable, so callers can pass an empty hand
        /// straight in.
        /// </summary>
        public static bool IsInfusable(ItemDrop.ItemData weapon)
        {
            ItemDrop.ItemData.SharedData shared = weapon?.m_shared;
            if (shared == null)
            {
                return false;
            }
            // Both tests must pass: an allowed skill alone is not enough when the pose is one of
            // the two-handed ones.
            return AllowedSkills.Contains(shared.m_skillType) && !TwoHandedPoses.Contains(shared.m_animationState);
        }

        /// <summary>
        /// Checks by prefab hash; before the object database exists, or for an unknown hash or a
        /// prefab without ItemDrop, the answer is false.
        /// </summary>
        public static bool IsInfusableHash(int prefabHash)
        {
            GameObject prefab = ObjectDB.instance != null ? ObjectDB.instance.GetItemPrefab(prefabHash) : null;
            ItemDrop drop = prefab != null ? prefab.GetComponent<ItemDrop>() : null;
            return drop != null && IsInfusable(drop.m_itemData);
        }

        /// <summary>
        /// The infusable weapon the character holds, right hand first, then left. With
        /// <paramref name="includeSheathed"/> the hidden (sheathed) items are checked as well.
        /// </summary>
        public static ItemDrop.ItemData GetEquipped(Humanoid humanoid, bool includeSheathed)
        {
            if (humanoid == null)
            {
                return null;
            }

            // Right hand wins, so a character holding two infusable items always gets the right
            // one back.
            if (IsInfusable(humanoid.RightItem))
            {
                return humanoid.RightItem;
            }
            if (IsInfusable(humanoid.LeftItem))
            {
                return humanoid.LeftItem;
            }

            // Drawn weapons are checked before sheathed ones in either mode, so a drawn weapon is
            // preferred over a hidden one.
            if (!includeSheathed)
            {
                return null;
            }
            // Sheathed weapons are only held in the hidden item fields.
            if (HiddenRightItemField?.GetValue(humanoid) is ItemDrop.ItemData sheathedRight && IsInfusable(sheathedRight))
            {
                return sheathedRight;
            }
            return HiddenLeftItemField?.GetValue(humanoid) is ItemDrop.ItemData sheathedLeft && IsInfusable(sheathedLeft) ? sheathedLeft : null;
        }
    }
}
