// Stand-in for the Unity engine: the scene's objects and components, meshes, materials, textures and
// audio sources. Nothing is drawn and no sound comes out; they only keep what the scripts give them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        public static void Destroy(Object obj, float t) => Player.Destroy(obj, t);
    }

    public enum PrimitiveType
    {
        Cube
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Player.scene.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            (component as MonoBehaviour)?.Call("Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject primitive = new GameObject(type.ToString());
            primitive.AddComponent<MeshFilter>();
            primitive.AddComponent<MeshRenderer>();
            return primitive;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        // Unity calls Awake, Start and Update by name, private or not.
        internal void Call(string method)
        {
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
        }
    }

    public class Transform : Component
    {
        Transform parentTransform;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        internal Quaternion rotation => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;

        public Vector3 position
        {
            get
            {
                return parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition;
            }
            set
            {
                localPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
            }
        }

        public Transform parent
        {
            get
            {
                return parentTransform;
            }
            // Only the world position is carried over: localRotation is left as it was, whereas
            // Unity's parent setter keeps the world rotation too.
            set
            {
                Vector3 world = position;
                parentTransform = value;
                position = world;
            }
        }

        public void Rotate(Vector3 eulers)
        {
            localRotation = localRotation * Quaternion.Euler(eulers);
        }

        public void Translate(float x, float y, float z)
        {
            position = position + rotation * new Vector3(x, y, z);
        }
    }

    public class Camera : Component
    {
        /// <summary>
        /// Here this is the first Camera constructed since Player.Clear, whereas Unity looks for an
        /// enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main { get; internal set; }

        public float fieldOfView { get; set; } = 60;

        public Camera()
        {
            if (main == null)
            {
                main = this;
            }
        }

        // One world unit a pixel, counted from the camera's position.
        public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + position;
    }

    public class Mesh : Object
    {
        Color[] vertexColors = new Color[0];

        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; }
        public int[] triangles { get; set; }

        public Color[] colors
        {
            get
            {
                return (Color[])vertexColors.Clone();
            }
            set
            {
                vertexColors = (Color[])value.Clone();
            }
        }

        // Bounds and normals serve culling and lighting, which belong to the renderer that is not here.
        public void RecalculateBounds()
        {
        }

        public void RecalculateNormals()
        {
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class Renderer : Component
    {
        public Material material { get; set; }
        public bool enabled { get; set; } = true;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader in this stub, unlike Unity, which returns null for a shader
        /// it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

        /// <summary>
        /// The shader argument is dropped here, whereas Unity's Material keeps it as its shader.
        /// </summary>
        public Material(Shader shader)
        {
        }

        public Texture2D mainTexture { get; set; }
        public Color color { get; set; } = Color.white;

        public void SetTexture(string name, Texture2D texture) => textures[name] = texture;

        public Texture2D GetTexture(string name) => textures[name];
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }

    public enum TextureFormat
    {
        RGBA32
    }

    public enum FilterMode
    {
        Bilinear,
        Point
    }

    /// <summary>
    /// RGBA32 pixels in rows from the bottom. Apply has nothing to upload to, as there is no GPU.
    /// </summary>
    public class Texture2D : Object
    {
        Color32[] pixels;

        public int width { get; }
        public int height { get; }
        public FilterMode filterMode { get; set; }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height)
        {
        }

        // Coordinates outside the texture wrap round, as in Unity's default Repeat wrap mode.
        int Index(int x, int y) => (y % height + height) % height * width + (x % width + width) % width;

        public Color GetPixel(int x, int y) => pixels[Index(x, y)];

        public void SetPixel(int x, int y, Color color) => pixels[Index(x, y)] = color;

        public Color[] GetPixels() => Array.ConvertAll(pixels, p => (Color)p);

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] block = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
            {
                for (int column = 0; column < blockWidth; column++)
                {
                    block[row * blockWidth + column] = pixels[(y + row) * width + x + column];
                }
            }
            return block;
        }

        public Color32[] GetPixels32() => (Color32[])pixels.Clone();

        public void SetPixels(Color[] colors) => pixels = Array.ConvertAll(colors, c => (Color32)c);

        public void SetPixels32(Color32[] colors) => pixels = (Color32[])colors.Clone();

        public void Apply()
        {
        }
    }

    /// <summary>
    /// A blank placeholder: the stand-in has no sound data.
    /// </summary>
    public class AudioClip : Object
    {
    }

    /// <summary>
    /// Keeps its settings and records that it plays; no sound comes out.
    /// </summary>
    public class AudioSource : Component
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true from then on, whereas in Unity it turns false once a clip that does
        /// not loop has finished.
        /// </summary>
        public void Play() => isPlaying = true;
    }
}
