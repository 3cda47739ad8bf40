/*
 * Shows a rating by giving the first count star renderers the full material and the rest the empty
 * one.
 */
using UnityEngine;

public class LevelStars : MonoBehaviour {
	public Renderer[] stars;
	public Material starFullMaterial;
	public Material starEmptyMaterial;
	
	/// <summary>
	/// Needs at least five entries in stars. For example, count 3 makes indices 0 to 2 full and
	/// indices 3 and 4 empty. Any count outside 0 to 5 matches no case and leaves every material as
	/// it was.
	/// </summary>
	public void SetStarsCount(int count)
	{
		switch(count)
		{
		case 0:
			stars[0].material = starEmptyMaterial;
			stars[1].material = starEmptyMaterial;
			stars[2].material = starEmptyMaterial;
			stars[3].material = starEmptyMaterial;
			stars[4].material = starEmptyMaterial;
			break;
		case 1:
			stars[0].material = starFullMaterial;
			stars[1].material = starEmptyMaterial;
			stars[2].material = starEmptyMaterial;
			stars[3].material = starEmptyMaterial;
			stars[4].material = starEmptyMaterial;
			break;
		case 2:
			stars[0].material = starFullMaterial;
			stars[1].material = starFullMaterial;
			stars[2].material = starEmptyMaterial;
			stars[3].material = starEmptyMaterial;
			stars[4].material = starEmptyMaterial;
			break;
		case 3:
			stars[0].material = starFullMaterial;
			stars[1].material = starFullMaterial;
			stars[2].material = starFullMaterial;
			stars[3].material = starEmptyMaterial;
			stars[4].material = starEmptyMaterial;
			break;
		case 4:
			stars[0].material = starFullMaterial;
			stars[1].material = starFullMaterial;
			stars[2].material = starFullMaterial;
			stars[3].material = starFullMaterial;
			stars[4].material = starEmptyMaterial;
			break;
		case 5:
			stars[0].material = starFullMaterial;
			stars[1].material = starFullMaterial;
			stars[2].material = starFullMaterial;
			stars[3].material = starFullMaterial;
			stars[4].material = starFullMaterial;
			break;
		}
	}
}
