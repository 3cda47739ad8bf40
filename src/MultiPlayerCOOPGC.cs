// PLACEHOLDER: declarations only (from GamePlayController's receivers) so the build compiles; replace with the real class.
using UnityEngine;

public class MultiPlayerCOOPGC : MultiPlayerGC
{
	public virtual void ConfigureMuffinsGC(byte[] bytes) { }
	public virtual void PlayerTouchedGiftGCCOOP(byte[] bytes) { }
	public virtual void ReviveDeadPlayerGC(byte[] bytes) { }
}
