// Stand-in for the game's characters (the game can't run here): health and status effects, the
// items a humanoid holds, the player's inventory and consumables, and the models of the held items.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Character : MonoBehaviour
{
    public float m_health = 100f;
    float m_currentHealth;
    readonly SEMan m_seman = new SEMan();

    protected virtual void Awake() => m_currentHealth = m_health;

    protected virtual void Update() => m_seman.Update(Time.deltaTime);

    public SEMan GetSEMan() => m_seman;

    public float GetHealth() => m_currentHealth;

    public void SetHealth(float health) => m_currentHealth = Mathf.Min(health, m_health);

    public void Heal(float hp, bool showText = true) => SetHealth(m_currentHealth + hp);

    /// <summary>Takes the hit's total damage from the health and adds the status effect it carries.</summary>
    public void Damage(HitData hit)
    {
        // The game applies the target's resistances to a hit; here the unmodified total comes off
        // the health.
        SetHealth(m_currentHealth - hit.GetTotalDamage());
        if (hit.m_statusEffectHash != 0) m_seman.AddStatusEffect(hit.m_statusEffectHash, true);
    }

    public virtual float GetSkillLevel(Skills.SkillType skillType) => 0f;

    public void Message(MessageHud.MessageType type, string msg)
    {
        if (MessageHud.instance != null) MessageHud.instance.ShowMessage(type, msg);
    }
}

public class Humanoid : Character
{
    ItemDrop.ItemData m_rightItem;
    ItemDrop.ItemData m_leftItem;
    ItemDrop.ItemData m_hiddenRightItem;
    ItemDrop.ItemData m_hiddenLeftItem;
    int m_attackChain;

    public ItemDrop.ItemData RightItem => m_rightItem;
    public ItemDrop.ItemData LeftItem => m_leftItem;

    /// <summary>Bows go to the left hand, other weapons to the right; a two-handed weapon empties the left.</summary>
    public void EquipItem(ItemDrop.ItemData item)
    {
        if (item.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Bow) m_leftItem = item;
        else m_rightItem = item;
        if (item.m_shared.m_itemType == ItemDrop.ItemData.ItemType.TwoHandedWeapon) m_leftItem = null;
        m_hiddenRightItem = m_hiddenLeftItem = null;
        m_attackChain = 0;
        SetupVisEquipment();
    }

    public void UnequipAllItems()
    {
        m_rightItem = m_leftItem = m_hiddenRightItem = m_hiddenLeftItem = null;
        SetupVisEquipment();
    }

    /// <summary>Sheathes the held items.</summary>
    public void HideHandItems()
    {
        m_hiddenRightItem = m_rightItem;
        m_hiddenLeftItem = m_leftItem;
        m_rightItem = m_leftItem = null;
        SetupVisEquipment();
    }

    void SetupVisEquipment()
    {
        VisEquipment vis = GetComponent<VisEquipment>();
        if (vis == null) return;
        vis.SetRightItem(m_rightItem?.m_dropPrefab.name);
        vis.SetLeftItem(m_leftItem?.m_dropPrefab.name, 0);
    }

    /// <summary>A melee swing at the target with the held weapon; the chain goes 0, 1, 2, then 0 again.</summary>
    public bool StartAttack(Character target, bool secondaryAttack = false)
    {
        ItemDrop.ItemData weapon = m_rightItem ?? m_leftItem;
        if (weapon == null) return false;
        // The hit lands at once here; in the game the swing plays an animation, costs stamina, and
        // hits only when the weapon connects.
        weapon.m_shared.m_attack.Clone().Start(this, weapon, m_attackChain, target);
        m_attackChain = (m_attackChain + 1) % 3;
        return true;
    }
}

public class Player : Humanoid
{
    public static Player m_localPlayer;
    public readonly Skills m_skills = new Skills();
    readonly Inventory m_inventory = new Inventory();

    public Inventory GetInventory() => m_inventory;

    public override float GetSkillLevel(Skills.SkillType skillType) => m_skills.GetSkillLevel(skillType);

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void Update() => base.Update();

    /// <summary>Eats or drinks the item: its consume effect starts and one leaves the inventory.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool ConsumeItem(Inventory inventory, ItemDrop.ItemData item, bool checkWorldLevel = false)
    {
        ItemDrop.ItemData.SharedData shared = item.m_shared;
        if (shared.m_consumeStatusEffect == null && shared.m_food <= 0f) return false;
        if (shared.m_consumeStatusEffect != null) GetSEMan().AddStatusEffect(shared.m_consumeStatusEffect, true);
        inventory.RemoveOneItem(item);
        return true;
    }
}

public class Inventory
{
    readonly List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();

    public ItemDrop.ItemData AddItem(GameObject prefab, int amount = 1)
    {
        // Every call adds a separate entry here; the game's inventory fills existing stacks first
        // and has a grid of limited size.
        ItemDrop.ItemData item = prefab.GetComponent<ItemDrop>().m_itemData.Clone();
        item.m_stack = amount;
        item.m_dropPrefab = prefab;
        m_inventory.Add(item);
        return item;
    }

    public void RemoveOneItem(ItemDrop.ItemData item)
    {
        if (--item.m_stack <= 0) m_inventory.Remove(item);
    }

    public int CountItems(string name) => m_inventory.Where(i => i.m_shared.m_name == name).Sum(i => i.m_stack);
}

public class VisEquipment : MonoBehaviour
{
    public Transform m_leftHand;
    public Transform m_rightHand;
    GameObject m_rightItemInstance;
    GameObject m_leftItemInstance;
    int m_currentRightItemHash;
    int m_currentLeftItemHash;

    public void SetRightItem(string name) => SetRightHandEquipped(string.IsNullOrEmpty(name) ? 0 : name.GetStableHashCode());

    public void SetLeftItem(string name, int variant) => SetLeftHandEquipped(string.IsNullOrEmpty(name) ? 0 : name.GetStableHashCode(), variant);

    /// <summary>False when the hand already shows that item; else the old model goes and the new one is attached.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool SetRightHandEquipped(int hash)
    {
        if (m_currentRightItemHash == hash) return false;
        m_currentRightItemHash = hash;
        m_rightItemInstance = Attach(m_rightItemInstance, hash, m_rightHand);
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool SetLeftHandEquipped(int hash, int variant)
    {
        if (m_currentLeftItemHash == hash) return false;
        m_currentLeftItemHash = hash;
        m_leftItemInstance = Attach(m_leftItemInstance, hash, m_leftHand);
        return true;
    }

    static GameObject Attach(GameObject old, int hash, Transform hand)
    {
        if (old != null) Destroy(old);
        GameObject prefab = hash != 0 ? ObjectDB.instance.GetItemPrefab(hash) : null;
        Transform attach = prefab != null ? prefab.transform.Find("attach") : null;
        return attach != null && hand != null ? Instantiate(attach.gameObject, hand) : null;
    }
}
