// PLACEHOLDER: declarations only (from GamePlayController's receivers) so the build compiles; replace with the real class.
using UnityEngine;

public class MultiPlayerGCBeanstalk : MultiPlayerGC
{
	public virtual void ForceEnterDeathScreenGC(byte[] bytes) { }
	public virtual void PlayerDiedBSGC(byte[] bytes) { }
	public virtual void ResetToInitialStateAckGC(byte[] bytes) { }
	public virtual void ResetToInitialStateGC(byte[] bytes) { }
	public virtual void SetRemoteHeightGC(byte[] bytes) { }
	public virtual void SpawnPlatformGC(byte[] bytes) { }
}
