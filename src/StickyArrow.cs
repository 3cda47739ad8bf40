using UnityEngine;
using System.Collections;

/// <summary>
/// A pooled still copy of an arrow left stuck in the enemy it hit: it follows the enemy and goes
/// away after stickTime, or with the enemy.
/// </summary>
public class StickyArrow : MonoBehaviour {

	public Renderer arrowRenderer;
	public float stickTime = 2f;

	Transform target;
	Vector3 offset;

	public void SpawnArrow(Transform targetEnemy, Transform fullArrowBeforeImpact, Material arrowBeforeImpactMaterial)
	{
		target = targetEnemy;
		offset = fullArrowBeforeImpact.position - targetEnemy.position;
		transform.CopyTransform(fullArrowBeforeImpact);
		arrowRenderer.material = arrowBeforeImpactMaterial;
		gameObject.SetActiveRecursively(true);
		StopCoroutine("Unstick");
		StartCoroutine("Unstick");
	}

	void LateUpdate()
	{
		transform.position = target.position + offset;
		if (!target.gameObject.active)
		{
			gameObject.SetActiveRecursively(false);
		}
	}

	IEnumerator Unstick()
	{
		yield return new WaitForSeconds(stickTime);
		gameObject.SetActiveRecursively(false);
	}
}
