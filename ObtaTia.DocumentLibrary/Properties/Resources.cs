/*
 * Fixed user-facing texts; UnknownDocument is a format string whose {0} takes the file name.
 */
namespace ObtaTia.DocumentLibrary.Properties
{
	public static class Resources
	{
		public const string Information = "Information";
		public const string EnterpriseRequired = "Publishing needs the Enterprise edition.";
		public const string NoName = "The document has no name.";
		public const string Loading = "Loading...";
		public const string UnknownDocument = "The file holds no known document: {0}";
	}
}
