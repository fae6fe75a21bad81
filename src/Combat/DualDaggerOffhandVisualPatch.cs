/*
 * Runs after the game equips a right-hand item. It first destroys any second blade placed by an
 * earlier call, then moves the offhand child group from the new item onto the left hand bone, but
 * only if the call succeeded and the equipped hash is a registered dual dagger. A private
 * component on the same VisEquipment object remembers the moved blade, so the next equip, or that
 * object's destruction, can remove it.
 */
using AdagasCruzadas.Items;
using HarmonyLib;
using UnityEngine;

namespace AdagasCruzadas.Combat
{
    /// <summary>
    /// Move o filho "offhand" do modelo da adaga dupla equipada para o `m_leftHand`, como uma
    /// segunda lâmina visível. A cada troca da mão direita, a lâmina anterior é destruída.
    /// </summary>
    [HarmonyPatch(typeof(VisEquipment), "SetRightHandEquipped")]
    static class DualDaggerOffhandVisualPatch
    {
        static readonly Vector3 LeftHandEulerOffset = Vector3.zero;
        static readonly Vector3 LeftHandPositionOffset = Vector3.zero;

        static void Postfix(VisEquipment __instance, bool __result, int hash, GameObject ___m_rightItemInstance)
        {
            // A failed equip leaves everything untouched, including the blade from the previous
            // dagger.
            if (!__result) return;

            var holder = __instance.GetComponent<OffhandHolder>();
            if (holder != null && holder.Offhand != null)
            {
                UnityEngine.Object.Destroy(holder.Offhand);
                holder.Offhand = null;
            }

            if (___m_rightItemInstance == null || __instance.m_leftHand == null)
                return;

            if (!DualDaggerRegistry.IsDualDaggerHash(hash))
                return;

            Transform offhand = ___m_rightItemInstance.transform.Find(DualDaggerFactory.OffhandGroupName);
            if (offhand == null) return;

            // Once reparented, the blade no longer sits under the right-hand instance, so
            // destroying that instance leaves it behind. The holder therefore tracks it.
            offhand.SetParent(__instance.m_leftHand, false);
            offhand.localPosition = LeftHandPositionOffset;
            offhand.localRotation = Quaternion.Euler(LeftHandEulerOffset);
            offhand.localScale = Vector3.one;

            if (holder == null)
                holder = __instance.gameObject.AddComponent<OffhandHolder>();
            holder.Offhand = offhand.gameObject;
        }

        class OffhandHolder : MonoBehaviour
        {
            public GameObject Offhand;

            void OnDestroy()
            {
                if (Offhand != null)
                    UnityEngine.Object.Destroy(Offhand);
            }
        }
    }
}
