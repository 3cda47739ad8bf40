/*
 * Thins a ParticleEmitter's output by device tier once in Awake. Then, while enabled, it checks
 * once a second how many enemies are active and scales emission down from the tier-adjusted
 * baseline while there are more than the threshold. Awake both scales the emitter and records the
 * result, so the crowd reduction stacks on top of the tier one.
 */
using UnityEngine;
using System.Collections;

public class ParticlesLOD : MonoBehaviour {
    public bool reduceParticleCountWhenTooManyEnemies = true;
    public int reduceParticleCountWhenEnemiesAreMoreThen = 4;
    public float particleCountPercentOnLowEnd = 0.4f;
    public float particleCountPercentOnMidEnd = 0.7f;

    private float originalMinEmission = 1.0f;
    private float originalMaxEmission = 1.0f;
    private float reduceWhenManyEnemiesMultiplier = 1.0f;

    void Awake() {
        ParticleEmitter pe = GetComponent<ParticleEmitter>();
        if (pe) {
            if (ConditionalCompile.DeviceRange == DevicePerformance.Low) {
                pe.minEmission *= particleCountPercentOnLowEnd;
                pe.maxEmission *= particleCountPercentOnLowEnd;
                reduceWhenManyEnemiesMultiplier = 0.0f;
            } else if (ConditionalCompile.DeviceRange == DevicePerformance.Mid) {
                pe.minEmission *= particleCountPercentOnMidEnd;
                pe.maxEmission *= particleCountPercentOnMidEnd;
                reduceWhenManyEnemiesMultiplier = 0.2f;
            } else {
                reduceWhenManyEnemiesMultiplier = 0.5f;
            }
            // Recorded after the tier scaling: a max of 100 on mid tier gives a baseline of 70
            // and, when crowded, 14.
            originalMinEmission = pe.minEmission;
            originalMaxEmission = pe.maxEmission;
        }
    }

    void OnEnable() {
        if (reduceParticleCountWhenTooManyEnemies) {
            // Disabling the object stops its coroutines, so the check is restarted on each enable;
            // stopping first keeps one loop running.
            StopCoroutine("CheckMaxEnemiesOnScreen");
            StartCoroutine("CheckMaxEnemiesOnScreen");
        }
    }

    IEnumerator CheckMaxEnemiesOnScreen() {
        while (true) {
            // Strictly more than the limit: with the default 4, reduction starts at 5 active
            // enemies.
            if (Instantiator.Instance.activeEnemies.Count > reduceParticleCountWhenEnemiesAreMoreThen) {
                // A fixed share of the baseline, however long it stays crowded: 0.2 on mid tier.
                // On low tier, 0 stops emission.
                particleEmitter.minEmission = originalMinEmission * reduceWhenManyEnemiesMultiplier;
                particleEmitter.maxEmission = originalMaxEmission * reduceWhenManyEnemiesMultiplier;
            } else {
                particleEmitter.minEmission = originalMinEmission;
                particleEmitter.maxEmission = originalMaxEmission;
            }
            yield return new WaitForSeconds(1);
        }
    }
}
