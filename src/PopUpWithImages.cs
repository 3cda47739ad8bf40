using UnityEngine;

/// <summary>
/// A tutorial popup that shows one of its images; ImageToActivate counts from 1.
/// </summary>
public class PopUpWithImages : PopUpWindow
{
	public GameObject[] images;
	private int imageToActivate = 1;
	
	public int ImageToActivate
	{
		set { imageToActivate = value; }
	}
	
	public override void Initiate()
	{
		for (int i = 0; i < images.Length; i++)
		{
			images[i].SetActiveRecursively(i + 1 == imageToActivate);
		}
	}
}
