// Stand-in for the remote Windows computers, the agent service that runs their work, and the directory of
// their domains and groups. A computer is reachable when its name resolves; a program runs on it as a local
// process; a popup or system action is only recorded. The setting REMOTE_COMPUTERS names the folder of the
// directory file (directory.txt, lines such as "group Admins: pc1 pc2") and of the record (record.log).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace RemoteComputers
{
	public static class RemoteComputer
	{
		public static string Folder => Environment.GetEnvironmentVariable("REMOTE_COMPUTERS") ?? Path.Combine(Path.GetTempPath(), "RemoteComputers");

		public static bool IsReachable(string computer)
		{
			try
			{
				return Dns.GetHostAddresses(computer).Length > 0;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>The computers of a domain or the members of a group ("domain" or "group").</summary>
		public static IEnumerable<string> GetMembers(string kind, string name)
		{
			string file = Path.Combine(Folder, "directory.txt");
			return !File.Exists(file) ? Enumerable.Empty<string>() : File.ReadAllLines(file)
				.Select(line => line.Split(new[] { ':' }, 2))
				.Where(parts => parts.Length == 2 && string.Join(" ", parts[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries)).Equals(kind + " " + name, StringComparison.OrdinalIgnoreCase))
				.SelectMany(parts => parts[1].Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
		}

		public static void Record(string computer, string request)
		{
			Directory.CreateDirectory(Folder);
			lock (typeof(RemoteComputer))
			{
				File.AppendAllText(Path.Combine(Folder, "record.log"), computer + ": " + request + Environment.NewLine);
			}
		}

		/// <summary>Copies a file or a folder into the computer's share and returns its path there.</summary>
		public static string CopyToTarget(string computer, string path)
		{
			string target = Path.Combine(Folder, "shares", computer, Path.GetFileName(path));
			Directory.CreateDirectory(Path.GetDirectoryName(target));
			if (Directory.Exists(path))
			{
				foreach (string file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
				{
					string copy = target + file.Substring(path.Length);
					Directory.CreateDirectory(Path.GetDirectoryName(copy));
					File.Copy(file, copy, true);
				}
			}
			else
			{
				File.Copy(path, target, true);
			}
			return target;
		}

		/// <summary>
		/// Starts a program on the computer; when waiting, returns its exit code and console output, and kills
		/// it (throwing OperationCanceledException) once cancelled says so.
		/// </summary>
		public static int Run(string computer, string fileName, string arguments, string directory, string verb, bool wait, Func<bool> cancelled, out string output)
		{
			ProcessStartInfo info = new ProcessStartInfo(fileName, arguments)
			{
				WorkingDirectory = directory,
				Verb = verb,
				UseShellExecute = false,
				RedirectStandardOutput = wait,
			};
			StringBuilder text = new StringBuilder();
			output = null;
			using (Process process = Process.Start(info))
			{
				if (!wait)
				{
					return 0;
				}
				process.OutputDataReceived += (sender, e) => { if (e.Data != null) lock (text) text.AppendLine(e.Data); };
				process.BeginOutputReadLine();
				while (!process.WaitForExit(100))
				{
					if (cancelled())
					{
						process.Kill();
						throw new OperationCanceledException();
					}
				}
				process.WaitForExit();
				output = text.ToString().TrimEnd();
				return process.ExitCode;
			}
		}
	}
}
