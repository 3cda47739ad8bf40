/*
 * Passes any layer-10 collider to the game mode's OnPlayerEnterPortal while the portal is active.
 * StartDeactivationTimer turns it off for GConst.PORTAL_DEACTIVATION_TIMEOUT seconds, plays the
 * appear animation in the final 0.1 s and re-enables the portal only once that animation stops.
 */
using UnityEngine;
using System.Collections;

public class Portal : MonoBehaviour {
    public Animation portalAnimation;
    public AudioClip soundPlayerEnterPortal;
    public bool activ = true;

    void Awake() {
        GamePlayController.Instance.RegisterPortals(this);
    }

    void OnTriggerEnter(Collider col) {
        // Layer 10 objects are treated as players; only the one the controller holds as
        // playerController also gets the fast camera move.
        if (activ && col.gameObject.layer == 10) {
            PlayerController pController = col.gameObject.GetComponent<PlayerController>();

            AudioUtils.PlayClipAtPoint(soundPlayerEnterPortal, col.transform.position);
            GamePlayController.Handler.OnPlayerEnterPortal(pController, this);
            if (GamePlayController.Instance.playerController == pController) {
                GamePlayController.Instance.currCamera.GetComponent<Camera2D>().StartCoroutine("MoveFastForNow", GConst.PORTAL_DISTANCE_FRAMECOUNT);
            }
        }
    }

    void OnTriggerStay(Collider col) {
        // Repeats the sound and handler call on every physics step while a player stays inside and
        // the portal is active.
        if (activ && col.gameObject.layer == 10) {
            AudioUtils.PlayClipAtPoint(soundPlayerEnterPortal, col.transform.position);
            GamePlayController.Handler.OnPlayerEnterPortal(col.gameObject.GetComponent<PlayerController>(), this);
        }
    }

    public void StartDeactivationTimer() {
        activ = false;
        StopCoroutine("DeactivationTimer");
        StartCoroutine("DeactivationTimer");
    }

    IEnumerator DeactivationTimer() {
        portalAnimation.Play("disappear");
        bool animStarted = false;

        float timer = GConst.PORTAL_DEACTIVATION_TIMEOUT;
        portalAnimation.gameObject.SetActiveRecursively(false);
        while (timer > 0) {
            yield return null;
            timer -= Time.deltaTime;
            // If the timeout is under 0.1 s, appear starts on the first frame after the call.
            if (timer < 0.1f && !animStarted) {
                portalAnimation.gameObject.SetActiveRecursively(true);
                portalAnimation.Play("appear");
                animStarted = true;
            }
        }

        // activ stays false until the appear clip stops.
        while (portalAnimation.isPlaying) {
            yield return null;
        }
        activ = true;
        portalAnimation.Play("spin");
    }

    void ForceReactivate() {
        StopCoroutine("DeactivationTimer");
        // Only the flag is reset; the animation object and clip stay as the timer left them.
        activ = true;
    }
}
