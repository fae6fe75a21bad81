/*
 * Checks what an infused weapon adds on a hit. It adds elemental damage, which only knives boost
 * with their skill. It can slow the target on some hits, and it heals the attacker by part of the
 * damage dealt.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace AdagasCruzadas.Tests
{
    public class InfusionHitTests : GameTest
    {
        [Fact]
        public void DirectDamageAddsTheElementWithTheKnifeSkillBonus()
        {
            Player.m_skills.SetSkillLevel(Skills.SkillType.Knives, 50f);
            Player.m_skills.SetSkillLevel(Skills.SkillType.Swords, 50f);
            Equip("KnifeFlint");
            Drink(Give("AdagasCruzadas_InfusionFire"));
            // At skill 50 the knife's 10 fire damage is scaled by 1.225. The sword at Swords 50
            // adds a plain 10 to its 20. After 300 seconds the infusion is gone and only the 20
            // remains.
            Assert.Equal(10f + 10f * 1.225f, Swing(), 3);

            Equip("SwordIron");
            Drink(Give("AdagasCruzadas_InfusionFire"));
            Assert.Equal(20f + 10f, Swing(), 3);

            FrameDriver.Run(300f);
            Assert.Equal(20f, Swing(), 3);
        }

        [Fact]
        public void StatusInfusionSlowsTheTargetOnSomeHits()
        {
            int slowed = "AC_SE_Slowed".GetStableHashCode();
            SEMan target = GameScene.Target.GetSEMan();
            // A fixed seed makes the 12 rolls repeatable, and both missed and landed slows must
            // appear among them.
            Random.InitState(12345);
            Equip("KnifeFlint");
            Drink(Give("AdagasCruzadas_InfusionSlow"));

            SE_Stats[] hits = Enumerable.Range(0, 12).Select(_ =>
            {
                target.GetStatusEffects().Clear();
                Swing();
                return (SE_Stats)target.GetStatusEffect(slowed);
            }).ToArray();
            Assert.Contains(null, hits);
            Assert.Contains(hits, se => se != null && System.Math.Abs(se.m_speedModifier + 0.3f) < 1e-5f);
        }

        [Fact]
        public void BloodPactHealsTheAttacker()
        {
            Player.SetHealth(50f);
            Equip("KnifeFlint");
            Drink(Give("AdagasCruzadas_InfusionVampirism"));
            float dealt = Swing();
            // Starting from 50 health, the attacker regains 15% of the damage dealt.
            Assert.Equal(50f + 0.15f * dealt, Player.GetHealth(), 4);
        }
    }
}
