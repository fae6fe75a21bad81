/*
 * Maps a consumed item to its infusion by its drop prefab's name, through a dictionary built once
 * from every infusion definition; unregistered or prefab-less items give null.
 */
using System.Linq;
using AdagasCruzadas.Items;

namespace AdagasCruzadas.Combat
{
    /// <summary>
    /// Maps a consumed potion back to its infusion.
    /// </summary>
    internal static class InfusionRegistry
    {
        /// <summary>
        /// ToDictionary throws on a repeated key, so each definition's clone prefab name must be
        /// unique.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<string, InfusionDefinition> ByPrefabName = InfusionDefinition.All.ToDictionary(d => d.ClonePrefabName);

        public static InfusionDefinition Find(ItemDrop.ItemData item)
        {
            string name = item?.m_dropPrefab != null ? item.m_dropPrefab.name : null;
            return name != null && ByPrefabName.TryGetValue(name, out InfusionDefinition def) ? def : null;
        }
    }
}
