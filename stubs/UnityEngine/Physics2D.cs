// Stand-in for the Unity engine, which does not run here: plain 2D physics (gravity, impulses, a circle against circles and boxes).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode2D { Impulse }

	public enum CollisionDetectionMode2D { Discrete, Continuous }

	public struct LayerMask
	{
		static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int> {
			{ "stage_parts", 8 }, { "stage_parts_unhit", 9 },
		};

		public static int NameToLayer(string layerName)
		{
			int layer;
			return layerName != null && s_Layers.TryGetValue(layerName, out layer) ? layer : -1;
		}

		// Unknown names add nothing.
		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach(string n in layerNames) {
				int layer = NameToLayer(n);
				if(layer >= 0) {
					mask |= 1 << layer;
				}
			}
			return mask;
		}
	}

	public struct ContactPoint2D
	{
		public Vector2 point { get; internal set; }
	}

	public class Collision2D
	{
		public Collider2D collider { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public ContactPoint2D[] contacts { get; internal set; }
	}

	public class Rigidbody2D : Component
	{
		// Layers of the colliders touched in the last physics step.
		internal int m_TouchedLayers;

		public Vector2 velocity { get; set; }
		public float angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public float gravityScale { get; set; } = 1f;
		public bool isKinematic { get; set; }
		public CollisionDetectionMode2D collisionDetectionMode { get; set; }

		public Vector2 position {
			get { return transform.position; }
			set {
				Vector3 p = transform.position;
				transform.position = new Vector3(value.x, value.y, p.z);
			}
		}

		public void AddForce(Vector2 force, ForceMode2D mode) { velocity += force / mass; }

		// Rotation is not simulated; the spin is only kept.
		public void AddTorque(float torque, ForceMode2D mode) { angularVelocity += torque / mass; }

		public bool IsTouchingLayers() { return m_TouchedLayers != 0; }

		// Gravity and velocity over dt; a kinematic body only moves by its velocity.
		internal void Integrate(float dt)
		{
			if(!isKinematic) {
				velocity += Physics2D.gravity * gravityScale * dt;
			}
			Vector3 p = transform.position;
			transform.position = new Vector3(p.x + velocity.x * dt, p.y + velocity.y * dt, p.z);
		}
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }
		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;

		internal Vector2 WorldCenter { get { return transform.TransformPoint(offset); } }
		internal float WorldRadius {
			get {
				Vector3 s = transform.lossyScale;
				return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
			}
		}
	}

	public class PolygonCollider2D : Collider2D
	{
		public Vector2[] points { get; set; } = new Vector2[0];

		// Axis-aligned bounds of the points in world space.
		internal bool WorldBounds(out Vector2 min, out Vector2 max)
		{
			min = new Vector2(float.MaxValue, float.MaxValue);
			max = new Vector2(float.MinValue, float.MinValue);
			foreach(Vector2 p in points) {
				Vector2 w = transform.TransformPoint(p + offset);
				min = new Vector2(Mathf.Min(min.x, w.x), Mathf.Min(min.y, w.y));
				max = new Vector2(Mathf.Max(max.x, w.x), Mathf.Max(max.y, w.y));
			}
			return points.Length > 0;
		}
	}

	public static class Physics2D
	{

		public static Vector2 gravity = new Vector2(0f, -9.81f);

		// One touching pair of the last step: the moving circle and the other collider.
		class Contact
		{
			public CircleCollider2D circle;
			public Collider2D other;
			public bool trigger;
			public Vector2 point;
		}

		static Dictionary<(Collider2D, Collider2D), Contact> s_Contacts = new Dictionary<(Collider2D, Collider2D), Contact>();

		internal static void Simulate(float dt)
		{
			var bodies = new List<Rigidbody2D>(Object.Live<Rigidbody2D>());
			var colliders = new List<Collider2D>();
			foreach(Collider2D c in Object.Live<Collider2D>()) {
				if(c.enabled) {
					colliders.Add(c);
				}
			}

			// Bodies without a moving circle only integrate; they move first so circles meet them where they are now.
			var circles = new List<KeyValuePair<Rigidbody2D, CircleCollider2D>>();
			foreach(Rigidbody2D body in bodies) {
				body.m_TouchedLayers = 0;
				CircleCollider2D circle = body.isKinematic ? null : body.GetComponent<CircleCollider2D>();
				if(circle != null && circle.enabled) {
					circles.Add(new KeyValuePair<Rigidbody2D, CircleCollider2D>(body, circle));
				} else {
					body.Integrate(dt);
				}
			}

			var current = new Dictionary<(Collider2D, Collider2D), Contact>();
			foreach(var pair in circles) {
				StepCircle(pair.Key, pair.Value, colliders, dt, current);
			}

			foreach(Contact c in current.Values) {
				Touch(c.circle, c.other);
				Touch(c.other, c.circle);
			}

			// Exits for pairs that stopped touching (or whose collider went away), then enters and stays.
			var previous = s_Contacts;
			s_Contacts = current;
			foreach(var entry in previous) {
				Contact now;
				if(!current.TryGetValue(entry.Key, out now) || now.trigger != entry.Value.trigger) {
					Dispatch(entry.Value, entry.Value.trigger ? "OnTriggerExit2D" : "OnCollisionExit2D");
				}
			}
			foreach(var entry in current) {
				Contact c = entry.Value;
				Contact before;
				bool stay = previous.TryGetValue(entry.Key, out before) && before.trigger == c.trigger;
				string kind = c.trigger ? "OnTrigger" : "OnCollision";
				Dispatch(c, kind + (stay ? "Stay2D" : "Enter2D"));
			}
		}

		// Moves one circle body over dt in sub-steps short enough not to pass through thin colliders.
		static void StepCircle(Rigidbody2D body, CircleCollider2D circle, List<Collider2D> colliders, float dt, Dictionary<(Collider2D, Collider2D), Contact> current)
		{
			float radius = circle.WorldRadius;
			float travel = (body.velocity + gravity * body.gravityScale * dt).magnitude * dt;
			int steps = 1;
			if(radius > 0f && travel > radius) {
				steps = System.Math.Min(64, (int)System.Math.Ceiling(travel / radius));
			}
			float h = dt / steps;
			for(int i = 0; i < steps; i++) {
				body.Integrate(h);
				foreach(Collider2D other in colliders) {
					if(other == circle || other.gameObject == circle.gameObject || other.attachedRigidbody == body) {
						continue;
					}
					// Two moving circles are one pair, handled once.
					if(current.ContainsKey((other, circle))) {
						continue;
					}
					Vector2 normal;
					float depth;
					if(!Overlap(circle, other, out normal, out depth)) {
						continue;
					}
					Contact c;
					if(!current.TryGetValue((circle, other), out c)) {
						c = new Contact { circle = circle, other = other };
						current[(circle, other)] = c;
					}
					c.trigger = circle.isTrigger || other.isTrigger;
					if(!c.trigger) {
						// Push out along the normal and drop the velocity into the surface.
						body.position = body.position + normal * depth;
						float into = Vector2.Dot(body.velocity, normal);
						if(into < 0f) {
							body.velocity -= into * normal;
						}
					}
					c.point = circle.WorldCenter - normal * radius;
				}
			}
		}

		// Whether the circle overlaps the other collider; normal points from the other toward the circle.
		static bool Overlap(CircleCollider2D circle, Collider2D other, out Vector2 normal, out float depth)
		{
			normal = Vector2.up;
			depth = 0f;
			Vector2 center = circle.WorldCenter;
			float radius = circle.WorldRadius;

			CircleCollider2D otherCircle = other as CircleCollider2D;
			if(otherCircle != null) {
				Vector2 d = center - otherCircle.WorldCenter;
				float dist = d.magnitude;
				float reach = radius + otherCircle.WorldRadius;
				if(dist >= reach) {
					return false;
				}
				if(dist > 0f) {
					normal = d / dist;
				}
				depth = reach - dist;
				return true;
			}

			PolygonCollider2D polygon = other as PolygonCollider2D;
			Vector2 min, max;
			if(polygon == null || !polygon.WorldBounds(out min, out max)) {
				return false;
			}
			Vector2 closest = new Vector2(Mathf.Clamp(center.x, min.x, max.x), Mathf.Clamp(center.y, min.y, max.y));
			Vector2 off = center - closest;
			float distance = off.magnitude;
			if(distance > 0f) {
				if(distance >= radius) {
					return false;
				}
				normal = off / distance;
				depth = radius - distance;
				return true;
			}
			// The centre is inside the box: leave through the nearest side.
			float left = center.x - min.x, right = max.x - center.x, bottom = center.y - min.y, top = max.y - center.y;
			float nearest = Mathf.Min(Mathf.Min(left, right), Mathf.Min(bottom, top));
			if(nearest == top) {
				normal = Vector2.up;
			} else if(nearest == bottom) {
				normal = -Vector2.up;
			} else if(nearest == left) {
				normal = -Vector2.right;
			} else {
				normal = Vector2.right;
			}
			depth = nearest + radius;
			return true;
		}

		static void Touch(Collider2D self, Collider2D other)
		{
			Rigidbody2D body = self.attachedRigidbody;
			if(body != null) {
				body.m_TouchedLayers |= 1 << (other.gameObject.layer & 31);
			}
		}

		// Sends the message to both objects; each gets the other's side. Destroyed objects are skipped.
		static void Dispatch(Contact c, string method)
		{
			if(c.circle == null || c.other == null) {
				return;
			}
			if(c.trigger) {
				c.circle.gameObject.Send(method, c.other);
				c.other.gameObject.Send(method, c.circle);
			} else {
				c.circle.gameObject.Send(method, MakeCollision(c.other, c.point));
				c.other.gameObject.Send(method, MakeCollision(c.circle, c.point));
			}
		}

		static Collision2D MakeCollision(Collider2D other, Vector2 point)
		{
			return new Collision2D {
				collider = other,
				contacts = new ContactPoint2D[] { new ContactPoint2D { point = point } },
			};
		}
	}
}
