/// <summary>
/// Online co-op: both players chase the server's muffin and count it together; a player out of
/// lives comes back when his partner takes a muffin, and the round ends when both are out.
/// </summary>
public class MultiPlayerCOOPGC : MultiPlayerGC
{
	protected override bool Coop { get { return true; } }

	/// <summary>The shared muffin count, as the server has it.</summary>
	public void ConfigureMuffinsGC(byte[] bytes)
	{
		MuffinsGathered = Ints(bytes)[0];
		UpdateInGameMuffinCount();
	}
}
