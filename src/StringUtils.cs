/// <summary>
/// Parameters of the peer messages travel as one comma-separated string.
/// </summary>
public static class StringUtils {
	
	public static string GetCommaSeparatedParams(object[] parameters) {
		return string.Join(",", parameters);
	}
	
	public static string[] GetStringParamsFromString(string data) {
		return data.Split(',');
	}
	
	/// <summary>
	/// An IPv4 address in dotted form: four numbers from 0 to 255.
	/// </summary>
	public static bool IsValidIP(this string address) {
		string[] parts = address.Split('.');
		if (parts.Length != 4) {
			return false;
		}
		foreach (string part in parts) {
			if (part.Length == 0 || part.Length > 3) {
				return false;
			}
			foreach (char c in part) {
				if (c < '0' || c > '9') {
					return false;
				}
			}
			if (int.Parse(part) > 255) {
				return false;
			}
		}
		return true;
	}
}
