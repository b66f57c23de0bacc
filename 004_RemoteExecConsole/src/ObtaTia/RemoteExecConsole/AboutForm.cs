using System;
using System.Windows.Forms;
using ObtaTia.DocumentLibrary;

namespace ObtaTia.RemoteExecConsole
{
	public class AboutForm : ObtaTia.DocumentLibrary.DialogFormBase
	{
		public AboutForm()
		{
			InitializeComponent();
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			// Setting DialogResult on a modally shown form closes it; the caller receives Cancel.
			this.DialogResult = DialogResult.Cancel;
		}

		private void linkWebSite_OpenLink(object sender, DevExpress.XtraEditors.Controls.OpenLinkEventArgs e)
		{
			// Opens the vendor's website in the default browser through the shell.
			System.Diagnostics.Process.Start("http://www.vendor-site.example");
		}

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // AboutForm
            // 
            this.ClientSize = new System.Drawing.Size(292, 273);
            this.Name = "AboutForm";
            this.ResumeLayout(false);
        }
	}
}
