/*
 * Defines the remote execution documents and the two top-level tree folders that hold them once
 * published. Each action type and the job derive from RemoteExecutionConfigBase, which carries the
 * targets and the NoLogs and Console flags. A job holds actions in its Actions list. ActionsFolder
 * and JobsFolder differ only in which documents Accepts lets in.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using ObtaTia.DocumentLibrary;
using ObtaTia.DocumentLibrary.DocumentConfigurations;
using ObtaTia.DocumentLibrary.Documents;

namespace ObtaTia.RemoteExecLibrary.DocumentConfigurations
{
	public enum RemoteExecFolderEnumeration
	{
		Actions,
		Jobs
	}

	public enum ContextEnum
	{
		System,
		User,
		Interactive
	}

	public enum CopyModeType
	{
		NoCopy,
		CopyFile,
		CopyFolder
	}

	public enum SystemActionType
	{
		Reboot,
		Shutdown,
		PowerOff,
		Logoff,
		Lock,
		Standby
	}

	public enum ExecutionMode
	{
		Always,
		NoUserLoggedOn
	}

	public enum NotifyMode
	{
		None,
		Notify,
		AskUser
	}

	public enum WaitEnd
	{
		Wait,
		NoWait
	}

	public interface ITargetConfig
	{
		NetworkItem[] TargetItems { get; set; }
	}

	/// <summary>A remote execution document: an action, or a job of actions, and its targets.</summary>
	[XmlInclude(typeof(FileExecutionTargetConfig)), XmlInclude(typeof(PopupTargetConfig)), XmlInclude(typeof(SystemActionTargetConfig))]
	public abstract class RemoteExecutionConfigBase : Common
	{
		public bool NoLogs { get; set; }
		/// <summary>The program's console output is the result, and the command line lists each computer.</summary>
		public bool Console { get; set; }
		/// <summary>
		/// Each item may be a computer, domain, group or list file; NetworkItem's XmlInclude lets
		/// the serializer keep which kind it is.
		/// </summary>
		public NetworkItem[] TargetItems { get; set; }
	}

	public class FileExecutionTargetConfig : RemoteExecutionConfigBase, ITargetConfig
	{
		public string FileName { get; set; }
		public string Arguments { get; set; }
		public string Directory { get; set; }
		public string User { get; set; }
		public string Verb { get; set; }
		public ContextEnum Context { get; set; }
		public CopyModeType CopyMode { get; set; }
		public bool Reboot { get; set; }
		/// <summary>
		/// A new action waits for the program to exit unless this is turned off.
		/// </summary>
		public bool WaitExit { get; set; } = true;
		public bool Auto { get; set; } = true;

		public FileExecutionTargetConfig() { }
		public FileExecutionTargetConfig(string fileName) { FileName = fileName; }
	}

	public class PopupTargetConfig : RemoteExecutionConfigBase, ITargetConfig
	{
		public string PopupMessage { get; set; }
		public string PopupTitle { get; set; }
	}

	public class SystemActionTargetConfig : RemoteExecutionConfigBase, ITargetConfig
	{
		public SystemActionType SystemAction { get; set; }
		public bool RebootIfNeeded { get; set; }
		public ExecutionMode ExecutionMode { get; set; }
		public NotifyMode NotifyMode { get; set; }
		public double NotificationTime { get; set; }
		public int WaitTimeOut { get; set; }
		public WaitEnd WaitEndDuring { get; set; }
		public string Message { get; set; }
		public bool Force { get; set; }
	}

	/// <summary>Actions run in turn on each target.</summary>
	public class RemoteExecutionJob : RemoteExecutionConfigBase, ITargetConfig
	{
		/// <summary>
		/// Starts empty rather than null, so a new job can take actions straight away; the base
		/// class's XmlInclude lets each entry keep its own action type when saved.
		/// </summary>
		public List<RemoteExecutionConfigBase> Actions { get; set; } = new List<RemoteExecutionConfigBase>();
	}

	/// <summary>A top-level folder of the tree: published actions, or published jobs.</summary>
	public abstract class RemoteExecFolder : IContainerConfiguration
	{
		private readonly RemoteExecFolderEnumeration folder;

		protected RemoteExecFolder(RemoteExecFolderEnumeration folder)
		{
			this.folder = folder;
		}

		/// <summary>
		/// The enum name, Actions or Jobs, which FolderNode also shows as the folder's text in the
		/// tree.
		/// </summary>
		public string Name => folder.ToString();
		public DocumentTypeCategory Category => DocumentTypeCategory.RemoteExecute;
		/// <summary>
		/// is binds tighter than ==, so the job test is compared with the folder kind: JobsFolder
		/// accepts a RemoteExecutionJob, ActionsFolder accepts any other remote execution document,
		/// and neither accepts anything else.
		/// </summary>
		public bool Accepts(object document) => document is RemoteExecutionConfigBase && document is RemoteExecutionJob == (folder == RemoteExecFolderEnumeration.Jobs);
	}

	public class ActionsFolder : RemoteExecFolder
	{
		public ActionsFolder() : base(RemoteExecFolderEnumeration.Actions) { }
	}

	public class JobsFolder : RemoteExecFolder
	{
		public JobsFolder() : base(RemoteExecFolderEnumeration.Jobs) { }
	}
}
