/*
 * A plain stand-in for part of the Unity engine: the built-in components and assets the scripts
 * touch (Transform, Camera, renderers, Material, Sprite, Light, ParticleSystem) and the physics
 * queries. Nothing is drawn or simulated: each keeps its values in public fields (or serialized
 * fields) so that Instantiate copies them, and the physics knows no colliders.
 */
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Position and rotation are kept in world space. Moving a transform moves its children by the
    /// same offset; rotation and scale do not carry over to children.
    /// </summary>
    public class Transform : Component
    {
        private Vector3 worldPosition;
        internal Transform parentTf;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform()
        {
        }

        public Vector3 position
        {
            get => worldPosition;
            set
            {
                Vector3 offset = value - worldPosition;
                worldPosition = value;
                foreach (Transform child in children)
                {
                    child.position += offset;
                }
            }
        }

        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 localScale { get; set; } = Vector3.one;

        /// <summary>Setting the parent keeps the world position.</summary>
        public Transform parent
        {
            get => parentTf;
            set
            {
                if (!ReferenceEquals(parentTf, null))
                {
                    parentTf.children.Remove(this);
                }
                parentTf = IsNull(value) ? null : value;
                if (parentTf != null)
                {
                    parentTf.children.Add(this);
                }
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        /// <summary>The direct child with that name, or null.</summary>
        public Transform FindChild(string name) => children.Find(child => child.name == name);

        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 forward => rotation * Vector3.forward;

        public void Rotate(float xAngle, float yAngle, float zAngle) => rotation = rotation * Quaternion.Euler(xAngle, yAngle, zAngle);
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>The first enabled Camera on an active live object, or null.</summary>
        public static Camera main => Host.live.Where(go => !go.destroyed && go.activeInHierarchy)
            .SelectMany(go => go.components).OfType<Camera>().FirstOrDefault(camera => camera.enabled);

        /// <summary>One screen pixel is one world unit in this stand-in.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => new Vector3(position.x, position.y, position.z);

        public Ray ScreenPointToRay(Vector3 position)
            => new Ray(new Vector3(position.x, position.y, transform.position.z), transform.forward);
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        [SerializeField] private Material sharedMat;

        /// <summary>Like Unity's .material, reading it makes a Material when there is none.</summary>
        public Material material
        {
            get
            {
                if (sharedMat == null)
                {
                    sharedMat = new Material();
                }
                return sharedMat;
            }
            set => sharedMat = value;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Sprite : Object
    {
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public class ParticleSystem : Component
    {
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public static class Physics
    {
        /// <summary>There are no colliders, so nothing is ever hit.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            return false;
        }
    }

    public struct LayerMask
    {
        /// <summary>The stand-in knows no layers.</summary>
        public static int NameToLayer(string layerName) => -1;
    }
}
