// Stand-in for Unity's rendering side, which holds state and draws nothing: materials and
// shaders, renderers with a unit-cube mesh, the camera's projection, canvases and sprites.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly List<string> s_Properties = new List<string>();

        internal Shader()
        {
        }

        /// <summary>
        /// Only the shaders the host registered are found.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader shader;
            return Engine.s_Shaders.TryGetValue(name, out shader) ? shader : null;
        }

        public static int PropertyToID(string name)
        {
            if (!s_Properties.Contains(name))
                s_Properties.Add(name);
            return s_Properties.IndexOf(name);
        }

        internal static string PropertyName(int id)
        {
            return s_Properties[id];
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        Shader m_Shader;

        public Color color = Color.white;

        public Material(Shader shader)
        {
            m_Shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            color = source.color;
            name = source.name;
            m_Floats = new Dictionary<string, float>(source.m_Floats);
        }

        public void SetFloat(string name, float value)
        {
            m_Floats[name] = value;
        }

        public void SetFloat(int nameID, float value)
        {
            SetFloat(Shader.PropertyName(nameID), value);
        }

        public float GetFloat(string name)
        {
            float value;
            return m_Floats.TryGetValue(name, out value) ? value : 0;
        }

        public override string ToString()
        {
            return string.Join(" ", new[] { name }.Concat(m_Floats.Select(p => p.Key + "=" + p.Value.ToString("0.##"))));
        }
    }

    public class Renderer : Component
    {
        Material m_Material;
        bool m_OwnsMaterial;

        public bool enabled = true;

        public Material sharedMaterial
        {
            get { return m_Material; }
            set { m_Material = value; m_OwnsMaterial = false; }
        }

        /// <summary>
        /// The renderer's own copy: made the first time it is read, so a change never reaches the
        /// shared material.
        /// </summary>
        public Material material
        {
            get
            {
                if (!m_OwnsMaterial && m_Material != null)
                {
                    m_Material = new Material(m_Material);
                    m_OwnsMaterial = true;
                }
                return m_Material;
            }
            set { sharedMaterial = value; }
        }

        public Bounds bounds
        {
            get
            {
                var scale = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Math.Abs(scale.x), Math.Abs(scale.y), Math.Abs(scale.z)));
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
    }

    public class Sprite : Object
    {
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// The first enabled camera of the loaded scenes.
        /// </summary>
        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled); }
        }

        /// <summary>
        /// Pixels from the bottom left; z is the depth in front of the camera, negative behind it.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var halfHeight = local.z * (float)Math.Tan(30 * Mathf.Deg2Rad);
            var halfWidth = halfHeight * Screen.width / Screen.height;
            return new Vector3(Screen.width / 2f * (1 + local.x / halfWidth), Screen.height / 2f * (1 + local.y / halfHeight), local.z);
        }
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder;
        public Camera worldCamera;
    }
}
