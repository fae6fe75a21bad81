/*
 * Checks what the plug-in registers in the object database and the network scene. This covers
 * crossed daggers cloned from their base knives, resins cloned from meads with tinted icons, their
 * recipes and status effects, and their texts in each language. It also checks that registering
 * twice adds no duplicates, and that a missing base knife or crafting station leaves out only what
 * depends on it.
 */
using System.Collections;
using System.Linq;
using AdagasCruzadas.Items;
using HarmonyLib;
using UnityEngine;
using Xunit;

namespace AdagasCruzadas.Tests
{
    public class ItemRegistrationTests : GameTest
    {
        static ItemDrop.ItemData.SharedData Shared(GameObject prefab) => prefab.GetComponent<ItemDrop>().m_itemData.m_shared;

        static void AssertRecipe(GameObject item, string station, int level, RequirementDef[] requirements)
        {
            // Single fails if the item has no recipe or more than one.
            Recipe recipe = ObjectDB.instance.m_recipes.Single(r => r.m_item.gameObject == item);
            Assert.Equal(station, recipe.m_craftingStation.name);
            Assert.Equal(level, recipe.m_minStationLevel);
            // The requirements must match the definition in order, and each must be marked as
            // recoverable.
            Assert.Equal(requirements.Select(r => (r.Item, r.Amount, r.AmountPerLevel, true)),
                recipe.m_resources.Select(r => (r.m_resItem.name, r.m_amount, r.m_amountPerLevel, r.m_recover)));
        }

        [Fact]
        public void CrossedDaggersAreBuiltFromTheirBaseKnives()
        {
            ItemDrop.ItemData.SharedData skoll = Shared(Prefab("KnifeSkollAndHati"));
            foreach (DualDaggerDefinition def in DualDaggerDefinition.All.Where(d => d.BasePrefabName == "KnifeFlint" || d.BasePrefabName == "KnifeChitin"))
            {
                GameObject clone = Prefab(def.DualPrefabName);
                ItemDrop.ItemData.SharedData shared = Shared(clone), knife = Shared(Prefab(def.BasePrefabName));
                // The clone is the same object in both registries and is also its own drop prefab,
                // so a dropped dagger spawns as the dagger.
                Assert.Same(clone, ZNetScene.instance.GetPrefab(def.DualPrefabName));
                Assert.Same(clone, clone.GetComponent<ItemDrop>().m_itemData.m_dropPrefab);
                Assert.Equal((def.NameToken, def.DescriptionToken), (shared.m_name, shared.m_description));
                Assert.Equal(1f, shared.m_weight);
                // The attack is taken from KnifeSkollAndHati as a separate object, so setting the
                // dagger's stamina leaves that knife's attack as it was.
                Assert.NotSame(skoll.m_attack, shared.m_attack);
                Assert.Equal("KnifeSkollAndHati_attack", shared.m_attack.m_attackAnimation);
                Assert.Equal(12f, shared.m_attack.m_attackStamina);
                // The dagger's weight of 1, stamina of 12 and timed block bonus of 6 differ from
                // the base knife's 0.5, 8 and 1.5, which are checked below.
                Assert.Equal(6f, shared.m_timedBlockBonus);
                Assert.Equal(skoll.m_itemType, shared.m_itemType);
                Assert.Equal(def.KeepBaseAnimationState ? knife.m_animationState : skoll.m_animationState, shared.m_animationState);
                Transform offhand = clone.transform.Find("attach/offhand");
                Assert.Equal(new[] { "blade" }, offhand.Cast<Transform>().Select(t => t.name));
                Assert.NotNull(offhand.Find("blade").GetComponent<MeshRenderer>());

                // The base knife keeps its own values and has no offhand, which shows that
                // building the clone left the base prefab as it was.
                Assert.Equal(("$item_" + def.BasePrefabName.ToLowerInvariant(), 0.5f, 8f, 1.5f, ItemDrop.ItemData.AnimationState.Knives),
                    (knife.m_name, knife.m_weight, knife.m_attack.m_attackStamina, knife.m_timedBlockBonus, knife.m_animationState));
                Assert.Null(Prefab(def.BasePrefabName).transform.Find("attach/offhand"));
                AssertRecipe(clone, def.CraftingStation, def.MinStationLevel, def.Requirements);
            }
        }

        [Fact]
        public void ResinsAreBuiltFromTheirMeadsWithATintedIcon()
        {
            foreach (InfusionDefinition def in InfusionDefinition.All)
            {
                GameObject clone = Prefab(def.ClonePrefabName);
                ItemDrop.ItemData.SharedData shared = Shared(clone);
                Assert.Same(clone, ZNetScene.instance.GetPrefab(def.ClonePrefabName));
                Assert.Equal((def.NameToken, def.DescriptionToken), (shared.m_name, shared.m_description));
                // The resin clears every food stat and the consume effect taken from its source,
                // while the source mead still gives its 10 food.
                Assert.Equal(new[] { 0f, 0f, 0f, 0f, 0f }, new[] { shared.m_food, shared.m_foodStamina, shared.m_foodEitr, shared.m_foodBurnTime, shared.m_foodRegen });
                Assert.Null(shared.m_consumeStatusEffect);
                Assert.Equal(10f, Shared(Prefab(def.SourcePrefabName)).m_food);
                AssertRecipe(clone, "piece_workbench", 2, def.Requirements);
            }

            // The grey 0.5 of the Resin icon: luminance 0.5 x 1.15, times the infusion's colour.
            Color fire = Shared(Prefab("AdagasCruzadas_InfusionFire")).m_icons.Single().texture.GetPixels()[0];
            Color bleed = Shared(Prefab("AdagasCruzadas_InfusionBleed")).m_icons.Single().texture.GetPixels()[0];
            // Dividing these values by 0.575 gives fire's tint as (1, 0.45, 0.05) and bleed's as
            // (1, 0.15, 0.1). Alpha stays 1.
            Assert.Equal(new[] { 0.575f, 0.25875f, 0.02875f, 1f }, new[] { fire.r, fire.g, fire.b, fire.a }, new FloatComparer());
            Assert.Equal(new[] { 0.575f, 0.08625f, 0.0575f, 1f }, new[] { bleed.r, bleed.g, bleed.b, bleed.a }, new FloatComparer());
        }

        [Fact]
        public void StatusEffectsAreInTheObjectDb()
        {
            foreach (InfusionDefinition def in InfusionDefinition.All)
            {
                // Each infusion has a HUD effect named AC_SE_Hud_ followed by its id. The effect
                // carries the resin's name token and the very same icon sprite.
                StatusEffect hud = ObjectDB.instance.GetStatusEffect(("AC_SE_Hud_" + def.Id).GetStableHashCode());
                Assert.Equal(def.NameToken, hud.m_name);
                Assert.Same(Shared(Prefab(def.ClonePrefabName)).m_icons[0], hud.m_icon);
            }
            var slowed = (SE_Stats)ObjectDB.instance.GetStatusEffect("AC_SE_Slowed".GetStableHashCode());
            var bleed = (SE_Stats)ObjectDB.instance.GetStatusEffect("AC_SE_Bleed".GetStableHashCode());
            Assert.Equal(-0.3f, slowed.m_speedModifier, 5);
            Assert.Equal(-10f, bleed.m_healthOverTime, 5);
            // Both hit effects must last between 1 and 10 seconds.
            Assert.InRange(slowed.m_ttl, 1f, 10f);
            Assert.InRange(bleed.m_ttl, 1f, 10f);
        }

        [Fact]
        public void TextsFollowTheLanguage()
        {
            global::Localization loc = global::Localization.instance;
            DualDaggerDefinition dagger = DualDaggerDefinition.All[0];
            InfusionDefinition resin = InfusionDefinition.All[0];
            string[] Texts() => new[] { dagger.NameToken, dagger.DescriptionToken, resin.NameToken, resin.DescriptionToken }.Select(loc.Localize).ToArray();

            loc.SetupLanguage("Portuguese_Brazilian");
            // Portuguese gives the Pt texts. German has no texts of its own, so it falls back to
            // English.
            Assert.Equal(new[] { dagger.NamePt, dagger.DescriptionPt, resin.NamePt, resin.DescriptionPt }, Texts());
            Assert.StartsWith("É preciso estar com uma adaga", loc.Localize("$adagascruzadas_infusion_needweapon"));
            Assert.Equal("Esta arma já causa esse efeito por conta própria", loc.Localize("$adagascruzadas_infusion_conflict"));

            loc.SetupLanguage("German");
            Assert.Equal(new[] { dagger.NameEn, dagger.DescriptionEn, resin.NameEn, resin.DescriptionEn }, Texts());
            Assert.StartsWith("You need a one-handed knife", loc.Localize("$adagascruzadas_infusion_needweapon"));
            Assert.Equal("This weapon already deals that effect on its own", loc.Localize("$adagascruzadas_infusion_conflict"));
        }

        [Fact]
        public void RegisteringAgainAddsNoDuplicates()
        {
            ObjectDB db = ObjectDB.instance;
            // The database's Awake runs a second time, and a second database is filled from the
            // first with CopyOtherDB. Both databases must hold the plug-in's entries exactly once.
            AccessTools.Method(typeof(ObjectDB), "Awake").Invoke(db, null);
            var second = new GameObject("second ObjectDB").AddComponent<ObjectDB>();
            second.CopyOtherDB(db);

            foreach (ObjectDB each in new[] { db, second })
            {
                Assert.Equal(16, each.m_items.Count(i => i.name.StartsWith("AdagasCruzadas_")));
                // Distinct counts equal to the full counts show that no entry was added twice.
                Assert.Equal(each.m_items.Count, each.m_items.Distinct().Count());
                Assert.Equal(16, each.m_recipes.Distinct().Count());
                Assert.Equal(4 + 8 + 2, each.m_StatusEffects.Distinct().Count());
                Assert.Equal(each.m_StatusEffects.Count, each.m_StatusEffects.Distinct().Count());
            }
            Object.Destroy(second.gameObject);
        }

        [Fact]
        public void AMissingKnifeOrStationLeavesOutOnlyItsOwnDaggerOrRecipe()
        {
            // The daggers are made once per game; start their factory over, as a game that is new.
            foreach (string cache in new[] { "Clones", "Recipes" }) ((IDictionary)AccessTools.Field(typeof(DualDaggerFactory), cache).GetValue(null)).Clear();
            CraftingStation forge = Resources.FindObjectsOfTypeAll<CraftingStation>().Single(s => s.name == "forge");
            int logged = BepInEx.Logging.Logger.Lines.Count;
            // Renaming the forge hides it from the lookup by name. The finally block restores the
            // name so that later tests still find the forge.
            forge.name = "forge (not built yet)";
            try
            {
                GameScene.Boot("English", "KnifeChitin");
            }
            finally
            {
                forge.name = "forge";
            }
            ObjectDB db = ObjectDB.instance;
            string[] log = BepInEx.Logging.Logger.Lines.Skip(logged).ToArray();
            // Log lines carry their level in brackets, and the plug-in's texts are in Portuguese.
            Assert.Contains(log, l => l.StartsWith("[Error  :") && l.EndsWith("Prefab base 'KnifeChitin' não encontrado, pulando 'AdagasCruzadas_KnifeChitin_Dual'."));
            Assert.Contains(log, l => l.StartsWith("[Warning:") && l.Contains("Estação 'forge' não encontrada ainda para 'AdagasCruzadas_KnifeCopper_Dual'"));

            string[] daggers = db.m_items.Select(i => i.name).Where(n => n.EndsWith("_Dual")).ToArray();
            // Every dagger except the chitin one is still built, in definition order, and each is
            // the same object in both registries.
            Assert.Equal(DualDaggerDefinition.All.Select(d => d.DualPrefabName).Where(n => n != "AdagasCruzadas_KnifeChitin_Dual"), daggers);
            Assert.All(daggers, n => Assert.Same(db.GetItemPrefab(n), ZNetScene.instance.GetPrefab(n)));
            // Only the four dual recipes whose station was found are added, and the forge recipes
            // are held back.
            Assert.Equal(new[] { "AdagasCruzadas_KnifeFlint_Dual", "AdagasCruzadas_KnifeGold_Dual", "AdagasCruzadas_KnifeGold_BloodLightning_Dual", "AdagasCruzadas_KnifeGold_FrostFire_Dual" },
                db.m_recipes.Select(r => r.m_item.name).Where(n => n.EndsWith("_Dual")));

            var next = new GameObject("next ObjectDB").AddComponent<ObjectDB>();
            next.CopyOtherDB(db);
            // Copying into a new database after the forge has its name again adds the three forge
            // recipes, so 4 + 3 = 7 dual recipes.
            Assert.Equal(new[] { "forge", "forge", "forge" }, next.m_recipes.Select(r => r.m_craftingStation.name).Where(n => n == "forge"));
            Assert.Equal(7, next.m_recipes.Count(r => r.m_item.name.EndsWith("_Dual")));
            Object.Destroy(next.gameObject);
        }
    }

    class FloatComparer : System.Collections.Generic.IEqualityComparer<float>
    {
        /// <summary>
        /// Floats that differ by less than 1e-4 count as equal.
        /// </summary>
        public bool Equals(float a, float b) => System.Math.Abs(a - b) < 1e-4f;
        /// <summary>
        /// A constant hash keeps GetHashCode consistent with the tolerance in Equals, since values
        /// that count as equal must hash alike.
        /// </summary>
        public int GetHashCode(float f) => 0;
    }
}
