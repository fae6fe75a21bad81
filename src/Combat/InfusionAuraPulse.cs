using UnityEngine;

namespace AdagasCruzadas.Combat
{
    /// <summary>
    /// Makes an infusion aura breathe: the emission rate, the brightness and the alpha of every particle
    /// system below it follow one sine wave over <see cref="PeriodSeconds"/>.
    /// </summary>
    internal class InfusionAuraPulse : MonoBehaviour
    {
        // seconds. One breath; long enough to read as a pulse rather than a blink.
        private const float PeriodSeconds = 1.8f;

        // The lowest value each track reaches at the bottom of the wave.
        private const float MinDensity = 0.3f;
        private const float MinAlpha = 0.45f;
        private const float MinBrightness = 0.5f;

        private ParticleSystem[] _systems;
        private float[] _baseRate;
        private Color[] _baseColor;

        /// <summary>
        /// Base rate and color are captured once here; the pulse scales from these, so later
        /// changes to the systems' own values are overwritten every frame.
        /// </summary>
        private void Awake()
        {
            _systems = GetComponentsInChildren<ParticleSystem>(true);
            _baseRate = new float[_systems.Length];
            _baseColor = new Color[_systems.Length];
            for (int i = 0; i < _systems.Length; i++)
            {
                _baseRate[i] = _systems[i].emission.rateOverTimeMultiplier;
                _baseColor[i] = _systems[i].main.startColor.color;
            }
            AdagasCruzadasPlugin.Log.LogInfo($"[Infusao Visual] pulso ligado em {_systems.Length} sistema(s), taxas base: {string.Join(", ", System.Array.ConvertAll(_baseRate, r => r.ToString("0.##")))}.");
        }

        private void Update()
        {
            if (_systems == null)
            {
                return;
            }

            // Maps the sine from -1..1 into 0..1. At amount 0 the density is 0.3, alpha 0.45 and
            // brightness 0.5 of base; at amount 1 all three are at base.
            float amount = (Mathf.Sin(Time.time * Mathf.PI * 2f / PeriodSeconds) + 1f) * 0.5f;
            float density = Mathf.Lerp(MinDensity, 1f, amount);
            float alpha = Mathf.Lerp(MinAlpha, 1f, amount);
            float bright = Mathf.Lerp(MinBrightness, 1f, amount);

            for (int i = 0; i < _systems.Length; i++)
            {
                ParticleSystem ps = _systems[i];
                // A destroyed child system is skipped; its slot in the base arrays stays in place
                // so indexes keep lining up.
                if (ps == null)
                {
                    continue;
                }
                ParticleSystem.EmissionModule emission = ps.emission;
                emission.rateOverTimeMultiplier = _baseRate[i] * density;
                Color c = _baseColor[i];
                ParticleSystem.MainModule main = ps.main;
                // RGB is scaled by brightness and only the alpha channel by the alpha track, so a
                // base alpha of 0.8 dips to 0.36 at the bottom.
                main.startColor = new Color(c.r * bright, c.g * bright, c.b * bright, c.a * alpha);
            }
        }
    }
}
