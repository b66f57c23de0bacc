using System.Text.RegularExpressions;

namespace ObtaTia.DocumentLibrary
{
	public static class FieldConverter
	{
		/// <summary>The display text of a field value: an enum name is split into words.</summary>
		public static string Translate(object value) => Regex.Replace(value.ToString(), "(?<=[a-z])(?=[A-Z])", " ");
	}
}
