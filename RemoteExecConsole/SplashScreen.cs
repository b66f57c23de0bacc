/*
 * Shows a splash window whose constructor does startup work. First-run setup for the
 * remote-execute product preloads configuration files, marks the share status good, shows a
 * loading message and initializes the main form's configuration. It then fills the title and
 * version labels from the server version service.
 */
using System;
using ObtaTia.DocumentLibrary;
using ObtaTia.DocumentLibrary.Services;

namespace RemoteExecConsole {
	public partial class SplashScreen : global::ObtaTia.DocumentLibrary.SplashScreenBase {
		public SplashScreen() {
			InitializeComponent();
			LoadStartupInformation();
		}

		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
		}

		private void LoadStartupInformation() {
			FirstRunInitializer firstRunInit = new FirstRunInitializer(ObtaTia.DocumentLibrary.Services.ServerVersion.Products.RemoteExecute);

			firstRunInit.PreLoadConfigurationFiles();
			// Set to Good directly after preloading, before the loading message appears.
			shareStatus = ShareStatus.Good;
			this.MessageLoading();

			firstRunInit.InitializeConfiguration(ObtaTia.DocumentLibrary.Configuration.Identifier.FormName_MainForm);

			this.lblTitle.Text = ObtaTia.DocumentLibrary.Services.ServerVersion.ProductFullName;
			// A version X with build date Y gives the text "Version X (Y)".
			this.lblVersion.Text = "Version " + ObtaTia.DocumentLibrary.Services.ServerVersion.Version + " (" + ObtaTia.DocumentLibrary.Services.ServerVersion.BuildDate + ")";
		}
	}
}
