/*
 * Builds one tinted sprite per infusion from the vanilla Resin icon and caches it by Id. The
 * source texture is blitted to a temporary RenderTexture, and the sprite's rectangle is read back
 * into a new CPU-side texture. Each pixel is recoloured from its weighted brightness times the
 * infusion's colour, keeping alpha. The intermediate texture is destroyed, and the tinted one is
 * kept alive by its hide flags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AdagasCruzadas.Items
{
    /// <summary>
    /// Gera (uma vez por tipo, cacheado) um ícone colorido para cada infusão, tingindo o ícone
    /// vanilla da resina e preservando a luminância. Blit + ReadPixels numa RenderTexture
    /// temporária contorna o requisito de textura legível.
    /// </summary>
    static class InfusionIconFactory
    {
        static readonly Dictionary<InfusionId, Sprite> Cache = new Dictionary<InfusionId, Sprite>();

        const string SourceItem = "Resin";
        const float LuminanceGain = 1.15f;

        public static Sprite Get(ObjectDB db, InfusionId id)
        {
            Sprite cached;
            // The null check catches a cached sprite that Unity has destroyed; that sprite is
            // rebuilt.
            if (Cache.TryGetValue(id, out cached) && cached != null) return cached;

            Sprite source = GetSourceIcon(db);
            if (source == null) return null;

            Texture2D readable = ReadableCopy(source);
            if (readable == null) return null;

            Texture2D tinted = Tint(readable, ColorFor(id));
            // Only the tinted texture is needed from here on, so the intermediate copy is freed
            // right away.
            UnityEngine.Object.Destroy(readable);

            var sprite = Sprite.Create(tinted, new Rect(0f, 0f, tinted.width, tinted.height), new Vector2(0.5f, 0.5f), source.pixelsPerUnit);
            sprite.name = "AC_Icon_" + id.ToString();
            // HideAndDontSave keeps the generated sprite from being saved or unloaded with scenes.
            sprite.hideFlags = HideFlags.HideAndDontSave;
            Cache[id] = sprite;
            return sprite;
        }

        static Sprite GetSourceIcon(ObjectDB db)
        {
            GameObject prefab = db != null ? db.GetItemPrefab(SourceItem) : null;
            ItemDrop component = prefab != null ? prefab.GetComponent<ItemDrop>() : null;
            return component != null ? component.m_itemData.GetIcon() : null;
        }

        static Texture2D ReadableCopy(Sprite sprite)
        {
            Texture2D source = sprite.texture;
            if (source == null) return null;

            var blit = RenderTexture.GetTemporary(source.width, source.height, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.sRGB);
            // Saved and restored at the end, because ReadPixels reads from whatever RenderTexture
            // is active.
            RenderTexture previous = RenderTexture.active;

            Graphics.Blit(source, blit);
            RenderTexture.active = blit;

            // A packed sprite occupies a region of a shared atlas, so textureRect selects just its
            // pixels from the full-size blit.
            Rect r = sprite.packed ? sprite.textureRect : sprite.rect;
            var readable = new Texture2D((int)r.width, (int)r.height, TextureFormat.RGBA32, false);
            readable.ReadPixels(r, 0, 0);
            readable.Apply();

            RenderTexture.active = previous;
            RenderTexture.ReleaseTemporary(blit);
            return readable;
        }

        static Texture2D Tint(Texture2D src, Color color)
        {
            Color[] pixels = src.GetPixels();
            for (int i = 0; i < pixels.Length; i++)
            {
                Color p = pixels[i];
                // For example, pixel (0.6, 0.5, 0.4) gives 0.1794 + 0.2935 + 0.0456 = 0.5185, and
                // times 1.15 that is 0.596. With Fire's colour (1, 0.45, 0.05), the result is
                // about (0.596, 0.268, 0.030) with the original alpha. The clamp keeps the gain
                // from passing 1.
                float lum = Mathf.Clamp01((p.r * 0.299f + p.g * 0.587f + p.b * 0.114f) * LuminanceGain);
                pixels[i] = new Color(lum * color.r, lum * color.g, lum * color.b, p.a);
            }

            var tinted = new Texture2D(src.width, src.height, TextureFormat.RGBA32, false);
            tinted.SetPixels(pixels);
            tinted.Apply();
            tinted.hideFlags = HideFlags.HideAndDontSave;
            return tinted;
        }

        static Color ColorFor(InfusionId id)
        {
            switch (id)
            {
                case InfusionId.Fire: return new Color(1.0f, 0.45f, 0.05f);
                case InfusionId.Frost: return new Color(0.45f, 0.85f, 1.0f);
                case InfusionId.Lightning: return new Color(0.35f, 0.45f, 1.0f);
                case InfusionId.Spirit: return new Color(0.75f, 0.45f, 1.0f);
                case InfusionId.Poison: return new Color(0.35f, 1.0f, 0.25f);
                case InfusionId.Vampirism: return new Color(0.55f, 0.00f, 0.15f);
                case InfusionId.Slow: return new Color(0.45f, 0.30f, 0.15f);
                case InfusionId.Bleed: return new Color(1.0f, 0.15f, 0.10f);
                // An Id without a case gets white, which yields a grey version of the Resin icon.
                default: return Color.white;
            }
        }
    }
}
