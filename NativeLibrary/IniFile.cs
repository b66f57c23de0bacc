/*
 * Holds the path of an INI file and hands out IniFileSection readers over it; the file is checked
 * to exist only at construction, and GetSection does not check that the section exists.
 */
using System;
using System.IO;

namespace NativeLibrary
{
	public class IniFile
	{
		private string _fileName;
		public string FileName
		{
			get
			{
				return _fileName;
			}
		}
		public IniFile(string fileName)
		{
			if (!File.Exists(fileName))
			{
				throw new Exception("File not found");
			}
			_fileName = fileName;
		}
		public IniFileSection GetSection(string sectionName)
		{
			return new IniFileSection(this, sectionName);
		}
	}
}
