// Unity engine stand-in: renderers, meshes, materials, shaders, textures (PNG/JPEG decoded with StbImageSharp),
// cameras, text and WWW (file:/// and http:// on loopback). Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material m_shared;
        bool instanced;
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get => m_shared; set { m_shared = value; instanced = false; } }
        /// <summary>This renderer's own material: a shared material that another renderer uses is cloned first.</summary>
        public Material material
        {
            get
            {
                if (m_shared == null) m_shared = new Material((Shader)null);
                else if (!instanced && Host.AllObjects.OfType<Renderer>().Any(r => r != this && !r.destroyed && r.m_shared == m_shared))
                    m_shared = new Material(m_shared);
                instanced = true;
                return m_shared;
            }
            set { m_shared = value; instanced = false; }
        }
        internal override void CopyEngineState(Component copy, Dictionary<Object, Object> map)
        {
            var r = (Renderer)copy;
            r.enabled = enabled;
            r.m_shared = m_shared;
        }
    }

    public class MeshRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        Mesh m_mesh;
        public Mesh sharedMesh { get => m_mesh; set => m_mesh = value; }
        public Mesh mesh { get => m_mesh ??= new Mesh(); set => m_mesh = value; }
        internal override void CopyEngineState(Component copy, Dictionary<Object, Object> map) =>
            ((MeshFilter)copy).m_mesh = m_mesh;
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = Array.Empty<Vector3>();
        public Vector3[] normals { get; set; } = Array.Empty<Vector3>();
        public Vector4[] tangents { get; set; } = Array.Empty<Vector4>();
        public Vector2[] uv { get; set; } = Array.Empty<Vector2>();
        public int[] triangles { get; set; } = Array.Empty<int>();
        public int vertexCount => vertices?.Length ?? 0;
        /// <summary>
        /// Bounds change only through RecalculateBounds and cannot be assigned, unlike Unity, where
        /// bounds is settable and assigning triangles recalculates it.
        /// </summary>
        public Bounds bounds { get; private set; }
        public void Optimize() { }
        /// <summary>
        /// Normals are left as they were set; Unity computes them from the triangles here.
        /// </summary>
        public void RecalculateNormals() { }
        public void RecalculateBounds()
        {
            if (vertexCount == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 min = vertices[0], max = vertices[0];
            foreach (Vector3 v in vertices)
            {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public sealed class Shader : Object
    {
        internal static readonly Dictionary<string, float> globals = new Dictionary<string, float>();
        /// <summary>
        /// Any name gives a new Shader, even one that no shader has, whereas Unity's Shader.Find
        /// returns null for an unknown name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        public static void SetGlobalFloat(string name, float value) => globals[name] = value;
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            mainTexture = source.mainTexture;
            foreach (KeyValuePair<string, Color> c in source.colors) colors[c.Key] = c.Value;
            name = source.name + " (Instance)";
        }
        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : new Color(1, 1, 1);
    }

    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        Color32[] pixels;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            pixels = new Color32[Math.Max(0, width * height)];
        }

        public TextureFormat format { get; private set; }
        public Color32[] GetPixels32() => (Color32[])pixels.Clone();
        public void SetPixels32(Color32[] colors) => pixels = (Color32[])colors.Clone();
        public void Apply() { }

        /// <summary>Decodes PNG or JPEG data; the texture takes the image's size and pixels.</summary>
        public bool LoadImage(byte[] data)
        {
            try
            {
                StbImageSharp.ImageResult img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                width = img.Width;
                height = img.Height;
                format = TextureFormat.RGBA32;
                pixels = new Color32[img.Width * img.Height];
                for (int i = 0; i < pixels.Length; i++)
                    pixels[i] = new Color32(img.Data[i * 4], img.Data[i * 4 + 1], img.Data[i * 4 + 2], img.Data[i * 4 + 3]);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Packs the textures side by side in rows; returns each one's UV rect.</summary>
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
        {
            var rects = new Rect[textures.Length];
            int x = 0, y = 0, rowH = 0, w = 0;
            for (int i = 0; i < textures.Length; i++)
            {
                Texture2D t = textures[i];
                if (x + t.width > maximumAtlasSize) { x = 0; y += rowH + padding; rowH = 0; }
                rects[i] = new Rect(x, y, t.width, t.height);
                x += t.width + padding;
                rowH = Math.Max(rowH, t.height);
                w = Math.Max(w, x);
            }
            int h = Math.Max(1, y + rowH);
            w = Math.Max(1, w);
            // Only the size changes: the atlas's pixels are not filled from the textures, unlike
            // Unity, which copies each texture into the atlas.
            width = w;
            height = h;
            for (int i = 0; i < rects.Length; i++)
                rects[i] = new Rect(rects[i].x / w, rects[i].y / h, rects[i].width / w, rects[i].height / h);
            return rects;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot };
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public float depth { get; set; }
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;

        public static Camera main
        {
            get
            {
                foreach (Object o in FindSceneObjectsOfType(typeof(Camera)))
                    if (((Camera)o).tag == "MainCamera") return (Camera)o;
                return null;
            }
        }

        /// <summary>The ray through a screen point, the inverse of WorldToScreenPoint.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            // The projection is always orthographic, whatever the orthographic property says;
            // Unity uses a perspective projection when it is false.
            float halfH = orthographicSize;
            float halfW = halfH * Screen.width / Screen.height;
            Vector3 local = new Vector3((position.x / Screen.width - 0.5f) * 2 * halfW, (position.y / Screen.height - 0.5f) * 2 * halfH, 0);
            return new Ray(transform.position + transform.rotation * local, transform.forward);
        }

        /// <summary>Orthographic projection onto the screen (pixels, origin bottom left).</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            // Orthographic here too, whatever the orthographic property says, unlike Unity.
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfH = orthographicSize;
            float halfW = halfH * Screen.width / Screen.height;
            return new Vector3((local.x / halfW * 0.5f + 0.5f) * Screen.width, (local.y / halfH * 0.5f + 0.5f) * Screen.height, local.z);
        }
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public sealed class CanvasRenderer : Component { }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextAlignment { Left, Center, Right }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    public sealed class Font : Object
    {
        public static Font CreateDynamicFontFromOSFont(string fontname, int size) => new Font { name = fontname };
    }

    [RequireComponent(typeof(MeshRenderer))]
    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "Hello World";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public float characterSize { get; set; } = 1f;
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
        internal override void CopyEngineState(Component copy, Dictionary<Object, Object> map)
        {
            var t = (TextMesh)copy;
            t.text = text; t.font = font; t.fontSize = fontSize; t.fontStyle = fontStyle;
            t.characterSize = characterSize; t.anchor = anchor; t.alignment = alignment;
        }
    }

    /// <summary>Fetches a file:/// or http:// url (the host's loopback server) when created; with postData, posts it
    /// with the headers.</summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                    bytes = File.ReadAllBytes(LocalPath(url));
                else
                {
                    using var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                    if (postData != null)
                    {
                        request.Content = new ByteArrayContent(postData);
                        foreach (KeyValuePair<string, string> h in headers ?? new Dictionary<string, string>())
                            if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value)) request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    using HttpResponseMessage response = http.Send(request);
                    if (!response.IsSuccessStatusCode) error = ((int)response.StatusCode) + " " + response.ReasonPhrase;
                    else bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            bytes ??= Array.Empty<byte>();
        }

        /// <summary>The file of a file:// url; "file:///" + an absolute path (four slashes) is that path, as in Unity.</summary>
        static string LocalPath(string url)
        {
            string path = Uri.UnescapeDataString(url.Substring("file://".Length)).TrimStart('/');
            return Path.IsPathRooted(path) ? path : "/" + path;
        }

        public string url { get; }
        public byte[] bytes { get; }
        public string error { get; }
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
        /// <summary>
        /// The request finishes inside the constructor, so isDone is always true; Unity's WWW loads
        /// in the background and isDone turns true only later.
        /// </summary>
        public bool isDone => true;
        public void LoadImageIntoTexture(Texture2D tex) => tex.LoadImage(bytes);
        public void Dispose() { }
    }
}
