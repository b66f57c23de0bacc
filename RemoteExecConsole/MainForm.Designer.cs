using System;
using System.Collections.Generic;
using System.Windows.Forms;

using DevExpress.XtraBars;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList;
using ObtaTia.DocumentLibrary;
using ObtaTia.DocumentLibrary.Forms;
using ObtaTia.DocumentLibrary.DocumentConfigurations;
using ObtaTia.RemoteExecConsole;

namespace RemoteExecConsole
{
    public partial class MainForm : MainFormBase
    {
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

    }
}
