using UnityEngine;

/// <summary>
/// A gameplay control in the layout editor. Its place is saved as a viewport point under its
/// name plus "_X" and "_Y", the keys GamePlayButton and CustomGUILayout read, so it must be named
/// like the control it stands for.
/// </summary>
public class DraggButton : MonoBehaviour
{
	Transform xForm;
	Vector3 defaultPosition;
	
	void Awake()
	{
		xForm = transform;
		defaultPosition = xForm.localPosition;
	}
	
	/// <summary>
	/// Keeps the button's depth in front of the camera.
	/// </summary>
	public void MoveTo( Vector2 screenPosition, Camera cam )
	{
		xForm.position = cam.ScreenToWorldPoint( new Vector3( screenPosition.x, screenPosition.y, cam.WorldToScreenPoint( xForm.position ).z ) );
	}
	
	/// <summary>
	/// Puts a control where it was saved under its name, as seen through cam (kept if nothing is saved).
	/// </summary>
	public static void ReadPosition( Transform control, Camera cam )
	{
		Vector3 pos = cam.WorldToViewportPoint( control.position );
		control.position = cam.ViewportToWorldPoint( new Vector3( PrefsWriter.GetValue( control.name + "_X", pos.x ), PrefsWriter.GetValue( control.name + "_Y", pos.y ), pos.z ) );
	}
	
	public void SavePosition( Camera cam )
	{
		Vector3 pos = cam.WorldToViewportPoint( xForm.position );
		PrefsWriter.SetValue( name + "_X", pos.x );
		PrefsWriter.SetValue( name + "_Y", pos.y );
	}
	
	public void ResetPosition()
	{
		xForm.localPosition = defaultPosition;
	}
}
