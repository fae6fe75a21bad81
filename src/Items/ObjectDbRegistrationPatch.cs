using HarmonyLib;

namespace AdagasCruzadas.Items
{
    /// <summary>
    /// Cria os itens e receitas extras assim que o ObjectDB tem os itens do jogo base no registro
    /// (Awake e CopyOtherDB); checar por GetItemPrefab("Resin") é o que torna a tentativa segura
    /// de repetir.
    /// </summary>
    [HarmonyPatch(typeof(ObjectDB))]
    static class ObjectDbRegistrationPatch
    {
        /// <summary>
        /// Awake and CopyOtherDB both call the same idempotent registrations.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch("Awake")]
        static void AwakePostfix(ObjectDB __instance)
        {
            // InfusionFactory must run before InfusionHudEffectFactory, which skips any infusion
            // without a clone.
            DualDaggerFactory.EnsureRegistered(__instance);
            InfusionFactory.EnsureRegistered(__instance);
            InfusionHudEffectFactory.EnsureRegistered(__instance);
            AdagasCruzadas.Combat.StatusEffects.InfusionStatusEffectFactory.EnsureRegistered(__instance);
        }

        [HarmonyPostfix]
        [HarmonyPatch(nameof(ObjectDB.CopyOtherDB))]
        static void CopyOtherDbPostfix(ObjectDB __instance)
        {
            DualDaggerFactory.EnsureRegistered(__instance);
            InfusionFactory.EnsureRegistered(__instance);
            InfusionHudEffectFactory.EnsureRegistered(__instance);
            AdagasCruzadas.Combat.StatusEffects.InfusionStatusEffectFactory.EnsureRegistered(__instance);
        }
    }

    /// <summary>
    /// Insere os clones no dicionário do ZNetScene no `Awake`, para que os itens possam ser
    /// instanciados pela cena.
    /// </summary>
    [HarmonyPatch(typeof(ZNetScene), "Awake")]
    static class ZNetSceneRegistrationPatch
    {
        /// <summary>
        /// Both patches run, because ZNetScene may wake before or after the clones exist.
        /// </summary>
        static void Postfix(ZNetScene __instance)
        {
            DualDaggerFactory.EnsureRegisteredInScene(__instance);
            InfusionFactory.EnsureRegisteredInScene(__instance);
        }
    }
}
