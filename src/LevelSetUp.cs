/*
 * Holds the scene references for one level layout, including the enemy, gift and spawn-point
 * pools, camera limits, music and the module controller. It hands itself to the game handler as
 * soon as it awakes.
 */
using UnityEngine;

public class LevelSetUp : MonoBehaviour {

    public Transform smallEnemiesPool;
    public Transform bigEnemiesPool;
    public Transform flyingEnemiesPool;

    public Transform XmasGiftPool;
    public Transform GoldXmasGiftPool;
    public Transform SilverXmasGiftPool;

    public Transform lavaBallsPool;
    public LavaBoss lavaBoss;
    public DoubleRainbow doubleRainbow;
    public Transform playerSpawnPointsPool;
    public Transform muffinSpawnPointsPool;

    public Transform enemySpawnPositionsPool;
    public Animation santaIsComingAnime;
    public ParticleEmitter spawnerParticleEmitter1;
    public ParticleEmitter spawnerParticleEmitter2;

    public GameObject ropeOverPit;

    public int maxEnemiesAtATime;
    public MusicManager musicManager;

    public Transform cameraLimitDown;
    public Transform cameraLimitUp;
    public Transform cameraLimitLeft;
    public Transform cameraZoomOutPoint;

    public GameObject easyLevelLayout;
    public GameObject hardLevelLayout;

    public GameObject ChimneyOFF, ChimneyON;

    public LevelModuleController moduleController;

    public Transform playerTeleportPoint;

    public Animation doorAnimation;
    public AudioClip soundSantaComing;
    public AudioClip soundDoorSlam;

    /// <summary>
    /// Runs in Awake, so GamePlayController.Handler must already be set when this object awakes.
    /// </summary>
    void Awake() {
        GamePlayController.Handler.OnLevelSetupReady(this);
    }
}
