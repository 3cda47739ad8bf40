/*
 * Drives the Dracula appearance: ShowDracula restarts the spawn animation and the thunder effect,
 * and each SpawnBats call picks a bat count from the muffins gathered and from how many calls this
 * showing has made.
 */
using UnityEngine;

public class Dracula : MonoBehaviour {
    
    public Thunderstrike thunderStrike;
    private Animation draculaAnime;
    private int batspawnCalls = 0;
    private bool playerDiedWhileAnimating = false;
    int[] MORE_BATS_AT = new int[] { 10, 15, 20 };
    
    void Awake()
    {
        GamePlayController.Instance.RegisterDracula(this);
        draculaAnime = animation;
    }

    /// <summary>
    /// Once set, later SpawnBats calls in this showing do nothing; ShowDracula clears it.
    /// </summary>
    public void PlayerDiedWhileAnimating()
    {
        playerDiedWhileAnimating = true;
    }

    public void ShowDracula()
    {
        batspawnCalls = 0;
        playerDiedWhileAnimating = false;
        draculaAnime.animation["Dracula_spawn_bats"].time = 0;
        draculaAnime.Play("Dracula_spawn_bats");
        thunderStrike.StartLightShow();
    }

    //Called by the animation spawn
    public void SpawnBats()
    {
        if (!playerDiedWhileAnimating)
        {
            batspawnCalls++;
            int spawnCount = 0;
            // With up to 15 muffins the first call spawns none and later calls spawn one; 16 to 20
            // muffins give one per call; above 20 the second call gives two and every other call
            // one.
            if (GamePlayController.Handler.MuffinsGathered <= MORE_BATS_AT[1])
            {
                if (batspawnCalls > 1)
                {
                    spawnCount = 1;
                }
            }
            else if (GamePlayController.Handler.MuffinsGathered <= MORE_BATS_AT[2])
            {
                spawnCount = 1;
            }
            else
            {
                if (batspawnCalls == 2)
                {
                    spawnCount = 2;
                }
                else
                {
                    spawnCount = 1;
                }
            }
            // Stopping the running horde coroutine first lets the newest count take over from an
            // unfinished spawn.
            Instantiator.Instance.StopCoroutine("SpawnFlyingHorde");
            Instantiator.Instance.StartCoroutine("SpawnFlyingHorde", spawnCount);
        }
    }
}
