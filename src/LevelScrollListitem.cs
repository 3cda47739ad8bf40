/*
 * Scroll list entry whose star meshes all start hidden when it wakes.
 */
using UnityEngine;

public class LevelScrollListitem : ScrollListItem {

	public MeshRenderer[] starMeshes;
	
	void Awake()
	{
		foreach(MeshRenderer star in starMeshes)
		{
			star.gameObject.SetActiveRecursively(false);
		}
	}
}
