/*
 * Shows live progress for one session run. The Load handler builds a SessionUIController around
 * this form and starts the session, and the controller then calls back through the
 * ISessionControllable methods to update the labels and the progress bar. A one-second timer
 * writes the elapsed time into the status bar. While the session runs, closing is refused: the
 * first close attempt or Cancel click asks the controller to cancel, and SetComplete later ends
 * the session, marks it complete and closes the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Melratro.Dordanor.Tm.Util;
using Melratro.Dordanor.Tm.SessionUIControl;


namespace Melratro.Dordanor.Tm.UI
{
	public class frmSessionProg : System.Windows.Forms.Form, ISessionControllable
	{
		#region					MAIN
		public frmSessionProg(Session currentSession)
		{
			InitializeComponent();
			m_CurrentSession = currentSession;
			m_SessionComplete = false;
		}
		#endregion  //MAIN

		#region					PROLOG
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion  //PROLOG

		#region					MEMBERS
		private System.Windows.Forms.Label m_CurrentMailboxLabel;
		private System.Windows.Forms.Label m_SessionStartDateTimeLabel;
		private System.Windows.Forms.Label m_CurrentStatusLabel;
		private Session							m_CurrentSession;
		private System.DateTime					m_ProcessingStartTime;
		private SessionUIController				m_CurrentUIControl;
		/// <summary>
		/// Handle returned by StartSession in the Load handler and handed back to EndSession in
		/// SetComplete.
		/// </summary>
		private System.IAsyncResult m_CurrentSessResult;
		/// <summary>
		/// True only while a timer tick is updating the status bar; SetComplete waits on it after
		/// stopping the timer.
		/// </summary>
		private bool							m_TimerProcessRunning;
		/// <summary>
		/// Gate for the Closing handler: while false, every close request is refused.
		/// </summary>
		private bool							m_SessionComplete;
		private System.Windows.Forms.GroupBox m_MailboxGroup;
		private System.Windows.Forms.GroupBox m_SessionStatusGroup;
		private System.Windows.Forms.Button m_CancelButton;
		private System.Windows.Forms.Timer m_Timer;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.StatusBar m_SessionStatusBar;
		private System.Windows.Forms.StatusBarPanel m_DurationPanel;
		private System.Windows.Forms.GroupBox m_FileTransferGroup;
		private System.Windows.Forms.Label m_FileTransferStatusLabel;
		private ProgressBar m_MailboxProgressBar;
		#endregion  //MEMBERS

		#region					METHODS

		public void StartTimeDisplay(DateTime dateStarted)
		{
			m_SessionStartDateTimeLabel.Text = "Session started at " + dateStarted.ToString() + ".";
		}

		public void SetComplete(bool canceled, DateTime completeDateTime )
		{
			string strTime = completeDateTime.ToString();

			try
			{
				// If ending the session throws, the error is shown, but the status text is still
				// set and the form still closes below.
				m_CurrentUIControl.EndSession(m_CurrentSessResult);

				m_Timer.Enabled = false;

				// Lets a tick that is already marked running finish before the form closes.
				while( m_TimerProcessRunning )
				{
					System.Threading.Thread.Sleep(5);
				}
			}
			catch(Exception e)
			{
				MessageBox.Show(
					this,
					"The session completed with error at " + strTime + ". Error:" + e.Message + ".",
					"Critical Session Error",
					MessageBoxButtons.OK,
					MessageBoxIcon.Hand);
			}

			if(canceled == true)
			{
				m_CurrentStatusLabel.Text = "Processing canceled at " + strTime + ".";
			}
			else
			{
				m_CurrentStatusLabel.Text = "Processing completed at " + strTime + ".";
			}

			// Must be set before Close, otherwise the Closing handler would refuse this close.
			m_SessionComplete = true;
			Close();
		}

		public void MailboxDisplay(string text)
		{
			m_CurrentMailboxLabel.Text = text;
		}

		public void FileTransferStatusDisplay(string text)
		{
			m_FileTransferStatusLabel.Text = text;
		}

		public void StatusDisplay(string text)
		{
			m_CurrentStatusLabel.Text = text;

			// The percentage goes straight to the bar, whose range stays at the default 0 to 100;
			// a value outside that range makes the assignment throw.
			int perc = m_CurrentUIControl.GetMailboxPerc();

			m_MailboxProgressBar.Value = perc;
		}

		#endregion //METHODS

		#region					EVENTS
		private void m_CancelButton_Click(object sender, System.EventArgs e)
		{
			CallCancel();
		}

		private void frmSessionProg_Load(object sender, System.EventArgs e)
		{
			try
			{
				// The controller must exist before any status update, since StatusDisplay asks it
				// for the mailbox percentage.
				m_CurrentUIControl = new SessionUIController(this);
				m_CurrentSessResult = m_CurrentUIControl.StartSession(m_CurrentSession);
				m_ProcessingStartTime = DateTime.Now;
				m_Timer.Enabled = true;
			}
			catch(Exception ex)
			{
				TMExceptionManager.Publish(ex);
				// No session runs, so the Closing handler lets the form go.
				m_SessionComplete = true;
				Close();
			}
		}

		private void CallCancel()
		{
			Application.DoEvents();

			this.StatusDisplay("Cancel in progress...");

			// A disabled Cancel button tells the Closing handler that a cancel was already
			// requested, so later close attempts are simply refused.
			m_CancelButton.Enabled = false;

			m_CurrentUIControl.Cancel();
		}

		private void frmSessionProg_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Example: the user closes the window mid-session; that attempt is refused and
			// triggers a cancel, and the form really closes only when SetComplete runs.
			if(m_SessionComplete==false && m_CancelButton.Enabled==true)
			{
				e.Cancel = true;

				CallCancel();
			}
			else
			{
				if(m_SessionComplete==false)
				{
					e.Cancel = true;
				}
			}
		}
		
		private void m_Timer_Tick(object sender, System.EventArgs e)
		{
			m_TimerProcessRunning = true;

			DateTime now = DateTime.Now;
			TimeSpan duration = now.Subtract(this.m_ProcessingStartTime);
			String strHours = duration.Hours.ToString();
			String strMins = duration.Minutes.ToString();
			String strSecs = duration.Seconds.ToString();

			// Each part is padded to two digits, so 1 h 5 min 9 s shows as 01:05:09; Hours
			// excludes whole days, so 25 hours shows as 01.
			if(duration.Hours < 10)
			{
				strHours = "0" + strHours;
			}
			if(duration.Minutes < 10)
			{
				strMins = "0" + strMins;
			}
			if(duration.Seconds < 10)
			{
				strSecs = "0" + strSecs;
			}
			

			this.m_SessionStatusBar.Panels[0].Text = "Duration : " + strHours + ":" + strMins + ":" + strSecs;

			m_TimerProcessRunning = false;
		}
		#endregion  //EVENTS

		#region					DESIGNER
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSessionProg));
			this.m_CurrentMailboxLabel = new System.Windows.Forms.Label();
			this.m_SessionStartDateTimeLabel = new System.Windows.Forms.Label();
			this.m_CurrentStatusLabel = new System.Windows.Forms.Label();
			this.m_CancelButton = new System.Windows.Forms.Button();
			this.m_MailboxGroup = new System.Windows.Forms.GroupBox();
			this.m_SessionStatusGroup = new System.Windows.Forms.GroupBox();
			this.m_Timer = new System.Windows.Forms.Timer(this.components);
			this.m_SessionStatusBar = new System.Windows.Forms.StatusBar();
			this.m_DurationPanel = new System.Windows.Forms.StatusBarPanel();
			this.m_FileTransferGroup = new System.Windows.Forms.GroupBox();
			this.m_FileTransferStatusLabel = new System.Windows.Forms.Label();
			this.m_MailboxProgressBar = new System.Windows.Forms.ProgressBar();
			this.m_MailboxGroup.SuspendLayout();
			this.m_SessionStatusGroup.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_DurationPanel)).BeginInit();
			this.m_FileTransferGroup.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_CurrentMailboxLabel
			// 
			this.m_CurrentMailboxLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_CurrentMailboxLabel.Location = new System.Drawing.Point(18, 27);
			this.m_CurrentMailboxLabel.Name = "m_CurrentMailboxLabel";
			this.m_CurrentMailboxLabel.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.m_CurrentMailboxLabel.Size = new System.Drawing.Size(499, 93);
			this.m_CurrentMailboxLabel.TabIndex = 1;
			// 
			// m_SessionStartDateTimeLabel
			// 
			this.m_SessionStartDateTimeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline))), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_SessionStartDateTimeLabel.Location = new System.Drawing.Point(18, 19);
			this.m_SessionStartDateTimeLabel.Name = "m_SessionStartDateTimeLabel";
			this.m_SessionStartDateTimeLabel.Size = new System.Drawing.Size(358, 19);
			this.m_SessionStartDateTimeLabel.TabIndex = 2;
			this.m_SessionStartDateTimeLabel.Text = "Pre-Processing Session...";
			// 
			// m_CurrentStatusLabel
			// 
			this.m_CurrentStatusLabel.Location = new System.Drawing.Point(19, 23);
			this.m_CurrentStatusLabel.Name = "m_CurrentStatusLabel";
			this.m_CurrentStatusLabel.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.m_CurrentStatusLabel.Size = new System.Drawing.Size(499, 74);
			this.m_CurrentStatusLabel.TabIndex = 3;
			// 
			// m_CancelButton
			// 
			this.m_CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_CancelButton.Location = new System.Drawing.Point(448, 416);
			this.m_CancelButton.Name = "m_CancelButton";
			this.m_CancelButton.Size = new System.Drawing.Size(106, 27);
			this.m_CancelButton.TabIndex = 4;
			this.m_CancelButton.TabStop = false;
			this.m_CancelButton.Text = "Cancel";
			this.m_CancelButton.Click += new System.EventHandler(this.m_CancelButton_Click);
			// 
			// m_MailboxGroup
			// 
			this.m_MailboxGroup.Controls.Add(this.m_CurrentMailboxLabel);
			this.m_MailboxGroup.Location = new System.Drawing.Point(19, 169);
			this.m_MailboxGroup.Name = "m_MailboxGroup";
			this.m_MailboxGroup.Size = new System.Drawing.Size(538, 132);
			this.m_MailboxGroup.TabIndex = 5;
			this.m_MailboxGroup.TabStop = false;
			this.m_MailboxGroup.Text = "Mailbox Information:";
			// 
			// m_SessionStatusGroup
			// 
			this.m_SessionStatusGroup.Controls.Add(this.m_CurrentStatusLabel);
			this.m_SessionStatusGroup.Location = new System.Drawing.Point(19, 48);
			this.m_SessionStatusGroup.Name = "m_SessionStatusGroup";
			this.m_SessionStatusGroup.Size = new System.Drawing.Size(538, 111);
			this.m_SessionStatusGroup.TabIndex = 6;
			this.m_SessionStatusGroup.TabStop = false;
			this.m_SessionStatusGroup.Text = "Session Status:";
			// 
			// m_Timer
			// 
			this.m_Timer.Interval = 1000;
			this.m_Timer.Tick += new System.EventHandler(this.m_Timer_Tick);
			// 
			// m_SessionStatusBar
			// 
			this.m_SessionStatusBar.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_SessionStatusBar.Location = new System.Drawing.Point(0, 451);
			this.m_SessionStatusBar.Name = "m_SessionStatusBar";
			this.m_SessionStatusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																								  this.m_DurationPanel});
			this.m_SessionStatusBar.ShowPanels = true;
			this.m_SessionStatusBar.Size = new System.Drawing.Size(574, 22);
			this.m_SessionStatusBar.SizingGrip = false;
			this.m_SessionStatusBar.TabIndex = 9;
			// 
			// m_DurationPanel
			// 
			this.m_DurationPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.m_DurationPanel.Name = "m_DurationPanel";
			this.m_DurationPanel.Width = 574;
			// 
			// m_FileTransferGroup
			// 
			this.m_FileTransferGroup.Controls.Add(this.m_FileTransferStatusLabel);
			this.m_FileTransferGroup.Controls.Add(this.m_MailboxProgressBar);
			this.m_FileTransferGroup.Location = new System.Drawing.Point(19, 312);
			this.m_FileTransferGroup.Name = "m_FileTransferGroup";
			this.m_FileTransferGroup.Size = new System.Drawing.Size(538, 96);
			this.m_FileTransferGroup.TabIndex = 10;
			this.m_FileTransferGroup.TabStop = false;
			this.m_FileTransferGroup.Text = "Transfer Status:";
			// 
			// m_FileTransferStatusLabel
			// 
			this.m_FileTransferStatusLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_FileTransferStatusLabel.Location = new System.Drawing.Point(18, 31);
			this.m_FileTransferStatusLabel.Name = "m_FileTransferStatusLabel";
			this.m_FileTransferStatusLabel.Size = new System.Drawing.Size(488, 24);
			this.m_FileTransferStatusLabel.TabIndex = 5;
			// 
			// m_MailboxProgressBar
			// 
			this.m_MailboxProgressBar.Location = new System.Drawing.Point(20, 62);
			this.m_MailboxProgressBar.Name = "m_MailboxProgressBar";
			this.m_MailboxProgressBar.Size = new System.Drawing.Size(499, 18);
			this.m_MailboxProgressBar.TabIndex = 4;
			// 
			// frmSessionProg
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.m_CancelButton;
			this.ClientSize = new System.Drawing.Size(574, 473);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.m_FileTransferGroup,
																		  this.m_SessionStatusBar,
																		  this.m_SessionStatusGroup,
																		  this.m_MailboxGroup,
																		  this.m_CancelButton,
																		  this.m_SessionStartDateTimeLabel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "frmSessionProg";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Session Status";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmSessionProg_Closing);
			this.Load += new System.EventHandler(this.frmSessionProg_Load);
			this.m_MailboxGroup.ResumeLayout(false);
			this.m_SessionStatusGroup.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_DurationPanel)).EndInit();
			this.m_FileTransferGroup.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion  //DESIGNER
	}
}
