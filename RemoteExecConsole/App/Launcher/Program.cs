/*
 * Starts the application in one of two modes, chosen by whether any command-line arguments are
 * given. Both modes first fill the shared Global settings, culture, data folders and log file, and
 * use a database path beside the executable when the configured file does not exist. With
 * arguments, it runs without a window: it checks the license, loads document configurations and
 * plugins, then hands the arguments to CommandLineBase. Without arguments, it opens the main form
 * only after a passing license check or an accepted license dialog. Any exception that reaches the
 * outer handler is shown in a message box.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using App.Resources;
using ObtaTia.DocumentLibrary;
using ObtaTia.DocumentConfigurations.DocumentConfigurations;
using ObtaTia.RemoteExecLibrary.DocumentConfigurations;
using ObtaTia.RemoteExecLibrary.Forms;
using ObtaTia.RemoteExecLibrary;
using NativeLibrary;
using RemoteExecConsole;
using RemoteExecuter = ObtaTia.RemoteExecLibrary.RemoteExecuter;

namespace App.Launcher
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			try
			{
				Global.ApplicationName = StringResources.GetString(1236);
				Global.InitEventLog(StringResources.GetString(1260));
				Global.ApplicationIcon = StringResources.GetString(1284);
				Global.ApplicationRootIcon = StringResources.GetString(1396);
				Global.ReportHeaderImage = StringResources.GetString(1516);
				Global.InitRegistryKeys();
				Global.InitCulture();
				Global.InitCustomDevExpressLocalizer();
				Global.InitApplicationDataFolder();
				Global.InitCommonApplicationDataFolder(true);
				if (!System.IO.File.Exists(Global.DefaultDatabase))
				{
					Global.DefaultDatabase = string.Format(StringResources.GetString(1572),
						System.Windows.Forms.Application.StartupPath, Global.ApplicationName);
				}
				Global.InitLogFile();

				ObtaTia.DocumentLibrary.DatabaseHelper.QueryDataSetBase.Manual = true;

				if (args.Length > 0)
				{
					NativeLibrary.WakeUpHelper.InitWakeUp(Global.CommonApplicationDataFolder);
					NativeLibrary.WakeUpHelper.WakeUpScan = false;
					RemoteExecuter.ConsoleInOut.Init();
					CommandLineBase cmd;
					try
					{
						NativeLibrary.NamedPipe.InitCrypt();

						//load license
						if (!RemoteExecLicense.CheckLicenseKey())
						{
							throw new Exception(StringResources.GetString(1598));
						}

						ObtaTia.DocumentLibrary.DocumentTreeHelper.LoadDocumentConfigurations(typeof(RemoteExecFolderEnumeration).Assembly);
						// EmailNotificationConfiguration is registered by full type name against
						// its own assembly, before plugins load and the command runs.
						ObtaTia.DocumentLibrary.DocumentTreeHelper.DocumentTree[typeof(EmailNotificationConfiguration).FullName] = typeof(EmailNotificationConfiguration).Assembly;

						ObtaTia.DocumentLibrary.DocumentTreeHelper.LoadPlugins();

						cmd = new CommandLineBase(args);
						cmd.Execute();
					}
					catch (Exception e)
					{
						// Console-mode failures are only traced, so the cleanup below still runs
						// and the process ends without a dialog.
						Trace.TraceError(e.ToString());
					}
					NativeLibrary.WakeUpHelper.Uninit();
					Trace.Close();
					return;
				}

				NativeLibrary.NamedPipe.InitCrypt();
				DevExpress.Skins.SkinManager.Default.RegisterAssembly(typeof(DevExpress.UserSkins.BonusSkins).Assembly);
				DevExpress.Skins.SkinManager.EnableFormSkins();
				System.Windows.Forms.Application.EnableVisualStyles();
				System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);

				// GetValue returns 0 when the value is absent, so the splash shows unless the
				// machine key holds a nonzero value.
				if (Global.MachineApplicationKey == null || (int)Global.MachineApplicationKey.GetValue(StringResources.GetString(1632), 0) == 0)
				{
					Splasher.Show(typeof(SplashScreen));
				}
				bool res = false;

				// The look-and-feel skins the license dialog and is disposed once the license
				// outcome is known.
				using (DevExpress.LookAndFeel.DefaultLookAndFeel lafLicense = new DevExpress.LookAndFeel.DefaultLookAndFeel())
				{
					lafLicense.LookAndFeel.SkinName = StringResources.GetString(1674);
					res = RemoteExecLicense.CheckLicenseKey();
					if (!res)
					{
						System.Windows.Forms.Application.DoEvents();
						LicenseForm f = new LicenseForm();

						if (f.ShowDialog() == DialogResult.OK)
						{
							res = true;
						}
					}
				}
				if (res)
				{
					// Run blocks until MainForm closes.
					System.Windows.Forms.Application.Run(new MainForm());
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(e.ToString());
			}
		}

	}
}
