/*
 * Bridges to an Android Java plugin through AndroidJavaClass and AndroidJavaObject, and only while
 * GConst.UseChineseLmMob is true; otherwise the calls do nothing and return -1 or false. Awake
 * creates the Java instance and publishes this component as Instance, so every call depends on
 * Awake having run. After the offer wall opens, a two-second coroutine reads the points and adds
 * them to the "L.U.P." preference. It then refreshes the point displays, shows a popup and
 * subtracts the same amount on the Java side.
 */
using UnityEngine;
using System.Collections;



public class LmMobAndroidConnector : MonoBehaviour
{
    private AndroidJavaClass lmmoClass;
    private AndroidJavaObject lmmoInstance;
    /// <summary>
    /// Passed to the Java getInstance call in Awake, so changing it later has no effect.
    /// </summary>
    public string secret = "YOUR_APP_SECRET";    // change this with your app's secret
    public static LmMobAndroidConnector Instance;

    void Awake()
    {
		if(GConst.UseChineseLmMob){
	        lmmoClass = new AndroidJavaClass("com.lmmob.wall.sdk.demo.LmmobUnity");
	        lmmoInstance = lmmoClass.CallStatic<AndroidJavaObject>("getInstance", secret);
		}
        // Set even when the flag is off, so Instance is non-null after Awake either way.
        Instance = this;
    }

    public void ShowOfferWall()
    {
		if(GConst.UseChineseLmMob){
	        lmmoInstance.Call("showOfferWall");
	        StartCoroutine(CheckForPointsDelayed());
		}
    }

    public void ShowDeveloperAd()
    {
		if(GConst.UseChineseLmMob){
        	lmmoInstance.Call("showMessageByDeveloper");
		}
    }

    public int GetPoints()
    {
		if(GConst.UseChineseLmMob){
        	return lmmoInstance.Call<int>("getPoints");
		}
		// The value -1 means the flag is off; Check4Points treats it like zero because it is not
		// above 0.
		return -1;
    }
    
    public bool SubstractPoints(int points)
    {
    	if(GConst.UseChineseLmMob){
        	return lmmoInstance.Call<bool>("substractPoints", points);
		}
		return false;
    }

    System.Collections.IEnumerator CheckForPointsDelayed()
    {
        // Waits two seconds after opening the wall before polling for points.
        yield return new WaitForSeconds(2);
        Check4Points();
    }

    public void Check4Points()
    {
        int p = GetPoints();
        DebugMuffin.LogBari("Points found: " + p);
        if (p > 0)
        {
            StartCoroutine(Wait2ShowPoints(p));
            // Adds p to the stored total, then reads it back into PrefKeeper so the saved and
            // in-memory values agree; for example, stored 5 with p 3 gives 8.
            PrefsWriter.SetValueCS("L.U.P.", PrefsWriter.GetValueCS<int>("L.U.P.", 0) + p);
            if( GamePlayController.Instance != null ){
	            GamePlayController.Instance.PrefKeeper.LevelUpPoints = PrefsWriter.GetValueCS<int>("L.U.P.", 0);
            }
			if(GamePlayController.Exists()) {
            	GamePlayController.Instance.pauseMenuController.RefreshPointsText();
			}
            // The result of the subtraction is not checked.
            SubstractPoints(p);
        }
    }

    System.Collections.IEnumerator Wait2ShowPoints(int points)
    {
        if (GamePlayController.Exists())
        {
            // Waits frame by frame until the loading screen object is gone before adding the
            // popup.
            while (GamePlayController.Instance.LoadingScreenObject != null)
            {
                yield return null;
            }
            GamePlayController.Instance.popUpSystem.AddSimpleMessage(Language.Instance.GetText("YOU_HAVE_RECEIVED_LEVEL_UP_POINTS_SP") + " " + points.ToString(), GamePlayController.Handler.OnPopUpHideOnClickClicked, GamePlayController.Instance.popUpSystem.popupSimple, false);
            GamePlayController.Instance.popUpSystem.ShowAllMessages();
        }
        else if (MainMenuView.Instance != null)
        {
            // Falls back to the main menu popup when no gameplay controller exists; if neither is
            // present, nothing is shown.
            MainMenuView.Instance.popUpWindow.SetTitle(string.Empty);
            MainMenuView.Instance.popUpWindow.SetMessage(Language.Instance.GetText("YOU_HAVE_RECEIVED_LEVEL_UP_POINTS_SP") + " " + points.ToString());
            MainMenuView.Instance.popUpWindow.SetBackGroundButtonAction(MainMenuView.Instance.OnPopUpHideClicked);
            MainMenuView.Instance.popUpWindow.gameObject.SetActiveRecursively(true);
        }
    }
}
