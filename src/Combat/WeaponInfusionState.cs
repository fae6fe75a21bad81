using System.Globalization;
using System.Linq;
using AdagasCruzadas.Items;
using UnityEngine;

namespace AdagasCruzadas.Combat
{
    /// <summary>
    /// An infusion in effect on a weapon: which one, and the world time at which it ends.
    /// </summary>
    internal class ActiveInfusion
    {
        public readonly InfusionDefinition Definition;
        public readonly double EndTime;

        public ActiveInfusion(InfusionDefinition definition, double endTime)
        {
            Definition = definition;
            EndTime = endTime;
        }
    }

    /// <summary>
    /// A infusão fica no próprio item da arma: o id e o fim (segundos do mundo, de
    /// `ZNet.GetTimeSeconds()`) vão no `m_customData`, então acompanham a arma.
    /// </summary>
    internal static class WeaponInfusionState
    {
        private const string IdKey = "adagascruzadas_infusion";
        private const string EndKey = "adagascruzadas_infusion_end";

        /// <summary>
        /// Null for no weapon, a weapon never infused, or one whose infusion has run out.
        /// </summary>
        public static ActiveInfusion GetActive(ItemDrop.ItemData weapon)
        {
            if (weapon == null || !weapon.m_customData.TryGetValue(IdKey, out string id) || !weapon.m_customData.TryGetValue(EndKey, out string end))
            {
                return null;
            }
            int idValue = int.Parse(id, CultureInfo.InvariantCulture);
            InfusionDefinition definition = InfusionDefinition.All.FirstOrDefault(d => (int)d.Id == idValue);
            double endTime = double.Parse(end, CultureInfo.InvariantCulture);
            return definition != null && endTime > Now() ? new ActiveInfusion(definition, endTime) : null;
        }

        /// <summary>
        /// Sets the infusion for the full duration; applying again, the same or another, starts
        /// the duration over.
        /// </summary>
        public static void Apply(ItemDrop.ItemData weapon, InfusionDefinition definition)
        {
            weapon.m_customData[IdKey] = ((int)definition.Id).ToString(CultureInfo.InvariantCulture);
            weapon.m_customData[EndKey] = (Now() + InfusionDefinition.DurationSeconds).ToString("R", CultureInfo.InvariantCulture);
        }

        public static float GetRemainingSeconds(ActiveInfusion active) => Mathf.Max(0f, (float)(active.EndTime - Now()));

        private static double Now() => ZNet.instance.GetTimeSeconds();
    }
}
