/*
 * Shows a GUI text field over the screen area of this object's collider.
 */
using UnityEngine;

public class TextField : MonoBehaviour
{
	 
	public Camera menuCamera;
	
	public GUISkin guiSkinLarge;
	public GUISkin guiSkinSmall;
	
	Rect pixelBounds;
	 
	string text;
	 

	void Start()
	{
		pixelBounds = InputManager.TranslateButtonPoz( collider, menuCamera );
		
		// GUI y grows downward, so y is flipped: on a 600-pixel screen, y 100 with height 50
		// becomes 450.
		pixelBounds.y = Screen.height - pixelBounds.y - pixelBounds.height;
		
		Destroy( collider );
	}
	
	void OnGUI()
	{	
		if ( Screen.width < 800 )
		{
			GUI.skin = guiSkinSmall;
		}
		else
		{
			GUI.skin = guiSkinLarge;
		}
		
		text = GUI.TextField( pixelBounds, text );
	}
	
	public string Text { get { return text; } set { text = value; } }
	
}
