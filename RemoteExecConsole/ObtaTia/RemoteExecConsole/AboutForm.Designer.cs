using System;
using System.Windows.Forms;
using ObtaTia.DocumentLibrary;

namespace ObtaTia.RemoteExecConsole
{
	public partial class AboutForm : ObtaTia.DocumentLibrary.DialogFormBase
	{
		private readonly Label lblProduct = new Label();
		private readonly DevExpress.XtraEditors.HyperLinkEdit linkWebSite = new DevExpress.XtraEditors.HyperLinkEdit();
		private readonly DevExpress.XtraEditors.HyperLinkEdit contactLink = new DevExpress.XtraEditors.HyperLinkEdit();
		private readonly Button btnOk = new Button();
		private readonly Button closeButton = new Button();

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

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.linkWebSite.EditValue = "http://www.vendor-site.example";
            this.linkWebSite.SetBounds(20, 60, 250, 20);
            this.linkWebSite.OpenLink += new DevExpress.XtraEditors.Controls.OpenLinkEventHandler(this.linkWebSite_OpenLink);
            this.contactLink.EditValue = "Contact us";
            this.contactLink.SetBounds(20, 90, 250, 20);
            this.contactLink.OpenLink += new DevExpress.XtraEditors.Controls.OpenLinkEventHandler(this.contactLink_OpenLink);
            this.lblProduct.Text = ObtaTia.DocumentLibrary.Services.ServerVersion.ProductFullName + " " + ObtaTia.DocumentLibrary.Services.ServerVersion.Version;
            this.lblProduct.SetBounds(20, 20, 250, 30);
            this.btnOk.Text = "OK";
            this.btnOk.SetBounds(110, 230, 80, 26);
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            this.closeButton.Text = "Close";
            this.closeButton.SetBounds(200, 230, 80, 26);
            this.closeButton.Click += new EventHandler(this.closeButton_Click);
            this.Controls.AddRange(new Control[] { this.lblProduct, this.linkWebSite, this.contactLink, this.btnOk, this.closeButton });
            this.Text = "About";
            // 
            // AboutForm
            // 
            this.ClientSize = new System.Drawing.Size(292, 273);
            this.Name = "AboutForm";
            this.ResumeLayout(false);
        }
	}
}
