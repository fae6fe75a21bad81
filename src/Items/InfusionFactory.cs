/*
 * Clones each infusion's vanilla base prefab once into a hidden, persistent container, then
 * restyles it as a non-consumable item. Those clones are added to ObjectDB's item list along with
 * a cached Recipe for each. The same clones go into ZNetScene's named-prefab map and prefab list.
 * Every step checks for existing entries before adding, so EnsureRegistered can run on each
 * ObjectDB Awake or copy. An infusion whose base prefab, station or ingredient is not available
 * yet is skipped and picked up by a later call.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;
using UnityEngine;

namespace AdagasCruzadas.Items
{
    /// <summary>
    /// Fábrica das infusões: clona um prefab vanilla base por infusão, registra o item e a receita
    /// no ObjectDB e também no ZNetScene — sem o registro no ZNetScene o ZDO do item criado falha
    /// ao instanciar.
    /// </summary>
    static class InfusionFactory
    {
        /// <summary>
        /// Keyed by ClonePrefabName. It lives as long as the static class, so clones survive
        /// ObjectDB instances being recreated.
        /// </summary>
        static readonly Dictionary<string, GameObject> Clones = new Dictionary<string, GameObject>();
        static GameObject _container;

        /// <summary>
        /// Private members reached through reflection. They are resolved once, when the class is
        /// first used.
        /// </summary>
        static readonly MethodInfo UpdateRegisters = AccessTools.Method(typeof(ObjectDB), "UpdateRegisters");
        static readonly FieldInfo NamedPrefabs = AccessTools.Field(typeof(ZNetScene), "m_namedPrefabs");

        public static void EnsureRegistered(ObjectDB db)
        {
            if (db == null) return;
            // Resin is also the icon source and the first ingredient of every recipe.
            if (db.GetItemPrefab("Resin") == null) return; // DB ainda sem os itens do jogo base — tenta de novo depois

            EnsureClones(db);

            bool anyAdded = false;
            // Reference check: a new ObjectDB, such as one filled by CopyOtherDB, may lack clones
            // made for an earlier one.
            foreach (GameObject obj in Clones.Values)
            {
                if (!db.m_items.Contains(obj))
                {
                    db.m_items.Add(obj);
                    anyAdded = true;
                }
            }

            foreach (InfusionDefinition def in InfusionDefinition.All)
            {
                Recipe recipe;
                if (!Recipes.TryGetValue(def.ClonePrefabName, out recipe))
                {
                    recipe = BuildRecipe(def, db);
                    // An unavailable station or ingredient only skips this recipe; nothing is
                    // cached, so the next call rebuilds it.
                    if (recipe == null) continue;
                    Recipes[def.ClonePrefabName] = recipe;
                }
                // The cached Recipe instance is re-added to each ObjectDB that lacks it, rather
                // than a new one being built.
                if (!db.m_recipes.Contains(recipe))
                {
                    db.m_recipes.Add(recipe);
                    anyAdded = true;
                }
            }

            // The lookup rebuild runs only when a list actually changed.
            if (anyAdded) UpdateRegisters.Invoke(db, null);

            if (ZNetScene.instance != null)
                EnsureRegisteredInScene(ZNetScene.instance);
        }

        /// <summary>Prefab clonado de uma infusão, ou `null` se ainda não foi criado.</summary>
        public static GameObject GetClone(string clonePrefabName)
        {
            GameObject obj;
            return Clones.TryGetValue(clonePrefabName, out obj) ? obj : null;
        }

        public static void EnsureRegisteredInScene(ZNetScene scene)
        {
            if (scene == null || Clones.Count == 0) return;
            // The scene's private hash-to-prefab map, which is edited in place.
            var named = (Dictionary<int, GameObject>)NamedPrefabs.GetValue(scene);
            foreach (GameObject obj in Clones.Values)
            {
                int hash = obj.name.GetStableHashCode();
                // Only missing hashes are inserted. An existing entry under the same hash is left
                // as it is.
                if (!named.ContainsKey(hash))
                {
                    named[hash] = obj;
                    if (!scene.m_prefabs.Contains(obj)) scene.m_prefabs.Add(obj);
                }
            }
        }

        static void EnsureClones(ObjectDB db)
        {
            // Once every definition has a clone, this returns at once. After a skipped base prefab
            // the count stays short, so later calls retry only the missing ones.
            if (Clones.Count == InfusionDefinition.All.Length) return;
            if (_container == null)
            {
                _container = new GameObject("AdagasCruzadas_InfusionPrefabs");
                // Clones parented under an inactive object stay inactive in the scene and do not
                // appear in the world.
                _container.SetActive(false);
                UnityEngine.Object.DontDestroyOnLoad(_container);
            }

            foreach (InfusionDefinition def in InfusionDefinition.All)
            {
                if (Clones.ContainsKey(def.ClonePrefabName)) continue;

                GameObject source = db.GetItemPrefab(def.SourcePrefabName);
                if (source == null)
                {
                    AdagasCruzadasPlugin.Log.LogError("Prefab base '" + def.SourcePrefabName + "' não encontrado, pulando '" + def.ClonePrefabName + "'.");
                    continue;
                }

                // Instantiated under the container rather than as a loose scene object, so the
                // container's inactive state and persistence cover it.
                GameObject clone = UnityEngine.Object.Instantiate(source, _container.transform);
                clone.name = def.ClonePrefabName;
                Configure(clone, def, db);
                Clones[def.ClonePrefabName] = clone;
                AdagasCruzadasPlugin.Log.LogInfo("Item criado: " + def.ClonePrefabName);
            }
        }

        static void Configure(GameObject clone, InfusionDefinition def, ObjectDB db)
        {
            var itemDrop = clone.GetComponent<ItemDrop>();
            var shared = itemDrop.m_itemData.m_shared;

            // Points the item data back at the clone itself, not at the vanilla prefab it was
            // copied from.
            itemDrop.m_itemData.m_dropPrefab = clone;

            shared.m_name = def.NameToken;
            shared.m_description = def.DescriptionToken;

            // The icon is cached per Id. A null result keeps the copied vanilla icon, and the
            // clone is still registered.
            Sprite icon = InfusionIconFactory.Get(db, def.Id);
            if (icon != null)
                shared.m_icons = new[] {icon};
            else
                AdagasCruzadasPlugin.Log.LogWarning("Ícone colorido de '" + def.ClonePrefabName + "' não pôde ser gerado; mantendo o do frasco.");

            // Strips food/effect data from the clone so it is not consumed like the original vanilla mead.
            shared.m_food = 0f;
            shared.m_foodStamina = 0f;
            shared.m_foodEitr = 0f;
            shared.m_foodBurnTime = 0f;
            shared.m_foodRegen = 0f;
            shared.m_consumeStatusEffect = null;
        }

        /// <summary>
        /// Built recipes are cached by clone name, so the same instance is reused across ObjectDB
        /// instances.
        /// </summary>
        static readonly Dictionary<string, Recipe> Recipes = new Dictionary<string, Recipe>();

        /// <summary>Tenta montar a receita; `null` quando a estação ou um recurso ainda não está disponível (volta a tentar em `EnsureRegistered`).</summary>
        static Recipe BuildRecipe(InfusionDefinition def, ObjectDB db)
        {
            GameObject clone;
            if (!Clones.TryGetValue(def.ClonePrefabName, out clone)) return null;

            CraftingStation station = CraftingStationLookup.Find(InfusionDefinition.CraftingStation);
            if (station == null)
            {
                AdagasCruzadasPlugin.Log.LogWarning("Estação '" + InfusionDefinition.CraftingStation + "' não encontrada ainda para '" + def.ClonePrefabName + "'; tentando de novo no próximo registro.");
                return null;
            }

            var reqs = new List<Piece.Requirement>();
            foreach (RequirementDef r in def.Requirements)
            {
                GameObject itemPrefab = db.GetItemPrefab(r.Item);
                // Unity's boolean conversion also treats destroyed objects as missing. Returning
                // here drops the whole recipe, and the error is logged again on each later
                // registration.
                if (!itemPrefab)
                {
                    AdagasCruzadasPlugin.Log.LogError("Recurso '" + r.Item + "' da receita de '" + def.ClonePrefabName + "' não encontrado.");
                    return null;
                }
                reqs.Add(new Piece.Requirement
                {
                    m_resItem = itemPrefab.GetComponent<ItemDrop>(),
                    m_amount = r.Amount,
                    m_amountPerLevel = r.AmountPerLevel,
                    m_recover = true
                });
            }

            var recipe = ScriptableObject.CreateInstance<Recipe>();
            recipe.name = "Recipe_" + def.ClonePrefabName;
            recipe.m_item = clone.GetComponent<ItemDrop>();
            recipe.m_amount = 1;
            recipe.m_enabled = true;
            recipe.m_craftingStation = station;
            // The same workbench serves both crafting and repair.
            recipe.m_repairStation = station;
            recipe.m_minStationLevel = InfusionDefinition.MinStationLevel;
            recipe.m_resources = reqs.ToArray();
            return recipe;
        }
    }
}
