using UnityEngine;
using System.Collections;

/// <summary>
/// The XP bar: shows value between min and max, and fills toward a new value with
/// SetBarToValueFade (started by name), RelativeSpeed points per fillTime seconds of real time.
/// </summary>
public class ProgressBarXP : ProgressBar
{
	public float fillTime = 1.5f;
	public bool changing;
	
	float minValue;
	float maxValue = 1;
	float currentValue;
	
	/// <summary>
	/// Points the fill runs through per fillTime; callers set it to the XP gained, so every gain
	/// fills in about the same time.
	/// </summary>
	public float RelativeSpeed { get; set; }
	
	public void SetValues( float min, float max, float value )
	{
		minValue = min;
		maxValue = max;
		currentValue = value;
		UpdateProgressBar( ( currentValue - minValue ) / ( maxValue - minValue ) );
	}
	
	/// <summary>
	/// Real time is used, so the bar still fills while the game is paused.
	/// </summary>
	IEnumerator SetBarToValueFade( int target )
	{
		changing = true;
		float lastTime = Time.realtimeSinceStartup;
		while ( currentValue < target )
		{
			yield return null;
			currentValue = Mathf.Min( target, currentValue + Mathf.Max( 1, RelativeSpeed ) * ( Time.realtimeSinceStartup - lastTime ) / fillTime );
			lastTime = Time.realtimeSinceStartup;
			UpdateProgressBar( ( currentValue - minValue ) / ( maxValue - minValue ) );
		}
		changing = false;
	}
}
