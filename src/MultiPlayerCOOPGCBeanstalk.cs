/// <summary>Online co-op on the Beanstalk: the Beanstalk rules of MultiPlayerGCBeanstalk, played together.</summary>
public class MultiPlayerCOOPGCBeanstalk : MultiPlayerGCBeanstalk
{
	protected override bool Coop { get { return true; } }

	public void ConfigureMuffinsGC(byte[] bytes)
	{
		MuffinsGathered = Ints(bytes)[0];
		UpdateInGameMuffinCount();
	}
}
