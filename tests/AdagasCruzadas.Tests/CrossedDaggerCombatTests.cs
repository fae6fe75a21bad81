/*
 * Checks the crossed daggers in combat and on the body. It covers the damage of each swing along
 * the attack chain compared with the plain knife, the multiplier for chain levels past the third
 * link, and where the second blade's model ends up on the player's hands. Private game members are
 * reached through Harmony's Traverse and AccessTools.
 */
using System.Linq;
using HarmonyLib;
using UnityEngine;
using Xunit;

namespace AdagasCruzadas.Tests
{
    public class CrossedDaggerCombatTests : GameTest
    {
        const string FlintDaggers = "AdagasCruzadas_KnifeFlint_Dual";

        [Fact]
        public void CrossedDaggersMultiplyEachLinkOfTheChain()
        {
            Equip(FlintDaggers);
            // The flint knife deals 10 per hit. The three links give 13, 20 and 15, so the
            // multipliers are 1.3, 2 and 1.5. The single knife stays at 10 on every link.
            Assert.Equal(new[] { 13f, 20f, 15f }, new[] { Swing(), Swing(), Swing() }, new FloatComparer());
            Equip("KnifeFlint");
            Assert.Equal(new[] { 10f, 10f, 10f }, new[] { Swing(), Swing(), Swing() }, new FloatComparer());
        }

        [Fact]
        public void AChainLevelAboveTwoUsesTheThirdMultiplier()
        {
            var attack = new Attack();
            Traverse.Create(attack).Field("m_weapon").SetValue(Give(FlintDaggers));
            // Level 5 is past the last listed link, so the hit takes the third link's 1.5, and 10
            // pierce becomes 15.
            Traverse.Create(attack).Field("m_currentAttackCainLevel").SetValue(5);
            var hit = new HitData { m_damage = new HitData.DamageTypes { m_pierce = 10f } };
            AccessTools.Method(typeof(Attack), "ModifyDamage").Invoke(attack, new object[] { hit, 1f });
            Assert.Equal(15f, hit.m_damage.m_pierce, 4);
        }

        [Fact]
        public void CrossedDaggersShowTheSecondBladeInTheLeftHand()
        {
            var vis = Player.GetComponent<VisEquipment>();
            ItemDrop.ItemData daggers = Equip(FlintDaggers);
            Transform blade = vis.m_leftHand.Find("offhand");
            // The offhand is moved onto the left hand with an identity local transform, and no
            // copy of it remains under the right hand's attached model.
            Assert.Equal((Vector3.zero, Quaternion.identity, Vector3.one), (blade.localPosition, blade.localRotation, blade.localScale));
            Assert.NotNull(blade.Find("blade").GetComponent<MeshRenderer>());
            Assert.Null(vis.m_rightHand.Find("attach(Clone)/offhand"));

            // Equipping the same daggers again keeps the offhand. Unity's overloaded == also
            // reports a destroyed object as null, which the checks below rely on.
            Player.EquipItem(daggers);
            Assert.True(blade != null);

            Equip("KnifeFlint");
            Assert.True(blade == null);
            Assert.Equal(0, vis.m_leftHand.childCount);
        }

        [Fact]
        public void WithoutAnOffhandModelOrALeftHandNothingIsLeftBehind()
        {
            var vis = Player.GetComponent<VisEquipment>();
            Transform leftHand = vis.m_leftHand;
            vis.m_leftHand = null;
            Equip(FlintDaggers);
            Assert.Equal(0, leftHand.childCount);
            Assert.NotNull(vis.m_rightHand.Find("attach(Clone)/offhand"));

            // This game's daggers have lost their second blade.
            vis.m_leftHand = leftHand;
            Equip("KnifeFlint");
            GameObject bare = Object.Instantiate(Prefab(FlintDaggers), Player.transform);
            bare.name = FlintDaggers;
            // A copy of the prefab without its offhand replaces the registered one.
            // UpdateRegisters is then called so that the hash lookup used by Prefab returns the
            // copy.
            Object.Destroy(bare.transform.Find("attach/offhand").gameObject);
            ObjectDB.instance.m_items[ObjectDB.instance.m_items.IndexOf(Prefab(FlintDaggers))] = bare;
            AccessTools.Method(typeof(ObjectDB), "UpdateRegisters").Invoke(ObjectDB.instance, null);
            Equip(FlintDaggers);
            Assert.Equal(0, leftHand.childCount);
            Assert.DoesNotContain(Player.GetComponentsInChildren<Transform>(), t => t.name == "offhand");
        }
    }
}
