// Stand-in for Unity 4's colliders and Physics.Raycast, written from the calls the game makes;
// not Unity's own code. Rays are cast for real against box and mesh colliders.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider ? collider.transform : null; } }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		/// The distance along the ray to this collider, or a negative number when it is missed.
		internal virtual float Intersect(Ray ray) { return -1f; }
		internal override void CopyFrom(Component source, Dictionary<Object, Object> map) { enabled = ((Collider)source).enabled; isTrigger = ((Collider)source).isTrigger; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override float Intersect(Ray ray)
		{
			// slab test in the collider's local space, distances measured in world space
			Vector3 o = transform.InverseTransformPoint(ray.origin);
			Vector3 p = transform.InverseTransformPoint(ray.origin + ray.direction);
			Vector3 d = p - o;
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float min = center[i] - Mathf.Abs(size[i]) * 0.5f, max = center[i] + Mathf.Abs(size[i]) * 0.5f;
				if (Mathf.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < min || o[i] > max) return -1f;
					continue;
				}
				float t1 = (min - o[i]) / d[i], t2 = (max - o[i]) / d[i];
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				tMin = Mathf.Max(tMin, t1); tMax = Mathf.Min(tMax, t2);
				if (tMin > tMax) return -1f;
			}
			if (tMax < 0) return -1f;
			// When the ray starts inside the box this returns 0, a hit at the origin, while
			// Unity's raycasts do not detect a collider the ray starts inside.
			return tMin >= 0 ? tMin : 0f;
		}

		internal override void CopyFrom(Component source, Dictionary<Object, Object> map)
		{
			base.CopyFrom(source, map);
			center = ((BoxCollider)source).center; size = ((BoxCollider)source).size;
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		/// <summary>
		/// Both faces of each triangle are hit here, while Unity's mesh collider raycasts miss back
		/// faces.
		/// </summary>
		internal override float Intersect(Ray ray)
		{
			if (!sharedMesh) return -1f;
			Vector3[] v = sharedMesh.vertices;
			int[] tris = sharedMesh.triangles;
			float best = -1f;
			for (int i = 0; i + 2 < tris.Length; i += 3)
			{
				float t = Triangle(ray, transform.TransformPoint(v[tris[i]]), transform.TransformPoint(v[tris[i + 1]]), transform.TransformPoint(v[tris[i + 2]]));
				if (t >= 0 && (best < 0 || t < best)) best = t;
			}
			return best;
		}

		// Möller–Trumbore, both faces
		private static float Triangle(Ray ray, Vector3 a, Vector3 b, Vector3 c)
		{
			Vector3 e1 = b - a, e2 = c - a;
			Vector3 p = Vector3.Cross(ray.direction, e2);
			float det = Vector3.Dot(e1, p);
			if (Mathf.Abs(det) < 1e-12f) return -1f;
			float inv = 1f / det;
			Vector3 s = ray.origin - a;
			float u = Vector3.Dot(s, p) * inv;
			if (u < 0 || u > 1) return -1f;
			Vector3 q = Vector3.Cross(s, e1);
			float w = Vector3.Dot(ray.direction, q) * inv;
			if (w < 0 || u + w > 1) return -1f;
			return Vector3.Dot(e2, q) * inv;
		}

		internal override void CopyFrom(Component source, Dictionary<Object, Object> map)
		{
			base.CopyFrom(source, map);
			sharedMesh = ((MeshCollider)source).sharedMesh;
		}
	}

	public static class Physics
	{

		/// The nearest enabled collider on an active object in the layer mask within the distance.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = -5)
		{
			hitInfo = new RaycastHit();
			bool hit = false;
			foreach (GameObject go in Engine.Objects())
			{
				if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
				foreach (Collider c in go.GetComponents<Collider>())
				{
					if (!c.enabled) continue;
					float t = c.Intersect(ray);
					if (t < 0 || t > distance || (hit && t >= hitInfo.distance)) continue;
					hit = true;
					hitInfo.distance = t;
					hitInfo.point = ray.GetPoint(t);
					// The normal is just the reversed ray direction, not the surface normal Unity
					// reports.
					hitInfo.normal = -ray.direction;
					hitInfo.collider = c;
				}
			}
			return hit;
		}
	}
}
