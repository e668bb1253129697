/*
 * Runs one piece of work in the background while a small window shows its status and percentage,
 * and closes itself when the work is done. The worker delegate starts with BeginInvoke when the
 * form loads. StatusDisplay and SetComplete are the entry points for progress and completion.
 * GenericAsyncController wraps this form and is registered with the worker in the constructor.
 * Cancel only signals that controller.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Melratro.Dordanor.Tm.UI
{
	/// <summary>
	/// Generic reusable async form
	/// </summary>
	public class frmGenericAsync : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button m_CancelButton;
		private System.Windows.Forms.Label m_StatusLabel;

		private GenericAsyncWorkerDelegate m_WorkerDel;
		private System.IAsyncResult m_AsyncResult;
		private GenericAsyncController m_Controller;

		private System.Windows.Forms.ProgressBar	m_PercProgressBar;
		private System.Windows.Forms.Label			m_PercentLabel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		
		public frmGenericAsync(GenericAsyncWorkerDelegate workerDelegate, GenericAsyncWorker asyncWorker)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			if (workerDelegate == null)
			{
				throw new ArgumentException("WorkerDelegate cannot be null.", "workerDelegate");
			}
			if (asyncWorker == null)
			{
				throw new ArgumentException("AsyncWorker cannot be null.", "asyncWorker");
			}
			m_WorkerDel = workerDelegate;
			// The controller must exist before Load starts the work, since StatusDisplay reads the
			// percentage from it.
			m_Controller = new GenericAsyncController(this);
			asyncWorker.AddUIController(m_Controller);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmGenericAsync));
			this.m_PercProgressBar = new System.Windows.Forms.ProgressBar();
			this.m_CancelButton = new System.Windows.Forms.Button();
			this.m_StatusLabel = new System.Windows.Forms.Label();
			this.m_PercentLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// m_PercProgressBar
			// 
			this.m_PercProgressBar.Location = new System.Drawing.Point(19, 54);
			this.m_PercProgressBar.Name = "m_PercProgressBar";
			this.m_PercProgressBar.Size = new System.Drawing.Size(403, 19);
			this.m_PercProgressBar.TabIndex = 0;
			// 
			// m_CancelButton
			// 
			this.m_CancelButton.Location = new System.Drawing.Point(326, 83);
			this.m_CancelButton.Name = "m_CancelButton";
			this.m_CancelButton.Size = new System.Drawing.Size(96, 28);
			this.m_CancelButton.TabIndex = 1;
			this.m_CancelButton.TabStop = false;
			this.m_CancelButton.Text = "Cancel";
			this.m_CancelButton.Click += new System.EventHandler(this.m_CancelButton_Click);
			// 
			// m_StatusLabel
			// 
			this.m_StatusLabel.Location = new System.Drawing.Point(19, 18);
			this.m_StatusLabel.Name = "m_StatusLabel";
			this.m_StatusLabel.Size = new System.Drawing.Size(413, 28);
			this.m_StatusLabel.TabIndex = 2;
			// 
			// m_PercentLabel
			// 
			this.m_PercentLabel.Location = new System.Drawing.Point(19, 83);
			this.m_PercentLabel.Name = "m_PercentLabel";
			this.m_PercentLabel.Size = new System.Drawing.Size(163, 19);
			this.m_PercentLabel.TabIndex = 3;
			this.m_PercentLabel.Text = "Percent Complete : ";
			// 
			// frmGenericAsync
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.m_CancelButton;
			// Cancel, and Escape, only ask the worker to stop: the form closes when it completes.
			this.m_CancelButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.ClientSize = new System.Drawing.Size(434, 114);
			this.ControlBox = false;
			this.Controls.Add(this.m_PercentLabel);
			this.Controls.Add(this.m_StatusLabel);
			this.Controls.Add(this.m_CancelButton);
			this.Controls.Add(this.m_PercProgressBar);
			this.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "frmGenericAsync";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "MELRATRO Transfer Manager";
			this.Load += new System.EventHandler(this.frmGenericAsync_Load);
			this.ResumeLayout(false);

		}
		#endregion

		public void StatusDisplay(string statusText)
		{
			m_StatusLabel.Text = statusText;
			
			int perc = m_Controller.GetPerc();
			
			m_PercentLabel.Text = "Percent Complete : " + perc.ToString() + "%";
			// ProgressBar.Value throws if perc is outside the bar's range, which is left at the
			// default 0 to 100.
			m_PercProgressBar.Value = perc;
		}

		public void SetComplete()
		{
			// Clean up the thread
			try
			{
				// EndInvoke waits for the worker and rethrows any exception it raised; that
				// exception is reported here, and the form closes either way.
				m_WorkerDel.EndInvoke(m_AsyncResult);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "There was an error while processing. Error:" + ex.Message, "Transfer Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			Close();
		}

		private void frmGenericAsync_Load(object sender, System.EventArgs e)
		{
			// Starting in Load rather than in the constructor means the form has been created
			// before the work can report to it; the IAsyncResult is kept for EndInvoke.
			m_AsyncResult = m_WorkerDel.BeginInvoke(null, null);
		}

		private void m_CancelButton_Click(object sender, System.EventArgs e)
		{
			m_StatusLabel.Text = "Cancel in progress...";
			m_Controller.Cancel();
		}
	}
}
