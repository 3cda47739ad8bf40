/*
 * Each time the object is enabled, rewinds and plays its Animation. After the default clip's
 * length it deactivates the object and its children, and stopping the named coroutine first keeps
 * only one timer running.
 */
using UnityEngine;
using System.Collections;

public class AutoAnimationPlayer : MonoBehaviour {

    private Animation anim;

    void Awake() {
        anim = animation;
    }

    void OnEnable() {
        if (anim) {
            anim.Rewind();
            anim.Play();
            StopCoroutine("HideObjectAfterAnimationCompletes");
            StartCoroutine("HideObjectAfterAnimationCompletes");
        }
    }

    IEnumerator HideObjectAfterAnimationCompletes() {
        yield return new WaitForSeconds(anim.clip.length);
        gameObject.SetActiveRecursively(false);
    }

}
