// Stand-in for Unity's built-in components: camera, physics ray casts, colliders, meshes, renderers and materials.
// The camera looks straight down: screen point (X, Y) is world (X, Z), and a collider covers the unit cell at its
// object's position.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main => Engine.objects.Where(o => o && o.activeInHierarchy).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);
        public Ray ScreenPointToRay(Vector3 position) => new Ray(new Vector3(position.x, 100, position.y), Vector3.down);
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        // The highest collider whose cell holds the ray is hit.
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit
            {
                collider = Engine.objects.Where(o => o && o.activeInHierarchy).SelectMany(o => o.GetComponents<Collider>())
                    .Where(c => c.enabled && Mathf.FloorToInt(c.transform.position.x) == Mathf.FloorToInt(ray.origin.x) && Mathf.FloorToInt(c.transform.position.z) == Mathf.FloorToInt(ray.origin.z))
                    .OrderByDescending(c => c.transform.position.y).FirstOrDefault()
            };
            if (hit.collider == null)
                return false;
            hit.point = new Vector3(ray.origin.x, hit.collider.transform.position.y, ray.origin.z);
            return true;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool convex;
    }

    public class Mesh : Object { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Canvas : Behaviour { }

    public class Material : Object
    {
        public Color color = Color.white;
        public Material() { }
        public Material(Material source) { name = source.name; color = source.color; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];
        bool own;

        // The first access gives the renderer its own copies of its materials.
        public Material[] materials
        {
            get
            {
                if (!own)
                    sharedMaterials = sharedMaterials.Select(m => new Material(m)).ToArray();
                own = true;
                return sharedMaterials;
            }
        }
        public Material material => materials[0];
    }

    public class MeshRenderer : Renderer { }

    public class Sprite : Object { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
}
