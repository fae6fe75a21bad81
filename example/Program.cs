// The host's part, as BepInEx and the game play it: loads the plug-in through the chainloader,
// boots the stand-in game in the language given (English by default), and plays a short session.
using System;
using System.Linq;
using System.Reflection;
using BepInEx.Bootstrap;
using UnityEngine;

// Only the first argument is read; with none, the game boots in English.
string language = args.Length > 0 ? args[0] : "English";
// Plug-ins are loaded before the boot. The chainloader marks each plug-in's GameObject
// DontDestroyOnLoad, so it survives the world start in GameScene.Boot.
Chainloader.LoadPlugins(Assembly.Load("AdagasCruzadas"));
GameScene.Boot(language);
Localization loc = Localization.instance;

Console.WriteLine("Recipes:");
foreach (Recipe recipe in ObjectDB.instance.m_recipes)
{
    string resources = string.Join(", ", recipe.m_resources.Select(r => $"{r.m_amount} {r.m_resItem.name}"));
    Console.WriteLine($"  {loc.Localize(recipe.m_item.m_itemData.m_shared.m_name)} ({recipe.m_craftingStation.name} {recipe.m_minStationLevel}): {resources}");
}

Player player = Player.m_localPlayer;
Inventory inventory = player.GetInventory();
player.EquipItem(inventory.AddItem(ObjectDB.instance.GetItemPrefab("AdagasCruzadas_KnifeFlint_Dual")));
player.ConsumeItem(inventory, inventory.AddItem(ObjectDB.instance.GetItemPrefab("AdagasCruzadas_InfusionFire")));
FrameDriver.Run(1f);

for (int hit = 1; hit <= 3; hit++)
{
    float before = GameScene.Target.GetHealth();
    player.StartAttack(GameScene.Target);
    // Damage is the target's health drop across one StartAttack, printed with up to two decimals.
    // For example, 40 before and 27.5 after prints 12.5.
    Console.WriteLine($"Hit {hit}: {before - GameScene.Target.GetHealth():0.##} damage");
    FrameDriver.Run(0.5f);
}

Console.WriteLine("Center messages:");
// MessageHud keeps every message as a (type, text) pair. Only those of type Center are listed
// here.
foreach ((MessageHud.MessageType type, string text) in MessageHud.instance.m_messages.Where(m => m.type == MessageHud.MessageType.Center))
{
    Console.WriteLine($"  {text}");
}
Console.WriteLine("HUD effects:");
foreach (StatusEffect effect in player.GetSEMan().GetStatusEffects())
{
    // The remaining time is rounded to whole seconds by the "0" format.
    Console.WriteLine($"  {loc.Localize(effect.m_name)}: {effect.GetRemainingTime():0} s");
}
