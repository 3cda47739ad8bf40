/// <summary>
/// Online co-op: both players chase the server's muffin and count it together; a player out of
/// lives comes back when his partner takes a muffin, and the round ends when both are out.
/// </summary>
public class MultiPlayerCOOPGC : MultiPlayerGC
{
	protected override bool Coop { get { return true; } }
}
