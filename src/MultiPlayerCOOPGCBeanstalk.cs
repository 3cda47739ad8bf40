/// <summary>Online co-op on the Beanstalk: the Beanstalk rules of MultiPlayerGCBeanstalk, played together.</summary>
public class MultiPlayerCOOPGCBeanstalk : MultiPlayerGCBeanstalk
{
	protected override bool Coop { get { return true; } }
}
