// Stand-in for the Prime31 iCloud plugin's key-value store (iCloudBinding). There is no Apple service and no iCloud
// account here, so the store starts empty on every run.
using System.Collections.Generic;

public static class iCloudBinding
{
	static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

	public static bool hasKey(string key) { return ints.ContainsKey(key); }

	public static int intForKey(string key)
	{
		int value;
		ints.TryGetValue(key, out value);
		return value;
	}
}
