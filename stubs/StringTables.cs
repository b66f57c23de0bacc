// Stand-in for the programs' hidden-string tables: a lookup returns the decimal text of the number it is given.
namespace StringTable
{
	public static class StartupInitializer
	{
		public static string GetString(int id) => id.ToString();
	}
}

namespace App.Resources
{
	public static class StringResources
	{
		public static string GetString(int id) => id.ToString();
	}
}
