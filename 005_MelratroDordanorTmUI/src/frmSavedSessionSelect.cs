using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Melratro.Dordanor.Tm;
using Melratro.Dordanor.Tm.Util;

namespace Melratro.Dordanor.Tm.UI
{
	#region Description
	/////////////////////////////////////////////////////////////////////
	// "Completed Sessions" dialog box class
	/////////////////////////////////////////////////////////////////////
	#endregion
	public class frmSavedSessionSelect : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox m_SavedSessionGroupBox;
		private System.Windows.Forms.ListBox m_SavedSessionListBox;
		private System.Windows.Forms.Button m_OKButton;
		private System.Windows.Forms.Button m_CancelButton;
		private System.ComponentModel.Container components = null;


		#region Description
		/////////////////////////////////////////////////////////////////////
		// Class constructor.
		/////////////////////////////////////////////////////////////////////
		#endregion
		public frmSavedSessionSelect(ArrayList savedSessions)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			// Every element must be a DateTime, or the foreach cast throws InvalidCastException.
			// The text uses the current culture, and DisplaySelectedSavedSession parses it back in
			// that same culture.
			foreach(DateTime dateTime in savedSessions)
			{
				string dateTimeString = dateTime.ToString();
				// The key passed to frmSession is rebuilt from this text, so it has whole seconds
				// only. For example, 10:15:30.250 is listed as 10:15:30 and parsed back as
				// 10:15:30.000.
				m_SavedSessionListBox.Items.Add(dateTimeString);
			}

			// If we have items, then select the first one by default.
			if (m_SavedSessionListBox.Items.Count > 0)
			{
				// Selecting the first item lets Enter, through AcceptButton, open a session at
				// once. With an empty list nothing is selected, and OK does nothing.
				m_SavedSessionListBox.SelectedIndex = 0;
			}
		}


		#region Description
		/////////////////////////////////////////////////////////////////////
		// Clean up any resources being used.
		/////////////////////////////////////////////////////////////////////
		#endregion
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/////////////////////////////////////////////////////////////////////
		// Required method for Designer support - do not modify
		// the contents of this method with the code editor.
		/////////////////////////////////////////////////////////////////////
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSavedSessionSelect));
			this.m_SavedSessionGroupBox = new System.Windows.Forms.GroupBox();
			this.m_SavedSessionListBox = new System.Windows.Forms.ListBox();
			this.m_OKButton = new System.Windows.Forms.Button();
			this.m_CancelButton = new System.Windows.Forms.Button();
			this.m_SavedSessionGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_SavedSessionGroupBox
			// 
			this.m_SavedSessionGroupBox.Controls.Add(this.m_SavedSessionListBox);
			this.m_SavedSessionGroupBox.Location = new System.Drawing.Point(10, 18);
			this.m_SavedSessionGroupBox.Name = "m_SavedSessionGroupBox";
			this.m_SavedSessionGroupBox.Size = new System.Drawing.Size(220, 259);
			this.m_SavedSessionGroupBox.TabIndex = 3;
			this.m_SavedSessionGroupBox.TabStop = false;
			this.m_SavedSessionGroupBox.Text = "Completed Sessions";
			// 
			// m_SavedSessionListBox
			// 
			this.m_SavedSessionListBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.m_SavedSessionListBox.ItemHeight = 16;
			this.m_SavedSessionListBox.Location = new System.Drawing.Point(10, 24);
			this.m_SavedSessionListBox.Name = "m_SavedSessionListBox";
			this.m_SavedSessionListBox.Size = new System.Drawing.Size(201, 228);
			this.m_SavedSessionListBox.TabIndex = 0;
			this.m_SavedSessionListBox.DoubleClick += new System.EventHandler(this.m_SavedSessionListBox_DoubleClick);
			// 
			// m_OKButton
			// 
			this.m_OKButton.Location = new System.Drawing.Point(240, 28);
			this.m_OKButton.Name = "m_OKButton";
			this.m_OKButton.Size = new System.Drawing.Size(106, 27);
			this.m_OKButton.TabIndex = 1;
			this.m_OKButton.Text = "OK";
			this.m_OKButton.Click += new System.EventHandler(this.m_OKButton_Click);
			// 
			// m_CancelButton
			// 
			this.m_CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_CancelButton.Location = new System.Drawing.Point(240, 65);
			this.m_CancelButton.Name = "m_CancelButton";
			this.m_CancelButton.Size = new System.Drawing.Size(106, 27);
			this.m_CancelButton.TabIndex = 2;
			this.m_CancelButton.Text = "Cancel";
			this.m_CancelButton.Click += new System.EventHandler(this.m_CancelButton_Click);
			// 
			// frmSavedSessionSelect
			// 
			this.AcceptButton = this.m_OKButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.m_CancelButton;
			this.ClientSize = new System.Drawing.Size(357, 284);
			this.Controls.Add(this.m_CancelButton);
			this.Controls.Add(this.m_OKButton);
			this.Controls.Add(this.m_SavedSessionGroupBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmSavedSessionSelect";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Completed Sessions";
			this.Activated += new System.EventHandler(this.frmSavedSessionSelect_Activated);
			this.m_SavedSessionGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		
		#region Description
		/////////////////////////////////////////////////////////////////////
		// Method to display the saved session data.
		/////////////////////////////////////////////////////////////////////
		#endregion
		private void DisplaySelectedSavedSession()
		{
			// Get the index of the selected item.
			int index = m_SavedSessionListBox.SelectedIndex;

			// Only proceed if there's an item to view.
			if (index != -1)
			{
				// Get the time of the data from the selected item.
				DateTime dateKey = DateTime.Parse(m_SavedSessionListBox.SelectedItem.ToString());

				// Set the application to wait mode.
				Cursor.Current = Cursors.WaitCursor;

				// A failure creating or showing the session is published and reported, and the
				// selection dialog stays open. The finally block restores the cursor on every
				// path.
				try
				{
					// Create the session form.
					frmSession session = new frmSession(dateKey);

					// Show the session form.
					session.ShowDialog(this);
					session.Dispose();
				} 
				catch (Exception ex)
				{
					TMExceptionManager.Publish(ex);
					TMErrorDialog.DisplayExceptionUI(ex, "Unable to display saved session.");
				}	
				finally
				{
					// Set back to normal mode. ALWAYS.
					Cursor.Current = Cursors.Default;
				}
			}
		}

		#region Description
		/////////////////////////////////////////////////////////////////////
		// Click event of the "OK" button.
		/////////////////////////////////////////////////////////////////////
		#endregion
		private void m_OKButton_Click(object sender, System.EventArgs e)
		{		
			// The OK button has no DialogResult, so this dialog stays open after a session is
			// viewed and several can be opened in turn. Only Cancel or the close box ends it.
			DisplaySelectedSavedSession();
		}

		#region Description
		/////////////////////////////////////////////////////////////////////
		// Click event of the "Cancel" button.
		/////////////////////////////////////////////////////////////////////
		#endregion
		private void m_CancelButton_Click(object sender, System.EventArgs e)
		{		
			Close();
		}


		#region Description
		/////////////////////////////////////////////////////////////////////
		// DoubleClick event of the "Completed Sessions" list box.
		/////////////////////////////////////////////////////////////////////
		#endregion
		private void m_SavedSessionListBox_DoubleClick(object sender, System.EventArgs e)
		{		
			// A double-click on empty space with nothing selected does nothing, because of the -1
			// check.
			DisplaySelectedSavedSession();
		}
		
		#region Description
		/////////////////////////////////////////////////////////////////////
		// Activated event of the dialog.
		/////////////////////////////////////////////////////////////////////
		#endregion
		private void frmSavedSessionSelect_Activated(object sender, System.EventArgs e)
		{
			// If there's something in this window, give the keyboard focus
			// on it. This will let people simply press enter to begin viewing
			// the selected session.
			m_SavedSessionListBox.Focus();
		}
	}
}
