/*
 * Reads typed values from one named section of an IniFile, rescanning the whole file on every
 * lookup; ReadInt and ReadBool build on ReadString.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace NativeLibrary
{
	public partial class IniFileSection
	{
		private IniFile _iniFile;
		private string _sectionName;
		public string SectionName
		{
			get
			{
				return _sectionName;
			}
		}
		public IniFileSection(IniFile iniFile, string sectionName)
		{
			_iniFile = iniFile;
			_sectionName = sectionName;
		}
		public string ReadString(string valueName)
		{
			return ReadString(valueName, null);
		}
		/// <summary>
		/// Reads the file anew on each call; section and value names ignore case.
		/// </summary>
		public string ReadString(string valueName, string defaultValue)
		{
			// Lines before the first header belong to no section, and each header line resets the
			// flag, so a later repeat of the same section header is searched too.
			bool inSection = false;
			foreach (string line in File.ReadAllLines(_iniFile.FileName))
			{
				string text = line.Trim();
				if (text.StartsWith("[") && text.EndsWith("]"))
				{
					inSection = string.Equals(text.Substring(1, text.Length - 2).Trim(), _sectionName, StringComparison.OrdinalIgnoreCase);
				}
				else if (inSection && text.IndexOf('=') > 0
					&& string.Equals(text.Substring(0, text.IndexOf('=')).Trim(), valueName, StringComparison.OrdinalIgnoreCase))
				{
					// A name must have at least one character before the '=', and the first
					// matching line wins; for "a = b=c", the name a yields "b=c".
					return text.Substring(text.IndexOf('=') + 1).Trim();
				}
			}
			return defaultValue;
		}
		public int ReadInt(string valueName, int defaultValue)
		{
			int value;
			// A missing or unparsable value gives defaultValue, because int.TryParse returns false
			// for null.
			return int.TryParse(ReadString(valueName, null), out value) ? value : defaultValue;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public bool ReadBool(string valueName, [MarshalAs(UnmanagedType.U1)] bool defaultValue)
		{
			// Only a stored value of exactly 1 reads as true: "2" gives false, while "yes" fails
			// to parse and falls back to defaultValue.
			return ReadInt(valueName, defaultValue ? 1 : 0) == 1;
		}
	}
}
