// Stand-in for the Unity engine's cameras, textures, materials, renderers and animator. The renderer
// is not rebuilt: a camera draws nothing, so a render texture stays blank. Textures hold real RGBA
// pixels, bottom row first as in Unity; JPG encoding is StbImageWriteSharp's.
using System;
using System.Collections.Generic;
using System.IO;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5;
        public RenderTexture targetTexture { get; set; }

        /// <summary>Orthographic: the screen point's place in the camera's view, z added to the camera's.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // Every camera is treated as orthographic and its rotation is ignored; Unity's
            // ScreenToWorldPoint follows the camera's projection and rotation.
            float halfHeight = orthographicSize, halfWidth = halfHeight * Screen.width / Screen.height;
            Vector3 eye = transform.position;
            return new Vector3(eye.x + (position.x / Screen.width * 2 - 1) * halfWidth,
                eye.y + (position.y / Screen.height * 2 - 1) * halfHeight, eye.z + position.z);
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        internal byte[] pixels;

        protected Texture(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 4];
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : base(width, height) { }

        internal Texture2D(int width, int height, byte[] rgba) : base(width, height) => pixels = rgba;

        /// <summary>Copies the source rect of the active render texture to (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            int x = (int)source.x, w = (int)source.width;
            for (int row = 0; row < (int)source.height; row++)
                Array.Copy(from.pixels, (((int)source.y + row) * from.width + x) * 4,
                    pixels, ((destY + row) * width + destX) * 4, w * 4);
        }

        /// <summary>
        /// Empty, since the pixels are already in place; Unity's Apply uploads the changes to the
        /// GPU.
        /// </summary>
        public void Apply() { }

        public byte[] EncodeToJPG(int quality = 75)
        {
            using var stream = new MemoryStream();
            StbImageWrite.stbi_flip_vertically_on_write(1);
            new ImageWriter().WriteJpg(pixels, width, height, ColorComponents.RedGreenBlueAlpha, stream, quality);
            return stream.ToArray();
        }
    }

    public enum RenderTextureFormat { Default = 7 }

    public struct RenderTextureDescriptor
    {
        public int width, height;

        /// <summary>
        /// colorFormat and depthBufferBits are dropped; Unity's descriptor keeps them.
        /// </summary>
        public RenderTextureDescriptor(int width, int height, RenderTextureFormat colorFormat, int depthBufferBits)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(RenderTextureDescriptor desc) : base(desc.width, desc.height) { }

        /// <summary>
        /// Makes nothing and always gives true; Unity's Create makes the texture on the GPU.
        /// </summary>
        public bool Create() => true;
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot is ignored; Unity's sprite keeps it.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect };
    }

    /// <summary>A property bag of textures, vectors and the colour.</summary>
    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material() { }
        public Material(Material source) => properties = new Dictionary<string, object>(source.properties);

        public Color color
        {
            get => properties.TryGetValue("_Color", out object value) ? (Color)value : Color.white;
            set => properties["_Color"] = value;
        }

        public void SetTexture(string name, Texture value) => properties[name] = value;
        public Texture GetTexture(string name) => properties.TryGetValue(name, out object value) ? (Texture)value : null;
        public void SetVector(string name, Vector4 value) => properties[name] = value;
        public Vector4 GetVector(string name) => properties.TryGetValue(name, out object value) ? (Vector4)value : default;
    }

    public class Renderer : Component
    {
        Material instance;
        Renderer instanceOwner;

        public Material sharedMaterial { get; set; } = new Material();
        public int sortingOrder { get; set; }

        /// <summary>This renderer's own copy of the shared material, made on first use as in Unity.</summary>
        public Material material
        {
            get
            {
                if (!ReferenceEquals(instanceOwner, this))
                {
                    sharedMaterial = instance = new Material(sharedMaterial);
                    instanceOwner = this;
                }
                return instance;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
        /// <summary>The bounds of a unit quad under this transform.</summary>
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];

        public float startWidth { get; set; }

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, value);
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class Animator : Behaviour
    {
        string state;

        public void Play(string stateName) => state = stateName;

        /// <summary>
        /// layerIndex is ignored, and IsName matches only the exact string given to Play.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(state);
    }

    public struct AnimatorStateInfo
    {
        readonly string state;

        internal AnimatorStateInfo(string state) => this.state = state;

        public bool IsName(string name) => state == name;
    }
}
