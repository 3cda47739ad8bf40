using UnityEngine;
using System.Collections;

/// <summary>
/// A pooled one-shot effect: Activate fires a burst from every emitter under it, and the effect
/// turns itself off after lifeTime.
/// </summary>
public class ParticleSystemActivator : MonoBehaviour {

	public float lifeTime = 2f;

	public void Activate()
	{
		foreach (ParticleEmitter emitter in GetComponentsInChildren<ParticleEmitter>())
		{
			emitter.Emit();
		}
		StopCoroutine("Deactivate");
		StartCoroutine("Deactivate");
	}

	IEnumerator Deactivate()
	{
		yield return new WaitForSeconds(lifeTime);
		gameObject.SetActiveRecursively(false);
	}
}
