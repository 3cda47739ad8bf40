/*
 * Shows or hides a numeric badge from a notification response. HandleSuccess expects a hashtable
 * with a "notification" entry whose "type" is "badge" and whose "value" is the count. A positive
 * count is written into badgeText, and the badge's parent is shown only while the menu button it
 * sits on is active. Any other response hides the badge, and ValueSet reports whether a count was
 * last applied.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PlayHaven;

public class PlayHavenNotifierView : MonoBehaviour {
    public string Token = "YOUR_PLAYHAVEN_TOKEN";
    public string Secret = "YOUR_PLAYHAVEN_SECRET";
    public string Placement = "more_games";

    public TextMesh badgeText;

    private bool valueSet = false;
    /// <summary>
    /// Set only when a positive count reached badgeText, even if the badge stayed hidden because
    /// its button was inactive.
    /// </summary>
    public bool ValueSet {
        get {
            return valueSet;
        }
    }

    protected Hashtable mResponseData = null;
    private ErrorHandler errorHandler;

    protected MetadataRequest request;

    void Start() {

    }

    public void HandleError(Hashtable errorData) {
        valueSet = false;
    }

    public void HandleSuccess(Hashtable responseData) {
        try {
            DebugMuffin.LogSelneren("msg received: " + responseData.toJson());

            if (responseData.Keys.Count > 0) {
                mResponseData = (Hashtable)responseData["notification"];
                string notif_type = mResponseData["type"].ToString();
                if (notif_type != null && notif_type.Equals("badge")) {
                    string data_value = mResponseData["value"].ToString();
                    // short.Parse throws on non-numeric or out-of-range text, and only
                    // a missing key (a null read) is caught here. A count of zero or less hides the
                    // badge.
                    if (data_value != null && short.Parse(data_value) > 0) {
                        // On the main menu the badge follows the single-player button; without a
                        // MainMenuView the pause menu's level-up button is used.
                        if (MainMenuView.Instance != null) {
                            if (MainMenuView.Instance.buttonSinglePlayer.gameObject.active) {
                                badgeText.transform.parent.gameObject.SetActiveRecursively(true);
                            } else {
                                badgeText.transform.parent.gameObject.SetActiveRecursively(false);
                            }
                        } else {
                            if (GamePlayController.Instance.pauseMenuController.buttonLevelUpCharacters.gameObject.active) {
                                badgeText.transform.parent.gameObject.SetActiveRecursively(true);
                            } else {
                                badgeText.transform.parent.gameObject.SetActiveRecursively(false);
                            }
                        }
                        badgeText.text = data_value;
                        valueSet = true;
                    } else {
                        badgeText.transform.parent.gameObject.SetActiveRecursively(false);
                        valueSet = false;
                    }
                } else {
                    badgeText.transform.parent.gameObject.SetActiveRecursively(false);
                    valueSet = false;
                }
            } else {
                valueSet = false;
                badgeText.transform.parent.gameObject.SetActiveRecursively(false);
            }
        } catch (System.NullReferenceException e) {
            DebugMuffin.Log("BADGE ERROR: " + e);
            badgeText.transform.parent.gameObject.SetActiveRecursively(false);
            mResponseData = null;
        }
    }

    /// <summary>
    /// Drops the stored response only; the badge and ValueSet are left as they are.
    /// </summary>
    public void Clear() {
        mResponseData = null;
    }

    private void OnDestroy() {
    }

    /// <summary>
    /// Unlike the other paths, this one tolerates an unassigned badgeText.
    /// </summary>
    public void hideBadge() {
        if (badgeText != null) {
            badgeText.transform.parent.gameObject.SetActiveRecursively(false);
        }
    }
}
