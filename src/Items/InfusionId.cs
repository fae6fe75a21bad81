namespace AdagasCruzadas.Items
{
    /// <summary>
    /// As oito infusões. The number is what the ZDO carries for the aura; -1 there means none.
    /// </summary>
    internal enum InfusionId
    {
        Fire = 0,
        Frost = 1,
        Lightning = 2,
        Spirit = 3,
        Poison = 4,
        Vampirism = 5,
        Slow = 6,
        Bleed = 7
    }

    /// <summary>Como a infusão age no golpe: dano elemental, cura (vampirismo) ou status no alvo.</summary>
    internal enum InfusionFamily
    {
        DirectDamage,
        Vampirism,
        Status
    }

    /// <summary>The element a direct-damage infusion adds to the blow.</summary>
    internal enum ElementalDamageType
    {
        Fire,
        Frost,
        Lightning,
        Spirit,
        Poison
    }
}
