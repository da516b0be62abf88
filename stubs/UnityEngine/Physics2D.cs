// Stand-in for the Unity engine: plain 2D physics of axis-aligned boxes, without rotation.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		/// <summary>
		/// A kinematic body is never moved by its velocity in this stub, because Step skips it,
		/// unlike Unity, where a kinematic Rigidbody2D still moves at the velocity it is given.
		/// </summary>
		public bool isKinematic;
		public float gravityScale = 1;
		public bool freezeRotation = true;
		public float angularVelocity;
		bool asleep;

		public Vector2 position => transform.position;

		/// <summary>
		/// A sleeping body stays still here until WakeUp is called, unlike Unity, where a contact
		/// or a new velocity wakes it.
		/// </summary>
		public void Sleep() { asleep = true; }
		public void WakeUp() { asleep = false; }

		// Force times one frame's time, on a body of mass 1.
		public void AddForce(Vector2 force)
		{
			if (!isKinematic) {
				velocity += force * Time.deltaTime;
			}
		}

		internal bool Moving => !isKinematic && !asleep;
	}

	public class Collider2D : Behaviour
	{
		internal virtual Vector2 Min => transform.position;
		internal virtual Vector2 Max => transform.position;

		// The local box given by a centre and a size, scaled and placed in the world.
		internal Vector2 Corner(Vector2 centre, Vector2 size, float side)
		{
			Vector3 s = transform.lossyScale;
			Vector3 p = transform.position;
			return new Vector2(p.x + centre.x * s.x + side * Mathf.Abs(size.x * s.x) / 2, p.y + centre.y * s.y + side * Mathf.Abs(size.y * s.y) / 2);
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 offset;
		public Vector2 size = new Vector2(1, 1);

		internal override Vector2 Min => Corner(offset, size, -1);
		internal override Vector2 Max => Corner(offset, size, 1);
	}

	public class PolygonCollider2D : Collider2D
	{
		public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

		// The bounds of its points.
		void Bounds(out Vector2 centre, out Vector2 size)
		{
			Vector2 lo = points[0], hi = points[0];
			foreach (Vector2 p in points) {
				lo = new Vector2(Mathf.Min(lo.x, p.x), Mathf.Min(lo.y, p.y));
				hi = new Vector2(Mathf.Max(hi.x, p.x), Mathf.Max(hi.y, p.y));
			}
			centre = (lo + hi) * 0.5f;
			size = hi - lo;
		}

		internal override Vector2 Min { get { Bounds(out Vector2 c, out Vector2 s); return Corner(c, s, -1); } }
		internal override Vector2 Max { get { Bounds(out Vector2 c, out Vector2 s); return Corner(c, s, 1); } }
	}

	public class Collision2D
	{
		public GameObject gameObject { get; internal set; }
	}

	public static class Physics2D
	{
		const float TouchDistance = 0.02f;
		internal static readonly HashSet<(Collider2D, Collider2D)> Contacts = new HashSet<(Collider2D, Collider2D)>();

		// Moves the dynamic bodies from the lowest up, reports new contacts and pushes overlaps apart.
		internal static void Step()
		{
			var colliders = new List<Collider2D>();
			var bodies = new List<Rigidbody2D>();
			foreach (GameObject go in Engine.Active()) {
				foreach (Component c in go.components) {
					if (c is Collider2D col && col.enabled) {
						colliders.Add(col);
					} else if (c is Rigidbody2D rb && rb.Moving) {
						bodies.Add(rb);
					}
				}
			}
			bodies.Sort((a, b) => a.transform.position.y.CompareTo(b.transform.position.y));
			var touching = new HashSet<(Collider2D, Collider2D)>();
			foreach (Rigidbody2D body in bodies) {
				if (!body.Moving) {
					continue;
				}
				float dt = Time.deltaTime;
				body.velocity += new Vector2(0, -9.81f * body.gravityScale * dt);
				body.transform.position += (Vector3)(body.velocity * dt);
				foreach (Collider2D mine in colliders.FindAll(c => c.gameObject == body.gameObject)) {
					foreach (Collider2D other in colliders) {
						if (other.gameObject != body.gameObject && mine.enabled && other.enabled) {
							Collide(body, mine, other, touching);
						}
					}
				}
			}
			Contacts.IntersectWith(touching);
		}

		static void Collide(Rigidbody2D body, Collider2D mine, Collider2D other, HashSet<(Collider2D, Collider2D)> touching)
		{
			Vector2 a0 = mine.Min, a1 = mine.Max, b0 = other.Min, b1 = other.Max;
			float ox = Mathf.Min(a1.x, b1.x) - Mathf.Max(a0.x, b0.x);
			float oy = Mathf.Min(a1.y, b1.y) - Mathf.Max(a0.y, b0.y);
			if (ox < -TouchDistance || oy < -TouchDistance) {
				return;
			}
			// Pushed back along the shallower axis, then told of a new contact, then stopped where
			// its speed still goes into the other.
			bool xAxis = ox < oy;
			float dir = xAxis ? ((a0.x + a1.x) < (b0.x + b1.x) ? -1 : 1) : ((a0.y + a1.y) < (b0.y + b1.y) ? -1 : 1);
			if (ox > 0 && oy > 0) {
				Vector3 p = body.transform.position;
				body.transform.position = xAxis ? new Vector3(p.x + dir * ox, p.y, p.z) : new Vector3(p.x, p.y + dir * oy, p.z);
			}
			var key = mine.GetHashCode() < other.GetHashCode() ? (mine, other) : (other, mine);
			touching.Add(key);
			if (Contacts.Add(key)) {
				Report(mine.gameObject, other.gameObject);
				Report(other.gameObject, mine.gameObject);
			}
			if (ox > 0 && oy > 0) {
				if (xAxis && body.velocity.x * dir < 0) {
					body.velocity.x = 0;
				} else if (!xAxis && body.velocity.y * dir < 0) {
					body.velocity.y = 0;
				}
			}
		}

		static void Report(GameObject to, GameObject other)
		{
			var collision = new Collision2D { gameObject = other };
			foreach (Component c in to.components.ToArray()) {
				if (c is MonoBehaviour b) {
					Engine.Call(b, "OnCollisionEnter2D", collision);
				}
			}
		}
	}
}
