// Stand-in for the Unity engine: physics (inert; colliders hold their shapes, nothing ever touches,
// queries hit nothing, forces move nothing).
namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
	public enum PhysicMaterialCombine { Average = 0, Multiply = 1, Minimum = 2, Maximum = 3 }

	[System.Flags]
	public enum CollisionFlags { None = 0, Sides = 1, CollidedSides = 1, Above = 2, CollidedAbove = 2, Below = 4, CollidedBelow = 4 }

	[System.Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public class PhysicMaterial : Object
	{
		public float bounciness { get; set; }
		public float dynamicFriction { get; set; } = 0.6f;
		public PhysicMaterialCombine bounceCombine { get; set; }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public PhysicMaterial material { get; set; }
		/// <summary>
		/// Returns the given point unchanged, whereas Unity returns the nearest point on the
		/// collider's bounding box, which differs for any point outside it.
		/// </summary>
		public Vector3 ClosestPointOnBounds(Vector3 position) { return position; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;
	}

	public class MeshCollider : Collider
	{
		public bool convex { get; set; }
		public Mesh sharedMesh { get; set; }
	}

	// Moves by the whole motion: nothing blocks it and it never stands on ground.
	public class CharacterController : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public float slopeLimit { get; set; } = 45f;
		public float stepOffset { get; set; } = 0.3f;
		public Vector3 velocity { get; private set; }
		public CollisionFlags collisionFlags { get; private set; }
		public bool isGrounded { get { return false; } }
		public CollisionFlags Move(Vector3 motion)
		{
			this.transform.position = this.transform.position + motion;
			// Velocity is the whole requested motion divided by Time.deltaTime (zero when
			// deltaTime is zero), and the flags are always None; Unity reports the motion actually
			// made and the sides touched.
			this.velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
			this.collisionFlags = CollisionFlags.None;
			return CollisionFlags.None;
		}
	}

	public class Rigidbody : Component
	{
		bool sleeping;
		public Vector3 velocity { get; set; }
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public bool detectCollisions { get; set; } = true;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public float sleepThreshold { get; set; } = 0.005f;
		public RigidbodyConstraints constraints { get; set; }
		public void Sleep() { this.sleeping = true; }
		public void WakeUp() { this.sleeping = false; }
		public bool IsSleeping() { return this.sleeping; }
		/// <summary>
		/// Velocity changes only when set directly; in Unity, AddForce and AddTorque change
		/// velocity and spin on the next physics step.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode) { }
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius) { }
		public void AddTorque(Vector3 torque) { }
		public void AddTorque(Vector3 torque, ForceMode mode) { }
		public void AddTorque(float x, float y, float z) { }
		public void AddTorque(float x, float y, float z, ForceMode mode) { }
	}

	public class Joint : Component
	{
	}

	public class ConfigurableJoint : Joint
	{
		public Quaternion targetRotation { get; set; } = Quaternion.identity;
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public float distance { get; set; }
		public Collider collider { get { return null; } }
		public Transform transform { get { return null; } }
	}

	public struct ContactPoint
	{
		public Vector3 point { get { return Vector3.zero; } }
	}

	public class Collision
	{
		public GameObject gameObject { get { return null; } }
		public Transform transform { get { return null; } }
		public ContactPoint[] contacts { get { return new ContactPoint[0]; } }
	}

	public class Physics
	{
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = new RaycastHit(); return false; }
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) { return new RaycastHit[0]; }
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask) { return false; }
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) { return new Collider[0]; }
		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore) { }
	}
}
