/*
 * Keeps a fire particle effect at a fixed offset from an enemy for as long as the enemy stays
 * active, then deactivates the effect's whole object.
 */
using System.Collections;
using UnityEngine;

public class StickyFireTrails : MonoBehaviour {
    public Vector3 spawnOffset = new Vector3(0f, 1.140669f, -1.248128f);
    // ---------------------------------
    private Transform xForm;
    private Transform targetEnemy;

    void Awake() {
        xForm = transform;
    }

    public void SpawnFireEffect(Transform enemyTargetToFollow) {
        targetEnemy = enemyTargetToFollow;
        StartCoroutine(StickToEnemy());
    }

    IEnumerator StickToEnemy() {
        // Clears leftover particles and, if the target is inactive at the start, gives it one
        // frame to activate before the follow loop tests it.
        GetComponent<ParticleEmitter>().ClearParticles();
        if (!targetEnemy.gameObject.active) {
            yield return null;
        }
        while (targetEnemy.gameObject.active) {
            xForm.position = targetEnemy.position + spawnOffset;
            yield return null;
        }
        gameObject.SetActiveRecursively(false);
    }
}
