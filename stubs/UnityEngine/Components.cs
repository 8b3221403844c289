// Stand-in for the Unity engine (not Unity's code): rendering, sound and camera components.
// Sound and drawing are only recorded: materials keep their values, and Play prints a line.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public class Texture : Object { }

    public class Mesh : Object { }

    public class Material
    {
        private Dictionary<string, object> values = new Dictionary<string, object>();

        public void SetColor(string propertyName, Color value) => values[propertyName] = value;
        public void SetTexture(string propertyName, Texture value) => values[propertyName] = value;
        public void SetFloat(string propertyName, float value) => values[propertyName] = value;
        public Color GetColor(string propertyName) => values.TryGetValue(propertyName, out object v) ? (Color)v : Color.white;
        public Texture GetTexture(string propertyName) => values.TryGetValue(propertyName, out object v) ? (Texture)v : null;

        public override string ToString()
        {
            List<string> parts = new List<string>();
            foreach (KeyValuePair<string, object> pair in values)
            {
                parts.Add(pair.Key + "=" + (pair.Value is Object o ? o.name : string.Format(CultureInfo.InvariantCulture, "{0}", pair.Value)));
            }
            return string.Join(" ", parts);
        }

        internal Material Copy()
        {
            Material copy = new Material();
            copy.values = new Dictionary<string, object>(values);
            return copy;
        }
    }

    public class Renderer : Component
    {
        public Material material = new Material();

        /// <summary>
        /// Every mesh is a unit cube, so the bounds are the transform's scale around its position.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        internal override Component Copy(GameObject owner)
        {
            Renderer copy = (Renderer)base.Copy(owner);
            copy.material = material.Copy();
            return copy;
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class TextMesh : Component
    {
        public string text = string.Empty;
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;

        public void Play()
        {
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "sound {0} (volume {1:0.##})", name, volume));
        }
    }

    public class ParticleSystem : Component
    {
        public void Play()
        {
            Console.WriteLine("particles " + name);
        }
    }

    /// <summary>
    /// A perspective camera placed by its transform, looking along its forward axis.
    /// </summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        private float HalfHeight => (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        private float Aspect => (float)Screen.width / Screen.height;

        /// <summary>
        /// The ray starts at the camera's own position in this stub, while Unity's starts on the
        /// near clipping plane.
        /// </summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 local = new Vector3((position.x * 2f - 1f) * HalfHeight * Aspect, (position.y * 2f - 1f) * HalfHeight, 1f);
            return new Ray(transform.position, transform.rotation * local);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(local.x / (local.z * HalfHeight * Aspect) * 0.5f + 0.5f, local.y / (local.z * HalfHeight) * 0.5f + 0.5f, local.z);
        }
    }
}
