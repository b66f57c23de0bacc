/*
 * Keeps product identity, path schemes, shell launching and list-item value rules in static state.
 * ServerVersion derives its name, version and build date from Product and the running assembly.
 * UserSettingsRepository stores a ListBehaviors under a key made of item kind and value name.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace ObtaTia.DocumentLibrary.Services
{
	public static class ServerVersion
	{
		public enum Products
		{
			RemoteExecute
		}

		public static Products Product;

		/// <summary>
		/// Translate splits the enum name into words, so RemoteExecute gives Remote Execute
		/// Console.
		/// </summary>
		public static string ProductFullName => FieldConverter.Translate(Product) + " Console";

		public static string Version => typeof(ServerVersion).Assembly.GetName().Version.ToString(2);

		/// <summary>
		/// The date the assembly file was last written, in the current culture's short form.
		/// </summary>
		public static string BuildDate => File.GetLastWriteTime(typeof(ServerVersion).Assembly.Location).ToShortDateString();
	}

	/// <summary>The URI schemes of configuration paths.</summary>
	public static class ApplicationPathHandler
	{
		public static string Scheme;
		public static string[] AlternateSchemes = new string[0];
	}

	public static class FileHandler
	{
		/// <summary>Hands a file or address to the program the shell opens it with; a failure is traced, not thrown.</summary>
		public static bool TryInvokeExternalProgram(string target)
		{
			try
			{
				Process.Start(target);
				return true;
			}
			catch (Exception e)
			{
				Trace.TraceError(e.ToString());
				return false;
			}
		}
	}
}

namespace ObtaTia.DocumentLibrary.Configuration
{
	public static class Identifier
	{
		public const string FormName_MainForm = "MainForm";
	}

	/// <summary>How each saved list item's values are kept.</summary>
	public static class UserSettingsRepository
	{
		public static readonly System.Collections.Generic.Dictionary<string, ctrlGoto.ListItem.ListBehaviors> Behaviors =
			new System.Collections.Generic.Dictionary<string, ctrlGoto.ListItem.ListBehaviors>();

		public static void AddBehavior(ctrlGoto.ListItem.ListItemKind kind, string valueName, ctrlGoto.ListItem.ListBehaviors behavior, bool replace)
		{
			// The key joins kind and value name, so SQLConnection with Server gives
			// SQLConnection.Server; without replace, the first behavior stored for a key stays.
			string key = kind + "." + valueName;
			if (replace || !Behaviors.ContainsKey(key))
			{
				Behaviors[key] = behavior;
			}
		}
	}
}

namespace ObtaTia.DocumentLibrary.ctrlGoto
{
	public class ListItem
	{
		public enum ListItemKind
		{
			SQLConnection
		}

		public enum ListBehaviors
		{
			KeepOne,
			JoinMultiple
		}
	}
}
