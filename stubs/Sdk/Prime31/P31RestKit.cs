// Stand-in for Prime31's P31RestKit: the Hashtable.toJson extension (PlayHavenNotifierView logs a response
// with it), handed on to System.Text.Json, and the kit's namespaces, which the scripts import without using.
using System.Collections;
using System.Text.Json;

public static class P31HashtableExtensions
{
	public static string toJson(this Hashtable table) { return JsonSerializer.Serialize(table); }
}

namespace P31RestKit { static class Imported { } }
namespace P31RestKit.JSON { static class Imported { } }
namespace P31RestKit.OpenFeint { static class Imported { } }
