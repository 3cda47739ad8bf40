using UnityEngine;

/// <summary>
/// A popup with a thumbnail; PopUpMessageWithThumb puts its texture on thumbRenderer.
/// </summary>
public class PopUpWithThumbMaterial : PopUpWindow
{
	public Renderer thumbRenderer;
}
