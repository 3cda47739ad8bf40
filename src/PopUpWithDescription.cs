using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// A popup with a description and a thumbnail drawn twice: a line sketch and a colour picture on
/// top. With fade the colour picture fades in over the sketch once the window has scaled in;
/// without it the colour shows at once.
/// </summary>
public class PopUpWithDescription : PopUpWindow
{
	public bool fade;
	public Renderer thumbColorRenderer;
	public Renderer thumbLineRenderer;
	public float fadeTime = 1f;
	
	public override void OnScaleChangeFinished(object sender, EventArgs args)
	{
		base.OnScaleChangeFinished(sender, args);
		if (fade)
		{
			StopCoroutine("FadeToColor");
			StartCoroutine("FadeToColor");
		}
		else
		{
			SetColorAlpha(1f);
		}
	}
	
	/// <summary>
	/// Counts real time, as the game is paused while a popup shows.
	/// </summary>
	private IEnumerator FadeToColor()
	{
		float startTime = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - startTime < fadeTime)
		{
			SetColorAlpha((Time.realtimeSinceStartup - startTime) / fadeTime);
			yield return null;
		}
		SetColorAlpha(1f);
	}
	
	private void SetColorAlpha(float alpha)
	{
		Color color = thumbColorRenderer.material.color;
		color.a = alpha;
		thumbColorRenderer.material.color = color;
	}
}
