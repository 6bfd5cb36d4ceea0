// Stand-in for UnityEngine's rendering types (Camera, Canvas, CanvasGroup, renderers, Material, Sprite,
// QualitySettings): nothing is drawn; they hold the values the game writes so they can be read back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        /// <summary>
        /// Unlike Unity's public, settable aspect, this one is private and always the screen's
        /// width over its height.
        /// </summary>
        float aspect => (float)Screen.width / Screen.height;

        // The enabled camera tagged MainCamera, as Unity answers it; a scene without one gets a blank one, as the game
        // expects every scene to hold it.
        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                var go = new GameObject("Main Camera") { tag = "MainCamera" };
                return go.AddComponent<Camera>();
            }
        }

        // Viewport: x, y in 0..1 across the view, z the distance along the camera's forward axis.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            if (orthographic)
            {
                float h = orthographicSize;
                return new Vector3(0.5f + local.x / (2 * h * aspect), 0.5f + local.y / (2 * h), local.z);
            }
            float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float z = Mathf.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
            return new Vector3(0.5f + local.x / (2 * z * t * aspect), 0.5f + local.y / (2 * z * t), local.z);
        }

        /// <summary>
        /// Private in this stub, while Unity makes it public; here ScreenToWorldPoint is the only
        /// way to reach it.
        /// </summary>
        Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hx, hy;
            if (orthographic) { hy = orthographicSize; hx = hy * aspect; }
            else { float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); hy = position.z * t; hx = hy * aspect; }
            var local = new Vector3((position.x - 0.5f) * 2 * hx, (position.y - 0.5f) * 2 * hy, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) =>
            ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));

        public Ray ScreenPointToRay(Vector3 position)
        {
            var far = ScreenToWorldPoint(new Vector3(position.x, position.y, 1f));
            var origin = orthographic ? ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)) : transform.position;
            return new Ray(origin, far - origin);
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public class Renderer : Component
    {
        Material _material;
        Material[] _materials;
        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        public Material sharedMaterial { get; set; }
        // The renderer's own copy of its material, made on first use as Unity does.
        public Material material
        {
            get
            {
                if (_material == null) _material = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
                return _material;
            }
            set { _material = value; sharedMaterial = value; }
        }
        public Material[] sharedMaterials { get => _materials ?? new[] { sharedMaterial }; set => _materials = value; }
        /// <summary>
        /// One field backs both arrays, so once either is set, materials returns that array
        /// unchanged, with no per-renderer copies; Unity hands back copies of the shared materials.
        /// </summary>
        public Material[] materials { get => _materials ?? (_materials = new[] { material }); set => _materials = value; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] _positions = new Vector3[2];
        public int positionCount { get => _positions.Length; set => Array.Resize(ref _positions, value); }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public void SetPosition(int index, Vector3 position) => _positions[index] = position;
        public void SetPositions(Vector3[] positions) { _positions = (Vector3[])positions.Clone(); }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        internal Material() { }
        public Material(Material source)
        {
            name = source.name; color = source.color; renderQueue = source.renderQueue;
            mainTextureScale = source.mainTextureScale; mainTextureOffset = source.mainTextureOffset;
            foreach (var p in source._colors) _colors[p.Key] = p.Value;
        }
        public Color color { get; set; } = Color.white;
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
        public Vector2 mainTextureOffset { get; set; }
        public int renderQueue { get; set; } = 2000;
        /// <summary>
        /// Only _Color changes color; other names are kept, but nothing here reads them back or
        /// copies them to a renderer, and there is no GetColor as Unity has.
        /// </summary>
        public void SetColor(string name, Color value) { if (name == "_Color") color = value; else _colors[name] = value; }
    }

    public class Sprite : Object
    {
        Sprite() { }
    }
}
