using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Friends' scores on the loading screen, one "name score" line each, best first.
/// </summary>
public class FriendsHighscores : MonoBehaviour
{
	public TextMesh scoresText;
	
	public void ShowScores( Dictionary<string, int> friendScores )
	{
		List<KeyValuePair<string, int>> sorted = new List<KeyValuePair<string, int>>( friendScores );
		sorted.Sort( ( a, b ) => b.Value.CompareTo( a.Value ) );
		string text = "";
		foreach ( KeyValuePair<string, int> score in sorted )
		{
			text += score.Key + " " + score.Value + "\n";
		}
		scoresText.text = text;
	}
}
