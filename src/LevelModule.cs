/*
 * Holds one level piece's spawn points, camera limit and height, which LevelModuleController uses
 * when stacking pieces.
 */
using UnityEngine;

public class LevelModule : MonoBehaviour {

    public MuffinSpawnPoint[] muffinSpawnPoints;
    public Transform[] playerSpawnPoints;
    public Transform enemySpawnPoint;
    public Transform CameraLeftLimit;
    public float height;
}
