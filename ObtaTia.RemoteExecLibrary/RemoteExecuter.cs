/*
 * Runs a remote-execution configuration on many computers. RemoteExecutionEngine expands the
 * targets (domains, groups, list files, single names) into one ExecutionItemStatus per computer,
 * starts one PooledConnectionThread per item and waits for them all. Each thread checks that its
 * computer is reachable, then runs the configuration's actions. Every state change goes through
 * Set, which updates the item and tells the optional IExecutionForm. Afterwards the results are
 * appended to a tab-separated log unless the configuration turns logs off. RemoteExecutionManager
 * also keeps the password, encrypted for the current user.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using ObtaTia.DocumentLibrary;
using ObtaTia.RemoteExecLibrary.DocumentConfigurations;
using RemoteComputers;

namespace ObtaTia.RemoteExecLibrary.RemoteExecuter
{
	/// <summary>Where one computer's run stands, and how it ended.</summary>
	public class ExecutionItemStatus
	{
		public string ComputerName;
		public PooledConnectionThread.State State;
		public PooledWorkerThread.NotifyLevel NotifyLevel;
		public string CustomState;
		public string Description;
		public int ExitCode;
		public DateTime StopTime;

		/// <summary>
		/// Example: a completed item with level Error and no custom state prints "pc1: Failed - "
		/// followed by the exception message.
		/// </summary>
		public override string ToString() => ComputerName + ": " + PooledConnectionThread.GetStateText(State, NotifyLevel, CustomState) + " - " + Description;
	}

	public static class PooledWorkerThread
	{
		public enum NotifyLevel
		{
			None,
			Success,
			Warning,
			Error
		}
	}

	/// <summary>Connects to one computer and runs the configuration's actions there.</summary>
	public class PooledConnectionThread
	{
		public enum State
		{
			Waiting,
			Connecting,
			Running,
			Completed,
			Unreachable,
			Cancelled
		}

		public static string GetStateText(State state, PooledWorkerThread.NotifyLevel notifyLevel, string customState)
		{
			if (!string.IsNullOrEmpty(customState))
			{
				return customState;
			}
			// Completed is shown as Failed when the level is Error, which Run sets when an action
			// threw; otherwise the translated state name is shown.
			return state == State.Completed && notifyLevel == PooledWorkerThread.NotifyLevel.Error ? "Failed" : FieldConverter.Translate(state);
		}

		private readonly RemoteExecutionEngine engine;
		private readonly ExecutionItemStatus item;

		public PooledConnectionThread(RemoteExecutionEngine engine, ExecutionItemStatus item)
		{
			this.engine = engine;
			this.item = item;
		}

		public void Run()
		{
			try
			{
				Set(State.Connecting, PooledWorkerThread.NotifyLevel.None, null);
				// Cancellation is checked here and again only while a waited program runs, so
				// actions that don't wait still run after Cancel.
				if (engine.Cancelled)
				{
					throw new OperationCanceledException();
				}
				if (!RemoteComputer.IsReachable(item.ComputerName))
				{
					Set(State.Unreachable, PooledWorkerThread.NotifyLevel.Warning, "The computer cannot be reached.");
					return;
				}
				Set(State.Running, PooledWorkerThread.NotifyLevel.None, null);
				// A job supplies its list of actions; any other configuration is run as one single
				// action.
				RemoteExecutionJob job = engine.Config as RemoteExecutionJob;
				foreach (RemoteExecutionConfigBase action in job != null ? job.Actions : new List<RemoteExecutionConfigBase> { engine.Config })
				{
					RunAction(action);
				}
				// item.Description is passed back in because Set overwrites it, so the text the
				// last action left survives, e.g. "Exit code 0" or "Popup shown".
				Set(State.Completed, PooledWorkerThread.NotifyLevel.Success, item.Description);
			}
			catch (OperationCanceledException)
			{
				Set(State.Cancelled, PooledWorkerThread.NotifyLevel.Warning, "Cancelled by the user.");
			}
			catch (Exception e)
			{
				// Any other failure, such as a failed copy or start, ends the item as Completed
				// with level Error, which GetStateText shows as Failed.
				Set(State.Completed, PooledWorkerThread.NotifyLevel.Error, e.Message);
			}
		}

		private void RunAction(RemoteExecutionConfigBase action)
		{
			string computer = item.ComputerName;
			if (action is FileExecutionTargetConfig file)
			{
				string fileName = file.FileName;
				// CopyFile puts the single file in the computer's share and runs that copy.
				// CopyFolder copies the file's whole folder and runs the same file name inside the
				// copied folder.
				if (file.CopyMode == CopyModeType.CopyFile)
				{
					fileName = RemoteComputer.CopyToTarget(computer, fileName);
				}
				else if (file.CopyMode == CopyModeType.CopyFolder)
				{
					fileName = Path.Combine(RemoteComputer.CopyToTarget(computer, Path.GetDirectoryName(Path.GetFullPath(fileName))), Path.GetFileName(fileName));
				}
				// The record shows only whether a password was set, never its text.
				RemoteComputer.Record(computer, string.Format("program {0} {1} context={2} user={3} password={4} auto={5} verb={6}",
					fileName, file.Arguments, file.Context, file.User, engine.Password == null ? "none" : "given", file.Auto, file.Verb));
				string output;
				// Cancellation is passed as a delegate so that a waited program can read the flag
				// again while it runs.
				item.ExitCode = RemoteComputer.Run(computer, fileName, file.Arguments, file.Directory, file.Verb, file.WaitExit, () => engine.Cancelled, out output);
				// Output is captured only when waiting. With Console set and output present, the
				// output becomes the description; otherwise the text is e.g. "Exit code 3". In a
				// job each program overwrites the exit code and description, so the last one
				// stays.
				item.Description = engine.Config.Console && output != null ? output : "Exit code " + item.ExitCode;
				// Reboot is only recorded, after the program has returned.
				if (file.Reboot)
				{
					RemoteComputer.Record(computer, "reboot");
				}
			}
			else if (action is PopupTargetConfig popup)
			{
				RemoteComputer.Record(computer, "popup \"" + popup.PopupTitle + "\": " + popup.PopupMessage);
				item.Description = "Popup shown";
			}
			else if (action is SystemActionTargetConfig system)
			{
				RemoteComputer.Record(computer, string.Format("{0} execution={1} notify={2} notification={3} timeout={4} wait={5} force={6} rebootifneeded={7} message={8}",
					system.SystemAction, system.ExecutionMode, system.NotifyMode, system.NotificationTime, system.WaitTimeOut, system.WaitEndDuring, system.Force, system.RebootIfNeeded, system.Message));
				item.Description = FieldConverter.Translate(system.SystemAction) + " done";
			}
		}

		/// <summary>
		/// StopTime is stamped on every change, so for a finished item it is the end time the log
		/// shows. ItemChanged is called on the worker thread that runs this item.
		/// </summary>
		private void Set(State state, PooledWorkerThread.NotifyLevel notifyLevel, string description)
		{
			item.State = state;
			item.NotifyLevel = notifyLevel;
			item.Description = description;
			item.StopTime = DateTime.Now;
			engine.Form?.ItemChanged(item);
		}
	}

	/// <summary>A window that shows a run's progress and can cancel it.</summary>
	public interface IExecutionForm
	{
		/// <summary>Runs the work, showing its progress meanwhile; returns once it has ended.</summary>
		void Execute(RemoteExecutionEngine engine, ThreadStart work);

		/// <summary>
		/// Called from worker threads, once for each state change of an item.
		/// </summary>
		void ItemChanged(ExecutionItemStatus item);
	}

	/// <summary>Runs a configuration on each computer its targets stand for, each on a thread of its own.</summary>
	public class RemoteExecutionEngine
	{
		public readonly RemoteExecutionConfigBase Config;
		public readonly IExecutionForm Form;
		/// <summary>
		/// Keyed by computer name ignoring case, so a computer reached through two targets gets one
		/// item and one thread.
		/// </summary>
		public readonly SortedList<string, ExecutionItemStatus> Items = new SortedList<string, ExecutionItemStatus>(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// Set by Cancel. Workers read it before connecting and while they wait for a program.
		/// </summary>
		public bool Cancelled { get; private set; }
		/// <summary>The password for this run, read once when it starts.</summary>
		public string Password { get; private set; }

		public RemoteExecutionEngine(RemoteExecutionConfigBase config, IExecutionForm form)
		{
			Config = config;
			Form = form;
		}

		public void Cancel()
		{
			Cancelled = true;
		}

		/// <summary>
		/// Example: group Admins with members pc1 and pc2, plus the computer pc3, yields pc1, pc2,
		/// pc3. A list target's Name is a file path whose trimmed, non-empty lines are the names.
		/// Evaluation is lazy: the directory and the files are read when the result is enumerated.
		/// </summary>
		public static IEnumerable<string> ExpandTargets(IEnumerable<NetworkItem> targets)
		{
			return targets.SelectMany(target =>
				target is NetDomainItem ? RemoteComputer.GetMembers("domain", target.Name)
				: target is NetGroupItem ? RemoteComputer.GetMembers("group", target.Name)
				: target is NetListItem ? File.ReadAllLines(target.Name).Select(line => line.Trim()).Where(line => line.Length > 0)
				: new[] { target.Name });
		}

		public void ExecuteOperation()
		{
			// Read once, before any thread starts; workers use engine.Password.
			Password = RemoteExecutionManager.CurrentPassword;
			// Items is filled before any thread starts. The cast requires the configuration to
			// implement ITargetConfig.
			foreach (string computer in ExpandTargets(((ITargetConfig)Config).TargetItems))
			{
				Items[computer] = new ExecutionItemStatus { ComputerName = computer };
			}
			// All threads are started before any Join, so the computers run in parallel and work
			// returns when the slowest one ends. With no targets it returns at once.
			ThreadStart work = () =>
			{
				List<Thread> threads = Items.Values.Select(item => new Thread(new PooledConnectionThread(this, item).Run)).ToList();
				threads.ForEach(thread => thread.Start());
				threads.ForEach(thread => thread.Join());
			};
			// Without a form the work runs on the calling thread, which is blocked until it ends.
			if (Form != null)
			{
				Form.Execute(this, work);
			}
			else
			{
				work();
			}
			// Logging comes after Execute has returned, so it records each item's final state.
			if (!Config.NoLogs)
			{
				RemoteExecutionManager.Log(Items.Values);
			}
		}
	}

	/// <summary>The remembered password and the log of results, kept for the user across runs.</summary>
	public static class RemoteExecutionManager
	{
		/// <summary>
		/// The log lives in the machine-wide application data folder, while the password file is in
		/// the per-user folder.
		/// </summary>
		public static string DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ObtaTia");
		private static string PasswordFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ObtaTia", "RemoteExec.password");
		public static string LogFile => Path.Combine(DataFolder, "RemoteExec.log");

		/// <summary>The password for the targets; setting it keeps it, encrypted for this user, for later runs.</summary>
		public static string CurrentPassword
		{
			get
			{
				// Without the file there is no remembered password and the result is null. The
				// CurrentUser scope means only the same Windows user can read it back.
				return File.Exists(PasswordFile)
					? Encoding.UTF8.GetString(ProtectedData.Unprotect(File.ReadAllBytes(PasswordFile), null, DataProtectionScope.CurrentUser))
					: null;
			}
			set
			{
				Directory.CreateDirectory(Path.GetDirectoryName(PasswordFile));
				// Encoding.UTF8.GetBytes throws on null, so clearing the password goes through
				// RemovePassword.
				File.WriteAllBytes(PasswordFile, ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.CurrentUser));
			}
		}

		public static void RemovePassword()
		{
			File.Delete(PasswordFile);
		}

		public static void Log(IEnumerable<ExecutionItemStatus> items)
		{
			Directory.CreateDirectory(DataFolder);
			// One line per item with tab-separated fields; the time uses the sortable "s" format
			// without a time zone.
			File.AppendAllLines(LogFile, items.Select(item => string.Join("\t", item.StopTime.ToString("s"), item.ComputerName, item.State, item.NotifyLevel, item.ExitCode, item.Description)));
		}
	}

	public static class ConsoleInOut
	{
		[DllImport("kernel32.dll")]
		private static extern bool AttachConsole(int processId);

		/// <summary>Joins the console of the parent process, which a Windows program lacks; elsewhere there is one already.</summary>
		public static void Init()
		{
			// AttachConsole(-1) joins the parent process's console. The result is ignored, so a
			// program started without a console simply has none.
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
			{
				AttachConsole(-1);
			}
		}
	}
}
