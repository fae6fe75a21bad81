/*
 * Adds a key and its text to a Localization instance through the private AddWord method. The
 * method is found once by reflection and invoked on each call.
 */
using AdagasCruzadas.Items;
using HarmonyLib;

namespace AdagasCruzadas.Localization
{
    internal static class LocalizationHelper
    {
        private static readonly System.Reflection.MethodInfo AddWord = AccessTools.Method(typeof(global::Localization), "AddWord");

        public static void Add(global::Localization loc, string key, string text)
        {
            AddWord.Invoke(loc, new object[] { key, text });
        }
    }
}
