// A stand-in for the Unity engine, which is not rebuilt: rays against the triangles of mesh colliders.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component { }

    /// <summary>
    /// Rays never hit this collider in this stub, unlike Unity, where sphere colliders are hit.
    /// </summary>
    public class SphereCollider : Collider { }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Transform transform;
        public Collider collider;
    }

    public static class Physics
    {
        /// <summary>Triangles sorted once per mesh into a grid over their x/z bounds.</summary>
        class Grid
        {
            public float minX, minZ, cellX, cellZ;
            public int n;
            public List<int>[] cells;

            public int Cell(float value, float min, float size) => Mathf.Clamp((int)((value - min) / size), 0, n - 1);
        }

        /// <summary>
        /// The nearest hit within maxDistance on the triangles of the MeshColliders of active
        /// GameObjects, in world space: a vertex times localScale plus position.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            Vector3 dir = direction * (1 / direction.magnitude);
            float nearest = maxDistance;
            foreach (GameObject go in Engine.objects)
            {
                // Only MeshColliders are tested, using the object's own activeSelf and only its
                // scale and position. Unity's Raycast hits every collider type, needs the object
                // active in the hierarchy, and applies the full transform including rotation and
                // parents.
                MeshCollider collider = go.activeSelf ? go.GetComponent<MeshCollider>() : null;
                if (collider == null || collider.sharedMesh == null)
                {
                    continue;
                }
                Vector3 s = go.transform.localScale;
                Vector3 o = origin - go.transform.position;
                o = new Vector3(o.x / s.x, o.y / s.y, o.z / s.z);
                Vector3 d = new Vector3(dir.x / s.x, dir.y / s.y, dir.z / s.z);
                Vector3 e = o + d * nearest;
                Grid grid = Index(collider.sharedMesh);
                Vector3[] v = collider.sharedMesh.vertices;
                int[] tri = collider.sharedMesh.triangles;
                for (int cx = grid.Cell(System.Math.Min(o.x, e.x), grid.minX, grid.cellX); cx <= grid.Cell(System.Math.Max(o.x, e.x), grid.minX, grid.cellX); cx++)
                {
                    for (int cz = grid.Cell(System.Math.Min(o.z, e.z), grid.minZ, grid.cellZ); cz <= grid.Cell(System.Math.Max(o.z, e.z), grid.minZ, grid.cellZ); cz++)
                    {
                        foreach (int t in grid.cells[cz * grid.n + cx])
                        {
                            float distance = Intersect(o, d, v[tri[t]], v[tri[t + 1]], v[tri[t + 2]]);
                            if (distance >= 0 && distance <= nearest)
                            {
                                nearest = distance;
                                hitInfo = new RaycastHit { point = origin + dir * distance, distance = distance, transform = go.transform, collider = collider };
                            }
                        }
                    }
                }
            }
            return hitInfo.collider != null;
        }

        /// <summary>Moeller-Trumbore: the ray parameter of the hit, or -1.</summary>
        static float Intersect(Vector3 o, Vector3 d, Vector3 a, Vector3 b, Vector3 c)
        {
            Vector3 ab = b - a;
            Vector3 ac = c - a;
            Vector3 p = Vector3.Cross(d, ac);
            float det = Vector3.Dot(ab, p);
            // Triangles are hit from either side, where Unity by default ignores the back faces of
            // mesh colliders.
            if (System.Math.Abs(det) < 1e-12f)
            {
                return -1;
            }
            Vector3 ao = o - a;
            float u = Vector3.Dot(ao, p) / det;
            Vector3 q = Vector3.Cross(ao, ab);
            float v = Vector3.Dot(d, q) / det;
            if (u < 0 || v < 0 || u + v > 1)
            {
                return -1;
            }
            return Vector3.Dot(ac, q) / det;
        }

        static Grid Index(Mesh mesh)
        {
            if (mesh.raycastIndex is Grid cached)
            {
                return cached;
            }
            Vector3[] v = mesh.vertices;
            int[] tri = mesh.triangles;
            Grid grid = new Grid { minX = float.MaxValue, minZ = float.MaxValue, n = System.Math.Max(1, (int)System.Math.Sqrt(tri.Length / 6)) };
            float maxX = float.MinValue, maxZ = float.MinValue;
            foreach (Vector3 p in v)
            {
                grid.minX = System.Math.Min(grid.minX, p.x);
                grid.minZ = System.Math.Min(grid.minZ, p.z);
                maxX = System.Math.Max(maxX, p.x);
                maxZ = System.Math.Max(maxZ, p.z);
            }
            grid.cellX = System.Math.Max((maxX - grid.minX) / grid.n, 1e-6f);
            grid.cellZ = System.Math.Max((maxZ - grid.minZ) / grid.n, 1e-6f);
            grid.cells = new List<int>[grid.n * grid.n];
            for (int i = 0; i < grid.cells.Length; i++)
            {
                grid.cells[i] = new List<int>();
            }
            for (int t = 0; t + 2 < tri.Length; t += 3)
            {
                Vector3 a = v[tri[t]], b = v[tri[t + 1]], c = v[tri[t + 2]];
                for (int cx = grid.Cell(System.Math.Min(a.x, System.Math.Min(b.x, c.x)), grid.minX, grid.cellX); cx <= grid.Cell(System.Math.Max(a.x, System.Math.Max(b.x, c.x)), grid.minX, grid.cellX); cx++)
                {
                    for (int cz = grid.Cell(System.Math.Min(a.z, System.Math.Min(b.z, c.z)), grid.minZ, grid.cellZ); cz <= grid.Cell(System.Math.Max(a.z, System.Math.Max(b.z, c.z)), grid.minZ, grid.cellZ); cz++)
                    {
                        grid.cells[cz * grid.n + cx].Add(t);
                    }
                }
            }
            mesh.raycastIndex = grid;
            return grid;
        }
    }
}
