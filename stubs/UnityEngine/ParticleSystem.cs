// Stand-in for UnityEngine (Unity can't run here): a particle system's settings, kept as plain
// data. Nothing is simulated or drawn.
using System;

namespace UnityEngine
{
    public enum ParticleSystemSimulationSpace { Local, World, Custom }
    public enum ParticleSystemScalingMode { Hierarchy, Local, Shape }
    public enum ParticleSystemShapeType { Sphere, Cone, Box, Mesh, MeshRenderer, SkinnedMeshRenderer }
    public enum ParticleSystemMeshShapeType { Vertex, Edge, Triangle }
    public enum ParticleSystemShapeMultiModeValue { Random, Loop, PingPong, BurstSpread }

    public sealed class ParticleSystem : Component
    {
        /// <summary>
        /// Unity returns each module as a struct property that writes through to the system; here
        /// the modules are classes in fields that only store settings.
        /// </summary>
        public readonly MainModule main = new MainModule();
        public readonly EmissionModule emission = new EmissionModule();
        public readonly ShapeModule shape = new ShapeModule();
        public readonly ColorOverLifetimeModule colorOverLifetime = new ColorOverLifetimeModule();

        [Serializable]
        public class MainModule
        {
            public MinMaxGradient startColor = Color.white;
            public ParticleSystemSimulationSpace simulationSpace;
            public ParticleSystemScalingMode scalingMode;
        }

        [Serializable]
        public class EmissionModule
        {
            public float rateOverTimeMultiplier = 10f;
        }

        [Serializable]
        public class ShapeModule
        {
            public bool enabled = true;
            public ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone;
            public SkinnedMeshRenderer skinnedMeshRenderer;
            public MeshRenderer meshRenderer;
            public ParticleSystemMeshShapeType meshShapeType;
            public float normalOffset;
            public ParticleSystemShapeMultiModeValue meshSpawnMode;
            public MinMaxCurve meshSpawnSpeed;
            public float meshSpawnSpread;
            public Vector3 scale = Vector3.one;
            public Vector3 position;
            public Vector3 rotation;
        }

        [Serializable]
        public class ColorOverLifetimeModule
        {
            public bool enabled;
            public MinMaxGradient color = Color.white;
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public Color color;
            public Gradient gradient;
            public MinMaxGradient(Color color) { this.color = color; gradient = null; }
            public MinMaxGradient(Gradient gradient) { color = Color.white; this.gradient = gradient; }
            /// <summary>
            /// Only a Color converts implicitly here; Unity also converts a Gradient.
            /// </summary>
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        [Serializable]
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
        }
    }

    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = new GradientColorKey[0];
        public GradientAlphaKey[] alphaKeys = new GradientAlphaKey[0];

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            // Unity copies the keys in; here the caller's arrays are kept, so later edits to them
            // show up in the gradient.
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color color, float time) { this.color = color; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }
}
