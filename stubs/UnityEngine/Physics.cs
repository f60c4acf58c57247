// Stands in for the Unity engine's physics: colliders, Rigidbody, CharacterController, Ray, RaycastHit and
// Physics. They keep what is set; there is no simulation. A raycast hits the enabled box colliders (as
// boxes along the world axes), and a CharacterController stands on the box under it.
using System;

namespace UnityEngine
{
	public struct Ray
	{
		Vector3 m_Origin;
		Vector3 m_Direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			m_Origin = origin;
			m_Direction = direction.normalized;
		}

		public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
		public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
		/// <summary>
		/// This is always the collider's transform here; Unity gives the attached Rigidbody's
		/// transform when the collider has one.
		/// </summary>
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public struct ContactPoint
	{
		public Collider otherCollider { get; internal set; }
	}

	public class Collision
	{
		public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];
	}

	public class Collider : Component
	{
		bool m_Enabled = true;
		bool m_IsTrigger;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
	}

	public class BoxCollider : Collider
	{
		Vector3 m_Center;
		Vector3 m_Size = Vector3.one;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }
	}

	public class SphereCollider : Collider
	{
		Vector3 m_Center;
		float m_Radius = 0.5f;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
	}

	public class CapsuleCollider : Collider
	{
		Vector3 m_Center;
		float m_Radius = 0.5f;
		float m_Height = 2f;
		int m_Direction = 1;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }
		public int direction { get { return m_Direction; } set { m_Direction = value; } }
	}

	public class MeshCollider : Collider
	{
		Mesh m_SharedMesh;

		public Mesh sharedMesh { get { return m_SharedMesh; } set { m_SharedMesh = value; } }
	}

	public enum CollisionFlags
	{
		None = 0,
		Sides = 1,
		Above = 2,
		Below = 4
	}

	// moves by what it is told; no collision
	public class CharacterController : Collider
	{
		Vector3 m_Center;
		float m_Radius = 0.5f;
		float m_Height = 2f;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }

		// moves by speed (units a second) over this frame; gravity is left out, there is no ground here
		public bool SimpleMove(Vector3 speed)
		{
			// This always returns true; Unity's SimpleMove returns whether the controller is
			// grounded after the move.
			speed.y = 0f;
			transform.position += speed * Time.deltaTime;
			return true;
		}

		// moves by motion, stopping on the top of a box collider under it (stepping up at most stepOffset)
		public CollisionFlags Move(Vector3 motion)
		{
			Vector3 from = transform.position;
			Vector3 to = from + motion;
			RaycastHit hit;
			// Only a downward move is checked here, so a sideways or upward move passes through
			// colliders and Sides or Above is never returned; Unity blocks the move on every side.
			if (motion.y < 0f && Physics.Cast(new Vector3(to.x, from.y + stepOffset, to.z), Vector3.down, out hit, stepOffset - motion.y, Physics.DefaultRaycastLayers, this, false))
			{
				to.y = hit.point.y;
				transform.position = to;
				return CollisionFlags.Below;
			}
			transform.position = to;
			return CollisionFlags.None;
		}

		public float stepOffset { get; set; } = 0.3f;
	}

	public class Rigidbody : Component
	{
		Vector3 m_Velocity;
		Vector3 m_AngularVelocity;
		float m_Mass = 1f;
		bool m_UseGravity = true;
		bool m_IsKinematic;
		bool m_Sleeping;

		public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
		public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }
		public float mass { get { return m_Mass; } set { m_Mass = value; } }
		public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
		public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }

		/// <summary>
		/// This does nothing and leaves velocity as it is; Unity applies the force to the body in
		/// its physics steps.
		/// </summary>
		public void AddForce(Vector3 force) { }
		public void Sleep() { m_Sleeping = true; }
		public void WakeUp() { m_Sleeping = false; }
	}

	public static class Physics
	{
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { RaycastHit hit; return Cast(origin, direction, out hit, distance, DefaultRaycastLayers, null); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { RaycastHit hit; return Cast(origin, direction, out hit, distance, layerMask, null); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { return Cast(origin, direction, out hitInfo, distance, DefaultRaycastLayers, null); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) { return Cast(origin, direction, out hitInfo, distance, layerMask, null); }
		public static bool Raycast(Ray ray, float distance) { return Raycast(ray.origin, ray.direction, distance); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray.origin, ray.direction, out hitInfo, distance); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask); }

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) { return Cast(start, end - start, out hitInfo, (end - start).magnitude, layerMask, null); }

		/// <summary>
		/// These do nothing here; Unity would stop the two colliders, or the two layers, from
		/// colliding.
		/// </summary>
		public static void IgnoreCollision(Collider collider1, Collider collider2) { }
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore) { }

		public const int DefaultRaycastLayers = ~(1 << 2);

		// the nearest enabled box collider (but `ignore`; triggers too unless told not: a controller stands on solid ones only)
		// of the mask along the ray, within distance
		internal static bool Cast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask, Collider ignore, bool triggers = true)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			bool found = false;
			foreach (Object o in Engine.FindLive(typeof(BoxCollider)))
			{
				BoxCollider box = (BoxCollider)o;
				if (!box.enabled || box == ignore || (!triggers && box.isTrigger) || (layerMask & (1 << box.gameObject.layer)) == 0) continue;
				Vector3 scale = box.transform.lossyScale;
				Vector3 center = box.transform.TransformPoint(box.center);
				Vector3 half = new Vector3(Mathf.Abs(box.size.x * scale.x), Mathf.Abs(box.size.y * scale.y), Mathf.Abs(box.size.z * scale.z)) * 0.5f;
				// Because enter starts at 0, a ray whose origin is inside a box hits it at
				// distance 0, with the point at the origin; Unity's raycasts do not detect a
				// collider that the ray starts inside.
				float enter = 0f, exit = distance;
				bool hits = true;
				for (int axis = 0; axis < 3 && hits; axis++)
				{
					float o0 = origin[axis], d = dir[axis], min = center[axis] - half[axis], max = center[axis] + half[axis];
					if (Mathf.Abs(d) < 1e-6f)
					{
						hits = o0 >= min && o0 <= max;
						continue;
					}
					float t1 = (min - o0) / d, t2 = (max - o0) / d;
					enter = Mathf.Max(enter, Mathf.Min(t1, t2));
					exit = Mathf.Min(exit, Mathf.Max(t1, t2));
					hits = enter <= exit;
				}
				if (hits && (!found || enter < hitInfo.distance))
				{
					found = true;
					hitInfo = new RaycastHit { point = origin + dir * enter, distance = enter, collider = box };
				}
			}
			return found;
		}
	}

	public class InteractiveCloth : Component
	{
		Vector3 m_ExternalAcceleration;

		public Vector3 externalAcceleration { get { return m_ExternalAcceleration; } set { m_ExternalAcceleration = value; } }
	}

	public class NavMeshAgent : Behaviour
	{
		/// <summary>
		/// This is always false here; Unity reports true while the agent is on an off-mesh link.
		/// </summary>
		public bool isOnOffMeshLink { get { return false; } }
	}
}
