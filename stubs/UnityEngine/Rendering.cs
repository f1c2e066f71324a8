// Stand-in for UnityEngine (the engine is not rebuilt): cameras, renderers, materials and shaders that keep their values; nothing draws but a camera's render into a texture (coloured textures as rectangles).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader here, never null, unlike Unity, where Find returns null for
        /// a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> m_dicFloats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> m_dicColors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> m_dicTextures = new Dictionary<string, Texture>();

        public Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; }

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public Texture mainTexture
        {
            get => GetTexture("_MainTex");
            set => SetTexture("_MainTex", value);
        }

        public void SetFloat(string name, float value) => m_dicFloats[name] = value;
        public void SetVector(string name, Vector4 value) => SetColor(name, value);
        public void SetColor(string name, Color value) => m_dicColors[name] = value;
        internal bool HasColor(string name) => m_dicColors.ContainsKey(name);
        public Color GetColor(string name) => m_dicColors.TryGetValue(name, out Color v) ? v : Color.white;
        public void SetTexture(string name, Texture value) => m_dicTextures[name] = value;
        public Texture GetTexture(string name) => m_dicTextures.TryGetValue(name, out Texture v) ? v : null;

        public void CopyPropertiesFromMaterial(Material source)
        {
            foreach (var kv in source.m_dicFloats)
                m_dicFloats[kv.Key] = kv.Value;
            foreach (var kv in source.m_dicColors)
                m_dicColors[kv.Key] = kv.Value;
            foreach (var kv in source.m_dicTextures)
                m_dicTextures[kv.Key] = kv.Value;
        }
    }

    // Screen and world space are taken as the same space.
    public class Camera : Behaviour
    {
        // The first enabled camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Camera cam in FindObjectsOfType<Camera>())
                {
                    if (cam.enabled && cam.tag == "MainCamera")
                        return cam;
                }
                return null;
            }
        }

        public float orthographicSize { get; set; } = 5f;
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; }
        public RenderTexture targetTexture { get; set; }
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public bool useOcclusionCulling { get; set; } = true;
        public int pixelWidth => (int)pixelRect.width;
        public int pixelHeight => (int)pixelRect.height;
        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);

        public Vector3 WorldToScreenPoint(Vector3 position) => position;
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        /// <summary>
        /// The camera's own position and rotation are ignored: the ray starts at the given point
        /// and always points along +z, whereas Unity casts it from the camera through that screen
        /// point.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position) => new Ray(position, Vector3.forward);

        /// <summary>
        /// Into a target texture, paints the active textures (UITexture) on the layers the camera sees whose material has
        /// a colour set: each its rectangle where it stands from the camera (world and screen are one space) in that colour,
        /// over the clear colour.
        /// Nothing else draws.
        /// </summary>
        public void Render()
        {
            if (targetTexture == null)
                return;
            targetTexture.m_listPainted.Clear();
            targetTexture.m_colClear = clearFlags == CameraClearFlags.SolidColor ? backgroundColor : Color.clear;
            foreach (UITexture texture in FindObjectsOfType<UITexture>())
            {
                if (texture.enabled && texture.gameObject.activeInHierarchy && (cullingMask & (1 << texture.gameObject.layer)) != 0 && texture.material.HasColor("_Color"))
                {
                    Bounds b = NGUIMath.CalculateAbsoluteWidgetBounds(texture.transform);
                    targetTexture.m_listPainted.Add((new Rect(b.min.x - transform.position.x, b.min.y - transform.position.y, b.size.x, b.size.y), texture.material.color));
                }
            }
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
    }

    public class MeshFilter : Component
    {
    }
}
