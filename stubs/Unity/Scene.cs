// Stand-in for Unity's scene components: Camera (plain projection math, main = the enabled camera
// tagged MainCamera), Light, renderers, meshes and materials holding plain data, colliders and
// Physics.Raycast against collider boxes by layer mask, Rigidbody, LODGroup, RenderSettings,
// QualitySettings, the render pipeline assets, Gizmos and GUI (both record, nothing is drawn).
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's cameras, renderers, colliders, raycasts and settings as plain data.
    /// Projection maps screen points through the full Screen size, raycasts test only box
    /// colliders, and meshes, lighting and quality calls keep values without any rendering.
    /// </summary>
    public class Camera : Behaviour
    {
        [SerializeField] private bool m_Orthographic;
        [SerializeField] private float m_OrthographicSize = 5;
        [SerializeField] private float m_FieldOfView = 60;
        [SerializeField] private Rect m_Rect = new Rect(0, 0, 1, 1);

        public static Camera main
        {
            get
            {
                // Unlike Unity, which returns the first enabled camera tagged MainCamera, this
                // stub checks only the tag, so a disabled camera can be returned.
                return Engine.FindObjectsOfType<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera");
            }
        }

        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }

        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }

        public Rect rect { get { return m_Rect; } set { m_Rect = value; } }

        private float Aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>
        /// The viewport rect is ignored: unlike Unity, which maps through the camera's pixel rect,
        /// this stub always spans the whole screen.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float nx = pos.x / Screen.width * 2f - 1f;
            float ny = pos.y / Screen.height * 2f - 1f;
            if (m_Orthographic)
            {
                Vector3 origin = transform.position + transform.right * (nx * m_OrthographicSize * Aspect) + transform.up * (ny * m_OrthographicSize);
                return new Ray(origin, transform.forward);
            }
            float tan = (float)Math.Tan(m_FieldOfView * Mathf.Deg2Rad / 2f);
            Vector3 dir = transform.forward + transform.right * (nx * tan * Aspect) + transform.up * (ny * tan);
            return new Ray(transform.position, dir);
        }

        public Vector3 ScreenToWorldPoint(Vector3 pos)
        {
            Ray ray = ScreenPointToRay(pos);
            return m_Orthographic ? ray.origin + ray.direction * pos.z : transform.position + ray.direction * pos.z;
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 local = Quaternion.Multiply(Quaternion.Inverse(transform.rotation), world - transform.position);
            float nx, ny;
            if (m_Orthographic)
            {
                nx = local.x / (m_OrthographicSize * Aspect);
                ny = local.y / m_OrthographicSize;
            }
            else
            {
                float tan = (float)Math.Tan(m_FieldOfView * Mathf.Deg2Rad / 2f);
                nx = local.z == 0 ? 0 : local.x / (local.z * tan * Aspect);
                ny = local.z == 0 ? 0 : local.y / (local.z * tan);
            }
            return new Vector3((nx + 1f) / 2f * Screen.width, (ny + 1f) / 2f * Screen.height, local.z);
        }
    }

    public class Light : Behaviour
    {
        [SerializeField] private float m_Intensity = 1;
        [SerializeField] private Color m_Color = Color.white;

        public float intensity { get { return m_Intensity; } set { m_Intensity = value; } }

        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public class Material : Object
    {
        [SerializeField] private List<string> m_ColorNames = new List<string>();
        [SerializeField] private List<Color> m_Colors = new List<Color>();
        [SerializeField] private List<string> m_FloatNames = new List<string>();
        [SerializeField] private List<float> m_Floats = new List<float>();

        internal Material() { }

        internal Material(Material source)
        {
            name = source.name;
            m_ColorNames.AddRange(source.m_ColorNames);
            m_Colors.AddRange(source.m_Colors);
            m_FloatNames.AddRange(source.m_FloatNames);
            m_Floats.AddRange(source.m_Floats);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetFloat(string name, float value) { Put(m_FloatNames, m_Floats, name, value); }

        internal float GetFloat(string name) { return Get(m_FloatNames, m_Floats, name, 0f); }

        public void SetColor(string propertyName, Color value) { Put(m_ColorNames, m_Colors, propertyName, value); }

        internal Color GetColor(string propertyName) { return Get(m_ColorNames, m_Colors, propertyName, Color.clear); }

        /// <summary>A shader property's value, kept in two serialized lists (names, values).</summary>
        private static void Put<T>(List<string> names, List<T> values, string name, T value)
        {
            int i = names.IndexOf(name);
            if (i >= 0) values[i] = value;
            else
            {
                names.Add(name);
                values.Add(value);
            }
        }

        private static T Get<T>(List<string> names, List<T> values, string name, T unset)
        {
            int i = names.IndexOf(name);
            return i >= 0 ? values[i] : unset;
        }
    }

    public class Mesh : Object
    {
        public Rendering.IndexFormat indexFormat { get; set; }

        /// <summary>The meshes that CombineMeshes merged into this one.</summary>
        internal readonly List<Mesh> parts = new List<Mesh>();

        /// <summary>
        /// Unlike Unity, no vertices are merged: mergeSubMeshes, useMatrices and each instance's
        /// transform are ignored, and only the source meshes are listed.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            parts.Clear();
            foreach (CombineInstance c in combine) if (c.mesh != null) parts.Add(c.mesh);
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }

        public Matrix4x4 transform { get; set; }
    }

    public struct Matrix4x4
    {
        internal Vector3 translation;
        internal Quaternion rotation;
        internal Vector3 scale;
    }

    public class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;

        /// <summary>
        /// Unlike Unity, where reading mesh gives the filter its own copy, this getter returns the
        /// shared mesh itself.
        /// </summary>
        public Mesh mesh { get { return m_Mesh; } set { m_Mesh = value; } }

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
    }

    public class Renderer : Component
    {
        [SerializeField] private Material m_Material;
        [SerializeField] private bool m_Enabled = true;
        private bool ownMaterial;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        /// <summary>Reading it gives this renderer its own copy of the shared material, as Unity does.</summary>
        public Material material
        {
            get
            {
                if (!ownMaterial && m_Material != null)
                {
                    m_Material = new Material(m_Material);
                    ownMaterial = true;
                }
                return m_Material;
            }
            set
            {
                m_Material = value;
                ownMaterial = false;
            }
        }

        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; ownMaterial = false; } }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] private Transform[] m_Bones = new Transform[0];
        [SerializeField] private Transform m_RootBone;
        [SerializeField] private Mesh m_SharedMesh;

        public Transform[] bones { get { return m_Bones; } set { m_Bones = value; } }

        public Transform rootBone { get { return m_RootBone; } set { m_RootBone = value; } }

        internal Mesh sharedMesh { get { return m_SharedMesh; } set { m_SharedMesh = value; } }
    }

    public class LODGroup : Component
    {
        /// <summary>Nothing is drawn, so no level of detail is kept.</summary>
        public void ForceLOD(int index) { }
    }

    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;

        internal bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] private bool m_IsTrigger;

        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

        [SerializeField] private Vector3 m_Size = Vector3.one;

        internal Vector3 size { get { return m_Size; } set { m_Size = value; } }

        /// <summary>
        /// The box is axis-aligned and centred on the transform's position, so rotation is ignored,
        /// unlike Unity's box collider, which turns with its transform.
        /// </summary>
        internal bool Intersect(Ray ray, out float distance)
        {
            distance = 0;
            Vector3 c = transform.position;
            Vector3 half = Vector3.Scale(transform.lossyScale, m_Size) / 2f;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { c.x - Math.Abs(half.x), c.y - Math.Abs(half.y), c.z - Math.Abs(half.z) };
            float[] hi = { c.x + Math.Abs(half.x), c.y + Math.Abs(half.y), c.z + Math.Abs(half.z) };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            if (tmax < Math.Max(tmin, 0)) return false;
            distance = Math.Max(tmin, 0);
            return true;
        }
    }

    /// <summary>Its mesh holds no geometry here, so rays pass through it.</summary>
    public class MeshCollider : Collider
    {
        [SerializeField] private Mesh m_SharedMesh;

        public Mesh sharedMesh { get { return m_SharedMesh; } set { m_SharedMesh = value; } }
    }

    public class Rigidbody : Component { }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }

        public Vector3 point { get; internal set; }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            float best = float.PositiveInfinity;
            // Unlike Unity, only box colliders can be hit, and mesh colliders and other shapes are
            // never tested.
            foreach (BoxCollider box in Engine.FindObjectsOfType<BoxCollider>())
            {
                if (!box.enabled || (layerMask & (1 << box.gameObject.layer)) == 0) continue;
                if (box.Intersect(ray, out float d) && d <= maxDistance && d < best)
                {
                    best = d;
                    hitInfo = new RaycastHit { collider = box, point = ray.GetPoint(d) };
                }
            }
            return hitInfo.collider != null;
        }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }

    public static class DynamicGI
    {
        /// <summary>
        /// Empty here, whereas Unity recomputes the environment lighting.
        /// </summary>
        public static void UpdateEnvironment() { }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;

        internal static int qualityLevel { get; private set; }

        public static Rendering.RenderPipelineAsset renderPipeline { get; set; }

        /// <summary>
        /// Only the index is kept, whereas Unity also applies that level's settings.
        /// </summary>
        public static void SetQualityLevel(int index) { qualityLevel = index; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static Matrix4x4 matrix { get; set; } = new Matrix4x4 { rotation = Quaternion.identity, scale = Vector3.one };

        /// <summary>The lines drawn (world space) since the host's Scene view last cleared them.</summary>
        internal static readonly List<Vector3[]> lines = new List<Vector3[]>();

        public static void DrawLine(Vector3 from, Vector3 to) { lines.Add(new[] { World(from), World(to) }); }

        private static Vector3 World(Vector3 p) { return matrix.translation + Quaternion.Multiply(matrix.rotation, Vector3.Scale(matrix.scale, p)); }
    }

    public enum TextAnchor { UpperLeft = 0 }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public TextAnchor alignment { get; set; }

        public int fontSize { get; set; }

        public GUIStyleState normal { get; } = new GUIStyleState();
    }

    public static class GUI
    {
        /// <summary>The last text that OnGUI put on screen.</summary>
        internal static string lastLabel;

        public static void Label(Rect position, string text, GUIStyle style) { lastLabel = text; }
    }
}

namespace UnityEngine.Rendering
{
    public enum IndexFormat { UInt32 = 1 }

    public class RenderPipelineAsset : Object { }
}

namespace UnityEngine.Rendering.Universal
{
    public class UniversalRenderPipelineAsset : RenderPipelineAsset
    {
        public bool supportsCameraDepthTexture { get; set; }

        public bool supportsCameraOpaqueTexture { get; set; }

        public bool supportsHDR { get; set; }

        public int msaaSampleCount { get; set; }

        public float renderScale { get; set; }

        public float shadowDistance { get; set; }
    }
}

namespace UnityEngine.UIElements
{
    // The namespace is named by a script's using directive; none of its types is used.
    internal static class UIElementsNamespace { }
}
