// A stand-in for Unity's 2D physics (not Unity itself): a body moved axis by axis against the enabled
// colliders of active objects. A solid collider stops the move on that axis and the body's behaviours get
// OnCollisionStay2D while it touches; overlapping a trigger sends them OnTriggerStay2D.
using System.Collections.Generic;
namespace UnityEngine {
	public class Collider2D : Behaviour {
		public bool isTrigger;
		internal virtual Vector2 Half { get { return new Vector2(0, 0); } }
		internal virtual float Radius { get { return 0; } }

		internal bool Overlaps(Vector2 at, Collider2D other) {
			Vector2 center = other.transform.position;
			float dx = Mathf.Max(System.Math.Abs(at.x - center.x) - Half.x - other.Half.x, 0);
			float dy = Mathf.Max(System.Math.Abs(at.y - center.y) - Half.y - other.Half.y, 0);
			float radius = Radius + other.Radius;
			return dx * dx + dy * dy < radius * radius;
		}
	}

	public class BoxCollider2D : Collider2D {
		public Vector2 size = new Vector2(1, 1);
		internal override Vector2 Half { get { return size * 0.5f; } }
	}

	public class CircleCollider2D : Collider2D {
		public float radius = 0.5f;
		internal override float Radius { get { return radius; } }
	}

	public class Collision2D {
		public Collider2D collider;
		public Collision2D(Collider2D collider) { this.collider = collider; }
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public class Rigidbody2D : Component {
		public Vector2 position {
			get { return transform.position; }
			private set { transform.position = value; }
		}

		public void MovePosition(Vector2 target) {
			MoveAxis(new Vector2(target.x, position.y));
			MoveAxis(new Vector2(position.x, target.y));
			foreach (Collider2D other in Touching(position)) {
				if (other.isTrigger) gameObject.SendMessage("OnTriggerStay2D", other);
			}
		}

		// In steps short enough that nothing is passed through.
		private void MoveAxis(Vector2 target) {
			Vector2 from = position;
			int steps = (int)System.Math.Ceiling((target - from).magnitude / 0.05f);
			for (int i = 1; i <= steps; i++) {
				Vector2 next = from + (target - from) * ((float)i / steps);
				foreach (Collider2D other in Touching(next)) {
					if (!other.isTrigger) {
						gameObject.SendMessage("OnCollisionStay2D", new Collision2D(other));
						return;
					}
				}
				position = next;
			}
		}

		private List<Collider2D> Touching(Vector2 at) {
			List<Collider2D> touching = new List<Collider2D>();
			Collider2D own = GetComponent<Collider2D>();
			if (!own.enabled) return touching;
			foreach (GameObject other in GameObject.all) {
				if (other == gameObject || !other.activeSelf) continue;
				foreach (Component component in other.components) {
					if (component is Collider2D collider && collider.enabled && own.Overlaps(at, collider)) touching.Add(collider);
				}
			}
			return touching;
		}
	}
}
