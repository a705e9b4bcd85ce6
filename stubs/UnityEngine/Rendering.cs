// Stand-in for Unity's rendering types (Renderer family, Material, Shader, Texture, Sprite, Mesh, Light, Camera, ...): plain data so the plug-in's code runs. Not Unity's code.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public partial class Renderer : Component
    {
        public bool enabled = true;
        public bool receiveShadows = true;
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        private Material[] materialList = new Material[0];

        public Material[] sharedMaterials
        {
            get { return (Material[])materialList.Clone(); }
            set { materialList = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        public Material sharedMaterial
        {
            get { return materialList.Length > 0 ? materialList[0] : null; }
            set
            {
                // A new array each time, so a clone made by Instantiate never writes into its source's list.
                Material[] list = new Material[System.Math.Max(1, materialList.Length)];
                System.Array.Copy(materialList, list, materialList.Length);
                list[0] = value;
                materialList = list;
            }
        }

        // Unity hands out a per-renderer copy here; the stand-in keeps one list for both.
        public Material material
        {
            get { return sharedMaterial; }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get { return sharedMaterials; }
            set { sharedMaterials = value; }
        }

        public Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public partial class MeshRenderer : Renderer
    {
    }

    public partial class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        public Transform rootBone;
        public Bounds localBounds;
        public bool updateWhenOffscreen;

        public void BakeMesh(Mesh mesh, bool useScale = false)
        {
            if (mesh != null && sharedMesh != null)
            {
                // With useScale the baked vertices carry the renderer's world scale.
                Vector3 scale = useScale ? transform.lossyScale : Vector3.one;
                mesh.bounds = new Bounds(Vector3.Scale(sharedMesh.bounds.center, scale), Vector3.Scale(sharedMesh.bounds.size, scale));
            }
        }
    }

    public partial class LineRenderer : Renderer
    {
        public int positionCount;
        public bool useWorldSpace = true;
        public float startWidth = 1f;
        public float endWidth = 1f;
        public float widthMultiplier = 1f;
        public Color startColor = Color.white;
        public Color endColor = Color.white;
        private Dictionary<int, Vector3> positions = new Dictionary<int, Vector3>();

        public void SetPosition(int index, Vector3 position)
        {
            // A new table each time, so a clone made by Instantiate never writes into its source's table.
            positions = new Dictionary<int, Vector3>(positions);
            positions[index] = position;
        }
    }

    public partial class TrailRenderer : Renderer
    {
        public float time = 5f;
        public float startWidth = 1f;
        public float endWidth = 1f;
        public Color startColor = Color.white;
        public Color endColor = Color.white;
        public float minVertexDistance = 0.1f;
        public bool autodestruct;
    }

    public partial class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public partial class Joint : Component
    {
    }

    public partial class Mesh : Object
    {
        public Bounds bounds;
    }

    public partial class Shader : Object
    {
    }

    public partial class Texture : Object
    {
    }

    public partial class Texture2D : Texture
    {
        private static Texture2D white;

        public static Texture2D whiteTexture
        {
            get
            {
                if (white == null)
                {
                    white = new Texture2D();
                    white.name = "UnityWhite";
                }
                return white;
            }
        }
    }

    public partial class Sprite : Object
    {
        public Texture2D texture;
    }

    public partial class Material : Object
    {
        public Shader shader;
        private Dictionary<string, object> properties = new Dictionary<string, object>();
        private HashSet<string> keywords = new HashSet<string>();
        private Material tablesOwner;

        // A copy made by Instantiate shares the tables of its source until it first writes.
        private void OwnTables()
        {
            if (tablesOwner == this)
            {
                return;
            }
            properties = new Dictionary<string, object>(properties);
            keywords = new HashSet<string>(keywords);
            tablesOwner = this;
        }

        private Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            if (source != null)
            {
                name = source.name;
                CopyPropertiesFromMaterial(source);
            }
        }

        // The main color is the "_Color" property.
        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        // The main texture is the "_MainTex" property.
        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public void CopyPropertiesFromMaterial(Material source)
        {
            shader = source.shader;
            properties = new Dictionary<string, object>(source.properties);
            keywords = new HashSet<string>(source.keywords);
            tablesOwner = this;
        }

        public bool HasProperty(string name)
        {
            return properties.ContainsKey(name);
        }

        public void SetColor(string name, Color value)
        {
            OwnTables();
            properties[name] = value;
        }

        public Color GetColor(string name)
        {
            object value;
            return properties.TryGetValue(name, out value) && value is Color ? (Color)value : default(Color);
        }

        public void SetFloat(string name, float value)
        {
            OwnTables();
            properties[name] = value;
        }

        public float GetFloat(string name)
        {
            object value;
            if (!properties.TryGetValue(name, out value))
            {
                return 0f;
            }
            return value is int ? (int)value : value is float ? (float)value : 0f;
        }

        public void SetInt(string name, int value)
        {
            OwnTables();
            properties[name] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            OwnTables();
            properties[name] = value;
        }

        public Texture GetTexture(string name)
        {
            object value;
            return properties.TryGetValue(name, out value) ? value as Texture : null;
        }

        public void EnableKeyword(string keyword)
        {
            OwnTables();
            keywords.Add(keyword);
        }
    }

    public enum LightType
    {
        Spot,
        Directional,
        Point,
        Area
    }

    public partial class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1f;
        public float range = 10f;
    }

    public partial class Projector : Behaviour
    {
        public bool orthographic;
        public float orthographicSize;
        public Material material;
    }

    public partial class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        // The first enabled camera on an active object tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (GameObject go in StandInLoop.AllGameObjects())
                {
                    if (!go.activeInHierarchy || go.tag != "MainCamera")
                    {
                        continue;
                    }
                    Camera camera = go.GetComponent<Camera>();
                    if (camera != null && camera.enabled)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public partial class Canvas : Behaviour
    {
        public Canvas rootCanvas
        {
            get
            {
                Canvas top = this;
                Transform t = transform.parent;
                while (t != null)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null)
                    {
                        top = c;
                    }
                    t = t.parent;
                }
                return top;
            }
        }

        public static void ForceUpdateCanvases()
        {
        }
    }

    public partial class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    public static partial class ColorUtility
    {
        public static string ToHtmlStringRGBA(Color color)
        {
            return Channel(color.r) + Channel(color.g) + Channel(color.b) + Channel(color.a);
        }

        private static string Channel(float value)
        {
            return ((int)System.Math.Round(Mathf.Clamp01(value) * 255f)).ToString("X2");
        }
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public partial class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;

        public RectOffset()
        {
        }

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On,
        TwoSided,
        ShadowsOnly
    }

    public enum CullMode
    {
        Off,
        Front,
        Back
    }
}
