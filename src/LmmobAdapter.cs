/*
 * Handles ad-wall events and turns reported scores into level-up points. When the wall is
 * dismissed, it queries the score and requests a fresh ad. A reported score above 1 is rounded and
 * added to the "L.U.P." preference, shown in a popup and the point labels, then subtracted
 * natively. Start re-queries after two seconds, but only while the static initialized flag is
 * true.
 */
using UnityEngine;
using System.Collections;

public class LmmobAdapter : MonoBehaviour
{
	/// <summary>
	/// Static, so it is shared by every instance; Start polls only when it is true.
	/// </summary>
	static bool initialized = false;
    void Awake()
    {
    }

    void Start()
    {
		if(GConst.UseChineseLmMob){
			if(initialized){
				// Stopping first keeps a single pending poll; the string form is needed because
				// StopCoroutine by name only stops coroutines that were started by name.
				StopCoroutine("Check4PointsDelayed");
	        	StartCoroutine("Check4PointsDelayed");
			}
		}
    }

    public void ImmobOnDismissScreen()
    {
        LmmobAdWallManager.LmmobScoreQueryEx();
        LmmobAdWallManager.RequestAddEx();
    }

    public void ImmobViewDidReceivedAd(string adInfo)
    {
    }

    public void ImmobViewQueryScore(string adInfo)
    {
        DebugMuffin.LogBari("Score updated:" + adInfo);

        try
        {
            // The invariant culture makes "3.5" parse the same under any locale; a parse failure
            // goes to the catch and grants nothing.
            float score = float.Parse(adInfo, System.Globalization.CultureInfo.InvariantCulture);

            // Scores of 1 or less are ignored. For example, "2.6" adds 3 points, while 2.6 itself
            // is passed to the native subtraction.
            if (score > 1)
            {
                int points = Mathf.RoundToInt(score);
                StartCoroutine(Wait2ShowPoints(points));
                PrefsWriter.SetValueCS("L.U.P.", PrefsWriter.GetValueCS<int>("L.U.P.", 0) + points);

                if (GamePlayController.Instance != null)
                {
                    GamePlayController.Instance.PrefKeeper.LevelUpPoints = PrefsWriter.GetValueCS<int>("L.U.P.", 0);
                }
                if (GamePlayController.Exists())
                {
                    GamePlayController.Instance.pauseMenuController.RefreshPointsText();
                }
                // The main menu label is refreshed here as well.
                if (MainMenuView.Instance != null)
                {
                    MainMenuView.Instance.availablePoints.text = PrefsWriter.GetValueCS<int>("L.U.P.", 0).ToString();
                }
                
                LmmobAdWallManager.LmmobScoreSubstractEx(score);
            }
        }
        catch (System.Exception e)
        {
            Debug.Log("Error in score format: " + e.Message);
        }
    }

    public void LmmobAdWallBannerAdRemoved(string adInfo)
    {
    }

    public void LmmobAdWallDidFaildWithNetError(string adInfo)
    {

    }

    void OnApplicationPause(bool pause)
    {
    }


    IEnumerator Check4PointsDelayed()
    {
        yield return new WaitForSeconds(2);
        LmmobAdWallManager.LmmobScoreQueryEx();
    }

    /// <summary>
    /// Waits for the loading screen before showing the gameplay popup, and otherwise falls back to
    /// the main menu popup.
    /// </summary>
    IEnumerator Wait2ShowPoints(int points)
    {
        if (GamePlayController.Exists())
        {
            while (GamePlayController.Instance.LoadingScreenObject != null)
            {
                yield return null;
            }
            GamePlayController.Instance.popUpSystem.AddSimpleMessage(Language.Instance.GetText("YOU_HAVE_RECEIVED_LEVEL_UP_POINTS_SP") + " " + points.ToString(), GamePlayController.Handler.OnPopUpHideOnClickClicked, GamePlayController.Instance.popUpSystem.popupSimple, false);
            GamePlayController.Instance.popUpSystem.ShowAllMessages();
        }
        else if (MainMenuView.Instance != null)
        {
            MainMenuView.Instance.popUpWindow.SetTitle(string.Empty);
            MainMenuView.Instance.popUpWindow.SetMessage(Language.Instance.GetText("YOU_HAVE_RECEIVED_LEVEL_UP_POINTS_SP") + " " + points.ToString());
            MainMenuView.Instance.popUpWindow.SetBackGroundButtonAction(MainMenuView.Instance.OnPopUpHideClicked);
            MainMenuView.Instance.popUpWindow.gameObject.SetActiveRecursively(true);
        }
    }
}
