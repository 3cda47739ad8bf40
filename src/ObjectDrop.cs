using System;
using UnityEngine;

/// <summary>
/// Drops its object under gravity, starting with BounceForce, until it lands on something below:
/// a solid collider on the landOn layers, or the pit's "FallOffTrigger". There it stops, disables
/// itself (so enabled means "still dropping") and raises onLand; hitCollider is what it landed on.
/// </summary>
public class ObjectDrop : MonoBehaviour
{
	public float gravity = 20;
	public float maxFallSpeed = 15;
	/// <summary>
	/// Everything but enemies (9) and muffins (13).
	/// </summary>
	public LayerMask landOn = ~((1 << 9) | (1 << 13));

	public event EventHandler onLand;

	public Collider hitCollider { get; private set; }

	protected Transform xForm;
	protected Vector3 velocity;
	Vector3 bounceForce;

	void Awake()
	{
		xForm = transform;
	}

	void OnEnable()
	{
		velocity = bounceForce;
	}

	void FixedUpdate()
	{
		velocity.y = Mathf.Max(velocity.y - gravity * Time.deltaTime, -maxFallSpeed);
		Vector3 step = velocity * Time.deltaTime;
		if (step.y < 0)
		{
			foreach (RaycastHit hit in Physics.RaycastAll(xForm.position, Vector3.down, -step.y, landOn))
			{
				if (!hit.transform.IsChildOf(xForm) && (!hit.collider.isTrigger || hit.collider.CompareTag("FallOffTrigger")))
				{
					xForm.position = hit.point;
					hitCollider = hit.collider;
					Land();
					return;
				}
			}
		}
		xForm.position += step;
	}

	protected virtual void Land()
	{
		enabled = false;
		if (onLand != null)
		{
			onLand(this, EventArgs.Empty);
		}
	}

	public Vector3 BounceForce
	{
		get { return bounceForce; }
		set
		{
			bounceForce = value;
			velocity = value;
		}
	}
}
