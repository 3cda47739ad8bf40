using UnityEngine;

/// <summary>
/// The high-score popup; its stars are LevelStars, filled by material, so showing the window
/// doesn't undo them.
/// </summary>
public class PopUpWindowWithHighScore : PopUpWindow
{
	public LevelStars levelStars;
	
	public void SetStars(int count)
	{
		levelStars.SetStarsCount(count);
	}
}
