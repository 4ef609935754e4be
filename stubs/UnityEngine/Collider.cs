// Stands in for the Unity engine: a shape that rays hit, by its world axis-aligned bounds.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		public Bounds bounds
		{
			get
			{
				Vector3 min, max;
				WorldBox(out min, out max);
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}

		// The world box around the local box center ± extents; false when there is no shape.
		internal virtual bool WorldBox(out Vector3 min, out Vector3 max)
		{
			min = max = transform.position;
			return false;
		}

		internal bool BoxAround(Vector3 center, Vector3 extents, out Vector3 min, out Vector3 max)
		{
			min = max = transform.TransformPoint(center - extents);
			for (int i = 1; i < 8; i++)
			{
				Vector3 corner = new Vector3((i & 1) != 0 ? extents.x : -extents.x, (i & 2) != 0 ? extents.y : -extents.y, (i & 4) != 0 ? extents.z : -extents.z);
				Vector3 p = transform.TransformPoint(center + corner);
				min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
				max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
			}
			return true;
		}

		// Hits the world box grown by reach on each side.
		internal bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, Vector3 reach)
		{
			hitInfo = new RaycastHit();
			Vector3 min, max, scale = transform.lossyScale;
			// A shape scaled to nothing is none (PhysX makes no box of no size): a closed window's buttons take no tap.
			if (!enabled || scale.x == 0f || scale.y == 0f || scale.z == 0f || !WorldBox(out min, out max)) return false;
			min -= reach;
			max += reach;
			// A ray that starts inside the box hits at distance 0 here, while Unity's
			// Physics.Raycast misses a collider the ray starts inside.
			float near = 0f, far = maxDistance;
			for (int a = 0; a < 3; a++)
			{
				float o = ray.origin[a], d = ray.direction[a];
				if (d == 0f)
				{
					if (o < min[a] || o > max[a]) return false;
					continue;
				}
				float t1 = (min[a] - o) / d, t2 = (max[a] - o) / d;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				if (t1 > near) near = t1;
				if (t2 < far) far = t2;
				if (near > far) return false;
			}
			hitInfo.collider = this;
			hitInfo.distance = near;
			hitInfo.point = ray.GetPoint(near);
			return true;
		}
	}
}
