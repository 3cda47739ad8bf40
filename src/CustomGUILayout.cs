using UnityEngine;

/// <summary>
/// The player's own control layout (layout 2). Unlike the fixed layouts it keeps its template,
/// switched off, and moves the template's controls to the places the layout editor saved (viewport
/// points under each control's name plus "_X" and "_Y") before recording them.
/// </summary>
public class CustomGUILayout : MainGUILayout
{
	protected override void InitializeGUITransforms()
	{
		ReadPostionFromPrefs();
	}
	
	public void ReadPostionFromPrefs()
	{
		ReadPosition( arrowLeft );
		ReadPosition( arrowRight );
		ReadPosition( attackButton );
		ReadPosition( jumpButton );
		ReadPosition( perkButton );
		ReadPosition( pauseButton );
		SetPropertyValues();
		topLeftUILocalScale = topLeftUI.localScale;
		tempGUIParent.SetActiveRecursively( false );
		initialized = true;
	}
	
	void ReadPosition( Transform control )
	{
		Vector3 pos = Camera.main.WorldToViewportPoint( control.position );
		control.position = Camera.main.ViewportToWorldPoint( new Vector3( PrefsWriter.GetValue( control.name + "_X", pos.x ), PrefsWriter.GetValue( control.name + "_Y", pos.y ), pos.z ) );
	}
}
