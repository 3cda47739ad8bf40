/*
 * Player character that freezes enemies in pooled ice cubes and, from level 1 up, builds an ice
 * wall after each shot. Initialize creates the three pools, so the spawn methods need it to have
 * run first. StartShooting checks the reload time and the shooting flag, fires through the base
 * class, then restarts BuildWallCR. That coroutine waits out the shoot animation, then plays the
 * looping sound, the particle emitters and the build animation for buildLength seconds. If the
 * player moves it aborts; otherwise it spawns a wall and fades the animation out. StopShooting and
 * the movement check both cancel the build and set buildingInterrupted.
 */
using UnityEngine;
using System.Collections;

public class SnowMan : PlayerType {

    //SnowMan params
    public AudioClip buildWallSound;
    public ParticleEmitter buildWallEmitter;
    public Transform smallIceCubesPool;
    public Transform largeIceCubesPool;
    public Transform iceWallsPool;

    /// <summary>
    /// These pools stay null until Initialize builds them from the pool transforms.
    /// </summary>
    ObjectPool<IceCube> smallIceCubes;
    ObjectPool<IceCube> largeIceCubes;
    ObjectPool<IceWall> iceWalls;
    
    /// <summary>
    /// Can be overridden through the write-only AnimBuildWall property.
    /// </summary>
    private string animBuildWall = "BuildWall";
    private float buildLength = 1f;
    private const float SHOOT_ANIM_LENGTH = 0.5f;
    private const float WALL_SPAWN_XOFFSET = 1.5f;
    /// <summary>
    /// Cleared at each new shot and set by StopShooting or by the movement check, so a cancelled
    /// build never spawns a wall.
    /// </summary>
    private bool buildingInterrupted = false;

    #region POLLS METHODS


    public override void Initialize(CharacterType aPlayerType, Transform aAmmoSpawnPosition, PlayerController aOwner)
    {
        base.Initialize(aPlayerType, aAmmoSpawnPosition, aOwner);
        smallIceCubes = new ObjectPool<IceCube>(smallIceCubesPool);
        largeIceCubes = new ObjectPool<IceCube>(largeIceCubesPool);
        iceWalls = new ObjectPool<IceWall>(iceWallsPool);
    }

    #endregion

    #region PROPERTIES

    public string AnimBuildWall
    {
        set { animBuildWall = value; }
    }

    #endregion

    #region PUBLIC METHODS

    public override void StartShooting()
    {

        // Both the reload time, measured in fixed time, and the shooting flag must allow the shot.
        if (Time.fixedTime - lastShootTime > WeaponReloadTime && !shooting)
        {

            // Reset the timer to 0
            anim[AnimShoot].time = 0f;

            // Apply weapon recoil
            owner.ApplyWeaponRecoil();

            // Play the shooting sound, start the shooting animation and trigger some events                        
            base.StartShooting();


            // Cleared before the build starts, so a flag left from an earlier cancelled build does
            // not block this wall.
            buildingInterrupted = false;

            // Build the ice wall
            if (CharacterLevel > 0)
            {
                // Restarting the coroutine ensures only one wall build runs at a time.
                StopCoroutine("BuildWallCR");
                StartCoroutine("BuildWallCR");
            }

        }

    }

    public override void StopShooting()
    {
        // Undoes each effect BuildWallCR may have started: the animation, the emitters and the
        // looping sound.
        StopCoroutine("BuildWallCR");
        anim.Stop(animBuildWall);
        StartWallEmitter(false);
        AudioUtils.StopLoopingSound(owner.CachedAudioSource, buildWallSound);
        buildingInterrupted = true;
        base.StopShooting();
    }
    #endregion

    #region SnowMan INTERFACE METHODS

    /// <summary>
    /// Takes the next small cube from the pool, moves it onto the enemy, activates it and freezes
    /// the enemy for frostLength.
    /// </summary>
    public void SpawnSmallIceCube(EnemyModel enemy, float frostLength, PlayerController pc)
    {
        IceCube ice = smallIceCubes.GetNextObject();
        ice.transform.position = enemy.XForm.position;
        ice.gameObject.SetActiveRecursively(true);
        ice.FreezeEnemy(enemy, frostLength, owner);
    }

    /// <summary>
    /// Same as the small cube, but drawn from the large pool.
    /// </summary>
    public void SpawnLargeIceCube(EnemyModel enemy, float frostLength, PlayerController pc)
    {
        IceCube ice = largeIceCubes.GetNextObject();
        ice.transform.position = enemy.XForm.position;
        ice.gameObject.SetActiveRecursively(true);
        ice.FreezeEnemy(enemy, frostLength, owner);
    }

    public void SpawnIceWall(Vector3 position, int lvl)
    {
        IceWall wall = iceWalls.GetNextObject();
        // Nothing is spawned if the pool returns no wall.
        if (wall)
        {
            wall.gameObject.SetActiveRecursively(true);
            wall.transform.position = position;
            wall.GrowOutOfPlatform(position, lvl);
        }
    }

    #endregion

    #region INTERFACE METHODS

    public override void ShowMesh()
    {
        base.ShowMesh();
        buildWallEmitter.gameObject.SetActiveRecursively(true);
    }

    public override void HideMesh()
    {
        base.HideMesh();
        buildWallEmitter.gameObject.SetActiveRecursively(false);
    }

    #endregion

    #region PRIVATE METHODS

    /// <summary>
    /// Waits SHOOT_ANIM_LENGTH, runs the build effects for buildLength seconds, then spawns the
    /// wall and fades out, unless the player moves first.
    /// </summary>
    private IEnumerator BuildWallCR()
    {
        // Wait for the animation to know when to grow the wall
        yield return new WaitForSeconds(SHOOT_ANIM_LENGTH);

        if (buildWallSound)
            AudioUtils.PlayLoopingSound(owner.CachedAudioSource, buildWallSound);

        if (anim[animBuildWall])
            anim[animBuildWall].time = 0;

        // Start the emitter
        StartWallEmitter(true);

        // Cache the position of the player
        Vector3 playerPos = owner.XForm.position;

        // Anim

        if (anim[animBuildWall])
            anim.CrossFade(animBuildWall, 0.1f);

        // Wait until the animation is finished
        float timer = buildLength;
        while (timer > 0)
        {
            // A squared distance above 0.1 means the player moved more than about 0.32 units since
            // the build began, which cancels it.
            if (Mathf.Abs(Vector3.SqrMagnitude((playerPos - owner.XForm.position))) > 0.1f)
            {
                anim.Stop(animBuildWall);
                StartWallEmitter(false);
                AudioUtils.StopLoopingSound(owner.CachedAudioSource, buildWallSound);
                buildingInterrupted = true;
                yield break;
            }

            yield return null;

            timer -= Time.deltaTime;
        }

        // dir is minus the sign of scale.x. With scale.x = 1 the ray points left, and the wall
        // spawns 1.5 units to the left of the player.
        if (!buildingInterrupted)
        {
            // Create the wall in front of the modelPlayer
            float dir = -Mathf.Sign(owner.CurrentPlayerType.transform.localScale.x);
            // Checks only the level layer within the spawn offset in the facing direction; when something
            // is hit, the wall is placed at the player instead of ahead.
            bool insideLevel = Physics.Raycast(owner.XForm.position, new Vector3(dir, 0, 0), WALL_SPAWN_XOFFSET, 1 << PhysicsLayer.LEVEL);

            // Spawn the ice wall
            if (!insideLevel)
                SpawnIceWall(owner.XForm.position - Mathf.Sign(owner.CurrentPlayerType.transform.localScale.x) * WALL_SPAWN_XOFFSET * Vector3.right, characterLevel);
            else
                SpawnIceWall(owner.XForm.position, characterLevel);

            // Fade out the animation
            StopCoroutine("FadeOutAnim");
            // The sound and emitters stop only once the 0.2-second fade has finished.
            yield return StartCoroutine("FadeOutAnim");

            AudioUtils.StopLoopingSound(owner.CachedAudioSource, buildWallSound);

            // Stop the emitters
            StartWallEmitter(false);
        }
    }

    /// <summary>
    /// GetComponentsInChildren includes buildWallEmitter itself, so its own emission is toggled
    /// along with its children.
    /// </summary>
    void StartWallEmitter(bool start)
    {
        ParticleEmitter[] puffsList = buildWallEmitter.GetComponentsInChildren<ParticleEmitter>();
        foreach (ParticleEmitter puffs in puffsList)
        {
            puffs.emit = start;
        }
    }

    private IEnumerator FadeOutAnim()
    {
        // The weight falls linearly from 1 to 0 over 0.2 seconds. For example, at timer 0.1 the
        // weight is 0.5.
        float timer = 0.2f;
        while (timer > 0)
        {
            if (anim[animBuildWall])
                anim[animBuildWall].weight = Mathf.Lerp(0, 1, timer / 0.2f);
            timer -= Time.deltaTime;
            yield return null;
        }
        anim.Stop(animBuildWall);
    }



    #endregion

    #region CLEANUP METHODS

    /// <summary>
    /// Breaks apart every wall in the pool that is still active, and leaves inactive walls alone.
    /// </summary>
    internal void ClearIceWalls()
    {
        foreach (IceWall wall in iceWalls.Items)
        {
            if (wall.gameObject.active)
                wall.BreakApart();
        }
    }

    #endregion
    
}
