// Stands in for the Unity engine's trigger events (the physics engine's overlap of colliders): once a
// frame, before Update, every pair of enabled colliders on active objects, one of them a trigger, is
// tested for overlap (boxes as oriented boxes, spheres, capsules and character controllers as capsules;
// mesh colliders and shapeless ones never overlap), and OnTriggerEnter / OnTriggerStay / OnTriggerExit
// (Collider other) go to the scripts of both colliders' objects as Unity sends them. There is no layer
// matrix and no rigidbody rule: every such pair counts. A pair whose collider goes (destroyed, disabled,
// inactive) ends without Exit.
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Triggers
	{
		static HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

		internal static void Reset()
		{
			s_Touching.Clear();
		}

		internal static void Step()
		{
			List<Collider> colliders = new List<Collider>();
			foreach (GameObject go in Engine.LiveObjects())
			{
				if (go.m_IsAsset || !go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components)
				{
					Collider col = c as Collider;
					if (col != null && !col.m_Destroyed && col.enabled && HasShape(col)) colliders.Add(col);
				}
			}
			List<Shape> shapes = new List<Shape>(colliders.Count);
			foreach (Collider c in colliders) shapes.Add(Shape.Of(c));

			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			List<(Collider, Collider, string)> messages = new List<(Collider, Collider, string)>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					if (a.gameObject == b.gameObject) continue;
					if (!Overlap(shapes[i], shapes[j])) continue;
					(Collider, Collider) pair = Key(a, b);
					now.Add(pair);
					messages.Add((pair.Item1, pair.Item2, s_Touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter"));
				}
			}
			HashSet<Collider> present = new HashSet<Collider>(colliders);
			foreach ((Collider, Collider) pair in s_Touching)
			{
				if (now.Contains(pair)) continue;
				if (present.Contains(pair.Item1) && present.Contains(pair.Item2)) messages.Add((pair.Item1, pair.Item2, "OnTriggerExit"));
			}
			s_Touching = now;

			foreach ((Collider a, Collider b, string message) in messages)
			{
				Send(a, b, message);
				Send(b, a, message);
			}
		}

		static bool HasShape(Collider c)
		{
			return c is BoxCollider || c is SphereCollider || c is CapsuleCollider || c is CharacterController;
		}

		static (Collider, Collider) Key(Collider a, Collider b)
		{
			return a.m_InstanceID < b.m_InstanceID ? (a, b) : (b, a);
		}

		static void Send(Collider to, Collider other, string message)
		{
			if (to.m_Destroyed || other.m_Destroyed || to.gameObject == null) return;
			Messages.Send(to.gameObject, message, other);
		}

		// --- shapes ----------------------------------------------------------------------------

		// an oriented box (center, axes, half extents) or a capsule (segment p0-p1, radius; a sphere when p0 == p1)
		struct Shape
		{
			public bool IsBox;
			public Vector3 Center;
			public Vector3[] Axes;
			public Vector3 Half;
			public Vector3 P0, P1;
			public float Radius;

			public static Shape Of(Collider c)
			{
				Transform t = c.transform;
				Vector3 s = t.lossyScale;
				Vector3 abs = new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
				Shape shape = new Shape();
				BoxCollider box = c as BoxCollider;
				if (box != null)
				{
					shape.IsBox = true;
					shape.Center = t.TransformPoint(box.center);
					Quaternion r = t.rotation;
					shape.Axes = new[] { r * Vector3.right, r * Vector3.up, r * Vector3.forward };
					shape.Half = Vector3.Scale(box.size, abs) * 0.5f;
					shape.Half = new Vector3(Mathf.Abs(shape.Half.x), Mathf.Abs(shape.Half.y), Mathf.Abs(shape.Half.z));
					return shape;
				}
				SphereCollider sphere = c as SphereCollider;
				if (sphere != null)
				{
					shape.P0 = shape.P1 = t.TransformPoint(sphere.center);
					shape.Radius = sphere.radius * Mathf.Max(abs.x, Mathf.Max(abs.y, abs.z));
					return shape;
				}
				Vector3 center;
				float radius, height;
				int direction;
				CapsuleCollider capsule = c as CapsuleCollider;
				CharacterController controller = c as CharacterController;
				if (capsule != null)
				{
					center = capsule.center; radius = capsule.radius; height = capsule.height; direction = capsule.direction;
				}
				else
				{
					center = controller.center; radius = controller.radius; height = controller.height; direction = 1;
				}
				float along = direction == 0 ? abs.x : direction == 2 ? abs.z : abs.y;
				float across = direction == 0 ? Mathf.Max(abs.y, abs.z) : direction == 2 ? Mathf.Max(abs.x, abs.y) : Mathf.Max(abs.x, abs.z);
				shape.Radius = radius * across;
				float half = Mathf.Max(0f, height * 0.5f * along - shape.Radius);
				Vector3 axis = t.rotation * (direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up);
				Vector3 mid = t.TransformPoint(center);
				shape.P0 = mid - axis * half;
				shape.P1 = mid + axis * half;
				return shape;
			}
		}

		static bool Overlap(Shape a, Shape b)
		{
			if (a.IsBox && b.IsBox) return BoxBox(a, b);
			if (a.IsBox) return CapsuleBox(b, a);
			if (b.IsBox) return CapsuleBox(a, b);
			float r = a.Radius + b.Radius;
			return SegmentSegmentSqr(a.P0, a.P1, b.P0, b.P1) <= r * r;
		}

		// separating axis test of two oriented boxes
		static bool BoxBox(Shape a, Shape b)
		{
			Vector3 d = b.Center - a.Center;
			List<Vector3> axes = new List<Vector3>(15);
			axes.AddRange(a.Axes);
			axes.AddRange(b.Axes);
			foreach (Vector3 u in a.Axes)
				foreach (Vector3 v in b.Axes)
				{
					Vector3 c = Vector3.Cross(u, v);
					if (c.sqrMagnitude > 1e-6f) axes.Add(c.normalized);
				}
			foreach (Vector3 axis in axes)
			{
				float ra = Project(a, axis), rb = Project(b, axis);
				if (Mathf.Abs(Vector3.Dot(d, axis)) > ra + rb) return false;
			}
			return true;
		}

		static float Project(Shape box, Vector3 axis)
		{
			return box.Half.x * Mathf.Abs(Vector3.Dot(box.Axes[0], axis))
				+ box.Half.y * Mathf.Abs(Vector3.Dot(box.Axes[1], axis))
				+ box.Half.z * Mathf.Abs(Vector3.Dot(box.Axes[2], axis));
		}

		// the distance from a box to a point of the segment is convex along it: its least value by ternary search
		static bool CapsuleBox(Shape capsule, Shape box)
		{
			float lo = 0f, hi = 1f;
			for (int i = 0; i < 40; i++)
			{
				float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
				if (PointBoxSqr(Vector3.Lerp(capsule.P0, capsule.P1, m1), box) <= PointBoxSqr(Vector3.Lerp(capsule.P0, capsule.P1, m2), box)) hi = m2;
				else lo = m1;
			}
			float best = PointBoxSqr(Vector3.Lerp(capsule.P0, capsule.P1, (lo + hi) * 0.5f), box);
			return best <= capsule.Radius * capsule.Radius;
		}

		static float PointBoxSqr(Vector3 p, Shape box)
		{
			Vector3 d = p - box.Center;
			float sum = 0f;
			for (int i = 0; i < 3; i++)
			{
				float dist = Vector3.Dot(d, box.Axes[i]);
				float h = i == 0 ? box.Half.x : i == 1 ? box.Half.y : box.Half.z;
				float excess = Mathf.Abs(dist) - h;
				if (excess > 0f) sum += excess * excess;
			}
			return sum;
		}

		// squared distance between the segments p0-p1 and q0-q1
		static float SegmentSegmentSqr(Vector3 p0, Vector3 p1, Vector3 q0, Vector3 q1)
		{
			Vector3 d1 = p1 - p0, d2 = q1 - q0, r = p0 - q0;
			float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r);
			float s, t;
			if (a <= 1e-8f && e <= 1e-8f) return r.sqrMagnitude;
			if (a <= 1e-8f)
			{
				s = 0f;
				t = Mathf.Clamp01(f / e);
			}
			else
			{
				float c = Vector3.Dot(d1, r);
				if (e <= 1e-8f)
				{
					t = 0f;
					s = Mathf.Clamp01(-c / a);
				}
				else
				{
					float b = Vector3.Dot(d1, d2), denom = a * e - b * b;
					s = denom > 1e-8f ? Mathf.Clamp01((b * f - c * e) / denom) : 0f;
					t = (b * s + f) / e;
					if (t < 0f) { t = 0f; s = Mathf.Clamp01(-c / a); }
					else if (t > 1f) { t = 1f; s = Mathf.Clamp01((b - c) / a); }
				}
			}
			return ((p0 + d1 * s) - (q0 + d2 * t)).sqrMagnitude;
		}
	}
}
