using System.Collections.Generic;
using System.Linq;
using AdagasCruzadas.Items;
using UnityEngine;

namespace AdagasCruzadas.Combat
{
    /// <summary>
    /// Conjunto fechado de "é uma das armas duplas deste mod?", por nome ou hash do prefab.
    /// Montado direto de `DualDaggerDefinition.All`.
    /// </summary>
    static class DualDaggerRegistry
    {
        /// <summary>
        /// Built once from the static definition list; dagger sets are not added later.
        /// </summary>
        static readonly HashSet<string> DualPrefabNames = new HashSet<string>(DualDaggerDefinition.All.Select(d => d.DualPrefabName));
        static readonly HashSet<int> DualPrefabHashes = new HashSet<int>(
            DualDaggerDefinition.All.Select(d => d.DualPrefabName.GetStableHashCode()));

        /// <summary>
        /// Compared by drop prefab name, so weapons whose m_dropPrefab is not set are never counted
        /// as dual daggers.
        /// </summary>
        public static bool IsDualDagger(ItemDrop.ItemData weapon)
        {
            GameObject dropPrefab = weapon != null ? weapon.m_dropPrefab : null;
            string prefabName = dropPrefab != null ? dropPrefab.name : null;
            return prefabName != null && DualPrefabNames.Contains(prefabName);
        }

        /// <summary>
        /// Same set hashed with GetStableHashCode, matching the item hash VisEquipment passes.
        /// </summary>
        public static bool IsDualDaggerHash(int prefabHash) => DualPrefabHashes.Contains(prefabHash);
    }
}
