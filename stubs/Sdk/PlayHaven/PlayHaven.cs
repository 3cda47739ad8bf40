// Stand-in for the PlayHaven SDK (promotions badge): the request and error-handler types
// PlayHavenNotifierView keeps as fields. Nothing in the scripts sends a request; the notification reaches
// the view's HandleSuccess/HandleError.
namespace PlayHaven
{
	public class MetadataRequest { }
	public class ErrorHandler { }
}
