/*
 * Starts RemoteExec.exe under mono as a separate process for each scenario, passing numeric switch
 * arguments and checking its exit code and standard output. The REMOTE_COMPUTERS variable points
 * the program at a temporary folder of the test's own, where record.log is read back and where
 * directory.txt, list files and saved documents are placed. xUnit creates a new instance for each
 * test, so every test gets a fresh folder and record. The last test instead runs the engine
 * in-process with a progress form that closes itself.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using NativeLibrary;
using ObtaTia.DocumentLibrary;
using ObtaTia.DocumentLibrary.Publishing;
using ObtaTia.RemoteExecLibrary.DocumentConfigurations;
using ObtaTia.RemoteExecLibrary.RemoteExecuter;
using RemoteExecForms;
using Xunit;

/// <summary>RemoteExec.exe started as a program, with the remote computers' stand-in in a folder of its own.</summary>
public class RemoteExecTests
{
	private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

	private int Run(out string output, params string[] args)
	{
		// Each argument is wrapped in double quotes, so a value with spaces such as "-c 'exit 7'"
		// arrives as one argument.
		ProcessStartInfo info = new ProcessStartInfo("mono", "RemoteExec.exe " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
		{
			UseShellExecute = false,
			RedirectStandardOutput = true,
			WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
		};
		info.EnvironmentVariables["REMOTE_COMPUTERS"] = folder;
		using (Process process = Process.Start(info))
		{
			// All output is read before WaitForExit, so the child cannot block on a full
			// redirected pipe while the test waits for it to exit.
			output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			// The exit code is cast to sbyte so that codes seen as 0 to 255 compare as signed
			// values; for example, 253 becomes -3 and 255 becomes -1.
			return (sbyte)process.ExitCode;
		}
	}

	/// <summary>
	/// The whole record is read on each access, and it grows across the runs within one test.
	/// </summary>
	private string Record => File.ReadAllText(Path.Combine(folder, "record.log"));

	private string Write(string name, object document)
	{
		string file = Path.Combine(folder, name);
		DocumentTreeHelper.SaveDocument(document, file);
		return file;
	}

	[Fact]
	public void ProgramsRunOnEachTargetWithTheirExitCode()
	{
		string output;
		// The shell's exit 7 becomes the program's own exit code, and the record shows the program
		// line and a reboot for the target.
		Assert.Equal(7, Run(out output, "216", "localhost", "320", "/bin/sh", "332", "-c 'exit 7'", "346", "/", "364", "user", "384", "admin", "398", "open", "412", "NoCopy", "434", "470", "874"));
		Assert.Contains("Remote execution started on 1 target(s)", output);
		Assert.Contains("program /bin/sh -c 'exit 7' context=User user=admin password=none auto=False verb=open", Record);
		Assert.Contains("localhost: reboot", Record);
		// With two targets, the output must contain the line "1022" exactly twice.
		Assert.Equal(0, Run(out output, "216", "localhost", "216", "127.0.0.1", "320", "/bin/echo", "332", "hello", "898"));
		Assert.Equal(2, output.Split('\n').Count(line => line.Trim() == "1022"));
	}

	[Fact]
	public void PopupsAndSystemActionsAreRecorded()
	{
		string output;
		Assert.Equal(0, Run(out output, "216", "localhost", "504", "Hello", "520", "Title"));
		// A popup given without a title is recorded with the title "Information".
		Assert.Equal(0, Run(out output, "216", "localhost", "504", "Bye"));
		// Values are matched without case: "noUserLoggedOn" is recorded as NoUserLoggedOn and
		// "askuser" as AskUser.
		Assert.Equal(0, Run(out output, "216", "localhost", "568", "694", "noUserLoggedOn", "668", "askuser", "726", "2.5", "752", "30", "774", "Going", "652", "452"));
		Assert.Contains("localhost: popup \"Title\": Hello", Record);
		Assert.Contains("localhost: popup \"Information\": Bye", Record);
		Assert.Contains("localhost: Shutdown execution=NoUserLoggedOn notify=AskUser notification=2.5 timeout=30 wait=NoWait force=True rebootifneeded=False message=Going", Record);
	}

	[Fact]
	public void ActionsAndJobsComeFromFilesOrByPublishedName()
	{
		string output;
		PopupTargetConfig popup = new PopupTargetConfig { Name = "popup-" + Guid.NewGuid(), PopupMessage = "From file", TargetItems = new NetworkItem[] { new NetComputerItem("127.0.0.1") } };
		RemoteExecutionJob job = new RemoteExecutionJob { Name = "job-" + Guid.NewGuid(), TargetItems = popup.TargetItems };
		job.Actions.Add(new SystemActionTargetConfig { SystemAction = SystemActionType.Lock });
		job.Actions.Add(popup);
		Assert.Equal(0, Run(out output, "216", "localhost", "806", Write("action.xml", popup)));
		Assert.Contains("Remote execution started on 2 target(s)", output);
		Assert.Equal(0, Run(out output, "846", Write("job.xml", job)));
		// A job file given where an action is expected, or an action file given where a job is
		// expected, ends with -1 and an invalid message.
		Assert.Equal(-1, Run(out output, "846", Path.Combine(folder, "action.xml")));
		Assert.Contains("The job specified is invalid.", output);
		Assert.Equal(-1, Run(out output, "806", Path.Combine(folder, "job.xml")));
		Assert.Contains("The action specified is invalid.", output);
		string record = Record;
		// The popup from the file has no title, so the record shows empty quotes rather than
		// "Information".
		Assert.Contains("localhost: popup \"\": From file", record);
		// The job runs its actions in list order, so Lock comes before the last popup.
		Assert.True(record.IndexOf("127.0.0.1: Lock") < record.LastIndexOf("127.0.0.1: popup"));

		PublishHandler.Instance.TryPublish(popup);
		PublishHandler.Instance.TryPublish(job);
		Assert.Equal(0, Run(out output, "824", popup.Name));
		Assert.Equal(0, Run(out output, "858", job.Name));
		// Looking up a published action name as a job fails with -1.
		Assert.Equal(-1, Run(out output, "858", popup.Name));
		// The published files are removed here, since publishing writes them outside the test
		// folder.
		File.Delete(PublishHandler.FindPublishedFile(popup.Name));
		File.Delete(PublishHandler.FindPublishedFile(job.Name));
	}

	[Fact]
	public void DomainGroupAndListTargetsAreExpanded()
	{
		string output;
		// Targets are expanded from the domain and group lines and from the list file; "corp" and
		// "ADMINS" still match despite their different case.
		File.WriteAllText(Path.Combine(folder, "directory.txt"), "domain CORP: localhost\ngroup Admins: 127.0.0.1 localhost\n");
		File.WriteAllText(Path.Combine(folder, "list.txt"), "localhost\n\n127.0.0.1\n");
		Assert.Equal(0, Run(out output, "238", "corp", "256", "ADMINS", "286", Path.Combine(folder, "list.txt"), "504", "Hi"));
		Assert.Contains("Remote execution started on 3 target(s)", output);
		// Three targets are reported as started, while the record holds two popup lines.
		Assert.Equal(2, Record.Split('\n').Count(line => line.Contains("popup")));
	}

	[Fact]
	public void PasswordIsRememberedUntilRemoved()
	{
		string output;
		// A password given once is kept for later runs until the removal run, which prints
		// nothing.
		Assert.Equal(0, Run(out output, "216", "localhost", "320", "/bin/true", "936", "secret"));
		Assert.Equal(0, Run(out output, "216", "localhost", "320", "/bin/true"));
		Assert.Equal(0, Run(out output, "988"));
		Assert.Equal("", output);
		Assert.Equal(0, Run(out output, "216", "localhost", "320", "/bin/true"));
		// The password field of each record line, in order, must read given, given, none; every
		// record line must contain "password=".
		Assert.Equal(new[] { "given", "given", "none" }, Record.Split('\n').Where(l => l.Length > 0).Select(l => l.Split(new[] { "password=" }, 0)[1].Split(' ')[0]));
	}

	[Fact]
	public void ResultsAreLoggedUnlessNoLogs()
	{
		string output;
		// Counts the lines of the execution log, or 0 when the log does not exist yet.
		Func<int> lines = () => File.Exists(RemoteExecutionManager.LogFile) ? File.ReadAllLines(RemoteExecutionManager.LogFile).Length : 0;
		int before = lines();
		Run(out output, "216", "localhost", "320", "/bin/sh", "332", "-c 'exit 12'");
		// Each log line is tab-separated and ends with the target, status, result, exit code and
		// message.
		Assert.EndsWith("localhost\tCompleted\tSuccess\t12\tExit code 12", File.ReadAllLines(RemoteExecutionManager.LogFile).Last());
		Run(out output, "216", "localhost", "320", "/bin/true", "918");
		// Only the first run added a line, so the extra switch on the second run kept it out of
		// the log.
		Assert.Equal(before + 1, lines());
	}

	[Fact]
	public void ErrorsEndWithTheirExitCodes()
	{
		string output;
		// Errors map to exit codes: bad or incomplete switches give -1, an unresolvable host gives
		// -3 and a missing program gives -2.
		Assert.Equal(-1, Run(out output, "/unknown"));
		Assert.Contains("Invalid switch", output);
		Assert.Equal(-1, Run(out output, "216", "localhost", "320"));
		Assert.Equal(-1, Run(out output, "216", "localhost"));
		Assert.Contains("No remote action is defined.", output);
		Assert.Equal(-1, Run(out output, "504", "Hi"));
		Assert.Contains("No target computer is defined.", output);
		Assert.Equal(-1, Run(out output, "216", "localhost", "320", "/bin/true", "364", "nobody"));
		Assert.Equal(-3, Run(out output, "216", "unknown-host.invalid", "320", "/bin/true"));
		Assert.Equal(-2, Run(out output, "216", "localhost", "320", Path.Combine(folder, "missing")));
	}

	[Fact]
	public void ClosingTheProgressWindowCancelsTheComputersNotDone()
	{
		// A timer that fires once closes the form one second after it is shown, using BeginInvoke
		// on the form's thread, while the 30 second sleep is still running. The assertions run
		// after ExecuteOperation returns, and they expect the unfinished computer to be Cancelled
		// with a Warning level.
		ExecutionProgressForm.IsEnabled = true;
		ExecutionProgressForm form = new ExecutionProgressForm(RemoteExec.ProgressLevel.Full);
		FileExecutionTargetConfig config = new FileExecutionTargetConfig("/bin/sleep") { Arguments = "30", NoLogs = true, TargetItems = new NetworkItem[] { new NetComputerItem("localhost") } };
		RemoteExecutionEngine engine = new RemoteExecutionEngine(config, form);
		form.Shown += (sender, e) => new System.Threading.Timer(state => form.BeginInvoke(new Action(form.Close)), null, 1000, -1);
		engine.ExecuteOperation();
		Assert.Equal(PooledConnectionThread.State.Cancelled, engine.Items.Values[0].State);
		Assert.Equal(PooledWorkerThread.NotifyLevel.Warning, engine.Items.Values[0].NotifyLevel);
	}
}
