/// <summary>Versus on the Beanstalk over the local network (the Beanstalk rules are in MultiPlayerVersus).</summary>
public class MultiPlayerVersusBeanstalk : MultiPlayerVersus
{
}
