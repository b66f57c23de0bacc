using ObtaTia.DocumentLibrary.Forms;

using DevExpress.XtraBars;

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
