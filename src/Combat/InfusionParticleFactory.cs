using System.Linq;
using AdagasCruzadas.Items;
using UnityEngine;

namespace AdagasCruzadas.Combat
{
    /// <summary>
    /// The aura rising off the blade of an infused weapon. The particle systems are cloned from a
    /// child of a game item prefab, stripped of meshes, colliders and lights, re-pointed to emit from
    /// the blade's renderer and recolored in the infusion's color.
    /// </summary>
    internal static class InfusionParticleFactory
    {
        // The item prefab and the child whose particle systems are cloned.
        private const string SourceItem = "BowDraugrFang";
        private const string SourceChildPath = "attach/DraugrFangBow";
        // How far particles spawn off the blade surface, along its normal.
        private const float SurfaceOffset = 0.01f;
        private const float MeshSpawnSpeed = 1.5f;

        /// <summary>
        /// Builds the aura as a child of <paramref name="bladeRenderer"/> so it follows the blade.
        /// </summary>
        public static GameObject Create(InfusionId id, Renderer bladeRenderer)
        {
            if (bladeRenderer == null)
            {
                return null;
            }
            // Without the object database or the template child, no aura is made and null is
            // returned; callers must allow for null.
            GameObject source = ObjectDB.instance != null ? ObjectDB.instance.GetItemPrefab(SourceItem) : null;
            Transform template = source != null ? source.transform.Find(SourceChildPath) : null;
            if (template == null)
            {
                return null;
            }

            // Parented under the blade with its local transform reset, so the aura sits at the
            // renderer's origin.
            GameObject aura = Object.Instantiate(template.gameObject, bladeRenderer.transform);
            aura.name = "AC_InfusionFx";
            aura.transform.localPosition = Vector3.zero;
            aura.transform.localRotation = Quaternion.identity;
            aura.transform.localScale = Vector3.one;

            // Mesh filters and renderers are removed so only particles are left from the cloned
            // bow part.
            foreach (MeshFilter meshFilter in aura.GetComponentsInChildren<MeshFilter>(true))
            {
                Object.Destroy(meshFilter);
            }
            foreach (MeshRenderer meshRenderer in aura.GetComponentsInChildren<MeshRenderer>(true))
            {
                Object.Destroy(meshRenderer);
            }
            // Colliders left on the clone would act as physical geometry on the blade.
            foreach (Collider collider in aura.GetComponentsInChildren<Collider>(true))
            {
                Object.Destroy(collider);
            }
            // Lights go together with their objects.
            foreach (Light light in aura.GetComponentsInChildren<Light>(true))
            {
                // Destroying the light's whole object also removes any children under it.
                Object.Destroy(light.gameObject);
            }

            Color color = ColorFor(id);
            foreach (ParticleSystem ps in aura.GetComponentsInChildren<ParticleSystem>(true))
            {
                EmitFromBlade(ps, bladeRenderer);
                Recolor(ps, color);
            }
            aura.AddComponent<InfusionAuraPulse>();
            return aura;
        }

        /// <summary>
        /// Re-points the cloned emitter's shape at the blade's renderer, so particles spawn over the
        /// blade's surface.
        /// </summary>
        private static void EmitFromBlade(ParticleSystem ps, Renderer bladeRenderer)
        {
            // Local space, so the aura rides the blade through animations.
            ParticleSystem.MainModule main = ps.main;
            main.simulationSpace = ParticleSystemSimulationSpace.Local;
            main.scalingMode = ParticleSystemScalingMode.Local;

            ParticleSystem.ShapeModule shape = ps.shape;
            shape.enabled = true;
            // Set to the skinned type first and switched below when the blade is a plain mesh.
            shape.shapeType = ParticleSystemShapeType.SkinnedMeshRenderer;
            if (bladeRenderer is SkinnedMeshRenderer skinned)
            {
                shape.skinnedMeshRenderer = skinned;
            }
            else
            {
                shape.shapeType = ParticleSystemShapeType.MeshRenderer;
                // A renderer that is neither skinned nor a MeshRenderer leaves the shape with no
                // mesh.
                shape.meshRenderer = bladeRenderer as MeshRenderer;
            }
            shape.meshShapeType = ParticleSystemMeshShapeType.Triangle;
            shape.normalOffset = SurfaceOffset;
            // Loop mode walks the triangles in order at the spawn speed, with no spread, so
            // particles sweep along the blade.
            shape.meshSpawnMode = ParticleSystemShapeMultiModeValue.Loop;
            shape.meshSpawnSpeed = new ParticleSystem.MinMaxCurve(MeshSpawnSpeed);
            shape.meshSpawnSpread = 0f;
            shape.scale = Vector3.one;
            // The template's own shape offset is dropped so the particles stay on the blade.
            shape.position = Vector3.zero;
            shape.rotation = Vector3.zero;
        }

        /// <summary>
        /// Tints the particles in the infusion's color. The start color keeps its alpha; over its
        /// lifetime a particle goes from a lighter tone to the color and fades out at the end.
        /// </summary>
        private static void Recolor(ParticleSystem ps, Color color)
        {
            ParticleSystem.MainModule main = ps.main;
            ParticleSystem.MinMaxGradient start = main.startColor;
            // Only the start color's first color is kept for alpha; any gradient or random range
            // in the template is replaced by one color.
            main.startColor = new ParticleSystem.MinMaxGradient(new Color(color.r, color.g, color.b, start.color.a));

            // A hotter pole against the body color keeps the hue readable over a bright blade.
            Color hot = Color.Lerp(color, Color.white, 0.5f);
            Gradient lifetime = new Gradient();
            lifetime.SetKeys(
                new[] { new GradientColorKey(hot, 0f), new GradientColorKey(color, 0.4f), new GradientColorKey(color, 1f) },
                new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 0.6f), new GradientAlphaKey(0f, 1f) });
            ParticleSystem.ColorOverLifetimeModule colorOverLifetime = ps.colorOverLifetime;
            colorOverLifetime.enabled = true;
            colorOverLifetime.color = new ParticleSystem.MinMaxGradient(lifetime);
        }

        private static Color ColorFor(InfusionId id)
        {
            switch (id)
            {
                case InfusionId.Fire: return new Color(1f, 0.4f, 0.1f);
                case InfusionId.Frost: return new Color(0.5f, 0.85f, 1f);
                case InfusionId.Lightning: return new Color(0.6f, 0.7f, 1f);
                case InfusionId.Spirit: return new Color(0.75f, 0.6f, 1f);
                case InfusionId.Poison: return new Color(0.4f, 1f, 0.3f);
                case InfusionId.Vampirism: return new Color(0.8f, 0f, 0.1f);
                case InfusionId.Slow: return new Color(0.5f, 0.35f, 0.2f);
                case InfusionId.Bleed: return new Color(0.7f, 0f, 0f);
                // Ids without an entry get a white aura.
                default: return Color.white;
            }
        }
    }
}
