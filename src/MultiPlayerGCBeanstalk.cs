/// <summary>
/// Online versus on the Beanstalk: both climb the modules the server stacks; the score is the
/// height reached, and a player out of lives leaves the other in sudden death (see MultiPlayerVersus).
/// </summary>
public class MultiPlayerGCBeanstalk : MultiPlayerGC
{
}
