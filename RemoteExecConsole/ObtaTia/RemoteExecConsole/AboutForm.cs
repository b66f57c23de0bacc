/*
 * Shows a fixed-size about dialog. Closing it briefly displays the splash screen before the dialog
 * disposes itself. Clicking the contact link sets the link's value and hands it to the
 * external-program launcher.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace ObtaTia.RemoteExecConsole {
	public partial class AboutForm : global::ObtaTia.DocumentLibrary.DialogFormBase {
		public AboutForm() {
			this.HideCoreControls();
			InitializeComponent();
			InitializeLayout();
		}

		private void closeButton_Click(object sender, EventArgs e) {
            // Building the splash runs its startup loading again, including first-run
            // configuration initialization.
            global::RemoteExecConsole.SplashScreen splashScreen = new global::RemoteExecConsole.SplashScreen();
			splashScreen.Show();
			System.Threading.Thread.Sleep(200);
			// Lets pending window messages, such as painting the splash, be processed before it is
			// disposed.
			System.Windows.Forms.Application.DoEvents();
			splashScreen.Dispose();
			this.Dispose();
		}

		private void contactLink_OpenLink(object sender, OpenLinkEventArgs e) {
            // Replaces whatever value the link held with a fixed address.
            e.EditValue = "http://www.vendor.example/contact";
			ObtaTia.DocumentLibrary.Services.FileHandler.TryInvokeExternalProgram(e.EditValue.ToString());
		}

		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
		}

		private void InitializeLayout() {
			nonResizable();
		}
	}
}
