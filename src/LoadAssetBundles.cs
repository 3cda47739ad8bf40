using UnityEngine;

/// <summary>
/// Loader of the downloadable level scenes; the main menu keeps the download here.
/// </summary>
public class LoadAssetBundles : MonoBehaviour {
	public static WWW Download;
}
