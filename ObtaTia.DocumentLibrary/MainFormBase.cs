/*
 * Builds the console's main window and the document pages it edits. The constructor wires the
 * menus, fills the New menu from DocumentTreeHelper's registered document types and adds the
 * server console as the first tab. OnLoad then closes the splash, enforces a single instance when
 * asked and fills the tree through LoadTree, whose folders come from the
 * LoadIntegratedConfigurations hook. Opening or creating a document goes through LoadFromFile,
 * which makes a fresh ConfigurationController; the controller adds its tab through AddPage and
 * tags the page with itself. Dragging a configuration node onto another folder moves its file on
 * disk.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraTab;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using ObtaTia.DocumentLibrary.DocumentConfigurations;
using ObtaTia.DocumentLibrary.Documents;
using ObtaTia.DocumentLibrary.Exceptions;

namespace ObtaTia.DocumentLibrary.Forms
{
	/// <summary>
	/// Shaped like a CancelEventHandler, so FormClosingEventArgs can be passed straight to it.
	/// </summary>
	public delegate void ApplicationClosingHandler(object sender, CancelEventArgs e);

	/// <summary>A folder of published configurations in the tree.</summary>
	public class FolderNode : TreeListNode, IServerAssignmentParent
	{
		public FolderNode(IContainerConfiguration container) : base(container.Name)
		{
			// Fixed at construction; LoadTree lists files from this folder and
			// HandleTreeListDragDrop moves files into it.
			Folder = ApplicationTree.GetFolder(container);
		}

		public string Folder { get; }
	}

	/// <summary>A published configuration in the tree.</summary>
	public class ConfigurationNode : TreeListNode, IServerAssignmentObject
	{
		/// <summary>
		/// The node's text drops folder and extension, so a file Nightly.xml shows as Nightly,
		/// while FileName keeps the full path used to load and move it.
		/// </summary>
		public ConfigurationNode(string fileName) : base(Path.GetFileNameWithoutExtension(fileName))
		{
			FileName = fileName;
		}

		/// <summary>
		/// Settable because a drag-and-drop move points it at the file's new location.
		/// </summary>
		public string FileName { get; set; }
	}

	/// <summary>Page 0: shows the configuration selected in the tree.</summary>
	public class ServerConsole : PropertyGrid
	{
		/// <summary>
		/// Set by the tree's AfterSelect handler; null empties the grid.
		/// </summary>
		public object SelectedConfiguration
		{
			get => SelectedObject;
			set => SelectedObject = value;
		}
	}

	/// <summary>One open document and its tab page.</summary>
	public class ConfigurationController
	{
		private readonly MainFormBase form;
		public object Document;
		public TabPage Page;
		public bool IsDirty;

		public ConfigurationController(MainFormBase form)
		{
			this.form = form;
		}

		public void OpenFromFile(string fileName)
		{
			Show(DocumentTreeHelper.LoadDocument(fileName), Path.GetFileName(fileName));
		}

		public void Show(object document, string title)
		{
			Document = document;
			// Tagging the page with its controller lets GetCommonFromSelectedTargetControl find
			// the document of the selected tab.
			Page = new TabPage(title) { Tag = this };
			PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = document };
			grid.PropertyValueChanged += (sender, e) => MarkDirty();
			Page.Controls.Add(grid);
			form.AddPage(Page);
		}

		public void MarkDirty()
		{
			IsDirty = true;
			// Trimming first keeps a single star however often this runs: New becomes New*, and
			// New* stays New*.
			Page.Text = Page.Text.TrimEnd('*') + "*";
		}

		public void ClearDirty()
		{
			IsDirty = false;
			Page.Text = Page.Text.TrimEnd('*');
		}
	}

	/// <summary>
	/// The console window: menus and bars, the tree of published configurations, and the document pages,
	/// page 0 being the server console.
	/// </summary>
	public class MainFormBase : Form
	{
		protected readonly BarDockControl barDockControlTop = new BarDockControl { Dock = DockStyle.Top };
		protected readonly BarDockControl barDockControlBottom = new BarDockControl { Dock = DockStyle.Bottom };
		protected readonly Panel pnlPropertyContainer = new Panel { Dock = DockStyle.Fill };
		protected readonly PopupMenu powerFunctions1 = new PopupMenu();
		protected readonly TreeList treeListConfig = new TreeList { Dock = DockStyle.Left, Width = 240, HideSelection = false };
		protected readonly XtraTabControl tabPageControl = new XtraTabControl { Dock = DockStyle.Fill };
		protected readonly ServerConsole serverConsole = new ServerConsole { Dock = DockStyle.Fill };
		protected readonly BarButtonItem barItem_Publish = new BarButtonItem("Publish");
		protected readonly BarButtonItem barItem_Launch = new BarButtonItem("Launch");
		protected readonly BarButtonItem barItem_Help = new BarButtonItem("Help contents");
		protected readonly BarButtonItem barItem_ExecuteTest = new BarButtonItem("Execute test");
		protected readonly BarButtonItem mnuItemPublish = new BarButtonItem("Publish");
		protected readonly BarItem mnuNew = new BarItem("New");
		protected readonly BarListItem mnuRecent = new BarListItem("Recent documents");
		protected readonly BarListItem tabPageHoverItems = new BarListItem("Window");
		/// <summary>
		/// Empty while the current document is new and unsaved; otherwise it is the path
		/// LoadFromFile opened.
		/// </summary>
		protected string fileName = string.Empty;
		/// <summary>
		/// Static so the lock lives as long as the process, not the form; AcquireInstance keeps it
		/// once taken.
		/// </summary>
		private static FileStream instanceLock;

		public bool CanMinimizeToTray { get; set; } = true;
		public Type SplashScreenType { get; set; }
		public bool IsSingleInstance { get; set; }
		protected ConfigurationController ConfigurationController { get; private set; }
		public event ApplicationClosingHandler ApplicationClosing;

		public MainFormBase()
		{
			Text = Global.ApplicationName;
			ClientSize = new Size(900, 600);
			if (File.Exists(Global.ApplicationIcon))
			{
				Icon = new Icon(Global.ApplicationIcon);
			}
			BarItem mnuFile = new BarItem("File");
			BarItem mnuOpen = new BarButtonItem("Open...");
			BarItem mnuHelp = new BarItem("Help");
			BarItem mnuAbout = new BarButtonItem("About");
			BarItem mnuLicense = new BarButtonItem("License");
			mnuFile.DropDownItems.AddRange(new ToolStripItem[] { mnuOpen, mnuNew, mnuRecent, mnuItemPublish });
			mnuHelp.DropDownItems.AddRange(new ToolStripItem[] { mnuAbout, mnuLicense });
			barDockControlTop.Items.AddRange(new ToolStripItem[] { mnuFile, tabPageHoverItems, mnuHelp, barItem_Publish, barItem_Launch, barItem_Help, barItem_ExecuteTest });
			mnuOpen.ItemClick += (sender, e) => OpenDocument();
			mnuItemPublish.ItemClick += (sender, e) => barItem_Publish.PerformClick();
			mnuAbout.ItemClick += (sender, e) => DisplayAbout();
			mnuLicense.ItemClick += (sender, e) => DisplayLicense();
			mnuItemPublish.Visible = Global.Edition != 0;

			DocumentTreeHelper.LoadPlugins();
			// One New item per registered document type; a foreach variable is fresh on each pass,
			// so every item's handler keeps its own type.
			foreach (Type type in DocumentTreeHelper.RegisteredTypes.Where(t => typeof(Common).IsAssignableFrom(t)))
			{
				BarItem item = new BarButtonItem(type.Name);
				// newDocumentType must be set before LoadFromFile(null), because LoadController
				// reads it to create the new document.
				item.ItemClick += (sender, e) => Try(() => { newDocumentType = type; LoadFromFile(null); });
				mnuNew.DropDownItems.Add(item);
			}

			treeListConfig.Columns.Add(new TreeListColumn { FieldName = "nodeName" });
			treeListConfig.FocusedColumn = treeListConfig.Columns[0];
			treeListConfig.ContextMenuStrip = powerFunctions1;
			powerFunctions1.Items.Add("Refresh", null, (sender, e) => LoadTree());
			treeListConfig.BeforeDragNode += (sender, e) => treeListConfig_BeforeDragNode(sender, e);
			treeListConfig.DragOver += (sender, e) => treeListConfig_DragOver(sender, e);
			treeListConfig.DragDrop += (sender, e) => treeListConfig_DragDrop(sender, e);
			// Selecting a configuration node reads its file into the server console, and any other
			// node clears it; a file that fails to load is reported, not thrown.
			treeListConfig.AfterSelect += (sender, e) => Try(() =>
				serverConsole.SelectedConfiguration = e.Node is IServerAssignmentObject configuration ? DocumentTreeHelper.LoadDocument(configuration.FileName) : null);

			TabPage serverPage = new TabPage("Server console");
			serverPage.Controls.Add(serverConsole);
			tabPageControl.TabPages.Add(serverPage);
			pnlPropertyContainer.Controls.Add(tabPageControl);
			Controls.AddRange(new Control[] { pnlPropertyContainer, treeListConfig, barDockControlTop, barDockControlBottom });
			MainMenuStrip = barDockControlTop;
		}

		private Type newDocumentType;

		/// <summary>
		/// Hook for derived forms: it fills containers with the top-level folders LoadTree shows,
		/// in order. The base adds none, so the tree then holds only the root.
		/// </summary>
		protected virtual void LoadIntegratedConfigurations(TreeListNode ApplicationRootNode, ref List<IContainerConfiguration> containers)
		{
		}

		protected virtual void DisplayLicense()
		{
		}

		protected virtual void DisplayAbout()
		{
		}

		protected void DisplayEnterpriseRequired()
		{
			DocumentMessageService.ShowInfoMessage(Properties.Resources.EnterpriseRequired);
		}

		/// <summary>Fills the tree: the application, its top-level folders and the configurations published in them.</summary>
		public void LoadTree()
		{
			// Clearing first lets Refresh rebuild the tree from disk without duplicates.
			treeListConfig.Nodes.Clear();
			TreeListNode root = new TreeListNode(Global.ApplicationName);
			treeListConfig.Nodes.Add(root);
			List<IContainerConfiguration> containers = new List<IContainerConfiguration>();
			LoadIntegratedConfigurations(root, ref containers);
			foreach (IContainerConfiguration container in containers)
			{
				FolderNode folder = new FolderNode(container);
				// A folder missing on disk is still shown, empty.
				if (Directory.Exists(folder.Folder))
				{
					// Only .xml files are listed, sorted by path so the order does not depend on
					// how the file system lists them.
					folder.Nodes.AddRange(Directory.GetFiles(folder.Folder, "*.xml").OrderBy(f => f).Select(f => new ConfigurationNode(f)).ToArray());
				}
				root.Nodes.Add(folder);
			}
			root.ExpandAll();
		}

		protected virtual void treeListConfig_BeforeDragNode(Object sender, BeforeDragNodeEventArgs e)
		{
			// The base rule runs first; the check below can only turn dragging off, never back on.
			HandleTreeListDrag(e);

			if (e.Node != null)
			{
				if (
					!(e.Node is IServerAssignmentParent || e.Node is IServerAssignmentObject) &&
					e.Node.TreeList.FocusedColumn.FieldName != "nodeName")
				{
					e.CanDrag = false;
					return;
				}
			}
		}

		protected virtual void treeListConfig_DragDrop(Object sender, DragEventArgs e)
		{
			HandleTreeListDragDrop(e);
		}

		protected virtual void treeListConfig_DragOver(Object sender, DragEventArgs e)
		{
			HandleTreeListDragDrop(e);
		}

		/// <summary>Any node but the application's root can be dragged.</summary>
		protected void HandleTreeListDrag(BeforeDragNodeEventArgs e)
		{
			// The root has no parent, so it can't be dragged; a null node also gives false.
			e.CanDrag = e.Node?.ParentNode != null;
		}

		/// <summary>
		/// A configuration over another folder may be moved there; once the mouse button is up, it is, file and
		/// node alike.
		/// </summary>
		protected void HandleTreeListDragDrop(DragEventArgs e)
		{
			// DragOver and DragDrop both come here: while the left button is down only the effect
			// is set, and the move happens once the button is released.
			ConfigurationNode node = e.Data.GetData(typeof(ConfigurationNode)) as ConfigurationNode;
			Point point = treeListConfig.PointToClient(new Point(e.X, e.Y));
			TreeListNode target = treeListConfig.GetNodeAt(point) as TreeListNode;
			// A move needs a configuration being dragged and a folder under the cursor that is not
			// the one it is already in; a drop on its own folder or on a configuration node is
			// refused.
			bool canMove = node != null && target is IServerAssignmentParent folder && target != node.ParentNode;
			e.Effect = canMove ? DragDropEffects.Move : DragDropEffects.None;
			// Bit 1 of KeyState is the left mouse button, so the file is moved only when the
			// button is up, as it is on the drop.
			if (canMove && (e.KeyState & 1) == 0)
			{
				string moved = Path.Combine(((IServerAssignmentParent)target).Folder, Path.GetFileName(node.FileName));
				// The target folder may not exist on disk yet, since LoadTree shows missing
				// folders too.
				Directory.CreateDirectory(Path.GetDirectoryName(moved));
				// File.Move throws if the target folder already has a file of that name; the node
				// is then left where it was.
				File.Move(node.FileName, moved);
				node.FileName = moved;
				// The node is detached from its old folder before it is added under the new one.
				node.Remove();
				target.Nodes.Add(node);
			}
		}

		protected virtual void LoadFromFile(string fileName)
		{
			// Null or empty means a new document, as with LoadFromFile(null) from the New menu.
			bool isNew = (fileName==null || fileName.Length == 0);
			// The controller must be replaced before OpenFromFile or MarkDirty below, which act on
			// the new one.
			this.LoadController(isNew);
			if (!isNew)
			{
				this.ConfigurationController.OpenFromFile(fileName);
				// Only a successful open reaches here, since OpenFromFile throws on an unreadable
				// or unknown file.
				this.AddMRUDocument(fileName);
				this.fileName = fileName;
			}
			else
			{
				this.fileName = string.Empty;
				// A new document's page is titled New and marked dirty at once, so its tab shows
				// New*.
				this.ClearDirtyFlags();
				this.ConfigurationController.MarkDirty();
			}
		}

		/// <summary>Makes the controller of the document to open; a new one gets a new document of the chosen type.</summary>
		protected void LoadController(bool isNew)
		{
			ConfigurationController = new ConfigurationController(this);
			if (isNew)
			{
				// With no type chosen from the New menu, the first registered document type is
				// used; First throws if none is registered.
				ConfigurationController.Show(Activator.CreateInstance(newDocumentType ?? DocumentTreeHelper.RegisteredTypes.First(t => typeof(Common).IsAssignableFrom(t))), "New");
			}
		}

		protected void ClearDirtyFlags()
		{
			ConfigurationController.ClearDirty();
		}

		protected void AddMRUDocument(string fileName)
		{
			// An existing entry for the same path is removed before the new one goes on top:
			// opening a.xml, b.xml, then a.xml again leaves a.xml above b.xml with no duplicate.
			foreach (ToolStripItem old in mnuRecent.DropDownItems.Cast<ToolStripItem>().Where(item => item.Text == fileName).ToList())
			{
				mnuRecent.DropDownItems.Remove(old);
			}
			BarItem recent = new BarButtonItem(fileName);
			// The handler captures this call's fileName, so each entry reopens its own file.
			recent.ItemClick += (sender, e) => Try(() => LoadFromFile(fileName));
			mnuRecent.DropDownItems.Insert(0, recent);
		}

		internal void AddPage(TabPage page)
		{
			tabPageControl.TabPages.Add(page);
			BarItem item = new BarButtonItem(page.Text);
			// Each page gets its own Window menu entry that selects it; the new page is made
			// current both there and in the tabs.
			item.ItemClick += (sender, e) => tabPageControl.SelectedTabPage = page;
			tabPageHoverItems.DropDownItems.Add(item);
			tabPageHoverItems.SelectedItem = item;
			tabPageControl.SelectedTabPage = page;
		}

		protected Common GetCommonFromSelectedTargetControl()
		{
			// Page 0, the server console, has no tag, so this gives null there, as it does when no
			// tab is selected or the document is not a Common.
			return (tabPageControl.SelectedTabPage?.Tag as ConfigurationController)?.Document as Common;
		}

		private void OpenDocument()
		{
			using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Documents (*.xml)|*.xml|All files|*.*" })
			{
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					Try(() => LoadFromFile(dialog.FileName));
				}
			}
		}

		/// <summary>
		/// Shows any exception in a modal dialog instead of letting it escape the event handler
		/// that called this.
		/// </summary>
		protected void Try(Action action)
		{
			try
			{
				action();
			}
			catch (Exception exception)
			{
				ExceptionForm.DisplayApplicationException(exception, true);
			}
		}

		protected void powerFunctions1_CloseUp(object sender, EventArgs e)
		{
			treeListConfig.Focus();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// The splash closes before the instance check, so a refused second instance doesn't
			// leave it on screen.
			Splasher.Close();
			if (IsSingleInstance && !AcquireInstance())
			{
				// Closing here ends the window before the tree is filled.
				Close();
				return;
			}
			LoadTree();
		}

		/// <summary>Holds a lock on a file of the application's for as long as the process lives.</summary>
		private static bool AcquireInstance()
		{
			// A second call in the same process is refused once the lock is held.
			if (instanceLock != null)
			{
				return false;
			}
			// FileShare.ReadWrite lets other processes open the file; it is the byte-range lock
			// below that they then fail to take.
			FileStream stream = new FileStream(Path.Combine(Path.GetTempPath(), Global.ApplicationName + ".instance"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
			try
			{
				// Locking the first byte throws IOException while another process holds that lock.
				stream.Lock(0, 1);
				instanceLock = stream;
				return true;
			}
			catch (IOException)
			{
				// The stream is disposed so no handle stays open when the lock is refused.
				stream.Dispose();
				return false;
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// With CanMinimizeToTray, the window leaves the taskbar while minimized and returns to
			// it when restored.
			ShowInTaskbar = !(CanMinimizeToTray && WindowState == FormWindowState.Minimized);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// Handlers run after the base with the same arguments, so a handler that sets Cancel
			// still stops the close.
			base.OnFormClosing(e);
			ApplicationClosing?.Invoke(this, e);
		}
	}
}
