/*
 * Modal dialog for a licence key. On opening it shows why the current licence is a problem, if one
 * has been checked. OK passes the typed key to RemoteExecLicense.TryKey and closes with
 * DialogResult.OK only if the key is accepted; otherwise the dialog stays open and shows why the
 * key was refused.
 */
using System.Windows.Forms;
using NativeLibrary;

namespace ObtaTia.RemoteExecLibrary.Forms
{
	/// <summary>Asks for a licence key; OK only for a valid one.</summary>
	public class LicenseForm : Form
	{
		private readonly Label lblMessage = new Label { Dock = DockStyle.Fill };
		private readonly TextBox txtKey = new TextBox { Dock = DockStyle.Top };
		private readonly Button btnOk = new Button { Text = "OK", Dock = DockStyle.Right };
		private readonly Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };

		public LicenseForm()
		{
			Text = "License";
			ClientSize = new System.Drawing.Size(420, 130);
			Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 28 };
			buttons.Controls.AddRange(new Control[] { btnOk, btnCancel });
			// The fill label is added first, so it is docked last and takes the space left by the
			// top text box and the bottom panel.
			Controls.AddRange(new Control[] { lblMessage, txtKey, buttons });
			AcceptButton = btnOk;
			CancelButton = btnCancel;
			// LicenseInformation is null until CheckLicenseKey has run, and then the label stays
			// empty.
			if (RemoteExecLicense.LicenseInformation != null)
			{
				lblMessage.Text = LicenseHelper.GetLicenseProblemMessage(RemoteExecLicense.LicenseInformation);
			}
			btnOk.Click += btnOk_Click;
		}

		private void btnOk_Click(object sender, System.EventArgs e)
		{
			LicenseInformation information;
			if (RemoteExecLicense.TryKey(txtKey.Text, out information))
			{
				// Setting DialogResult closes a modal dialog. The OK button has no DialogResult of
				// its own, so a refused key leaves the dialog open.
				DialogResult = DialogResult.OK;
			}
			else
			{
				lblMessage.Text = LicenseHelper.GetKeyProblemMessage(information);
			}
		}
	}
}
