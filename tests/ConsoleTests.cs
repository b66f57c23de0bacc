/*
 * UI and command-line tests for the console. TestMainForm exposes MainForm's protected controls
 * and handlers, so tests can drag tree nodes, click menu paths and open files without a user.
 * ConsoleTests shares one main window across all tests and publishes throwaway configurations
 * named with GUIDs, then deletes them. A timer closes the modal dialogs the tests open. Other
 * tests start the built programs under mono and check their exit code or log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using NativeLibrary;
using ObtaTia.DocumentConfigurations.DocumentConfigurations;
using ObtaTia.DocumentLibrary;
using ObtaTia.DocumentLibrary.Forms;
using ObtaTia.DocumentLibrary.Publishing;
using ObtaTia.RemoteExecConsole;
using ObtaTia.RemoteExecLibrary;
using ObtaTia.RemoteExecLibrary.DocumentConfigurations;
using ObtaTia.RemoteExecLibrary.Forms;
using RemoteExecConsole;
using Xunit;

/// <summary>The main window as Main opens it behind the licence, with its protected parts in reach.</summary>
public class TestMainForm : MainForm
{
	public TreeList Tree => treeListConfig;
	public TabControl Tabs => tabPageControl;
	public ServerConsole Server => serverConsole;
	public BarButtonItem PublishItem => mnuItemPublish;
	public string OpenFileName => fileName;
	public List<string> RecentDocuments => mnuRecent.DropDownItems.Cast<ToolStripItem>().Select(item => item.Text).ToList();
	/// <summary>
	/// The menu items the console is expected to hide.
	/// </summary>
	public BarItem[] HiddenItems => new[] { barItem_Launch, barItem_Help, barItem_ExecuteTest };
	public void Open(string file) => LoadFromFile(file);
	/// <summary>
	/// keyState reaches the drop handler as DragEventArgs.KeyState. The tree test shows that 1
	/// leaves the node where it was and 0 moves it.
	/// </summary>
	public void DragOnto(TreeListNode node, TreeListNode target, int keyState)
	{
		// The drop point lies two pixels inside the target's bounds, converted to screen
		// coordinates as real drag events carry them.
		System.Drawing.Point point = Tree.PointToScreen(new System.Drawing.Point(target.Bounds.X + 2, target.Bounds.Y + 2));
		treeListConfig_DragDrop(this, new DragEventArgs(new DataObject(node), keyState, point.X, point.Y, DragDropEffects.Move, DragDropEffects.None));
	}
	public bool CanDrag(TreeListNode node)
	{
		BeforeDragNodeEventArgs e = new BeforeDragNodeEventArgs(node);
		treeListConfig_BeforeDragNode(this, e);
		return e.CanDrag;
	}
	/// <summary>
	/// Walks the menu strip by item text: each entry but the last opens a submenu, and the last one
	/// is clicked. An unknown text makes First throw.
	/// </summary>
	public void Click(params string[] path)
	{
		ToolStripItemCollection items = barDockControlTop.Items;
		foreach (string text in path.Take(path.Length - 1))
		{
			items = ((ToolStripMenuItem)items.Cast<ToolStripItem>().First(i => i.Text == text)).DropDownItems;
		}
		items.Cast<ToolStripItem>().First(i => i.Text == path.Last()).PerformClick();
	}
}

public class ConsoleTests
{
	private static TestMainForm form;
	/// <summary>
	/// Each test gets a fresh temp folder, since xUnit creates one class instance per test.
	/// </summary>
	private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

	public ConsoleTests()
	{
		DocumentTreeHelper.LoadDocumentConfigurations(typeof(RemoteExecFolderEnumeration).Assembly);
		// Registered by hand so the e-mail configuration type can also be loaded as a document.
		DocumentTreeHelper.DocumentTree[typeof(EmailNotificationConfiguration).FullName] = typeof(EmailNotificationConfiguration).Assembly;
		// The window is created once and reused, so all tests share its tabs, tree and menus.
		if (form == null)
		{
			form = new TestMainForm();
			form.Show();
		}
	}

	/// <summary>Runs the action, closing each modal window it opens; returns those windows.</summary>
	private static List<Form> Dialogs(Action action)
	{
		List<Form> seen = new List<Form>();
		// Polls every 300 ms. A Windows Forms timer ticks on the UI message loop, which a modal
		// dialog keeps pumping, so dialogs opened by the action are seen and closed.
		Timer timer = new Timer { Interval = 300 };
		timer.Tick += (sender, e) => Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList().ForEach(f => { seen.Add(f); f.Close(); });
		timer.Start();
		action();
		timer.Stop();
		return seen;
	}

	private string Publish(RemoteExecutionConfigBase config)
	{
		// A GUID name keeps published files from different runs apart. Each published test
		// configuration targets localhost.
		config.Name = "test-" + Guid.NewGuid();
		config.TargetItems = new NetworkItem[] { new NetComputerItem("localhost") };
		PublishHandler.Instance.TryPublish(config);
		return config.Name;
	}

	[Fact]
	public void CommandLineIsRefusedWithoutLicence()
	{
		ProcessStartInfo info = new ProcessStartInfo("mono", "RemoteExecConsole.exe MyAction") { UseShellExecute = false, WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory };
		// Points the child's per-user configuration folder at the test folder, where its log is
		// then read.
		info.EnvironmentVariables["XDG_CONFIG_HOME"] = folder;
		Process.Start(info).WaitForExit();
		Assert.Contains("System.Exception: 1598", File.ReadAllText(Path.Combine(folder, "ObtaTia", "1236", "1236.log")));
	}

	[Fact]
	public void LicenceIsRefusedAndTheDialogKeepsARefusedKey()
	{
		// No valid key is stored here, so the check fails and fills LicenseInformation, which the
		// dialog then reports.
		Assert.False(RemoteExecLicense.CheckLicenseKey());
		using (LicenseForm dialog = new LicenseForm())
		{
			Assert.Equal("Your current license key has expired.", dialog.Controls.OfType<Label>().Single().Text);
			dialog.Show();
			// A malformed key must be refused and the dialog left open.
			dialog.Controls.OfType<TextBox>().Single().Text = "AAAA-BBBB-CCCC";
			((Button)dialog.AcceptButton).PerformClick();
			Assert.Equal("This license key is invalid.", dialog.Controls.OfType<Label>().Single().Text);
			Assert.NotEqual(DialogResult.OK, dialog.DialogResult);
		}
	}

	[Fact]
	public void CommandLineRunsPublishedActionsByName()
	{
		string name = Publish(new PopupTargetConfig { PopupMessage = "Hi" });
		StringWriter output = new StringWriter();
		// Console output is captured, then restored to the real standard output.
		Console.SetOut(output);
		// Two names: one published, one not, so both the success line and the not-found message
		// appear.
		new CommandLineBase(new[] { name, "nothing-" + name }).Execute();
		Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
		Assert.Contains("localhost: Completed - Popup shown", output.ToString());
		Assert.Contains("No action or job is named nothing-" + name + ".", output.ToString());
		File.Delete(PublishHandler.FindPublishedFile(name));
	}

	[Fact]
	public void TreeShowsTheFoldersWithTheirPublishedConfigurationsAndMovesDraggedOnes()
	{
		string action = Publish(new PopupTargetConfig());
		form.LoadTree();
		TreeListNode root = (TreeListNode)form.Tree.Nodes[0];
		Assert.Equal(new[] { "Actions", "Jobs" }, root.Nodes.Cast<TreeNode>().Select(n => n.Text));
		ConfigurationNode node = root.Nodes[0].Nodes.OfType<ConfigurationNode>().Single(n => n.Text == action);
		TreeListNode jobs = (TreeListNode)root.Nodes[1];

		TreeListNode other = new TreeListNode("other");
		root.Nodes.Add(other);
		// The root can't be dragged. A plain node can be dragged only while the first column is
		// focused. A configuration node can be dragged even with the description column focused.
		Assert.False(form.CanDrag(root));
		Assert.True(form.CanDrag(other));
		form.Tree.FocusedColumn = new TreeListColumn { FieldName = "nodeDescription" };
		Assert.False(form.CanDrag(other));
		Assert.True(form.CanDrag(node));
		form.Tree.FocusedColumn = form.Tree.Columns[0];

		// With key state 1 the drop is ignored. With 0 the node moves under Jobs, and its file
		// moves into the Jobs folder.
		form.DragOnto(node, jobs, 1);
		Assert.Same(root.Nodes[0], node.Parent);
		form.DragOnto(node, jobs, 0);
		Assert.Same(jobs, node.Parent);
		Assert.Equal(Path.Combine(PublishHandler.PublishFolder, "Jobs", action + ".xml"), node.FileName);
		Assert.True(File.Exists(node.FileName));
		File.Delete(node.FileName);
	}

	[Fact]
	public void DocumentsOpenFromFilesOrNewAndABadFileChangesNothing()
	{
		// Counted first: three loaded documents and one new one must add exactly four tabs.
		int pages = form.Tabs.TabPages.Count;
		RemoteExecutionJob job = new RemoteExecutionJob();
		job.Actions.Add(new SystemActionTargetConfig());
		foreach (object document in new object[] { new FileExecutionTargetConfig("/bin/true"), job, new EmailNotificationConfiguration { SmtpServer = "mail" } })
		{
			string file = Path.Combine(folder, document.GetType().Name + ".xml");
			DocumentTreeHelper.SaveDocument(document, file);
			form.Open(file);
			Assert.Equal(file, form.OpenFileName);
			Assert.Equal(file, form.RecentDocuments[0]);
			Assert.IsType(document.GetType(), ((ConfigurationController)form.Tabs.SelectedTab.Tag).Document);
		}
		string bad = Path.Combine(folder, "bad.xml");
		File.WriteAllText(bad, "<Unknown/>");
		// An unknown root element throws and must leave the recent list and the open file
		// unchanged.
		Assert.ThrowsAny<Exception>(() => form.Open(bad));
		Assert.DoesNotContain(bad, form.RecentDocuments);
		Assert.NotEqual(bad, form.OpenFileName);
		// A null file name opens a new, unsaved document titled "New*".
		form.Open(null);
		Assert.Equal("New*", form.Tabs.SelectedTab.Text);
		Assert.Equal(pages + 4, form.Tabs.TabPages.Count);
	}

	[Fact]
	public void PublishNeedsTheEditionThenPublishesTheSelectedConfiguration()
	{
		// With the publish item hidden, the top-level Publish only shows a standard message box.
		form.PublishItem.Visible = false;
		form.Tabs.SelectedIndex = 0;
		Assert.Equal(typeof(MessageBox).Assembly, Dialogs(() => form.Click("Publish")).Single().GetType().Assembly);

		form.PublishItem.Visible = true;
		string name = Publish(new PopupTargetConfig { PopupMessage = "Published" });
		form.LoadTree();
		form.Tree.SelectedNode = form.Tree.Nodes[0].Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == name);
		// The file is deleted first, so its return proves that File > Publish wrote it from the
		// selected tree node.
		File.Delete(PublishHandler.FindPublishedFile(name));
		form.Click("File", "Publish");
		Assert.NotNull(PublishHandler.FindPublishedFile(name));

		string file = Path.Combine(folder, "action.xml");
		DocumentTreeHelper.SaveDocument(new FileExecutionTargetConfig("/bin/sh") { Name = name + "-doc", Arguments = "-c 'exit 9'", TargetItems = new NetworkItem[] { new NetComputerItem("localhost") } }, file);
		form.Open(file);
		form.Click("Publish");
		// The published action runs /bin/sh -c 'exit 9' on localhost, and the program passes the 9
		// through as its exit code.
		Process run = Process.Start(new ProcessStartInfo("mono", "RemoteExec.exe 824 " + name + "-doc") { UseShellExecute = false, WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory });
		run.WaitForExit();
		Assert.Equal(9, run.ExitCode);

		form.Open(null);
		// A new, unsaved document can't be published and brings up the error form.
		Assert.IsType<ObtaTia.DocumentLibrary.Exceptions.ExceptionForm>(Dialogs(() => form.Click("Publish")).Single());
		File.Delete(PublishHandler.FindPublishedFile(name));
		File.Delete(PublishHandler.FindPublishedFile(name + "-doc"));
	}

	[Fact]
	public void AboutBoxOpensFromHelpAndItsControlsWork()
	{
		Assert.IsType<AboutForm>(Dialogs(() => form.Click("Help", "About")).Single());
		Assert.IsType<AboutForm>(Dialogs(() => form.Click("Help", "License")).Single());
		AboutForm about = new AboutForm();
		about.Show();
		HyperLinkEdit contact = about.Controls.OfType<HyperLinkEdit>().Single(link => link.Text == "Contact us");
		// OnClick is protected, so it is invoked through reflection to raise OpenLink, whose
		// handler replaces the link text.
		typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(contact, new object[] { EventArgs.Empty });
		Assert.Equal("http://www.vendor.example/contact", contact.Text);
		about.Controls.OfType<Button>().Single(button => button.Text == "Close").PerformClick();
		// Close disposes the form because it was shown modelessly.
		Assert.True(about.IsDisposed);
	}

	[Fact]
	public void UnusedItemsAreHiddenAndASecondWindowClosesRunningTheClosingHandler()
	{
		Assert.All(form.HiddenItems, item => Assert.Equal(BarItemVisibility.Never, item.Visibility));
		NamedPipe.InitCrypt();
		// A second main window closes itself at once. Its closing handler clears the crypt state
		// while the first window stays open.
		TestMainForm second = new TestMainForm();
		second.Show();
		// Processes pending messages, including the second window's close, before the checks.
		Application.DoEvents();
		Assert.False(second.Visible);
		Assert.False(NativeMethods.CryptInitialized);
		Assert.True(form.Visible);
	}
}
