// Stand-in for UnityEngine's camera and rendering (Camera, Renderer, MeshRenderer, Material, Gizmos):
// not a renderer; a perspective camera's maths and what is drawn, kept.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        /// <summary>
        /// The size is fixed at 1920 by 1080 unless set, whereas Unity's camera takes its pixel
        /// size from the screen or target.
        /// </summary>
        public int pixelWidth = 1920;
        public int pixelHeight = 1080;

        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled);

        private float Tan => MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2);

        // pixels, and the depth in front of the camera
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var scale = pixelHeight / (2 * v.z * Tan);
            return new Vector3(pixelWidth / 2f + v.x * scale, pixelHeight / 2f + v.y * scale, v.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            var scale = 2 * Tan / pixelHeight;
            var direction = new Vector3((position.x - pixelWidth / 2f) * scale, (position.y - pixelHeight / 2f) * scale, 1);
            return new Ray(transform.position, transform.rotation * direction);
        }

        internal bool Sees(Vector3 position)
        {
            var p = WorldToScreenPoint(position);
            return p.z > 0 && p.x >= 0 && p.x <= pixelWidth && p.y >= 0 && p.y <= pixelHeight;
        }
    }

    public class Renderer : Component
    {
        internal bool Visible;
    }

    public class MeshRenderer : Renderer
    {
        [SerializeField] private Material[] _materials = new Material[0];
        private bool _own;

        // the renderer's own copies of the materials it was given
        public Material[] materials
        {
            get
            {
                if (!_own) _materials = _materials.Select(Copy).ToArray();
                _own = true;
                return _materials;
            }
            set
            {
                _materials = value;
                _own = false;
            }
        }

        /// <summary>
        /// Unity's copies keep the shader and every property, but this copy keeps only the color
        /// and gets no name.
        /// </summary>
        private static Material Copy(Material material)
        {
            var copy = new Material();
            copy.CopyPropertiesFromMaterial(material);
            return copy;
        }
    }

    public class Material : Object
    {
        public Color color = new Color(1, 1, 1);

        public void CopyPropertiesFromMaterial(Material mat) => color = mat.color;
    }

    public static class Gizmos
    {
        public static Color color;

        // the stand-in's record of what was drawn
        public static readonly List<(Vector3 Center, float Radius, Color Color)> Drawn = new List<(Vector3, float, Color)>();

        public static void DrawSphere(Vector3 center, float radius) => Drawn.Add((center, radius, color));
    }
}
