using UnityEngine;

/// <summary>
/// A bar that shows a fraction by scaling its transform on x from the full length it had at start.
/// </summary>
public class ProgressBar : MonoBehaviour
{
	Transform xForm;
	Vector3 fullScale;
	bool initialized;
	
	void Awake()
	{
		Init();
	}
	
	/// <summary>
	/// Records the full length once; a bar updated before its Awake initializes here.
	/// </summary>
	public void Init()
	{
		if ( !initialized )
		{
			xForm = transform;
			fullScale = xForm.localScale;
			initialized = true;
		}
	}
	
	/// <summary>
	/// percent runs from 0 (empty) to 1 (full).
	/// </summary>
	public void UpdateProgressBar( float percent )
	{
		Init();
		xForm.localScale = new Vector3( fullScale.x * percent, fullScale.y, fullScale.z );
	}
}
