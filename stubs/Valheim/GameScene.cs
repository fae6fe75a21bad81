// Stand-in for the game's own data and scene (the game can't run here): the item, station, sound
// and status effect prefabs that the plug-in reads by name, built once as the game's assets are,
// and the start of a world with its local player and a target. Names are the game's; the values
// are the stand-in's own.
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using static ItemDrop.ItemData;

public static class GameScene
{
    static readonly string[] Knives = { "KnifeFlint", "KnifeCopper", "KnifeChitin", "KnifeSilver", "KnifeBlackMetal", "KnifeGold", "KnifeGold_BloodLightning", "KnifeGold_FrostFire" };
    static readonly string[] Materials =
    {
        "Wood", "Flint", "LeatherScraps", "Copper", "GreydwarfEye", "FineWood", "Chitin", "Silver", "Iron", "BlackMetal", "LinenThread", "Gold",
        "MoldKnife", "Frostwood", "Upgrader7Weapon", "OrbThunderBlood", "OrbFrostFire", "Resin", "SurtlingCore", "FreezeGland", "Thunderstone",
        "BoneFragments", "Ectoplasm", "Guck", "Ooze", "Bloodbag", "Tar", "Root", "Dandelion"
    };
    static readonly string[] Meads = { "BarleyWine", "MeadFrostResist", "MeadLightfoot", "MeadEitrLingering", "MeadPoisonResist", "MeadBzerker", "MeadTrollPheromones", "MeadHealthMedium" };

    static GameObject s_assets;
    static GameObject s_world;
    static readonly List<GameObject> s_items = new List<GameObject>();
    static readonly List<GameObject> s_pieces = new List<GameObject>();
    static readonly List<StatusEffect> s_effects = new List<StatusEffect>();

    public static Character Target { get; private set; }

    /// <summary>
    /// Starts a world as the game does: what the last one left goes, but for DontDestroyOnLoad;
    /// ZNet, ObjectDB and ZNetScene wake in that order with the game's items (less
    /// <paramref name="missingItems"/>); the language is set up; the local player and a target
    /// with 1000 health appear.
    /// </summary>
    public static void Boot(string language = "English", params string[] missingItems)
    {
        if (s_assets == null) BuildAssets();
        foreach (GameObject root in Resources.FindObjectsOfTypeAll<GameObject>().Where(g => g.transform.parent == null && !g.m_dontDestroyOnLoad)) Object.Destroy(root);
        s_world = new GameObject("_GameMain");
        s_world.SetActive(false);
        s_world.AddComponent<ZNet>();
        s_world.AddComponent<MessageHud>();
        var db = s_world.AddComponent<ObjectDB>();
        db.m_items.AddRange(s_items.Where(i => !missingItems.Contains(i.name)));
        db.m_StatusEffects.AddRange(s_effects);
        s_world.AddComponent<ZNetScene>().m_prefabs.AddRange(db.m_items.Concat(s_pieces));
        s_world.SetActive(true);
        Localization.instance.SetupLanguage(language);
        Player.m_localPlayer = Spawn<Player>("Player", 100f, new Vector3(12f, 30f, -4f));
        Target = Spawn<Character>("Target", 1000f, Vector3.zero);
    }

    /// <summary>A character in the world; a humanoid gets a VisEquipment with both hands.</summary>
    public static T Spawn<T>(string name, float health, Vector3 position) where T : Character
    {
        GameObject go = Child(s_world, name);
        go.SetActive(false);
        go.transform.position = position;
        var character = go.AddComponent<T>();
        character.m_health = health;
        go.AddComponent<ZNetView>();
        if (character is Humanoid)
        {
            var vis = go.AddComponent<VisEquipment>();
            vis.m_rightHand = Child(go, "RightHand_Attach").transform;
            vis.m_leftHand = Child(go, "LeftHand_Attach").transform;
        }
        go.SetActive(true);
        return character;
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static void BuildAssets()
    {
        s_assets = new GameObject("_Assets");
        s_assets.SetActive(false);
        Object.DontDestroyOnLoad(s_assets);

        Weapon("KnifeSkollAndHati", ItemType.TwoHandedWeapon, AnimationState.DualKnives, Skills.SkillType.Knives, 30f, 14f);
        foreach (string knife in Knives) Weapon(knife, ItemType.OneHandedWeapon, AnimationState.Knives, Skills.SkillType.Knives, 10f, 8f);
        Prefab("KnifeGold_FrostFire").m_damages.m_fire = Prefab("KnifeGold_FrostFire").m_damages.m_frost = 6f;
        Weapon("SwordIron", ItemType.OneHandedWeapon, AnimationState.OneHanded, Skills.SkillType.Swords, 20f, 12f);
        Weapon("Battleaxe", ItemType.TwoHandedWeapon, AnimationState.TwoHandedAxe, Skills.SkillType.Axes, 40f, 20f);
        GameObject bow = Weapon("BowDraugrFang", ItemType.Bow, AnimationState.Bow, Skills.SkillType.Bows, 25f, 0f);
        GameObject fx = Child(bow.transform.Find("attach").gameObject, "DraugrFangBow");
        fx.AddComponent<MeshFilter>();
        fx.AddComponent<MeshRenderer>();
        fx.AddComponent<Collider>();
        Child(fx, "Point light").AddComponent<Light>();
        Child(fx, "flames").AddComponent<ParticleSystem>().main.startColor = new Color(0.3f, 0.9f, 0.4f, 0.8f);
        Child(fx, "mist").AddComponent<ParticleSystem>().emission.rateOverTimeMultiplier = 4f;

        foreach (string material in Materials) Item(material, ItemType.Material);
        var grey = new Texture2D(4, 4, TextureFormat.RGBA32, false);
        grey.SetPixels(Enumerable.Repeat(new Color(0.5f, 0.5f, 0.5f), 16).ToArray());
        Prefab("Resin").m_icons = new[] { Sprite.Create(grey, new Rect(0f, 0f, 4f, 4f), new Vector2(0.5f, 0.5f), 100f) };

        StatusEffect drinking = Effect("Drinking", Sound("sfx_drink"));
        foreach (string mead in Meads)
        {
            SharedData shared = Item(mead, ItemType.Consumable).GetComponent<ItemDrop>().m_itemData.m_shared;
            shared.m_food = shared.m_foodStamina = shared.m_foodEitr = 10f;
            shared.m_foodBurnTime = 600f;
            shared.m_foodRegen = 1f;
            shared.m_consumeStatusEffect = drinking;
        }

        foreach (string status in new[] { "Burning", "Frost", "Lightning", "Poison" }) s_effects.Add(Effect(status, Sound("sfx_" + status.ToLowerInvariant())));
        foreach (string station in new[] { "piece_workbench", "forge", "blackforge" })
        {
            GameObject piece = Child(s_assets, station);
            piece.AddComponent<Piece>();
            piece.AddComponent<CraftingStation>();
            s_pieces.Add(piece);
        }
        s_pieces.Add(Sound("sfx_staffspiritcaller_summon"));
    }

    static SharedData Prefab(string name) => s_items.First(i => i.name == name).GetComponent<ItemDrop>().m_itemData.m_shared;

    static GameObject Item(string name, ItemType type)
    {
        GameObject go = Child(s_assets, name);
        ItemDrop.ItemData data = go.AddComponent<ItemDrop>().m_itemData;
        data.m_dropPrefab = go;
        data.m_shared.m_name = "$item_" + name.ToLowerInvariant();
        data.m_shared.m_itemType = type;
        s_items.Add(go);
        return go;
    }

    /// <summary>A weapon whose `attach` child holds its blade mesh, the equip marker and its collider.</summary>
    static GameObject Weapon(string name, ItemType type, AnimationState pose, Skills.SkillType skill, float pierce, float stamina)
    {
        GameObject go = Item(name, type);
        SharedData shared = go.GetComponent<ItemDrop>().m_itemData.m_shared;
        shared.m_animationState = pose;
        shared.m_skillType = skill;
        shared.m_weight = 0.5f;
        shared.m_damages.m_pierce = pierce;
        shared.m_attack.m_attackAnimation = name + "_attack";
        shared.m_attack.m_attackStamina = stamina;
        GameObject attach = Child(go, "attach");
        GameObject blade = Child(attach, "blade");
        blade.AddComponent<MeshFilter>();
        blade.AddComponent<MeshRenderer>();
        Child(attach, "equiped");
        Child(attach, "collider").AddComponent<Collider>();
        return go;
    }

    /// <summary>A sound prefab as the game's are: a looping audio source beside particles, a glow mesh and a flickering light.</summary>
    static GameObject Sound(string name)
    {
        GameObject go = Child(s_assets, name);
        AudioSource audio = go.AddComponent<AudioSource>();
        audio.loop = true;
        audio.clipLength = 1.5f;
        Child(go, "particles").AddComponent<ParticleSystem>();
        Child(go, "glow").AddComponent<MeshRenderer>();
        GameObject light = Child(go, "light");
        light.AddComponent<Light>();
        light.AddComponent<LightFlicker>();
        return go;
    }

    static StatusEffect Effect(string name, GameObject startSound)
    {
        var se = ScriptableObject.CreateInstance<StatusEffect>();
        se.name = name;
        se.m_name = "$se_" + name.ToLowerInvariant();
        se.m_ttl = 10f;
        se.m_startEffects.m_effectPrefabs = new[] { new EffectList.EffectData { m_prefab = startSound } };
        return se;
    }
}
