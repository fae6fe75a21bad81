using System.Linq;
using AdagasCruzadas.Items;
using HarmonyLib;
using UnityEngine;

namespace AdagasCruzadas.Combat
{
    /// <summary>
    /// Keeps the held weapon's visible infusion in step with the player's replicated active infusion.
    /// Re-checks once a second and rebuilds the particles only when the infusion actually changes.
    /// </summary>
    internal class InfusionVisualController : MonoBehaviour
    {
        private const float TickInterval = 1f;

        private ZNetView _nview;
        private Humanoid _humanoid;
        private Renderer[] _blades;
        private GameObject[] _particles;
        /// <summary>
        /// -1 means nothing shown; it matches the value written to the ZDO for no infusion.
        /// </summary>
        private int _currentShownId = -1;

        public void Bind(ZNetView nview, Humanoid humanoid, Renderer[] blades)
        {
            _nview = nview;
            _humanoid = humanoid;
            _blades = blades;
            // The new blades show nothing yet, so the next tick builds the aura on them.
            _currentShownId = -1;
            // Rebinding cancels the old repeat so only one tick schedule runs.
            CancelInvoke(nameof(Tick));
            InvokeRepeating(nameof(Tick), 0f, TickInterval);
        }

        private void Tick()
        {
            if (_nview == null || !_nview.IsValid())
            {
                // With no valid network view the aura is cleared and nothing counts as shown, so it
                // is rebuilt once the view returns.
                ClearParticles();
                _currentShownId = -1;
                return;
            }
            ZDO zdo = _nview.GetZDO();
            if (zdo == null)
            {
                ClearParticles();
                _currentShownId = -1;
                return;
            }

            // The owner publishes the active infusion of the equipped or sheathed weapon; every client
            // reads it back from the ZDO.
            ActiveInfusion held = null;
            if (_nview.IsOwner() && _humanoid != null)
            {
                held = WeaponInfusionState.GetActive(InfusableWeapons.GetEquipped(_humanoid, true));
                int heldId = held != null ? (int)held.Definition.Id : -1;
                // Written on every tick even when unchanged.
                zdo.Set("ac_infusion_r", heldId);
            }

            int id = zdo.GetInt("ac_infusion_r", -1);
            // The aura is rebuilt only when the id changes, not every second.
            if (id != _currentShownId)
            {
                _currentShownId = id;
                ApplyVisual(id);
            }
        }

        private void ApplyVisual(int id)
        {
            ClearParticles();
            if (id < 0 || _blades == null)
            {
                return;
            }
            // An id with no matching definition leaves the blade bare.
            InfusionDefinition definition = InfusionDefinition.All.FirstOrDefault(d => (int)d.Id == id);
            if (definition == null)
            {
                return;
            }
            _particles = new GameObject[_blades.Length];
            for (int i = 0; i < _blades.Length; i++)
            {
                // One aura per blade renderer; slots may be null when the template is missing.
                _particles[i] = InfusionParticleFactory.Create(definition.Id, _blades[i]);
            }
            AdagasCruzadasPlugin.Log.LogInfo($"[Infusao Visual] efeito de {definition.Id} em {_blades.Length} lamina(s) de {name}.");
        }

        private void ClearParticles()
        {
            if (_particles == null)
            {
                return;
            }
            foreach (GameObject particles in _particles)
            {
                if (particles != null)
                {
                    Destroy(particles);
                }
            }
            _particles = null;
        }

        private void OnDestroy() => ClearParticles();
    }
}
