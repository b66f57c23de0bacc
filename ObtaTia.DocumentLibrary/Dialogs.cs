/*
 * Window bases and helpers for the console's user interface. DialogFormBase gives dialogs a bottom
 * row of OK and Cancel buttons. Splasher creates a SplashScreenBase by type and keeps it in
 * Current until Close, which MainFormBase calls once it loads. DocumentMessageService and
 * ExceptionForm report to the user under Global.ApplicationName, and ExceptionForm also traces the
 * whole exception.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace ObtaTia.DocumentLibrary
{
	public enum ShareStatus
	{
		Unknown,
		Good,
		Bad
	}

	/// <summary>A dialog with a bottom row of core controls: the OK and Cancel buttons.</summary>
	public class DialogFormBase : Form
	{
		protected readonly FlowLayoutPanel pnlCoreControls = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32, FlowDirection = FlowDirection.RightToLeft };

		public DialogFormBase()
		{
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			// Cancel is added before OK, so with right-to-left flow Cancel sits at the far right
			// and OK to its left; each button's DialogResult closes a modal dialog with that
			// result.
			pnlCoreControls.Controls.Add(new Button { Text = "Cancel", DialogResult = DialogResult.Cancel });
			pnlCoreControls.Controls.Add(new Button { Text = "OK", DialogResult = DialogResult.OK });
			Controls.Add(pnlCoreControls);
		}

		protected void HideCoreControls()
		{
			pnlCoreControls.Visible = false;
		}

		protected void nonResizable()
		{
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
		}
	}

	/// <summary>The borderless start-up window: product title, version and loading status.</summary>
	public class SplashScreenBase : Form
	{
		protected readonly Label lblTitle = new Label { Dock = DockStyle.Top, Height = 60, Font = new Font(FontFamily.GenericSansSerif, 16), TextAlign = ContentAlignment.MiddleCenter };
		protected readonly Label lblVersion = new Label { Dock = DockStyle.Top, TextAlign = ContentAlignment.MiddleCenter };
		protected readonly Label lblStatus = new Label { Dock = DockStyle.Bottom };
		protected ShareStatus shareStatus;

		public SplashScreenBase()
		{
			FormBorderStyle = FormBorderStyle.None;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new Size(400, 160);
			// Docked controls are laid out from the last one added, so this order puts the title
			// at the very top, the version under it and the status at the bottom.
			Controls.AddRange(new Control[] { lblStatus, lblVersion, lblTitle });
		}

		protected void MessageLoading()
		{
			lblStatus.Text = Properties.Resources.Loading;
			lblStatus.Refresh();
		}
	}

	/// <summary>Shows the splash screen until the main window is up.</summary>
	public static class Splasher
	{
		public static Form Current;

		public static void Show(Type splashScreenType)
		{
			// The type must derive from Form and have a public parameterless constructor, or this
			// throws.
			Current = (Form)Activator.CreateInstance(splashScreenType);
			Current.Show();
			// Pumps pending messages so the splash paints before the caller goes on building its
			// main window on this thread.
			Application.DoEvents();
		}

		public static void Close()
		{
			Current?.Close();
			Current = null;
		}
	}

	public static class DocumentMessageService
	{
		public static void ShowInfoMessage(string message)
		{
			MessageBox.Show(message, Global.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
	}
}

namespace ObtaTia.DocumentLibrary.Exceptions
{
	/// <summary>Shows an exception's message, and its details below it.</summary>
	public class ExceptionForm : DialogFormBase
	{
		public ExceptionForm(Exception exception)
		{
			Text = Global.ApplicationName;
			ClientSize = new Size(500, 300);
			// The fill text box is added before the top label, so the label docks first and the
			// text box takes the space left under it.
			Controls.Add(new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Text = exception.ToString() });
			Controls.Add(new Label { Dock = DockStyle.Top, Text = exception.Message });
		}

		public static void DisplayApplicationException(Exception exception, bool modal)
		{
			Trace.TraceError(exception.ToString());
			ExceptionForm form = new ExceptionForm(exception);
			if (modal)
			{
				using (form)
				{
					form.ShowDialog();
				}
			}
			else
			{
				form.Show();
			}
		}
	}
}
