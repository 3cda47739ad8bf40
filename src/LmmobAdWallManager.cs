/*
 * Declares native functions linked into the player ("__Internal") and wraps them with a fixed key
 * and entrance id. Initialization passes the name of the callback object and immediately requests
 * a view. Showing the wall attaches the view to its parent before displaying it.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class LmmobAdWallManager
{

    [DllImport("__Internal")]
    static extern void InitializeImmob(string entranceid, string delegateObject, string key);

    [DllImport("__Internal")]
    static extern void RequestImmobView(string key);

    [DllImport("__Internal")]
    static extern void DisplayImmobView(string key);

    [DllImport("__Internal")]
    public static extern void ImmobAddAdViewOntoParentView(string key);

    [DllImport("__Internal")]
    static extern void ImmobScoreQuery(string entranceid, string accountId, string key);

    [DllImport("__Internal")]
    static extern void ImmobScoreSubstract(double score, string entranceId, string accountId, string key);


    /// <summary>
    /// Every native call uses this same key, which ties them all to one ad view.
    /// </summary>
    static string key = "AdWall";
    static string id = "YOUR_ENTRANCE_ID";


    public static void InitializeLmmobAdWallEx(string delegateObject)
    {
        InitializeImmob(id, delegateObject, key);
        RequestImmobView(key);
    }

    public static void RequestAddEx()
    {
        RequestImmobView(key);
    }

    /// <summary>
    /// autoDismissInterval is not used.
    /// </summary>
    public static void ShowLmmobAdWallEx(float autoDismissInterval)
    {
        DisplayAddWall();
    }

    public static void LmmobScoreQueryEx()
    {
        // The account id is passed as null, and no result is returned here.
        ImmobScoreQuery(id, null, key);
    }

    public static void LmmobScoreSubstractEx(double score)
    {
        ImmobScoreSubstract(score, id, null, key);
    }

    internal static void DisplayAddWall()
    {
        ImmobAddAdViewOntoParentView(key);
        DisplayImmobView(key);
    }
}
