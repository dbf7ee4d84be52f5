// Stand-in for Unity's colliders, rigidbodies and joints (state only; Collider.Raycast and bounds compute for real).
namespace UnityEngine
{
	public enum CollisionDetectionMode { }

	public enum RigidbodyConstraints { }

	public enum RigidbodyInterpolation { }

	public enum ForceMode { Impulse = 1 }

	public static class Physics
	{
		static Vector3 s_Gravity = new Vector3(0f, -9.81f, 0f);

		public static Vector3 gravity { get { return s_Gravity; } set { s_Gravity = value; } }
	}

	public class Collider : Component
	{
		public bool isTrigger { get; set; }

		internal virtual void LocalBox(out Vector3 center, out Vector3 size)
		{
			center = Vector3.zero;
			size = Vector3.one;
		}

		public Bounds bounds { get { return WorldBounds(transform, this); } }

		internal static Bounds WorldBounds(Transform t, Collider box)
		{
			Vector3 c = Vector3.zero, size = Vector3.one;
			if (box != null) box.LocalBox(out c, out size);
			Vector3 min = Vector3.zero, max = Vector3.zero;
			for (int i = 0; i < 8; i++)
			{
				Vector3 p = t.TransformPoint(c + new Vector3(((i & 1) - 0.5f) * size.x, (((i >> 1) & 1) - 0.5f) * size.y, (((i >> 2) & 1) - 0.5f) * size.z));
				min = i == 0 ? p : new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
				max = i == 0 ? p : new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
			}
			return new Bounds((min + max) * 0.5f, max - min);
		}

		static float Axis(Vector3 v, int i) { return i == 0 ? v.x : (i == 1 ? v.y : v.z); }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			Vector3 o = transform.InverseTransformPoint(ray.origin);
			Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
			float t;
			Vector3 n;
			if (!Intersect(o, d, out t, out n) || t > distance) return false;
			hitInfo.distance = t;
			hitInfo.point = ray.GetPoint(t);
			hitInfo.normal = n;
			return true;
		}

		internal virtual bool Intersect(Vector3 o, Vector3 d, out float t, out Vector3 normal)
		{
			Vector3 c, size;
			LocalBox(out c, out size);
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			int axis = -1;
			t = 0f;
			normal = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				float oi = Axis(o, i) - Axis(c, i), di = Axis(d, i), h = Axis(size, i) * 0.5f;
				if (di == 0f)
				{
					if (oi < -h || oi > h) return false;
					continue;
				}
				float t1 = (-h - oi) / di, t2 = (h - oi) / di;
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > near) { near = t1; axis = i; }
				if (t2 < far) far = t2;
			}
			if (axis < 0 || near > far || near < 0f) return false;
			float sign = Axis(d, axis) > 0f ? -1f : 1f;
			Vector3 local = new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
			Vector3 p = o + d * near;
			t = near;
			normal = (transform.TransformPoint(p + local) - transform.TransformPoint(p)).normalized;
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public BoxCollider() { size = Vector3.one; }

		public Vector3 center { get; set; }
		public Vector3 size { get; set; }

		internal override void LocalBox(out Vector3 c, out Vector3 s)
		{
			c = center;
			s = size;
		}
	}

	public class SphereCollider : Collider
	{
		public SphereCollider() { radius = 0.5f; }

		public float radius { get; set; }
		public Vector3 center { get; set; }

		internal override void LocalBox(out Vector3 c, out Vector3 s)
		{
			c = center;
			s = Vector3.one * (radius * 2f);
		}

		internal override bool Intersect(Vector3 o, Vector3 d, out float t, out Vector3 normal)
		{
			Vector3 oc = o - center;
			float a = Vector3.Dot(d, d), b = 2f * Vector3.Dot(d, oc), k = Vector3.Dot(oc, oc) - radius * radius;
			float disc = b * b - 4f * a * k;
			t = 0f;
			normal = Vector3.zero;
			if (a == 0f || disc < 0f) return false;
			t = (-b - Mathf.Sqrt(disc)) / (2f * a);
			if (t < 0f) return false;
			normal = (transform.TransformPoint(o + d * t) - transform.TransformPoint(center)).normalized;
			return true;
		}
	}

	/// <summary>
	/// There is no Intersect override, so Raycast tests the capsule's bounding box and can hit
	/// corners that Unity's capsule test would miss.
	/// </summary>
	public class CapsuleCollider : Collider
	{
		public CapsuleCollider()
		{
			radius = 0.5f;
			height = 2f;
			direction = 1;
		}

		public float height { get; set; }
		public float radius { get; set; }
		public int direction { get; set; }
		public Vector3 center { get; set; }

		internal override void LocalBox(out Vector3 c, out Vector3 s)
		{
			float w = radius * 2f;
			c = center;
			s = new Vector3(direction == 0 ? height : w, direction == 1 ? height : w, direction == 2 ? height : w);
		}
	}

	public class Collision
	{
		GameObject m_GameObject;
		Collider m_Collider;

		internal Collision(GameObject gameObject, Collider collider)
		{
			m_GameObject = gameObject;
			m_Collider = collider;
		}

		public Collider collider { get { return m_Collider; } }
		public GameObject gameObject { get { return m_GameObject; } }
	}

	/// <summary>
	/// Only stores its settings: nothing moves the body, velocities are never integrated and
	/// gravity is never applied, unlike Unity's physics step.
	/// </summary>
	public class Rigidbody : Component
	{
		public Rigidbody()
		{
			useGravity = true;
			mass = 1f;
			angularDrag = 0.05f;
		}

		public bool isKinematic { get; set; }
		public bool useGravity { get; set; }
		public CollisionDetectionMode collisionDetectionMode { get; set; }
		public float angularDrag { get; set; }
		public float drag { get; set; }
		public float mass { get; set; }
		public RigidbodyConstraints constraints { get; set; }
		public RigidbodyInterpolation interpolation { get; set; }
		public Vector3 angularVelocity { get; set; }
		public Vector3 velocity { get; set; }

		/// <summary>
		/// The force methods have empty bodies, so forces and explosions change neither velocity
		/// nor position, whereas Unity applies them.
		/// </summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius) { }
		public void AddForce(Vector3 force, ForceMode mode) { }
		public void AddForce(Vector3 force) { }
		public void AddForceAtPosition(Vector3 force, Vector3 position) { }
		public void AddRelativeForce(Vector3 force) { }
	}

	/// <summary>
	/// force and torque are stored but never applied, whereas Unity adds them to the attached
	/// Rigidbody on each physics step.
	/// </summary>
	public class ConstantForce : Behaviour
	{
		public Vector3 force { get; set; }
		public Vector3 torque { get; set; }
	}

	public class Joint : Component
	{
		public Joint()
		{
			breakForce = float.PositiveInfinity;
			breakTorque = float.PositiveInfinity;
			axis = Vector3.right;
		}

		public float breakForce { get; set; }
		public float breakTorque { get; set; }
		public Rigidbody connectedBody { get; set; }
		public Vector3 anchor { get; set; }
		public Vector3 axis { get; set; }
	}

	public class HingeJoint : Joint
	{
		public bool useSpring { get; set; }
		public JointSpring spring { get; set; }
	}

	public class CharacterJoint : Joint
	{
		public CharacterJoint() { swingAxis = Vector3.up; }

		public SoftJointLimit highTwistLimit { get; set; }
		public SoftJointLimit lowTwistLimit { get; set; }
		public SoftJointLimit swing1Limit { get; set; }
		public SoftJointLimit swing2Limit { get; set; }
		public Vector3 swingAxis { get; set; }
	}

	public class SpringJoint : Joint
	{
	}
}
