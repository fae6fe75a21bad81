/*
 * Checks the particle aura on infused blades. The aura is driven by the ac_infusion_r integer in
 * the wielder's ZDO, so an owner and a non-owner show it alike. It is built on each blade and
 * removed when the infusion ends, when the weapon changes, or while the ZDO is missing.
 */
using System.Linq;
using AdagasCruzadas.Combat;
using AdagasCruzadas.Items;
using UnityEngine;
using Xunit;

namespace AdagasCruzadas.Tests
{
    public class InfusionAuraTests : GameTest
    {
        /// <summary>
        /// Aura objects are found by their AC_InfusionFx name anywhere under the holder.
        /// </summary>
        static Transform[] Auras(Component holder) => holder.GetComponentsInChildren<Transform>().Where(t => t.name == "AC_InfusionFx").ToArray();

        [Fact]
        public void AnInfusedBladeCarriesTheAuraUntilTheInfusionEnds()
        {
            ItemDrop.ItemData daggers = Equip("AdagasCruzadas_KnifeFlint_Dual");
            Drink(Give("AdagasCruzadas_InfusionFire"));
            // One short step lets the aura be built after the drink.
            FrameDriver.Step(0.1f);

            // The ZDO holds the active infusion's id, and -1 when no infusion is active.
            Assert.Equal((int)InfusionId.Fire, Player.GetComponent<ZNetView>().GetZDO().GetInt("ac_infusion_r", -1));
            Transform[] auras = Auras(Player);
            // Each aura sits under a blade, and that blade's parent is either the right hand's
            // attach(Clone) or the left hand's offhand, so there is one aura per blade.
            Assert.Equal(new[] { "attach(Clone)", "offhand" }, auras.Select(a => a.parent.parent.name).OrderBy(n => n));
            foreach (Transform aura in auras)
            {
                MeshRenderer blade = aura.parent.GetComponent<MeshRenderer>();
                Assert.Empty(aura.GetComponentsInChildren<MeshRenderer>(true));
                Assert.Empty(aura.GetComponentsInChildren<MeshFilter>(true));
                Assert.Empty(aura.GetComponentsInChildren<Collider>(true));
                Assert.Empty(aura.GetComponentsInChildren<Light>(true));
                Assert.NotNull(aura.GetComponent<InfusionAuraPulse>());
                ParticleSystem[] systems = aura.GetComponentsInChildren<ParticleSystem>(true);
                Assert.Equal(new[] { "flames", "mist" }, systems.Select(p => p.name));
                // Both particle systems emit from the blade's own MeshRenderer, so the particles
                // take the blade's shape without adding a mesh of their own.
                Assert.All(systems, p => Assert.Equal((ParticleSystemShapeType.MeshRenderer, blade), (p.shape.shapeType, p.shape.meshRenderer)));
                Assert.Equal(new[] { (1f, 0.4f, 0.1f, 0.8f), (1f, 0.4f, 0.1f, 1f) }, systems.Select(p => p.main.startColor.color).Select(c => (c.r, c.g, c.b, c.a)));
            }

            Player.HideHandItems();
            FrameDriver.Run(1f);
            Player.EquipItem(daggers);
            FrameDriver.Run(1f);
            Assert.Equal(2, Auras(Player).Length);

            FrameDriver.Run(300f);
            // After 300 seconds the infusion has expired, so the ZDO is back to -1 and the auras
            // are gone.
            Assert.Equal(-1, Player.GetComponent<ZNetView>().GetZDO().GetInt("ac_infusion_r", -1));
            Assert.Empty(Auras(Player));

            Drink(Give("AdagasCruzadas_InfusionFrost"));
            FrameDriver.Run(1f);
            Assert.Equal(2, Auras(Player).Length);
            Equip("SwordIron");
            FrameDriver.Run(1f);
            Assert.Empty(Auras(Player));
        }

        [Fact]
        public void ANonOwnerShowsTheAuraFromItsZdoAlone()
        {
            // Other is not the owner, so its aura comes only from the Frost id written to its ZDO,
            // with frost's pale blue start colour.
            Humanoid other = GameScene.Spawn<Humanoid>("Other", 100f, Vector3.zero);
            ZNetView nview = other.GetComponent<ZNetView>();
            nview.m_isOwner = false;
            nview.GetZDO().Set("ac_infusion_r", (int)InfusionId.Frost);
            other.EquipItem(Give("KnifeFlint"));
            FrameDriver.Step(0.1f);
            Color start = Auras(other).Single().GetComponentInChildren<ParticleSystem>().main.startColor.color;
            Assert.Equal((0.5f, 0.85f, 1f), (start.r, start.g, start.b));

            ZDO zdo = nview.m_zdo;
            // A null ZDO makes the view invalid, and the aura stays removed until the ZDO returns.
            nview.m_zdo = null;
            FrameDriver.Run(1f);
            Assert.Empty(Auras(other));
            nview.m_zdo = zdo;
            FrameDriver.Run(1f);
            Assert.Single(Auras(other));

            nview.GetZDO().Set("ac_infusion_r", -1);
            FrameDriver.Run(1f);
            Assert.Empty(Auras(other));
        }

        [Fact]
        public void ThePulseMovesTheEmissionRateBetweenAThirdAndItsBase()
        {
            Equip("KnifeFlint");
            Drink(Give("AdagasCruzadas_InfusionPoison"));
            FrameDriver.Step(0.1f);
            ParticleSystem flames = Auras(Player).Single().GetComponentInChildren<ParticleSystem>();
            // 36 samples taken 0.05 s apart cover 1.8 s. The lowest rate must round to 3.0 and the
            // highest to 10.0 at one decimal place.
            float[] rates = Enumerable.Range(0, 36).Select(_ =>
            {
                FrameDriver.Step(0.05f);
                return flames.emission.rateOverTimeMultiplier;
            }).ToArray();
            Assert.Equal(3f, rates.Min(), 1);
            Assert.Equal(10f, rates.Max(), 1);
        }
    }
}
