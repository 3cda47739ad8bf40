using UnityEngine;

/// <summary>
/// Spins the object about its z axis.
/// </summary>
public class ObjectRotator : MonoBehaviour {

	/// <summary>
	/// Degrees per second; the sign is the spin's direction.
	/// </summary>
	public float rotateSpeed = 360f;

	void Update()
	{
		transform.Rotate(Vector3.forward, rotateSpeed * Time.deltaTime);
	}
}
