/*
 * Shows each computer's progress in a list while the work runs on a background thread, or runs the
 * work directly when disabled or at level None. Execute adds one row per engine item, starts the
 * work once the window loads, and loops until the thread posts Close. ItemChanged sends row
 * updates to the window thread through Post.
 */
using System.Threading;
using System.Windows.Forms;
using ObtaTia.RemoteExecLibrary.RemoteExecuter;
using RemoteExec;

namespace RemoteExecForms
{
	/// <summary>The window of each computer's progress; shown only when enabled and the level is not None.</summary>
	internal partial class ExecutionProgressForm : Form
	{
		private readonly ListView listItems = new ListView { Dock = DockStyle.Fill, View = View.Details };
		private readonly Button btnCancel = new Button { Text = "Cancel", Dock = DockStyle.Bottom };
		private RemoteExecutionEngine engine;

		public static bool IsEnabled
		{
			get { return isEnabled; }
			set { isEnabled = value; }
		}

		public ExecutionProgressForm(ProgressLevel progressLevel)
		{
			this.progressLevel = progressLevel;
			Text = "Remote execution";
			Width = 560;
			listItems.Columns.Add("Computer", 140);
			listItems.Columns.Add("State", 100);
			listItems.Columns.Add("Description", 300);
			Controls.Add(listItems);
			Controls.Add(btnCancel);
			btnCancel.Click += (sender, e) => engine.Cancel();
		}

		public void Execute(RemoteExecutionEngine engine, ThreadStart work)
		{
			this.engine = engine;
			if (!isEnabled || progressLevel == ProgressLevel.None)
			{
				work();
				return;
			}
			foreach (ExecutionItemStatus item in engine.Items.Values)
			{
				// Naming the row after the computer lets ItemChanged find it by key.
				listItems.Items.Add(new ListViewItem(new[] { item.ComputerName, "", "" }) { Name = item.ComputerName });
			}
			Thread thread = new Thread(() =>
			{
				work();
				Post(Close);
			});
			// Starting on Load means the handle exists, so Post does not drop early updates.
			Load += (sender, e) => thread.Start();
			// Closing the window before the end cancels the computers not yet done.
			FormClosing += (sender, e) => engine.Cancel();
			Application.Run(this);
			// Waits for the work to end even when the window was closed early.
			thread.Join();
		}

		/// <summary>Full shows each change; Result shows a computer once it is done.</summary>
		public void ItemChanged(ExecutionItemStatus item)
		{
			// Counts every state from Completed upward as finished.
			bool done = item.State >= PooledConnectionThread.State.Completed;
			if (progressLevel == ProgressLevel.Full || done)
			{
				// Read on the calling thread, so the posted update shows this change's values.
				string state = PooledConnectionThread.GetStateText(item.State, item.NotifyLevel, item.CustomState);
				string description = item.Description;
				Post(() =>
				{
					ListViewItem row = listItems.Items[item.ComputerName];
					row.SubItems[1].Text = state;
					row.SubItems[2].Text = description;
				});
			}
		}

		private void Post(MethodInvoker action)
		{
			try
			{
				// Without a handle, before load or after closing, the update is dropped.
				if (IsHandleCreated)
				{
					BeginInvoke(action);
				}
			}
			catch (System.InvalidOperationException)
			{
				// The window was closed meanwhile.
			}
		}
	}
}
