/*
 * Finds a crafting station by prefab name, first in the network scene's prefab table and then
 * among all loaded CraftingStation objects. Returns null when neither search finds one.
 */
using UnityEngine;

namespace AdagasCruzadas.Items
{
    internal static class CraftingStationLookup
    {
        public static CraftingStation Find(string prefabName)
        {
            GameObject prefab = ZNetScene.instance != null ? ZNetScene.instance.GetPrefab(prefabName) : null;
            if (prefab != null)
            {
                CraftingStation station = prefab.GetComponent<CraftingStation>();
                if (station != null)
                {
                    return station;
                }
            }

            // This fallback runs when ZNetScene is absent or has no station under that name, and
            // it matches the exact object name.
            foreach (CraftingStation station in Resources.FindObjectsOfTypeAll<CraftingStation>())
            {
                if (station.gameObject.name == prefabName)
                {
                    return station;
                }
            }

            return null;
        }
    }
}
