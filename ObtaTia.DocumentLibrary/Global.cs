/*
 * Holds the console's process-wide settings, which the Init methods fill in. ApplicationName must
 * be set before RegistryPath, the folder methods or InitLogFile are used, because each builds its
 * path from it. InitApplicationDataFolder must run before InitLogFile, which places the log in
 * ApplicationDataFolder.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using Microsoft.Win32;

namespace ObtaTia.DocumentLibrary
{
	/// <summary>The console's process-wide settings: names, art, folders, registry keys and log.</summary>
	public static class Global
	{
		public static string ApplicationName;
		public static string EventLogSource;
		public static string ApplicationIcon;
		public static string ApplicationRootIcon;
		public static string ReportHeaderImage;
		public static RegistryKey MachineApplicationKey;
		public static string ApplicationDataFolder;
		public static string CommonApplicationDataFolder;
		public static string DefaultDatabase;
		public static string LogFile;
		/// <summary>The licence's modules; publishing needs one.</summary>
		public static int Edition;

		public static string RegistryPath => @"SOFTWARE\ObtaTia\" + ApplicationName;

		public static void InitEventLog(string source)
		{
			EventLogSource = source;
		}

		/// <summary>Opens the machine key for reading; it stays null until the program's settings are written.</summary>
		public static void InitRegistryKeys()
		{
			// OpenSubKey opens the key read-only and returns null when it does not exist.
			MachineApplicationKey = Registry.LocalMachine.OpenSubKey(RegistryPath);
		}

		public static void InitCulture()
		{
			Thread.CurrentThread.CurrentUICulture = CultureInfo.InstalledUICulture;
		}

		/// <summary>The stand-in controls have no texts of their own to translate.</summary>
		public static void InitCustomDevExpressLocalizer()
		{
		}

		public static void InitApplicationDataFolder()
		{
			// The per-user folder is always created, while the caller decides whether the common
			// folder is created.
			ApplicationDataFolder = CreateFolder(Environment.SpecialFolder.ApplicationData, true);
		}

		public static void InitCommonApplicationDataFolder(bool create)
		{
			CommonApplicationDataFolder = CreateFolder(Environment.SpecialFolder.CommonApplicationData, create);
			// The database path is set even when create is false, so its folder may not exist yet.
			DefaultDatabase = Path.Combine(CommonApplicationDataFolder, ApplicationName + ".db");
		}

		private static string CreateFolder(Environment.SpecialFolder root, bool create)
		{
			// For example, an ApplicationName of "X" under ApplicationData gives the folder
			// ApplicationData\ObtaTia\X.
			string folder = Path.Combine(Environment.GetFolderPath(root), "ObtaTia", ApplicationName);
			if (create)
			{
				Directory.CreateDirectory(folder);
			}
			return folder;
		}

		public static void InitLogFile()
		{
			LogFile = Path.Combine(ApplicationDataFolder, ApplicationName + ".log");
			// The writer opens in append mode, so earlier log lines are kept, and AutoFlush writes
			// each Trace call to the file at once.
			Trace.Listeners.Add(new TextWriterTraceListener(new StreamWriter(LogFile, true)));
			Trace.AutoFlush = true;
		}
	}
}
