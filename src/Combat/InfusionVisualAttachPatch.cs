using System.Linq;
using HarmonyLib;
using UnityEngine;

namespace AdagasCruzadas.Combat
{
    /// <summary>
    /// Liga o InfusionVisualController ao VisEquipment quando uma arma infusível entra na mão
    /// (direita, ou esquerda para arcos), com as lâminas do novo modelo. Runs before
    /// DualDaggerOffhandVisualPatch moves the second blade away, so both blades get the aura.
    /// </summary>
    [HarmonyPatch(typeof(VisEquipment))]
    static class InfusionVisualAttachPatch
    {
        [HarmonyPostfix]
        [HarmonyPatch("SetRightHandEquipped")]
        [HarmonyPriority(Priority.High)]
        static void RightHandPostfix(VisEquipment __instance, bool __result, int hash, GameObject ___m_rightItemInstance)
        {
            Attach(__instance, __result, hash, ___m_rightItemInstance);
        }

        [HarmonyPostfix]
        [HarmonyPatch("SetLeftHandEquipped")]
        [HarmonyPriority(Priority.High)]
        static void LeftHandPostfix(VisEquipment __instance, bool __result, int hash, GameObject ___m_leftItemInstance)
        {
            Attach(__instance, __result, hash, ___m_leftItemInstance);
        }

        static void Attach(VisEquipment vis, bool changed, int hash, GameObject model)
        {
            // Only a new model of an infusable weapon is bound; otherwise the controller's next
            // tick clears the old aura.
            if (!changed || model == null || !InfusableWeapons.IsInfusableHash(hash)) return;

            Renderer[] blades = model.GetComponentsInChildren<Renderer>(true).Where(r => r is MeshRenderer || r is SkinnedMeshRenderer).ToArray();
            var controller = vis.GetComponent<InfusionVisualController>();
            if (controller == null)
                controller = vis.gameObject.AddComponent<InfusionVisualController>();
            controller.Bind(vis.GetComponent<ZNetView>(), vis.GetComponent<Humanoid>(), blades);
        }
    }
}
