// Stand-in for the DevExpress controls the forms use (DevExpress is not served): skins and look and feel, bars
// and bar items, the tree list with its drag events, and the hyperlink edit, each built on Windows Forms.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.Skins
{
	public class SkinManager
	{
		public static readonly SkinManager Default = new SkinManager();
		public static bool FormSkinsEnabled;
		public readonly List<Assembly> Assemblies = new List<Assembly>();

		public void RegisterAssembly(Assembly assembly) => Assemblies.Add(assembly);

		public static void EnableFormSkins() => FormSkinsEnabled = true;
	}
}

namespace DevExpress.UserSkins
{
	/// <summary>The skin assembly's marker type.</summary>
	public class BonusSkins
	{
	}
}

namespace DevExpress.LookAndFeel
{
	public class UserLookAndFeel
	{
		public static readonly UserLookAndFeel Default = new UserLookAndFeel();
		public string SkinName;
	}

	/// <summary>Sets the skin of every form while it lives.</summary>
	public class DefaultLookAndFeel : Component
	{
		public UserLookAndFeel LookAndFeel => UserLookAndFeel.Default;
	}
}

namespace DevExpress.XtraEditors.Controls
{
	public class OpenLinkEventArgs : EventArgs
	{
		public object EditValue;

		public OpenLinkEventArgs(object editValue) { EditValue = editValue; }
	}

	public delegate void OpenLinkEventHandler(object sender, OpenLinkEventArgs e);
}

namespace DevExpress.XtraEditors
{
	/// <summary>A link whose click raises OpenLink, whose handler opens the link and may replace it.</summary>
	public class HyperLinkEdit : LinkLabel
	{
		public event OpenLinkEventHandler OpenLink;

		public object EditValue { get => Text; set => Text = value?.ToString(); }

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			OpenLinkEventArgs args = new OpenLinkEventArgs(EditValue);
			OpenLink?.Invoke(this, args);
			EditValue = args.EditValue;
		}
	}
}

namespace DevExpress.XtraBars
{
	public enum BarItemVisibility
	{
		Always,
		Never
	}

	public class ItemClickEventArgs : EventArgs
	{
		public readonly BarItem Item;

		public ItemClickEventArgs(BarItem item) { Item = item; }
	}

	public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

	/// <summary>A bar or menu entry; its sub-items drop down from it.</summary>
	public class BarItem : ToolStripMenuItem
	{
		public event ItemClickEventHandler ItemClick;

		public BarItem(string caption) : base(caption) { }

		public BarItemVisibility Visibility
		{
			get => Available ? BarItemVisibility.Always : BarItemVisibility.Never;
			set => Available = value != BarItemVisibility.Never;
		}

		/// <summary>Whether the item is shown where it belongs, even while its menu is closed.</summary>
		public new bool Visible
		{
			get => Visibility != BarItemVisibility.Never;
			set => Visibility = value ? BarItemVisibility.Always : BarItemVisibility.Never;
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			ItemClick?.Invoke(this, new ItemClickEventArgs(this));
		}
	}

	public class BarButtonItem : BarItem
	{
		public BarButtonItem(string caption) : base(caption) { }
	}

	/// <summary>A list of items of which one is the selected.</summary>
	public class BarListItem : BarItem
	{
		public BarItem SelectedItem;

		public BarListItem(string caption) : base(caption) { }
	}

	/// <summary>The area of a form's edge where bars dock.</summary>
	public class BarDockControl : MenuStrip
	{
	}

	public class PopupMenu : ContextMenuStrip
	{
		public event EventHandler CloseUp;

		protected override void OnClosed(ToolStripDropDownClosedEventArgs e)
		{
			base.OnClosed(e);
			CloseUp?.Invoke(this, e);
		}
	}
}

namespace DevExpress.XtraTab
{
	public class XtraTabControl : TabControl
	{
		public TabPage SelectedTabPage { get => SelectedTab; set => SelectedTab = value; }
		public int SelectedPageIndex => SelectedIndex;
	}
}

namespace DevExpress.XtraTreeList.Nodes
{
	public class TreeListNode : TreeNode
	{
		public TreeListNode(string text) : base(text) { }

		public TreeList TreeList => (TreeList)TreeView;
		public TreeListNode ParentNode => Parent as TreeListNode;
	}
}

namespace DevExpress.XtraTreeList
{
	public class TreeListColumn
	{
		public string FieldName;
	}

	public class BeforeDragNodeEventArgs : EventArgs
	{
		public readonly TreeListNode Node;
		public bool CanDrag = true;

		public BeforeDragNodeEventArgs(TreeListNode node) { Node = node; }
	}

	public delegate void BeforeDragNodeEventHandler(object sender, BeforeDragNodeEventArgs e);

	/// <summary>A tree of nodes; a node dragged where a DragOver handler allows is moved by the DragDrop handler.</summary>
	public class TreeList : TreeView
	{
		public readonly List<TreeListColumn> Columns = new List<TreeListColumn>();
		public TreeListColumn FocusedColumn;
		public event BeforeDragNodeEventHandler BeforeDragNode;

		public TreeList()
		{
			AllowDrop = true;
		}

		protected override void OnItemDrag(ItemDragEventArgs e)
		{
			base.OnItemDrag(e);
			BeforeDragNodeEventArgs args = new BeforeDragNodeEventArgs((TreeListNode)e.Item);
			BeforeDragNode?.Invoke(this, args);
			if (args.CanDrag)
			{
				DoDragDrop(e.Item, DragDropEffects.Move);
			}
		}
	}
}
