/*
 * Runs an endless slideshow of four screenshot groups in a fixed order: windmill, castle, ghost
 * town, lava. For each group the screenshot appears, then its two monster thumbnails 0.2 seconds
 * apart, then a pop sound plays. The group stays up for two seconds and is then hidden before the
 * next group. OnEnable hides all twelve objects and restarts the coroutine, so each time the
 * component is enabled the show begins again at the windmill group. The waits use WaitForSeconds,
 * so they follow the game's time scale.
 */
using System.Collections;
using UnityEngine;

public class PopUpScreenshotsLevels : MonoBehaviour
{
	public AudioClip soundPop;
	public Button buttonGetFullVersion;
	public Button buttonUnlockAllLevels;
	public Button buttonDismissPopup;
	public TextMesh buyLevelsText;
	public GameObject screenShotWindmill;
	public GameObject thumbWindmillMonster1;
	public GameObject thumbWindmillMonster2;
	public GameObject screenShotCastle;
	public GameObject thumbCastleMonster1;
	public GameObject thumbCastleMonster2;
	public GameObject screenShotGhostTown;
	public GameObject thumbGhostTownMonster1;
	public GameObject thumbGhostTownMonster2;
	public GameObject screenShotLava;
	public GameObject thumbLavaMonster1;
	public GameObject thumbLavaMonster2;
	
	/// <summary>
	/// One pass takes 4 × (0.2 + 0.2 + 2) = 9.6 seconds of scaled time. The loop never exits by
	/// itself and ends only through StopCoroutine or when the object is disabled.
	/// </summary>
	private IEnumerator SlideShowScreenshots()
	{
		do
		{
			// Hides the lava group that the previous pass left visible. On the first pass OnEnable
			// has already hidden it, so these calls change nothing.
			screenShotLava.gameObject.SetActiveRecursively(false);
			thumbLavaMonster1.gameObject.SetActiveRecursively(false);
			thumbLavaMonster2.gameObject.SetActiveRecursively(false);

			screenShotWindmill.gameObject.SetActiveRecursively(true);
			yield return new WaitForSeconds(0.2f);
			thumbWindmillMonster1.gameObject.SetActiveRecursively(true);
			yield return new WaitForSeconds(0.2f);
			thumbWindmillMonster2.gameObject.SetActiveRecursively(true);
			// The sound plays once, after both thumbnails of the group are visible.
			AudioUtils.PlayClipAtPoint(soundPop, base.transform.position);
			yield return new WaitForSeconds(2f);
			screenShotWindmill.gameObject.SetActiveRecursively(false);
			thumbWindmillMonster1.gameObject.SetActiveRecursively(false);
			thumbWindmillMonster2.gameObject.SetActiveRecursively(false);

			screenShotCastle.gameObject.SetActiveRecursively(true);
			yield return new WaitForSeconds(0.2f);
			thumbCastleMonster1.gameObject.SetActiveRecursively(true);
			yield return new WaitForSeconds(0.2f);
			thumbCastleMonster2.gameObject.SetActiveRecursively(true);
			AudioUtils.PlayClipAtPoint(soundPop, base.transform.position);
			yield return new WaitForSeconds(2f);
			screenShotCastle.gameObject.SetActiveRecursively(false);
			thumbCastleMonster1.gameObject.SetActiveRecursively(false);
			thumbCastleMonster2.gameObject.SetActiveRecursively(false);

			screenShotGhostTown.gameObject.SetActiveRecursively(true);
			yield return new WaitForSeconds(0.2f);
			thumbGhostTownMonster1.gameObject.SetActiveRecursively(true);
			yield return new WaitForSeconds(0.2f);
			thumbGhostTownMonster2.gameObject.SetActiveRecursively(true);
			AudioUtils.PlayClipAtPoint(soundPop, base.transform.position);
			yield return new WaitForSeconds(2f);
			screenShotGhostTown.gameObject.SetActiveRecursively(false);
			thumbGhostTownMonster1.gameObject.SetActiveRecursively(false);
			thumbGhostTownMonster2.gameObject.SetActiveRecursively(false);

			// The lava group is left showing after its wait; the top of the next pass hides it.
			screenShotLava.gameObject.SetActiveRecursively(true);
			yield return new WaitForSeconds(0.2f);
			thumbLavaMonster1.gameObject.SetActiveRecursively(true);
			yield return new WaitForSeconds(0.2f);
			thumbLavaMonster2.gameObject.SetActiveRecursively(true);
			AudioUtils.PlayClipAtPoint(soundPop, base.transform.position);
			yield return new WaitForSeconds(2f);

		}while(true);
	}
	
	private void OnEnable()
	{
		// The reset and restart happen only when the lava screenshot is assigned; otherwise
		// enabling does nothing here.
		if (screenShotLava)
		{
			this.screenShotWindmill.gameObject.SetActiveRecursively(false);
            this.thumbWindmillMonster1.gameObject.SetActiveRecursively(false);
            this.thumbWindmillMonster2.gameObject.SetActiveRecursively(false);
            this.screenShotCastle.gameObject.SetActiveRecursively(false);
            this.thumbCastleMonster1.gameObject.SetActiveRecursively(false);
            this.thumbCastleMonster2.gameObject.SetActiveRecursively(false);
            this.screenShotGhostTown.gameObject.SetActiveRecursively(false);
            this.thumbGhostTownMonster1.gameObject.SetActiveRecursively(false);
            this.thumbGhostTownMonster2.gameObject.SetActiveRecursively(false);
            this.screenShotLava.gameObject.SetActiveRecursively(false);
            this.thumbLavaMonster1.gameObject.SetActiveRecursively(false);
            this.thumbLavaMonster2.gameObject.SetActiveRecursively(false);
			// The coroutine is started by name, so StopCoroutine with the same name can stop it.
			// Stopping first keeps a single slideshow running across repeated enables.
			base.StopCoroutine("SlideShowScreenshots");
			base.StartCoroutine("SlideShowScreenshots");
		}
	}
}
