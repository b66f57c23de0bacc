using System;
using System.Collections.Generic;
using System.Windows.Forms;

using DevExpress.XtraBars;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList;
using ObtaTia.DocumentLibrary;
using ObtaTia.DocumentLibrary.Forms;
using ObtaTia.DocumentLibrary.DocumentConfigurations;
using ObtaTia.RemoteExec;
using ObtaTia.RemoteExecConsole;

namespace RemoteExecConsole
{
    public class MainForm : MainFormBase
    {
        #region Construction

        public MainForm()
            : base()
        {

            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }


        #endregion

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // MainForm
            // 
            this.Name = "MainForm";
            this.ResumeLayout(false);
        }

        #endregion

        #region Private methods

        private void miHelpContents_ItemClick(object sender, ItemClickEventArgs e)
        {
        }

        #endregion

        #region MainFormBase implementation

        /// <summary>
        /// Left empty: this console adds nothing to the tree or to the container list.
        /// </summary>
        protected override void LoadIntegratedConfigurations(TreeListNode ApplicationRootNode,
                                                             ref System.Collections.Generic.List<IContainerConfiguration> containers)
        {
        }

        protected  override void DisplayLicense()
        {
            DocumentMessageService.ShowInfoMessage("License");
        }

        protected override void DisplayAbout()
        {
            var form = new AboutForm();
            // Modal; returns once the about box is closed.
            form.ShowDialog();
        }

        protected override void treeListConfig_BeforeDragNode(Object sender, BeforeDragNodeEventArgs e)
        {
            // Base handling runs first; the check below can still cancel the drag afterwards.
            base.HandleTreeListDrag(e);

            if (e.Node != null)
            {
                // Nodes other than server assignment parents or objects can be dragged only from
                // the "nodeName" column.
                if (
                    !(e.Node is IServerAssignmentParent || e.Node is IServerAssignmentObject) && 
                    e.Node.TreeList.FocusedColumn.FieldName != "nodeName")
                {
                    e.CanDrag = false;
                    return;
                }
            }
        }

        protected override void treeListConfig_DragDrop(Object sender, DragEventArgs e)
        {
            base.HandleTreeListDragDrop(e);
        }

        protected override void treeListConfig_DragOver(Object sender, DragEventArgs e)
        {
            base.HandleTreeListDragDrop(e);
        }

        protected override void LoadFromFile(string fileName)
        {
            // A null or empty name means a new, unsaved document rather than a file to open.
            bool isNew = (fileName==null || fileName.Length == 0);
            // Runs first because both branches below use ConfigurationController.
            this.LoadController(isNew);
            if (!isNew)
            {
                this.ConfigurationController.OpenFromFile(fileName);
                // Reached only after OpenFromFile returns, so a failed open changes neither the
                // recent list nor fileName.
                this.AddMRUDocument(fileName);
                this.fileName = fileName;
            }
            else
            {
                this.fileName = string.Empty;
                // Flags are cleared and then the new document is marked dirty, so it counts as
                // unsaved from the start.
                this.ClearDirtyFlags();
                this.ConfigurationController.MarkDirty();
            }
        }
        #endregion

        #region Dispose
        protected override void Dispose( bool disposing )
        {
            base.Dispose( disposing );
        }

        #endregion
    }
}
