using UnityEngine;
using System.Collections;

/// <summary>
/// The SnowMan's ice wall: a solid block that grows out of the platform, stands for a time that
/// grows with the character level, then breaks apart.
/// </summary>
public class IceWall : MonoBehaviour
{
	public float growTime = 0.3f;
	public float lifeTime = 3;
	public float lifeTimePerLevel = 2;

	public void GrowOutOfPlatform(Vector3 position, int lvl)
	{
		transform.position = position;
		StopCoroutine("Grow");
		StartCoroutine("Grow", lifeTime + lifeTimePerLevel * lvl);
	}

	IEnumerator Grow(float standTime)
	{
		for (float t = 0; t < growTime; t += Time.deltaTime)
		{
			transform.localScale = new Vector3(1, t / growTime, 1);
			yield return null;
		}
		transform.localScale = Vector3.one;
		yield return new WaitForSeconds(standTime);
		BreakApart();
	}

	public void BreakApart()
	{
		Instantiator.Instance.SpawnCrackingIceWall(transform.position);
		gameObject.SetActiveRecursively(false);
	}
}
