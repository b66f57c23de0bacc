/*
 * Runs each command-line argument in turn as a remote execution document. An argument is a file
 * path when that file exists, otherwise the name of a published document. A document that is
 * missing or not a RemoteExecutionConfigBase gets a message instead. Each found document goes to a
 * RemoteExecutionEngine, and every item status it then holds is printed.
 */
using System;
using System.IO;
using ObtaTia.DocumentLibrary;
using ObtaTia.DocumentLibrary.Publishing;
using ObtaTia.RemoteExecLibrary.DocumentConfigurations;
using ObtaTia.RemoteExecLibrary.RemoteExecuter;

namespace ObtaTia.RemoteExecLibrary
{
	/// <summary>Runs the configuration files, or the published actions or jobs, that the arguments name.</summary>
	public class CommandLineBase
	{
		private readonly string[] args;

		public CommandLineBase(string[] args)
		{
			this.args = args;
		}

		public void Execute()
		{
			foreach (string name in args)
			{
				string fileName = File.Exists(name) ? name : PublishHandler.FindPublishedFile(name);
				RemoteExecutionConfigBase config = fileName == null ? null : DocumentTreeHelper.LoadDocument(fileName) as RemoteExecutionConfigBase;
				if (config == null)
				{
					Console.WriteLine("No action or job is named {0}.", name);
					continue;
				}
				RemoteExecutionEngine engine = new RemoteExecutionEngine(config, null);
				engine.ExecuteOperation();
				foreach (ExecutionItemStatus item in engine.Items.Values)
				{
					Console.WriteLine(item);
				}
			}
		}
	}
}
