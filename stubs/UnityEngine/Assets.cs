// Stand-in for UnityEngine (the engine is not rebuilt): asset types (textures, text, bundles) that keep their values.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode { get; set; }

        // What a camera's render painted into it (Camera.Render), the last on top, over the clear colour.
        internal readonly System.Collections.Generic.List<(Rect Area, Color Color)> m_listPainted = new System.Collections.Generic.List<(Rect Area, Color Color)>();
        internal Color m_colClear = Color.clear;
    }

    // Holds its size; nothing is decoded, so pixels read as clear, but those read from a camera's render (ReadPixels).
    public class Texture2D : Texture
    {
        public Texture2D() : this(2, 2)
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height)
        {
        }

        // Takes the size from a PNG header; other images keep the current size.
        public bool LoadImage(byte[] data)
        {
            if (data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            return true;
        }

        public Color GetPixel(int x, int y)
        {
            for (int i = m_listPainted.Count - 1; i >= 0; i--)
            {
                Rect area = m_listPainted[i].Area;
                if (x >= area.x && x <= area.x + area.width && y >= area.y && y <= area.y + area.height)
                    return m_listPainted[i].Color;
            }
            return m_colClear;
        }

        // Takes what the active render texture holds.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            m_listPainted.Clear();
            m_colClear = RenderTexture.active?.m_colClear ?? Color.clear;
            if (RenderTexture.active != null)
                m_listPainted.AddRange(RenderTexture.active.m_listPainted);
        }

        public void Apply()
        {
        }

        public void Compress(bool highQuality)
        {
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        RenderTexture(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture GetTemporary(int width, int height) => new RenderTexture(width, height);

        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            this.text = text ?? "";
        }

        public string text { get; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    // A bundle's contents cannot be read here: every asset asked for is missing (null).
    public class AssetBundle : Object
    {
        public Object LoadAsset(string name, Type type) => null;

        public T LoadAsset<T>(string name) where T : Object => null;

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var request = new AssetBundleRequest();
            request.SetDone();
            return request;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }

    // Nothing is cached: every bundle is downloaded again.
    public static class Caching
    {
        public static bool IsVersionCached(string url, int version) => false;

        public static bool ClearCache() => true;
    }
}
