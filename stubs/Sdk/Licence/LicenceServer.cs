// Stand-in for the licence service ConditionalCompile.CheckSecurity asks: no licence is ever granted here.
using UnityEngine;

public static class LicenceServer
{
	public static bool Check(string deviceId)
	{
		Debug.Log("Licence check for device " + deviceId + ": refused");
		return false;
	}
}
