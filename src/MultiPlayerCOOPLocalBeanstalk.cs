/// <summary>Co-op on the Beanstalk over the local network.</summary>
public class MultiPlayerCOOPLocalBeanstalk : MultiPlayerVersusBeanstalk
{
	protected override bool Coop { get { return true; } }
}
