// Stand-in for UnityEngine (Unity can't run here): renderers, lights, audio and textures. Nothing
// is drawn or heard; textures hold their pixels in memory, and an AudioSource plays for the
// length of its clip in game time.
using System;

namespace UnityEngine
{
    public class Renderer : Component { }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class MeshFilter : Component { }
    public class Collider : Component { }
    public class Light : Behaviour { }

    public class AudioSource : Behaviour
    {
        public bool loop;
        public bool playOnAwake = true;
        /// <summary>Stands in for the length of the AudioClip, in seconds.</summary>
        public float clipLength = 1f;
        float m_playedAt = float.NaN;

        public bool isPlaying => !float.IsNaN(m_playedAt) && (loop || Time.time - m_playedAt < clipLength);

        public void Play() => m_playedAt = Time.time;

        internal override void Wake()
        {
            base.Wake();
            if (playOnAwake) Play();
        }
    }

    public enum TextureFormat { RGBA32 = 4 }
    public enum RenderTextureFormat { ARGB32 = 0 }
    public enum RenderTextureReadWrite { sRGB }

    public class Texture : Object
    {
        internal readonly Color[] m_pixels;

        internal Texture(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_pixels = new Color[width * height];
        }

        public int width { get; }
        public int height { get; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : base(width, height) { }

        public Color[] GetPixels() => (Color[])m_pixels.Clone();
        public void SetPixels(Color[] colors) => Array.Copy(colors, m_pixels, m_pixels.Length);
        /// <summary>
        /// Empty here; in Unity this uploads the changed pixels to the GPU, while here SetPixels
        /// and ReadPixels take effect at once.
        /// </summary>
        public void Apply() { }

        /// <summary>Reads <paramref name="source"/> of RenderTexture.active into this texture at (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    m_pixels[(destY + y) * width + destX + x] = from.m_pixels[((int)source.y + y) * from.width + (int)source.x + x];
        }
    }

    public class RenderTexture : Texture
    {
        RenderTexture(int width, int height) : base(width, height) { }

        public static RenderTexture active { get; set; }

        /// <summary>
        /// Unity may hand back a pooled texture; here each call makes a new one and ignores the
        /// depth, format and read-write arguments.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite) => new RenderTexture(width, height);

        /// <summary>
        /// Unity returns the texture to its pool; here it is destroyed.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture temp) => Destroy(temp);
    }

    public static class Graphics
    {
        /// <summary>Copies the source's pixels into the destination, scaled by nearest pixel.</summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            for (int y = 0; y < dest.height; y++)
                for (int x = 0; x < dest.width; x++)
                    dest.m_pixels[y * dest.width + x] = source.m_pixels[y * source.height / dest.height * source.width + x * source.width / dest.width];
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public bool packed => false;
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit };
    }
}
