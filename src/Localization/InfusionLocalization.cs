/*
 * A postfix on the same SetupLanguage call. It registers the name and description of each
 * InfusionDefinition entry, choosing Portuguese or English as the dagger patch does, and adds two
 * fixed messages.
 */
using AdagasCruzadas.Items;
using HarmonyLib;

namespace AdagasCruzadas.Localization
{
    [HarmonyPatch(typeof(global::Localization), "SetupLanguage")]
    internal static class InfusionLocalization
    {
        private const string PortugueseBrazilian = "Portuguese_Brazilian";

        private static void Postfix(global::Localization __instance, string language)
        {
            bool pt = language == PortugueseBrazilian;

            foreach (InfusionDefinition def in InfusionDefinition.All)
            {
                LocalizationHelper.Add(__instance, def.NameKey, pt ? def.NamePt : def.NameEn);
                LocalizationHelper.Add(__instance, def.DescriptionKey, pt ? def.DescriptionPt : def.DescriptionEn);
            }

            // These fixed keys come from no definition. They are added again on every language
            // setup, so a language change also switches their text.
            LocalizationHelper.Add(__instance, "adagascruzadas_infusion_needweapon",
                pt ? "É preciso estar com uma adaga, espada, lança, machado, arco ou besta de uma mão equipada."
                   : "You need a one-handed knife, sword, spear, axe, bow or crossbow equipped.");

            LocalizationHelper.Add(__instance, "adagascruzadas_infusion_conflict",
                pt ? "Esta arma já causa esse efeito por conta própria" : "This weapon already deals that effect on its own");
        }
    }
}
