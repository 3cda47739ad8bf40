using UnityEngine;

/// <summary>
/// Marks a place where a muffin may appear. The game mode picks one from Instantiator's
/// muffinSpawnPositions and spawns the muffin at its position.
/// </summary>
public class MuffinSpawnPoint : MonoBehaviour
{
}
