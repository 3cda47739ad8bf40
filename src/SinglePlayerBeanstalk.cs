using UnityEngine;

/// <summary>
/// The endless climb (scene 10): modules stack up as the player climbs, and the score is the
/// height reached in metres.
/// </summary>
public class SinglePlayerBeanstalk : SinglePlayer
{
	public override int MuffinsGathered
	{
		get { return (int)HeightReached; }
	}

	public override void UpdateInGameMuffinCount()
	{
		gpc.inGameMuffinCount.SetText((int)HeightReached + "m");
	}

	public override void SpawnLevelModule()
	{
		gpc.LevelModuleController.SpawnModule();
	}

	/// <summary>Back to the first module, with the two above it stacked.</summary>
	protected override void StartNewRound()
	{
		gpc.ResetToInitialPlayerSpawnPosition();
		gpc.LevelModuleController.ResetToInitialState();
		SpawnLevelModule();
		SpawnLevelModule();
		base.StartNewRound();
	}

	/// <summary>The climb goes on from the spawn points of the modules on screen.</summary>
	public override void OnPlayerFallThroughHole(PlayerController pc, Vector3 respawnPosition)
	{
		base.OnPlayerFallThroughHole(pc, gpc.GetRndSpawnPosition());
	}
}
