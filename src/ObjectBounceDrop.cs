using UnityEngine;

/// <summary>
/// A drop that bounces: Bounce throws it, and each landing sends it back up with part of its speed
/// until it settles.
/// </summary>
public class ObjectBounceDrop : ObjectDrop
{
	public float bounciness = 0.5f;
	public float minBounceSpeed = 1;

	public void Bounce(Vector3 force)
	{
		BounceForce = force;
	}

	protected override void Land()
	{
		float upSpeed = -velocity.y * bounciness;
		if (upSpeed < minBounceSpeed)
		{
			base.Land();
		}
		else
		{
			velocity = new Vector3(velocity.x * bounciness, upSpeed, velocity.z * bounciness);
		}
	}
}
