// Part of the stand-in for the Unity engine: cameras, renderers, meshes, materials, textures and
// the other components that hold art. Nothing is drawn: they keep the values they are given.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        float? aspectValue;

        public static Camera main => Engine.objects.Where(o => o.activeInHierarchy && o.CompareTag("MainCamera"))
            .SelectMany(o => o.components.OfType<Camera>()).FirstOrDefault(c => c.enabled);

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float aspect { get => aspectValue ?? (float)Screen.width / Screen.height; set => aspectValue = value; }
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }

        float HalfHeight(float depth) => orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
        Vector2 PixelSize => new Vector2(targetTexture?.width ?? Screen.width, targetTexture?.height ?? Screen.height);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight(v.z);
            return new Vector3((v.x / (h * aspect) + 1f) / 2f * PixelSize.x, (v.y / h + 1f) / 2f * PixelSize.y, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float h = HalfHeight(position.z);
            var v = new Vector3((position.x / PixelSize.x * 2f - 1f) * h * aspect, (position.y / PixelSize.y * 2f - 1f) * h, position.z);
            return transform.position + transform.rotation * v;
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Material sharedMaterial { get; set; }
        /// <summary>
        /// A zero-size box at the transform's position here; Unity gives the world bounds of what
        /// is drawn.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public Vector2[] uv { get; set; }
        public int[] triangles { get; set; }
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
    }

    public class Sprite : Object { }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture { }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; } = Array.Empty<byte>();
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider { public Vector3 center, size; }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        /// <summary>
        /// Empty here; Unity switches the animator to the named state.
        /// </summary>
        public void Play(string stateName) { }
        public float GetFloat(string name) => parameters.TryGetValue(name, out object v) && v is float f ? f : 0f;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetTrigger(string name) => parameters[name] = true;
    }

    public struct LayerMask
    {
        static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
        /// <summary>
        /// Knows only the built-in layer names: a layer the project defines gives -1 here but its
        /// index in Unity.
        /// </summary>
        public static int NameToLayer(string layerName) => Array.IndexOf(builtIn, layerName);
    }
}
