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
		DraggButton.ReadPosition( arrowLeft, Camera.main );
		DraggButton.ReadPosition( arrowRight, Camera.main );
		DraggButton.ReadPosition( attackButton, Camera.main );
		DraggButton.ReadPosition( jumpButton, Camera.main );
		DraggButton.ReadPosition( perkButton, Camera.main );
		DraggButton.ReadPosition( pauseButton, Camera.main );
		SetPropertyValues();
		topLeftUILocalScale = topLeftUI.localScale;
		tempGUIParent.SetActiveRecursively( false );
		initialized = true;
	}
}
