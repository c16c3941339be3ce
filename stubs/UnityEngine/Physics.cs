// Unity engine stand-in: touches, rays and Physics.Raycast against the colliders' world-space boxes
// (BoxCollider's box, MeshCollider's mesh bounds).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float best = float.MaxValue;
            foreach (Object o in Object.FindSceneObjectsOfType(typeof(Collider)))
            {
                var c = (Collider)o;
                if (!c.enabled || !WorldBox(c, out Vector3 min, out Vector3 max)) continue;
                if (Hit(ray, min, max, out float d) && d < best)
                {
                    best = d;
                    hitInfo = new RaycastHit { collider = c, distance = d, point = ray.origin + ray.direction * d };
                }
            }
            return hitInfo.collider != null;
        }

        static bool WorldBox(Collider c, out Vector3 min, out Vector3 max)
        {
            min = max = Vector3.zero;
            IEnumerable<Vector3> corners;
            if (c is BoxCollider box)
            {
                Vector3 h = box.size * 0.5f;
                corners = from sx in new[] { -1, 1 } from sy in new[] { -1, 1 } from sz in new[] { -1, 1 }
                          select box.center + new Vector3(h.x * sx, h.y * sy, h.z * sz);
            }
            else
            {
                Mesh mesh = c.GetComponent<MeshFilter>()?.sharedMesh;
                if (mesh == null || mesh.vertexCount == 0) return false;
                corners = mesh.vertices;
            }
            // The box is axis-aligned around the transformed corners, so a rotated collider is hit
            // anywhere in its enlarged bounding box, where Unity tests the exact shape.
            Vector3[] world = corners.Select(p => c.transform.TransformPoint(p)).ToArray();
            min = new Vector3(world.Min(p => p.x), world.Min(p => p.y), world.Min(p => p.z));
            max = new Vector3(world.Max(p => p.x), world.Max(p => p.y), world.Max(p => p.z));
            return true;
        }

        // Slab test; a flat box (a sprite) is hit when the ray crosses its plane inside it.
        static bool Hit(Ray ray, Vector3 min, Vector3 max, out float distance)
        {
            float tmin = float.MinValue, tmax = float.MaxValue;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < lo[i] - 1e-4f || o[i] > hi[i] + 1e-4f) { distance = 0; return false; }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            // A ray that starts inside a box hits it at distance 0, whereas Unity's Raycast
            // ignores colliders that contain the ray's origin.
            distance = Math.Max(0, tmin);
            return tmax >= tmin && tmax >= 0;
        }
    }
}
