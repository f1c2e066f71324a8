// Stand-in for UnityEngine (the engine is not rebuilt): asset types (textures, text, bundles) that keep their values.
using System;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }

    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    // Holds its size and the encoded bytes it was given; nothing is decoded or drawn, so pixels read as clear.
    public class Texture2D : Texture
    {
        byte[] m_bytes;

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
            m_bytes = data;
            if (data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            return true;
        }

        public byte[] EncodeToPNG() => m_bytes ?? new byte[0];

        public Color GetPixel(int x, int y) => Color.clear;

        public void ReadPixels(Rect source, int destX, int destY)
        {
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

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture GetTemporary(int width, int height) => new RenderTexture(width, height, 0);

        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
    }

    public class TextAsset : Object
    {
        byte[] m_bytes;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            m_bytes = Encoding.UTF8.GetBytes(text ?? "");
        }

        public string text => Encoding.UTF8.GetString(m_bytes);
        public byte[] bytes => m_bytes;
        public override string ToString() => text;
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
