using System.Linq;
using BepInEx.Bootstrap;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AdagasCruzadas.Tests
{
    /// <summary>
    /// Each test starts a new world of the stand-in game; the plug-in is loaded once, through the
    /// chainloader, as BepInEx loads it.
    /// </summary>
    public abstract class GameTest
    {
        internal static GameObject PluginObject;

        protected GameTest(string language = "English", params string[] missingItems)
        {
            if (PluginObject == null) PluginObject = Chainloader.LoadPlugins(typeof(AdagasCruzadasPlugin).Assembly).Single().gameObject;
            GameScene.Boot(language, missingItems);
        }

        protected static Player Player => Player.m_localPlayer;
        protected static Inventory Inventory => Player.m_localPlayer.GetInventory();

        protected static GameObject Prefab(string name) => ObjectDB.instance.GetItemPrefab(name);

        protected static ItemDrop.ItemData Give(string name, int amount = 1) => Inventory.AddItem(Prefab(name), amount);

        protected static ItemDrop.ItemData Equip(string name)
        {
            ItemDrop.ItemData item = Give(name);
            Player.EquipItem(item);
            return item;
        }

        /// <summary>Drinks the resin as the game does; true when the game's own consume ran.</summary>
        protected static bool Drink(ItemDrop.ItemData item) => Player.ConsumeItem(Inventory, item);

        /// <summary>One melee swing of the player at the target; returns the health the target lost.</summary>
        protected static float Swing()
        {
            float before = GameScene.Target.GetHealth();
            Player.StartAttack(GameScene.Target);
            return before - GameScene.Target.GetHealth();
        }

        protected static string[] CenterMessages() => MessageHud.instance.m_messages.Where(m => m.type == MessageHud.MessageType.Center).Select(m => m.text).ToArray();
    }
}
