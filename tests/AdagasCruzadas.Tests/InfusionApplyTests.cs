/*
 * Exercises drinking an infusion resin. The resin coats the drawn weapon for 300 seconds and is
 * taken from the stack by the plug-in itself. It also shows a HUD status effect that follows the
 * drawn weapon and plays a short one-shot sound. The tests also check the refusals, when no
 * suitable weapon is drawn or the weapon already deals that effect, and how a second resin
 * replaces or restarts the first. FrameDriver.Run advances game time so that timers and sound
 * lifetimes can be observed.
 */
using System.Linq;
using AdagasCruzadas.Combat;
using AdagasCruzadas.Items;
using UnityEngine;
using Xunit;

namespace AdagasCruzadas.Tests
{
    public class InfusionApplyTests : GameTest
    {
        static string Resin(InfusionId id) => "AdagasCruzadas_Infusion" + id;

        /// <summary>
        /// HUD effects are told apart from other status effects by their AC_SE_Hud_ name prefix.
        /// </summary>
        static StatusEffect[] Hud() => Player.GetSEMan().GetStatusEffects().Where(se => se.name.StartsWith("AC_SE_Hud_")).ToArray();

        /// <summary>
        /// FindObjectsOfTypeAll also returns prefabs. Unity names instances with "(Clone)", so this
        /// filter keeps only the sounds that were spawned.
        /// </summary>
        static GameObject[] Sounds() => Resources.FindObjectsOfTypeAll<AudioSource>().Select(a => a.gameObject).Where(g => g.name.EndsWith("(Clone)")).ToArray();

        [Fact]
        public void DrinkingAResinCoatsTheHeldWeapon()
        {
            ItemDrop.ItemData knife = Equip("KnifeFlint");
            ItemDrop.ItemData resin = Give(Resin(InfusionId.Fire), 2);
            // Drink returns false because the game's own consume did not run. The stack still
            // drops from 2 to 1 below, so the plug-in removes the resin itself.
            Assert.False(Drink(resin));

            ActiveInfusion active = WeaponInfusionState.GetActive(knife);
            Assert.Equal(InfusionId.Fire, active.Definition.Id);
            Assert.Equal(300f, WeaponInfusionState.GetRemainingSeconds(active), 3);
            Assert.Equal(1, resin.m_stack);
            StatusEffect hud = Assert.Single(Hud());
            Assert.Equal(("AC_SE_Hud_Fire", 300f), (hud.name, hud.GetRemainingTime()));

            GameObject sound = Assert.Single(Sounds());
            Assert.Equal(("sfx_burning(Clone)", Player.transform.position), (sound.name, sound.transform.position));
            // The spawned effect keeps only its audio: it has no particles or renderers, its light
            // and flicker are off, and the sound does not loop.
            Assert.Empty(sound.GetComponentsInChildren<ParticleSystem>(true));
            Assert.Empty(sound.GetComponentsInChildren<Renderer>(true));
            Assert.False(sound.GetComponentInChildren<Light>(true).enabled);
            Assert.False(sound.GetComponentInChildren<LightFlicker>(true).enabled);
            Assert.False(sound.GetComponent<AudioSource>().loop);
            // After 1 second the sound object still exists, and after 2 seconds it has been
            // destroyed.
            FrameDriver.Run(1f);
            Assert.True(sound != null);
            FrameDriver.Run(1f);
            Assert.True(sound == null);

            ItemDrop.ItemData mead = Give("MeadFrostResist");
            // An ordinary mead still goes through the game's consume, which returns true and
            // starts the Drinking effect.
            Assert.True(Drink(mead));
            Assert.Equal(0, Inventory.CountItems(mead.m_shared.m_name));
            Assert.True(Player.GetSEMan().HaveStatusEffect("Drinking".GetStableHashCode()));
        }

        [Fact]
        public void EachInfusionPlaysItsOwnSound()
        {
            foreach ((InfusionId id, string sound) in new[]
            {
                (InfusionId.Spirit, "sfx_staffspiritcaller_summon"), (InfusionId.Frost, "sfx_frost"), (InfusionId.Lightning, "sfx_lightning"),
                (InfusionId.Poison, "sfx_poison"), (InfusionId.Slow, "sfx_poison"), (InfusionId.Vampirism, "sfx_drink"), (InfusionId.Bleed, "sfx_drink")
            })
            {
                Equip("KnifeFlint");
                Drink(Give(Resin(id)));
                Assert.Equal(sound + "(Clone)", Assert.Single(Sounds()).name);
                // Five seconds let this sound expire, so that Assert.Single sees only the next
                // infusion's sound.
                FrameDriver.Run(5f);
            }
        }

        [Fact]
        public void TheHudTimerFollowsTheDrawnWeapon()
        {
            ItemDrop.ItemData knife = Equip("KnifeFlint");
            Drink(Give(Resin(InfusionId.Fire)));
            FrameDriver.Run(100f);
            // 300 seconds minus the 100 just run leaves 200.
            Assert.Equal(200f, Assert.Single(Hud()).GetRemainingTime(), 0);

            Player.HideHandItems();
            FrameDriver.Run(1f);
            // Sheathing the weapon removes the HUD effect. Drawing it again brings the effect back
            // with the weapon's own remaining time.
            Assert.Empty(Hud());
            Player.EquipItem(knife);
            FrameDriver.Run(1f);
            Assert.Equal(WeaponInfusionState.GetRemainingSeconds(WeaponInfusionState.GetActive(knife)), Assert.Single(Hud()).GetRemainingTime(), 0);

            Player.UnequipAllItems();
            FrameDriver.Run(1f);
            Assert.Empty(Hud());
            Player.EquipItem(knife);
            FrameDriver.Run(200f);
            // The knife has now been drawn for 100 + 1 + 200 = 301 seconds, which is past the
            // 300-second span, so no HUD effect is left.
            Assert.Empty(Hud());

            Drink(Give(Resin(InfusionId.Fire)));
            // A new resin on the expired knife starts a full 300 seconds again.
            Assert.Equal(300f, Assert.Single(Hud()).GetRemainingTime(), 0);
        }

        [Fact]
        public void WithoutADrawnInfusableWeaponTheResinStays()
        {
            // There are three cases: nothing equipped, a knife equipped and then sheathed, and a
            // battleaxe. Each case must leave the resin in the stack and show the need-weapon
            // message.
            foreach (string weapon in new[] { null, "sheathed", "Battleaxe" })
            {
                Player.UnequipAllItems();
                if (weapon == "sheathed")
                {
                    Equip("KnifeFlint");
                    Player.HideHandItems();
                }
                else if (weapon != null) Equip(weapon);
                ItemDrop.ItemData resin = Give(Resin(InfusionId.Fire));

                Assert.False(Drink(resin));
                Assert.Equal(1, resin.m_stack);
                Assert.StartsWith("You need a one-handed knife", CenterMessages().Last());
                Assert.Empty(Hud());
            }
        }

        [Fact]
        public void AWeaponThatAlreadyHasTheChannelRefuses()
        {
            StatusEffect burning = ObjectDB.instance.GetStatusEffect(SEMan.s_statusEffectBurning);
            foreach ((InfusionId id, System.Action<ItemDrop.ItemData.SharedData> weapon, string channel) in new (InfusionId, System.Action<ItemDrop.ItemData.SharedData>, string)[]
            {
                (InfusionId.Frost, s => s.m_damages.m_frost = 5f, "$inventory_frost"),
                (InfusionId.Bleed, s => s.m_attackStatusEffect = burning, "$se_burning"),
                (InfusionId.Vampirism, s => s.m_attack.m_attackHealthReturnHit = 2f, "$item_healthhitreturn")
            })
            {
                // Each case edits a new instance of the sword. Its frost damage, attack status
                // effect or health return gives the weapon the channel that the resin would add.
                GameObject sword = Object.Instantiate(Prefab("SwordIron"), Player.transform);
                weapon(sword.GetComponent<ItemDrop>().m_itemData.m_shared);
                ItemDrop.ItemData held = Inventory.AddItem(sword);
                Player.EquipItem(held);
                ItemDrop.ItemData resin = Give(Resin(id));

                Assert.False(Drink(resin));
                Assert.Equal(1, resin.m_stack);
                Assert.Null(WeaponInfusionState.GetActive(held));
                // The message ends with the token of the clashing channel, in brackets.
                Assert.Equal("This weapon already deals that effect on its own (" + channel + ")", CenterMessages().Last());
            }
        }

        [Fact]
        public void AnotherResinReplacesTheFirstAndTheSameOneRestarts()
        {
            ItemDrop.ItemData knife = Equip("KnifeFlint");
            Drink(Give(Resin(InfusionId.Fire)));
            FrameDriver.Run(50f);
            // A different resin replaces the first one, leaving a single HUD effect named after
            // the new infusion.
            Drink(Give(Resin(InfusionId.Frost)));
            Assert.Equal(InfusionId.Frost, WeaponInfusionState.GetActive(knife).Definition.Id);
            Assert.Equal("AC_SE_Hud_Frost", Assert.Single(Hud()).name);

            FrameDriver.Run(50f);
            Drink(Give(Resin(InfusionId.Frost)));
            // Drinking the same resin again restarts the timer at a full 300 seconds rather than
            // adding to the 250 that were left.
            Assert.Equal(300f, WeaponInfusionState.GetRemainingSeconds(WeaponInfusionState.GetActive(knife)), 3);
            Assert.Equal(300f, Assert.Single(Hud()).GetRemainingTime(), 3);
        }

        [Fact]
        public void TheRightHandWinsOverTheLeft()
        {
            // The bow stays in the left hand while the knife takes the right hand, and the resin
            // goes to the right-hand knife.
            ItemDrop.ItemData bow = Equip("BowDraugrFang");
            ItemDrop.ItemData knife = Equip("KnifeFlint");
            Drink(Give(Resin(InfusionId.Fire)));
            Assert.NotNull(WeaponInfusionState.GetActive(knife));
            Assert.Null(WeaponInfusionState.GetActive(bow));

            Player.UnequipAllItems();
            Player.EquipItem(bow);
            Drink(Give(Resin(InfusionId.Frost)));
            // With the right hand empty, the left-hand bow takes the resin.
            Assert.Equal(InfusionId.Frost, WeaponInfusionState.GetActive(bow).Definition.Id);
        }
    }
}
