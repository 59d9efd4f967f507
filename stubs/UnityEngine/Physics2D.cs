// Stand-in of the Unity engine: plain 2D physics (bodies, axis-aligned box colliders, contacts, triggers, line casts) and layers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Each step, dynamic bodies gain gravity and force, are pushed out of overlaps and then slide
	/// along x and then y, stopping at other solid boxes, while kinematic bodies move without
	/// collision. Colliding or overlapping pairs are then compared with the last step's pairs to
	/// send Enter, Stay or Exit messages, and line casts clip against the same boxes.
	/// </summary>
	public enum ForceMode2D { Force, Impulse }

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float gravityScale = 1f;
		public float mass = 1f;
		public bool isKinematic;
		[NonSerialized] internal Vector2 force;
		[NonSerialized] internal Vector2? moveTo;

		public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }

		public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
		{
			if (mode == ForceMode2D.Impulse) velocity += f / mass;
			else force += f;
		}

		public void MovePosition(Vector2 p) { moveTo = p; }
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
		internal virtual Vector2 Size { get { return Vector2.zero; } }
		internal bool Live { get { return !destroyed && enabled && gameObject.activeInHierarchy; } }

		/// <summary>
		/// Rotation is ignored and the box stays axis-aligned, unlike Unity's BoxCollider2D, which
		/// turns with its transform.
		/// </summary>
		internal void Box(out Vector2 min, out Vector2 max)
		{
			Vector3 s = transform.lossyScale, p = transform.position;
			Vector2 centre = new Vector2(p.x + offset.x * s.x, p.y + offset.y * s.y);
			Vector2 half = new Vector2(Math.Abs(Size.x * s.x), Math.Abs(Size.y * s.y)) / 2;
			min = centre - half;
			max = centre + half;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
		internal override Vector2 Size { get { return size; } }
	}

	public struct ContactPoint2D
	{
		public Vector2 normal;
		public Vector2 point;
	}

	public class Collision2D
	{
		public Collider2D collider;
		public Collider2D otherCollider;
		public ContactPoint2D[] contacts;
		public bool enabled = true;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point;
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Ground", "Player" };
		public static int NameToLayer(string name) { return Array.IndexOf(names, name); }
		public static int GetMask(params string[] layers) { return layers.Aggregate(0, (m, n) => m | 1 << NameToLayer(n)); }
	}

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0, -9.81f);
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
		const float Skin = 0.01f;

		static List<Collider2D> Colliders()
		{
			return Engine.LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();
		}


		internal static void Simulate(float dt)
		{
			List<Collider2D> colliders = Colliders();
			var attached = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
			foreach (Rigidbody2D body in Engine.LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Rigidbody2D>()).ToList())
			{
				if (body.isKinematic)
				{
					body.position = body.moveTo ?? body.position + body.velocity * dt;
					body.moveTo = null;
					continue;
				}
				body.velocity += (gravity * body.gravityScale + body.force / body.mass) * dt;
				body.force = Vector2.zero;
				if (body.moveTo.HasValue) body.position = body.moveTo.Value;
				body.moveTo = null;
				List<Collider2D> own = body.GetComponents<Collider2D>().Where(c => c.Live && !c.isTrigger).ToList();
				List<Collider2D> others = colliders.Where(c => !c.isTrigger && attached[c] != body).ToList();
				Depenetrate(body, own, others);
				Vector2 d = body.velocity * dt;
				Move(body, own, others, new Vector2(d.x, 0));
				Move(body, own, others, new Vector2(0, d.y));
			}
			Contacts(Colliders());
		}

		static float Overlap(float aMin, float aMax, float bMin, float bMax) { return Math.Min(aMax, bMax) - Math.Max(aMin, bMin); }

		static void Depenetrate(Rigidbody2D body, List<Collider2D> own, List<Collider2D> others)
		{
			foreach (Collider2D c in own)
				foreach (Collider2D o in others)
				{
					c.Box(out Vector2 a0, out Vector2 a1);
					o.Box(out Vector2 b0, out Vector2 b1);
					float ox = Overlap(a0.x, a1.x, b0.x, b1.x), oy = Overlap(a0.y, a1.y, b0.y, b1.y);
					if (ox <= Skin || oy <= Skin) continue;
					if (oy <= ox)
					{
						float up = b1.y - a0.y, down = a1.y - b0.y;
						body.position += new Vector2(0, up < down ? up : -down);
						// Carried up by what it rests on: the same friction as resting on it in Move.
						if (up < down && body.velocity.y < 0) body.velocity = new Vector2(body.velocity.x * 0.8f, 0);
					}
					else
					{
						float right = b1.x - a0.x, left = a1.x - b0.x;
						body.position += new Vector2(right < left ? right : -left, 0);
					}
				}
		}

		static void Move(Rigidbody2D body, List<Collider2D> own, List<Collider2D> others, Vector2 wanted)
		{
			Vector2 d = wanted;
			foreach (Collider2D c in own)
			{
				c.Box(out Vector2 a0, out Vector2 a1);
				foreach (Collider2D o in others)
				{
					o.Box(out Vector2 b0, out Vector2 b1);
					if (d.x != 0 && Overlap(a0.y, a1.y, b0.y, b1.y) > Skin)
					{
						if (d.x > 0 && a1.x <= b0.x + Skin && a1.x + d.x > b0.x) d.x = Math.Max(0, b0.x - a1.x);
						if (d.x < 0 && a0.x >= b1.x - Skin && a0.x + d.x < b1.x) d.x = Math.Min(0, b1.x - a0.x);
					}
					if (d.y != 0 && Overlap(a0.x, a1.x, b0.x, b1.x) > Skin)
					{
						if (d.y > 0 && a1.y <= b0.y + Skin && a1.y + d.y > b0.y) d.y = Math.Max(0, b0.y - a1.y);
						if (d.y < 0 && a0.y >= b1.y - Skin && a0.y + d.y < b1.y) d.y = Math.Min(0, b1.y - a0.y);
					}
				}
			}
			if (d.x != wanted.x) body.velocity = new Vector2(0, body.velocity.y);
			// Resting on something, friction slows a sliding body; this step's move is already taken.
			if (d.y != wanted.y) body.velocity = new Vector2(wanted.y < 0 ? body.velocity.x * 0.8f : body.velocity.x, 0);
			body.position += d;
		}

		static void Contacts(List<Collider2D> colliders)
		{
			var now = new HashSet<(Collider2D, Collider2D)>();
			var bodies = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
			foreach (Collider2D a in colliders.Where(c => bodies[c] != null))
				foreach (Collider2D b in colliders)
				{
					Rigidbody2D ra = bodies[a], rb = bodies[b];
					if (ra == rb || rb != null && b.id < a.id) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && ra.isKinematic && (rb == null || rb.isKinematic)) continue;
					a.Box(out Vector2 a0, out Vector2 a1);
					b.Box(out Vector2 b0, out Vector2 b1);
					float margin = trigger ? 0 : -Skin * 2;
					if (Overlap(a0.x, a1.x, b0.x, b1.x) > margin && Overlap(a0.y, a1.y, b0.y, b1.y) > margin)
						now.Add(a.id < b.id ? (a, b) : (b, a));
				}
			foreach (var pair in now) Notify(pair, touching.Contains(pair) ? "Stay2D" : "Enter2D");
			foreach (var pair in touching.Where(p => !now.Contains(p)).ToList()) Notify(pair, "Exit2D");
			touching = now;
		}

		static void Notify((Collider2D a, Collider2D b) pair, string phase)
		{
			if (pair.a.destroyed || pair.b.destroyed) return;
			if (pair.a.isTrigger || pair.b.isTrigger)
			{
				Tell(pair.a, "OnTrigger" + phase, pair.b);
				Tell(pair.b, "OnTrigger" + phase, pair.a);
			}
			else
			{
				Tell(pair.a, "OnCollision" + phase, Collision(pair.a, pair.b));
				Tell(pair.b, "OnCollision" + phase, Collision(pair.b, pair.a));
			}
		}

		static void Tell(Collider2D receiver, string message, object arg)
		{
			if (receiver.destroyed) return;
			foreach (MonoBehaviour b in receiver.gameObject.components.OfType<MonoBehaviour>().Where(b => b.awoken).ToList()) Engine.Send(b, message, arg);
		}

		static Collision2D Collision(Collider2D own, Collider2D other)
		{
			own.Box(out Vector2 a0, out Vector2 a1);
			other.Box(out Vector2 b0, out Vector2 b1);
			float ox = Overlap(a0.x, a1.x, b0.x, b1.x), oy = Overlap(a0.y, a1.y, b0.y, b1.y);
			Vector2 normal = oy <= ox ? new Vector2(0, a0.y + a1.y > b0.y + b1.y ? 1 : -1) : new Vector2(a0.x + a1.x > b0.x + b1.x ? 1 : -1, 0);
			var point = new Vector2(Math.Max(a0.x, b0.x) + ox / 2, Math.Max(a0.y, b0.y) + oy / 2);
			return new Collision2D { collider = other, otherCollider = own, contacts = new[] { new ContactPoint2D { normal = normal, point = point } } };
		}

		/// <summary>The nearest collider on the mask that the segment crosses.</summary>
		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask)
		{
			var best = new RaycastHit2D();
			float bestT = float.MaxValue;
			foreach (Collider2D c in Colliders().Where(c => (layerMask & 1 << c.gameObject.layer) != 0))
			{
				c.Box(out Vector2 min, out Vector2 max);
				float t0 = 0, t1 = 1;
				if (!Clip(start.x, end.x - start.x, min.x, max.x, ref t0, ref t1) || !Clip(start.y, end.y - start.y, min.y, max.y, ref t0, ref t1)) continue;
				if (t0 < bestT)
				{
					bestT = t0;
					best = new RaycastHit2D { collider = c, point = start + (end - start) * t0 };
				}
			}
			return best;
		}

		static bool Clip(float p, float d, float min, float max, ref float t0, ref float t1)
		{
			if (d == 0) return p >= min && p <= max;
			float a = (min - p) / d, b = (max - p) / d;
			t0 = Math.Max(t0, Math.Min(a, b));
			t1 = Math.Min(t1, Math.Max(a, b));
			return t0 <= t1;
		}
	}

	public enum ForceMode { Acceleration }

	public class Rigidbody : Component
	{
		public Vector3 angularVelocity;
		public float maxAngularVelocity = 7f;
		/// <summary>
		/// The mode is ignored, the torque is added on world axes and only x is clamped, whereas
		/// Unity applies relative torque in local space and limits the length of the angular
		/// velocity.
		/// </summary>
		public void AddRelativeTorque(Vector3 torque, ForceMode mode)
		{
			angularVelocity += torque * Time.fixedDeltaTime;
			angularVelocity.x = Mathf.Clamp(angularVelocity.x, -maxAngularVelocity, maxAngularVelocity);
		}
	}
}
