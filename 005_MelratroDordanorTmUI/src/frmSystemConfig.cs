/*
 * Shows a dialog for editing three user settings: the configuration folder, the archive data
 * folder and the maximum number of saved session logs. The constructor reads each setting through
 * TMUserConfigManager, expands the two paths with DynamicPathParser and fills the controls. The
 * "..." buttons open one shared folder browser, seeded from the matching text box. OK checks that
 * both folders exist, and only then writes all three values back and closes the form. Cancel
 * closes it without saving.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Melratro.Dordanor.Tm.Util;

namespace Melratro.Dordanor.Tm.UI
{
	/// <summary>
	/// Summary description for frmSystemConfig.
	/// </summary>
	public class frmSystemConfig : System.Windows.Forms.Form
	{
		// private data members
		#region UI Controls
		private System.Windows.Forms.Button m_CancelButton;
		private System.Windows.Forms.Button m_OKButton;
		private System.Windows.Forms.GroupBox m_SystemConfigGroupBox;
		private System.Windows.Forms.Label m_RunningFromLabel;
		private System.Windows.Forms.TextBox m_ConfigPathTextBox;
		private System.Windows.Forms.Label m_ConfigPathLabel;
		private System.Windows.Forms.TextBox m_ArchiveDataPathTextBox;
		private System.Windows.Forms.Label m_ArchiveDataPathLabel;
		private System.Windows.Forms.Button m_ConfigFolderDialogButton;
		private System.Windows.Forms.Button m_ArchiveFolderDialogButton;
		/// <summary>
		/// Shared by both folder pickers, so each picker resets SelectedPath and Description before
		/// showing it.
		/// </summary>
		private System.Windows.Forms.FolderBrowserDialog m_SystemPathFolderBrowserDialog;
		#endregion

		#region Saved Sessions
		//UI controls for the number of saved sessions
		private System.Windows.Forms.Label m_SaveSessionNumberLabel;
		private System.Windows.Forms.NumericUpDown m_SaveSessionNumericUpDown;
		#endregion

		/// <summary>
		/// Marks each invalid path box. Every OK clears these marks first, so only current errors
		/// show.
		/// </summary>
		private System.Windows.Forms.ErrorProvider m_ErrorProvider;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public frmSystemConfig()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Must run after InitializeComponent, because it writes into the controls created
			// there.
			InitSystemConfigForm();
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSystemConfig));
			this.m_CancelButton = new System.Windows.Forms.Button();
			this.m_OKButton = new System.Windows.Forms.Button();
			this.m_SystemConfigGroupBox = new System.Windows.Forms.GroupBox();
			this.m_ArchiveFolderDialogButton = new System.Windows.Forms.Button();
			this.m_ConfigFolderDialogButton = new System.Windows.Forms.Button();
			this.m_SaveSessionNumberLabel = new System.Windows.Forms.Label();
			this.m_SaveSessionNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.m_ArchiveDataPathLabel = new System.Windows.Forms.Label();
			this.m_ArchiveDataPathTextBox = new System.Windows.Forms.TextBox();
			this.m_ConfigPathLabel = new System.Windows.Forms.Label();
			this.m_ConfigPathTextBox = new System.Windows.Forms.TextBox();
			this.m_RunningFromLabel = new System.Windows.Forms.Label();
			this.m_SystemPathFolderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
			this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.m_SystemConfigGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_SaveSessionNumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// m_CancelButton
			// 
			this.m_CancelButton.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
			this.m_CancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_CancelButton.Location = new System.Drawing.Point(504, 295);
			this.m_CancelButton.Name = "m_CancelButton";
			this.m_CancelButton.Size = new System.Drawing.Size(104, 26);
			this.m_CancelButton.TabIndex = 10;
			this.m_CancelButton.TabStop = false;
			this.m_CancelButton.Text = "Cancel";
			this.m_CancelButton.Click += new System.EventHandler(this.m_CancelButton_Click);
			// 
			// m_OKButton
			// 
			this.m_OKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_OKButton.Location = new System.Drawing.Point(392, 295);
			this.m_OKButton.Name = "m_OKButton";
			this.m_OKButton.Size = new System.Drawing.Size(106, 26);
			this.m_OKButton.TabIndex = 9;
			this.m_OKButton.TabStop = false;
			this.m_OKButton.Text = "OK";
			this.m_OKButton.Click += new System.EventHandler(this.m_OKButton_Click);
			// 
			// m_SystemConfigGroupBox
			// 
			this.m_SystemConfigGroupBox.Controls.Add(this.m_ArchiveFolderDialogButton);
			this.m_SystemConfigGroupBox.Controls.Add(this.m_ConfigFolderDialogButton);
			this.m_SystemConfigGroupBox.Controls.Add(this.m_SaveSessionNumberLabel);
			this.m_SystemConfigGroupBox.Controls.Add(this.m_SaveSessionNumericUpDown);
			this.m_SystemConfigGroupBox.Controls.Add(this.m_ArchiveDataPathLabel);
			this.m_SystemConfigGroupBox.Controls.Add(this.m_ArchiveDataPathTextBox);
			this.m_SystemConfigGroupBox.Controls.Add(this.m_ConfigPathLabel);
			this.m_SystemConfigGroupBox.Controls.Add(this.m_ConfigPathTextBox);
			this.m_SystemConfigGroupBox.Controls.Add(this.m_RunningFromLabel);
			this.m_SystemConfigGroupBox.Location = new System.Drawing.Point(11, 28);
			this.m_SystemConfigGroupBox.Name = "m_SystemConfigGroupBox";
			this.m_SystemConfigGroupBox.Size = new System.Drawing.Size(605, 258);
			this.m_SystemConfigGroupBox.TabIndex = 11;
			this.m_SystemConfigGroupBox.TabStop = false;
			this.m_SystemConfigGroupBox.Text = "System Configuration";
			// 
			// m_ArchiveFolderDialogButton
			// 
			this.m_ArchiveFolderDialogButton.Location = new System.Drawing.Point(552, 160);
			this.m_ArchiveFolderDialogButton.Name = "m_ArchiveFolderDialogButton";
			this.m_ArchiveFolderDialogButton.Size = new System.Drawing.Size(38, 28);
			this.m_ArchiveFolderDialogButton.TabIndex = 8;
			this.m_ArchiveFolderDialogButton.TabStop = false;
			this.m_ArchiveFolderDialogButton.Text = "...";
			this.m_ArchiveFolderDialogButton.Click += new System.EventHandler(this.m_ArchiveFolderDialogButton_Click);
			// 
			// m_ConfigFolderDialogButton
			// 
			this.m_ConfigFolderDialogButton.Location = new System.Drawing.Point(552, 104);
			this.m_ConfigFolderDialogButton.Name = "m_ConfigFolderDialogButton";
			this.m_ConfigFolderDialogButton.Size = new System.Drawing.Size(38, 28);
			this.m_ConfigFolderDialogButton.TabIndex = 7;
			this.m_ConfigFolderDialogButton.TabStop = false;
			this.m_ConfigFolderDialogButton.Text = "...";
			this.m_ConfigFolderDialogButton.Click += new System.EventHandler(this.m_ConfigFolderDialogButton_Click);
			// 
			// m_SaveSessionNumberLabel
			// 
			this.m_SaveSessionNumberLabel.Location = new System.Drawing.Point(31, 200);
			this.m_SaveSessionNumberLabel.Name = "m_SaveSessionNumberLabel";
			this.m_SaveSessionNumberLabel.Size = new System.Drawing.Size(173, 18);
			this.m_SaveSessionNumberLabel.TabIndex = 6;
			this.m_SaveSessionNumberLabel.Text = "Number of Saved Sessions:";
			// 
			// m_SaveSessionNumericUpDown
			// 
			this.m_SaveSessionNumericUpDown.Location = new System.Drawing.Point(34, 223);
			this.m_SaveSessionNumericUpDown.Minimum = new System.Decimal(new int[] {
																					   10,
																					   0,
																					   0,
																					   0});
			this.m_SaveSessionNumericUpDown.Name = "m_SaveSessionNumericUpDown";
			this.m_SaveSessionNumericUpDown.Size = new System.Drawing.Size(48, 22);
			this.m_SaveSessionNumericUpDown.TabIndex = 3;
			this.m_SaveSessionNumericUpDown.Value = new System.Decimal(new int[] {
																					 10,
																					 0,
																					 0,
																					 0});
			// 
			// m_ArchiveDataPathLabel
			// 
			this.m_ArchiveDataPathLabel.Location = new System.Drawing.Point(29, 138);
			this.m_ArchiveDataPathLabel.Name = "m_ArchiveDataPathLabel";
			this.m_ArchiveDataPathLabel.Size = new System.Drawing.Size(153, 19);
			this.m_ArchiveDataPathLabel.TabIndex = 4;
			this.m_ArchiveDataPathLabel.Text = "Archive Data Path:";
			// 
			// m_ArchiveDataPathTextBox
			// 
			this.m_ArchiveDataPathTextBox.Location = new System.Drawing.Point(29, 163);
			this.m_ArchiveDataPathTextBox.MaxLength = 256;
			this.m_ArchiveDataPathTextBox.Name = "m_ArchiveDataPathTextBox";
			this.m_ArchiveDataPathTextBox.Size = new System.Drawing.Size(507, 22);
			this.m_ArchiveDataPathTextBox.TabIndex = 2;
			// 
			// m_ConfigPathLabel
			// 
			this.m_ConfigPathLabel.Location = new System.Drawing.Point(28, 81);
			this.m_ConfigPathLabel.Name = "m_ConfigPathLabel";
			this.m_ConfigPathLabel.Size = new System.Drawing.Size(120, 18);
			this.m_ConfigPathLabel.TabIndex = 2;
			this.m_ConfigPathLabel.Text = "Configuration Path:";
			// 
			// m_ConfigPathTextBox
			// 
			this.m_ConfigPathTextBox.Location = new System.Drawing.Point(29, 103);
			this.m_ConfigPathTextBox.MaxLength = 256;
			this.m_ConfigPathTextBox.Name = "m_ConfigPathTextBox";
			this.m_ConfigPathTextBox.Size = new System.Drawing.Size(507, 22);
			this.m_ConfigPathTextBox.TabIndex = 1;
			// 
			// m_RunningFromLabel
			// 
			this.m_RunningFromLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_RunningFromLabel.Location = new System.Drawing.Point(19, 37);
			this.m_RunningFromLabel.Name = "m_RunningFromLabel";
			this.m_RunningFromLabel.Size = new System.Drawing.Size(509, 37);
			this.m_RunningFromLabel.TabIndex = 0;
			this.m_RunningFromLabel.Text = "Currently running from";
			// 
			// m_ErrorProvider
			// 
			this.m_ErrorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
			this.m_ErrorProvider.ContainerControl = this;
			// 
			// frmSystemConfig
			// 
			this.AcceptButton = this.m_OKButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.m_CancelButton;
			this.ClientSize = new System.Drawing.Size(625, 329);
			this.Controls.Add(this.m_SystemConfigGroupBox);
			this.Controls.Add(this.m_CancelButton);
			this.Controls.Add(this.m_OKButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmSystemConfig";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "System";
			this.m_SystemConfigGroupBox.ResumeLayout(false);
			this.m_SystemConfigGroupBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_SaveSessionNumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
			this.ResumeLayout(false);

		}		
		#endregion

		#region private methods

		/// <summary>
		/// Initializes the System Configuration Form
		/// </summary>
		private void InitSystemConfigForm()
		{
			try
			{
				Cursor.Current = Cursors.WaitCursor;

				// Appends to the designer text, so a second call would add the folder a second
				// time.
				m_RunningFromLabel.Text += " " + Path.GetDirectoryName(Application.ExecutablePath);

				// Load the data from the user configuration
				string configPath = TMUserConfigManager.GetConfigValue("ConfigPath");
				// One parser instance expands both stored paths.
				DynamicPathParser  pathParser = new DynamicPathParser();
				configPath = pathParser.ParseDynamicPath(configPath);
				m_ConfigPathTextBox.Text = configPath;

				string archiveDataPath = TMUserConfigManager.GetConfigValue("ArchiveDataPath");
				archiveDataPath = pathParser.ParseDynamicPath(archiveDataPath);
				m_ArchiveDataPathTextBox.Text = archiveDataPath;

				string maxSessionLogsNo = TMUserConfigManager.GetConfigValue("MaxSessionLogs");
				// A stored number outside the control's 10 to 100 shows as the nearest it allows.
				decimal maxSessionLogs = Convert.ToDecimal(maxSessionLogsNo);
				// Setting Value outside Minimum..Maximum would throw, so the value is clamped
				// first. A stored "250" gives Min(100, 250) = 100, then Max(10, 100) = 100.
				maxSessionLogs = Math.Max(m_SaveSessionNumericUpDown.Minimum, Math.Min(m_SaveSessionNumericUpDown.Maximum, maxSessionLogs));
				m_SaveSessionNumericUpDown.Value = maxSessionLogs;
			}
			finally
			{
				// Restores the cursor even when a read or parse above throws out of the
				// constructor.
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// Sets the path for the configuration folder.
		/// </summary>
		private void SetConfigFolder()
		{
			try
			{
				m_SystemPathFolderBrowserDialog.SelectedPath = m_ConfigPathTextBox.Text.Trim();

				m_SystemPathFolderBrowserDialog.Description = "Select the configuration folder.";
				
				// The dialog result is not checked. On cancel, SelectedPath keeps the trimmed
				// seed, so "  C:\Data " is written back as "C:\Data".
				m_SystemPathFolderBrowserDialog.ShowDialog(this);

				// The path is empty only when the box was blank and no folder was chosen, so a
				// blank box stays blank.
				if (m_SystemPathFolderBrowserDialog.SelectedPath.Length > 0)
				{
					m_ConfigPathTextBox.Text = m_SystemPathFolderBrowserDialog.SelectedPath;
				}
			}
			catch(Exception exception)
			{
				// The error is published and shown, and the form stays open with its text
				// unchanged.
				Melratro.Dordanor.Tm.Util.TMExceptionManager.Publish(exception);
				TMErrorDialog.DisplayExceptionUI(exception, "Unable to set the configuration folder.");
			}
		}

		/// <summary>
		/// Sets the path for the archive data folder.
		/// </summary>
		private void SetArchiveFolder()
		{
			try
			{
				m_SystemPathFolderBrowserDialog.SelectedPath = m_ArchiveDataPathTextBox.Text.Trim();

				m_SystemPathFolderBrowserDialog.Description = "Select the archive data folder.";

				m_SystemPathFolderBrowserDialog.ShowDialog(this);

				if (m_SystemPathFolderBrowserDialog.SelectedPath.Length > 0)
				{
					m_ArchiveDataPathTextBox.Text = m_SystemPathFolderBrowserDialog.SelectedPath;
				}
			}
			catch(Exception exception)
			{
				Melratro.Dordanor.Tm.Util.TMExceptionManager.Publish(exception);
				TMErrorDialog.DisplayExceptionUI(exception, "Unable to set the archive folder.");
			}
		}

		/// <summary>
		/// Validate and save off the data entered
		/// </summary>
		private void ValidateAndSaveData()
		{
			// Both paths are always checked, with no early return, so errors on both boxes can
			// show at once.
			bool validated = true;

			// Errors of an earlier OK go first
			m_ErrorProvider.SetError(m_ConfigPathTextBox, string.Empty);
			m_ErrorProvider.SetError(m_ArchiveDataPathTextBox, string.Empty);

			// check for config path

			if (m_ConfigPathTextBox.Text.Length == 0)
			{
				m_ErrorProvider.SetError(m_ConfigPathTextBox, "Configuration path cannot be blank.");
				validated = false;
			}

			// check that config path really exists
			else if (Directory.Exists(m_ConfigPathTextBox.Text.Trim()) == false)
			{
				// The blank check above uses the untrimmed length. Text of only spaces passes it,
				// trims to empty here, and gets this message instead.
				m_ErrorProvider.SetError(m_ConfigPathTextBox, "Directory does not exist.");
				validated = false;
			}

			// check for archive data path

			if (m_ArchiveDataPathTextBox.Text.Length == 0)
			{
				m_ErrorProvider.SetError(m_ArchiveDataPathTextBox, "Archive data path cannot be blank.");
				validated = false;
			}

			// check that archive data path really exists
			else if (Directory.Exists(m_ArchiveDataPathTextBox.Text.Trim()) == false)
			{
				m_ErrorProvider.SetError(m_ArchiveDataPathTextBox, "Directory does not exist.");
				validated = false;
			}


			if (validated)
			{
				try
				{
					Cursor.Current = Cursors.WaitCursor;

					// save off config path

					string configPath = m_ConfigPathTextBox.Text.Trim();

					// Values are written one at a time. If a later write throws, the earlier ones
					// stay saved, and the form stays open.
					TMUserConfigManager.SetConfigValue("ConfigPath", configPath);

					// save off archive data path

					string archiveDataPath = m_ArchiveDataPathTextBox.Text.Trim();

					TMUserConfigManager.SetConfigValue("ArchiveDataPath", archiveDataPath);

					#region Saved Sessions

					// save off number of saved sessions
					string maxSessionLogsNo = m_SaveSessionNumericUpDown.Value.ToString();

					// Stored as the decimal's string, for example "25", which InitSystemConfigForm
					// reads back with Convert.ToDecimal.
					TMUserConfigManager.SetConfigValue("MaxSessionLogs", 
													maxSessionLogsNo);

				    #endregion

					// Reached only after all three writes succeed; a failed write skips it and the
					// dialog stays open.
					Close();
				}
				catch (Exception exception)
				{
					Melratro.Dordanor.Tm.Util.TMExceptionManager.Publish(exception);
					TMErrorDialog.DisplayExceptionUI(exception, "Unable to save system configuration data.");
				}
				finally
				{
					Cursor.Current = Cursors.Default;
				}
			}
		}
		#endregion

		#region UI Events

		/// <summary>
		/// Closes without touching any stored setting, so all edits made in the form are discarded.
		/// </summary>
		private void m_CancelButton_Click(object sender, System.EventArgs e)
		{
			// close
			Close();
		}

		private void m_ConfigFolderDialogButton_Click(object sender, System.EventArgs e)
		{
			SetConfigFolder();
		}

		private void m_ArchiveFolderDialogButton_Click(object sender, System.EventArgs e)
		{
			SetArchiveFolder();
		}

		/// <summary>
		/// The OK button sets no DialogResult, so the form closes only through Close in
		/// ValidateAndSaveData. Failed validation leaves it open. Enter also reaches here, because
		/// OK is the AcceptButton.
		/// </summary>
		private void m_OKButton_Click(object sender, System.EventArgs e)
		{
			// save settings if valid
			ValidateAndSaveData();
		}

		#endregion
	}
}
