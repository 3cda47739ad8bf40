using UnityEngine;
using System.Collections;

/// <summary>
/// A pooled floating text: set, then activated; it rises and turns itself off after lifeTime.
/// </summary>
public class Score3DText : MonoBehaviour {

	public TextMesh textMesh;
	public float lifeTime = 1f;
	public float riseSpeed = 1f;

	public void SetText(string text)
	{
		textMesh.text = text;
	}

	public void SetTextValue(int value)
	{
		SetText("+" + value);
	}

	void OnEnable()
	{
		StopCoroutine("Rise");
		StartCoroutine("Rise");
	}

	IEnumerator Rise()
	{
		float timer = lifeTime;
		while (timer > 0)
		{
			transform.position += Vector3.up * riseSpeed * Time.deltaTime;
			timer -= Time.deltaTime;
			yield return null;
		}
		gameObject.SetActiveRecursively(false);
	}
}
