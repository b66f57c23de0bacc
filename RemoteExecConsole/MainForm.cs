/*
 * Sets up a single-instance console window on a shared main-form base. The constructor first
 * builds the designer controls, then sets static path schemes, the product identity and a
 * connection-list behavior, and hooks closing to release the named-pipe encryption. Publishing is
 * blocked with an enterprise notice when the publish menu item is hidden; otherwise the selected
 * tab decides whether the server console's configuration or the selected document goes to the
 * publish handler, and any exception is shown in an error form. License and about both open one
 * dialog, and loading a file can select the first tab.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraBars;
using ObtaTia.DocumentLibrary.Forms;
using NativeLibrary;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using ObtaTia.DocumentLibrary.Documents;
using ObtaTia.DocumentLibrary.DocumentConfigurations;
using ObtaTia.DocumentLibrary;
using DevExpress.Skins;

namespace RemoteExecConsole {
	public partial class MainForm : MainFormBase {
		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
		}

		/// <summary>
		/// Only assigns static values on shared services and registers the closing handler, so it
		/// touches no controls.
		/// </summary>
		private void InitializeApplication() {
			ObtaTia.DocumentLibrary.Services.ApplicationPathHandler.Scheme = "remoteconfig";
			ObtaTia.DocumentLibrary.Services.ApplicationPathHandler.AlternateSchemes = new [] { "remoteexecconfig" };
			ObtaTia.DocumentLibrary.Services.ServerVersion.Product = ObtaTia.DocumentLibrary.Services.ServerVersion.Products.RemoteExecute;

			// For SQL connection list items, the "ConnectionTypeNames" setting gets the
			// JoinMultiple behavior.
			ObtaTia.DocumentLibrary.Configuration.UserSettingsRepository.AddBehavior(ObtaTia.DocumentLibrary.ctrlGoto.ListItem.ListItemKind.SQLConnection, "ConnectionTypeNames", ObtaTia.DocumentLibrary.ctrlGoto.ListItem.ListBehaviors.JoinMultiple, false);

			base.ApplicationClosing += new ApplicationClosingHandler(MainForm_ApplicationClosing);
		}

		public MainForm() {
			// Must come first, since the assignments below use the designer-built controls.
			InitializeComponent();
			InitializeApplication();
			// 
			// barDockControlTop
			// 
			this.barDockControlTop.CausesValidation = false;
			// 
			// barDockControlBottom
			// 
			this.barDockControlBottom.CausesValidation = false;
			// 
			// pnlPropertyContainer
			// 
			this.pnlPropertyContainer.CausesValidation = false;

			// 
			// powerFunctions1
			// 
			this.powerFunctions1.CloseUp += new System.EventHandler(this.powerFunctions1_CloseUp);
			// 
			// barItem_Publish
			// 
			this.barItem_Publish.ItemClick += new ItemClickEventHandler(barButtonPublish_ItemClick);
			// Launch, help and execute-test are hidden for this console and never shown again
			// here.
			this.barItem_Launch.Visibility = BarItemVisibility.Never;
			this.barItem_Help.Visibility = BarItemVisibility.Never;
			this.barItem_ExecuteTest.Visibility = BarItemVisibility.Never;

			this.CanMinimizeToTray = false;
			this.SplashScreenType = typeof(RemoteExecConsole.SplashScreen);

			// Only one running instance of this window is intended.
			this.IsSingleInstance = true;
		}

		/// <summary>The window's pipe encryption ends with it.</summary>
		private void MainForm_ApplicationClosing(object sender, System.ComponentModel.CancelEventArgs e) {
			NamedPipe.UninitCrypt();
		}

		private void barButtonPublish_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
			PublishSelectedDocument();
		}

		private void PublishSelectedDocument() {
			// The visibility of the publish menu item is the gate: when it is hidden, the user
			// sees the enterprise-required notice and nothing is published.
			if(mnuItemPublish.Visible == false) {
				base.DisplayEnterpriseRequired();
				return;
			}
		
			try {
				// Page 0 publishes the server console's selected configuration, and any other page
				// publishes the selected document. If that configuration is not an Element, the cast
				// yields null and null is passed on.
				switch(tabPageControl.SelectedPageIndex) {
					// Server Console
					case 0:
						ObtaTia.DocumentLibrary.Publishing.PublishHandler.Instance.TryPublish(serverConsole.SelectedConfiguration as Element);
						break;

					// Document Page
					default:
						// When this returns null, the publish handler is never called and no
						// message appears.
						Common docToPublish = GetCommonFromSelectedTargetControl();
						if(docToPublish != null) {
							ObtaTia.DocumentLibrary.Publishing.PublishHandler.Instance.TryPublish(docToPublish);
						}
						break;
				}
			} catch(Exception except) {
				// Exceptions from either publish path end here, so a failed publish leaves the
				// form running.
				ObtaTia.DocumentLibrary.Exceptions.ExceptionForm.DisplayApplicationException(except, true);
			}
		}

		/// <summary>
		/// Appends to the caller's list rather than replacing it, taking the top-level
		/// configurations of the RemoteExecute category; the root node argument is not used.
		/// </summary>
		protected override void LoadIntegratedConfigurations(TreeListNode ApplicationRootNode, ref List<IContainerConfiguration> containers) {
			containers.AddRange(ApplicationTree.CreateTopLevelConfigurations(DocumentTypeCategory.RemoteExecute));
		}
		
		/// <summary>
		/// Shows the same about dialog as DisplayAbout; the using block disposes it once the modal
		/// dialog returns.
		/// </summary>
		protected override void DisplayLicense() {
			using(global::ObtaTia.RemoteExecConsole.AboutForm aboutFormInstance = new global::ObtaTia.RemoteExecConsole.AboutForm())
            {
				aboutFormInstance.ShowDialog();
			}
		}

		protected override void DisplayAbout() {
			using(global::ObtaTia.RemoteExecConsole.AboutForm aboutFormInstance = new global::ObtaTia.RemoteExecConsole.AboutForm()) {
				aboutFormInstance.ShowDialog();
			}
		}

		/// <summary>
		/// These drag overrides only forward to the base handlers.
		/// </summary>
		protected override void treeListConfig_BeforeDragNode(object sender, BeforeDragNodeEventArgs e) {
			base.treeListConfig_BeforeDragNode(sender, e);
		}

		protected override void treeListConfig_DragDrop(object sender, DragEventArgs e) {
			base.treeListConfig_DragDrop(sender, e);
		}

		protected override void treeListConfig_DragOver(object sender, DragEventArgs e) {
			base.treeListConfig_DragOver(sender, e);
		}

		protected override void LoadFromFile(string fileName) {
			base.LoadFromFile(fileName);

			// A selected hover item with no selected tab page after loading means nothing is
			// shown, so the first tab page is chosen; this assumes at least one tab page exists.
			BarItem tabPageItem = this.tabPageHoverItems.SelectedItem;

			if(tabPageItem != null) {
				if(tabPageControl.SelectedTabPage == null) {
					tabPageControl.SelectedTabPage = tabPageControl.TabPages[0];
				}
			}
		}
	}
}
