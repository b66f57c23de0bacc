/*
 * Part of the command-line program: setup and teardown around a run, reading switch values from
 * the arguments, adding group and list targets, and loading configurations. An action or job loads
 * from a file, or by name from the published files. Each loader returns null when there is no such
 * file or it holds a configuration of the wrong kind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NativeLibrary;
using ObtaTia.DocumentLibrary;
using ObtaTia.DocumentLibrary.Publishing;
using ObtaTia.RemoteExecLibrary.DocumentConfigurations;
using RemoteExec.Properties;

namespace RemoteExecApp
{
	internal partial class RemoteExecProgram
	{
		private static InitPipeCrypt pipeCrypt;

		private static void Initialize()
		{
			// Initialize must run before Cleanup, which disposes this object.
			pipeCrypt = new InitPipeCrypt();
			DocumentTreeHelper.LoadDocumentConfigurations(typeof(RemoteExecutionConfigBase).Assembly);
		}

		private static void Cleanup()
		{
			pipeCrypt.Dispose();
		}

		/// <summary>The value of the switch at index, which moves on to it; a switch without one is an error.</summary>
		private static string GetNextArgument(string[] args, ref int index)
		{
			// Example: with args {"-x"} and index 0, 0 + 1 >= 1, so the switch has no value and
			// the error names "-x".
			if (index + 1 >= args.Length)
			{
				throw new Exception(string.Format(Resources.InvalidSwitch, args[index]));
			}
			return args[++index];
		}

		private static void AddTargetGroup(List<NetworkItem> targets, string group)
		{
			targets.Add(new NetGroupItem(group));
		}

		private static void AddTargetList(List<NetworkItem> targets, string fileName)
		{
			targets.Add(new NetListItem(fileName));
		}

		private static RemoteExecutionConfigBase Load(string fileName)
		{
			return fileName != null && File.Exists(fileName) ? DocumentTreeHelper.LoadDocument(fileName) as RemoteExecutionConfigBase : null;
		}

		private static RemoteExecutionConfigBase LoadAction(string fileName)
		{
			RemoteExecutionConfigBase config = Load(fileName);
			// A job file is refused as an action, so the caller gets null, as for a missing file.
			return config is RemoteExecutionJob ? null : config;
		}

		private static RemoteExecutionConfigBase LoadSavedAction(string name)
		{
			// FindPublishedFile may give null, and Load treats a null name like a missing file.
			return LoadAction(PublishHandler.FindPublishedFile(name));
		}

		private static RemoteExecutionConfigBase LoadJob(string fileName)
		{
			return Load(fileName) as RemoteExecutionJob;
		}

		private static RemoteExecutionConfigBase LoadSavedJob(string name)
		{
			return LoadJob(PublishHandler.FindPublishedFile(name));
		}
	}
}
