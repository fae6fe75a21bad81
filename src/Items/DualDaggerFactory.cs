/*
 * Builds the paired-dagger items at runtime and keeps them registered with the object database and
 * the network scene. EnsureRegistered waits until KnifeSkollAndHati exists. It then clones each
 * defined base knife into an inactive holder, copies the reference item's attack and item type
 * onto the clone, and adds a second blade group. Recipes are created once their station and every
 * ingredient resolve. Clones and recipes live in static dictionaries keyed by DualPrefabName, so
 * repeated calls reuse them and add only what each ObjectDB or ZNetScene lacks.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using UnityEngine;

namespace AdagasCruzadas.Items
{
    internal static class DualDaggerFactory
    {
        /// <summary>
        /// These dictionaries are shared by every ObjectDB passed in, and the clones persist
        /// because their holder is DontDestroyOnLoad.
        /// </summary>
        private static readonly Dictionary<string, GameObject> Clones = new Dictionary<string, GameObject>();
        /// <summary>
        /// Only recipes that were built successfully are stored here. A recipe that failed because
        /// of a missing station or ingredient is built again on the next call.
        /// </summary>
        private static readonly Dictionary<string, Recipe> Recipes = new Dictionary<string, Recipe>();

        /// <summary>
        /// Private members reached by reflection. UpdateRegisters is invoked only after something
        /// was added, and m_namedPrefabs is read as a Dictionary&lt;int, GameObject&gt;.
        /// </summary>
        private static readonly MethodInfo UpdateRegisters = AccessTools.Method(typeof(ObjectDB), "UpdateRegisters");
        private static readonly FieldInfo NamedPrefabs = AccessTools.Field(typeof(ZNetScene), "m_namedPrefabs");

        /// <summary>
        /// Changes applied to each clone. Weight is doubled. Attack stamina becomes 1.5 times the
        /// base knife's value, so 10 becomes 15. The timed block bonus is set to 6 rather than
        /// scaled.
        /// </summary>
        private const float WeightMultiplier = 2f;
        private const float StaminaMultiplier = 1.5f;
        private const float TimedBlockBonus = 6f;

        /// <summary>
        /// The position offset and 25-degree yaw of the second blade group, relative to the attach
        /// transform.
        /// </summary>
        private static readonly Vector3 OffhandLocalOffset = new Vector3(0.06f, -0.02f, 0f);
        private static readonly Vector3 OffhandLocalEuler = new Vector3(0f, 25f, 0f);
        /// <summary>
        /// BuildOffhandGroup skips any existing child with this name when it gathers blade pieces.
        /// </summary>
        internal const string OffhandGroupName = "offhand";

        private static GameObject _container;

        public static void EnsureRegistered(ObjectDB db)
        {
            if (db == null)
            {
                return;
            }

            if (db.GetItemPrefab("KnifeSkollAndHati") == null)
            {
                // O item-base ainda não foi criado (ordem de carregamento); tenta de novo no próximo registro.
                return;
            }

            EnsureClones(db);

            bool anyAdded = false;

            foreach (GameObject clone in Clones.Values)
            {
                if (!db.m_items.Contains(clone))
                {
                    db.m_items.Add(clone);
                    anyAdded = true;
                }
            }

            // Clones must exist before this loop runs, because BuildRecipe returns null for a
            // definition that has no clone.
            foreach (DualDaggerDefinition def in DualDaggerDefinition.All)
            {
                if (!Recipes.TryGetValue(def.DualPrefabName, out Recipe recipe))
                {
                    recipe = BuildRecipe(def, db);
                    if (recipe == null)
                    {
                        continue;
                    }
                    Recipes[def.DualPrefabName] = recipe;
                }

                if (!db.m_recipes.Contains(recipe))
                {
                    db.m_recipes.Add(recipe);
                    anyAdded = true;
                }
            }

            if (anyAdded)
            {
                UpdateRegisters.Invoke(db, null);
            }

            // Also adds the clones to the current scene's name-hash table, if a scene exists.
            if (ZNetScene.instance != null)
            {
                EnsureRegisteredInScene(ZNetScene.instance);
            }
        }

        public static void EnsureRegisteredInScene(ZNetScene scene)
        {
            if (scene == null || Clones.Count == 0)
            {
                return;
            }

            // The table is keyed by GetStableHashCode of the object name, so each clone must
            // already carry its DualPrefabName.
            Dictionary<int, GameObject> namedPrefabs = (Dictionary<int, GameObject>)NamedPrefabs.GetValue(scene);

            foreach (var clone in Clones.Values)
            {
                int hash = clone.name.GetStableHashCode();
                // An existing entry under the same hash is left in place, so a prefab of that name
                // already in the scene takes precedence.
                if (!namedPrefabs.ContainsKey(hash))
                {
                    namedPrefabs[hash] = clone;
                    if (!scene.m_prefabs.Contains(clone))
                    {
                        scene.m_prefabs.Add(clone);
                    }
                }
            }
        }

        private static void EnsureClones(ObjectDB db)
        {
            // Returns early once every definition has a clone. While any base prefab is missing,
            // the count stays short and the loop retries only the missing entries.
            if (Clones.Count == DualDaggerDefinition.All.Length)
            {
                return;
            }

            if (_container == null)
            {
                // The holder is deactivated before any clone is added, so the clones parented
                // under it are inactive too. DontDestroyOnLoad keeps the holder and its clones
                // across scene loads.
                _container = new GameObject("AdagasCruzadas_Prefabs");
                _container.SetActive(false);
                Object.DontDestroyOnLoad(_container);
            }

            // The reference item whose attack, item type and animation state are copied.
            // EnsureRegistered has already checked that it exists.
            ItemDrop.ItemData.SharedData skollShared = db.GetItemPrefab("KnifeSkollAndHati").GetComponent<ItemDrop>().m_itemData.m_shared;

            foreach (DualDaggerDefinition def in DualDaggerDefinition.All)
            {
                if (Clones.ContainsKey(def.DualPrefabName))
                {
                    continue;
                }

                GameObject basePrefab = db.GetItemPrefab(def.BasePrefabName);
                if (basePrefab == null)
                {
                    AdagasCruzadasPlugin.Log.LogError($"Prefab base '{def.BasePrefabName}' não encontrado, pulando '{def.DualPrefabName}'.");
                    continue;
                }

                // The clone is renamed because scene registration hashes the object's name.
                GameObject clone = Object.Instantiate(basePrefab, _container.transform);
                clone.name = def.DualPrefabName;

                Configure(clone, def, skollShared);
                Clones[def.DualPrefabName] = clone;

                AdagasCruzadasPlugin.Log.LogInfo($"Item criado: {def.DualPrefabName}");
            }
        }

        private static void Configure(GameObject clone, DualDaggerDefinition def, ItemDrop.ItemData.SharedData skollShared)
        {
            ItemDrop itemDrop = clone.GetComponent<ItemDrop>();
            ItemDrop.ItemData.SharedData shared = itemDrop.m_itemData.m_shared;

            itemDrop.m_itemData.m_dropPrefab = clone;

            // This value is read before the attack is replaced, so stamina scales from the base
            // knife's value and not from the reference item's.
            float originalAttackStamina = shared.m_attack.m_attackStamina;
            // The attack is copied shallowly, so changing the clone's stamina leaves the reference
            // item's attack untouched. Reference-type members inside the attack are still shared.
            Attack attack = CloneAttack(skollShared.m_attack);
            attack.m_attackStamina = originalAttackStamina * StaminaMultiplier;
            shared.m_attack = attack;

            shared.m_name = def.NameToken;
            shared.m_description = def.DescriptionToken;
            shared.m_weight *= WeightMultiplier;
            shared.m_timedBlockBonus = TimedBlockBonus;
            shared.m_itemType = skollShared.m_itemType;

            if (!def.KeepBaseAnimationState)
            {
                shared.m_animationState = skollShared.m_animationState;
            }

            BuildOffhandGroup(clone, def.DualPrefabName);
        }

        private static Recipe BuildRecipe(DualDaggerDefinition def, ObjectDB db)
        {
            // A definition whose base prefab was missing has no clone, and so gets no recipe.
            if (!Clones.TryGetValue(def.DualPrefabName, out GameObject clone))
            {
                return null;
            }

            CraftingStation station = CraftingStationLookup.Find(def.CraftingStation);
            if (station == null)
            {
                AdagasCruzadasPlugin.Log.LogWarning($"Estação '{def.CraftingStation}' não encontrada ainda para '{def.DualPrefabName}'; tentando de novo no próximo registro.");
                return null;
            }

            List<Piece.Requirement> requirements = new List<Piece.Requirement>();
            foreach (RequirementDef req in def.Requirements)
            {
                // A single missing ingredient abandons the whole recipe instead of building a
                // partial one. Nothing is cached, so it is tried again next time.
                GameObject resPrefab = db.GetItemPrefab(req.Item);
                if (resPrefab == null)
                {
                    AdagasCruzadasPlugin.Log.LogError($"Recurso '{req.Item}' da receita de '{def.DualPrefabName}' não encontrado.");
                    return null;
                }

                requirements.Add(new Piece.Requirement
                {
                    m_resItem = resPrefab.GetComponent<ItemDrop>(),
                    m_amount = req.Amount,
                    m_amountPerLevel = req.AmountPerLevel,
                    m_recover = true
                });
            }

            Recipe recipe = ScriptableObject.CreateInstance<Recipe>();
            recipe.name = $"Recipe_{def.DualPrefabName}";
            recipe.m_item = clone.GetComponent<ItemDrop>();
            recipe.m_amount = 1;
            recipe.m_enabled = true;
            recipe.m_craftingStation = station;
            recipe.m_repairStation = station;
            recipe.m_minStationLevel = def.MinStationLevel;
            recipe.m_resources = requirements.ToArray();

            return recipe;
        }

        private static void BuildOffhandGroup(GameObject clone, string dualPrefabName)
        {
            // The second blade is built from the children of the attach child. Without that child,
            // the clone stays a single-blade item.
            Transform attach = clone.transform.Find("attach");
            if (attach == null)
            {
                AdagasCruzadasPlugin.Log.LogWarning($"'{dualPrefabName}': sem filho 'attach', não foi possível criar a segunda lâmina.");
                return;
            }

            List<Transform> pieces = new List<Transform>();
            foreach (Transform piece in attach)
            {
                // Skips the equiped and collider children, and any existing offhand group, so that
                // group is never copied into itself.
                if (piece.name == "equiped" || piece.name == "collider" || piece.name == OffhandGroupName)
                {
                    continue;
                }
                pieces.Add(piece);
            }

            if (!pieces.Any(piece => piece.GetComponent<MeshRenderer>() != null))
            {
                AdagasCruzadasPlugin.Log.LogWarning($"'{dualPrefabName}': não encontrei a malha da lâmina em '{attach.name}'.");
                return;
            }

            GameObject offhand = new GameObject(OffhandGroupName);
            offhand.transform.SetParent(attach, false);
            offhand.transform.localPosition = OffhandLocalOffset;
            offhand.transform.localRotation = Quaternion.Euler(OffhandLocalEuler);
            offhand.transform.localScale = Vector3.one;

            foreach (Transform piece in pieces)
            {
                // Each piece is copied and its local transform restored. The group therefore
                // repeats the original layout, shifted by the group's own offset and rotation.
                GameObject clonedPiece = Object.Instantiate(piece.gameObject, offhand.transform, false);
                clonedPiece.name = piece.name;
                clonedPiece.transform.localPosition = piece.localPosition;
                clonedPiece.transform.localRotation = piece.localRotation;
                clonedPiece.transform.localScale = piece.localScale;
            }
        }

        private static Attack CloneAttack(Attack source)
        {
            // MemberwiseClone is protected, so it has to be called through reflection.
            return (Attack)MemberwiseCloneMethod.Invoke(source, null);
        }

        private static readonly MethodInfo MemberwiseCloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
    }
}
