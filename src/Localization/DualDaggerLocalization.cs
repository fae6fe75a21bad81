/*
 * A Harmony postfix on Localization.SetupLanguage. For each paired dagger it registers the name
 * and description under that dagger's keys, in Portuguese when the language is
 * Portuguese_Brazilian and in English for any other language.
 */
using AdagasCruzadas.Items;
using HarmonyLib;

namespace AdagasCruzadas.Localization
{
    [HarmonyPatch(typeof(global::Localization), "SetupLanguage")]
    internal static class DualDaggerLocalization
    {
        private const string PortugueseBrazilian = "Portuguese_Brazilian";

        private static void Postfix(global::Localization __instance, string language)
        {
            bool pt = language == PortugueseBrazilian;

            foreach (DualDaggerDefinition def in DualDaggerDefinition.All)
            {
                LocalizationHelper.Add(__instance, def.NameKey, pt ? def.NamePt : def.NameEn);
                LocalizationHelper.Add(__instance, def.DescriptionKey, pt ? def.DescriptionPt : def.DescriptionEn);
            }
        }
    }
}
