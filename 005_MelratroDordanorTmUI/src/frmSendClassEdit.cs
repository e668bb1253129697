/*
 * A modal dialog that loads one SendClass into its controls, checks the entries on OK and writes
 * them back onto that same object. The constructor copies the groups into an array, builds a
 * mailbox list with repeated Account/UserID pairs dropped, then fills the controls through
 * InitEditSendClassForm, which needs those fields already set. ValidateAndSaveEntries sets
 * DialogResult.OK only after every property has been written, and that closes the modal form.
 * Checkbox handlers keep the archive-days box and the compression, CRLF and binary boxes
 * consistent with each other.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using Melratro.Dordanor.Tm.Util;

namespace Melratro.Dordanor.Tm.UI
{
	/// <summary>
	/// Edit the settings for sending files/messages.
	/// </summary>
	public class frmSendClassEdit : System.Windows.Forms.Form
	{
		/// <summary>
		/// All existing send classes.
        /// </summary>        
		private Melratro.Dordanor.Tm.Util.OrderedHashtable m_ExistingSendClasses = null;
		/// <summary>
		/// The send class that we are editing.
		/// </summary>
		private SendClass m_EditSendClass = null;
		/// <summary>
		/// All existing groups.
		/// </summary>
		private Group[] m_ExistingGroups = null;
		/// <summary>
		/// All existing mailboxes.
		/// </summary>
		private ArrayList m_ExistingMailboxes = null;

		private System.Windows.Forms.GroupBox m_SendClassEditGroupBox;
		private System.Windows.Forms.TextBox m_FilePathTextBox;
		private System.Windows.Forms.Label m_FilePathLabel;
		private System.Windows.Forms.TextBox m_CodeTextBox;
		private System.Windows.Forms.Label m_CodeLabel;
		private System.Windows.Forms.Label m_NameLabel;
		private System.Windows.Forms.TextBox m_NameTextBox;
		private System.Windows.Forms.Label m_BatchModeLabel;
		private System.Windows.Forms.Label m_GroupLabel;
		private System.Windows.Forms.Label m_ArchiveDaysLabel;
		private System.Windows.Forms.ComboBox m_BatchModeComboBox;
		private System.Windows.Forms.CheckBox m_CompressionCheckBox;
		private System.Windows.Forms.CheckBox m_InfinityArchiveDaysCheckBox;
		private System.Windows.Forms.NumericUpDown m_ArchiveDaysNumericUpDown;
		private System.Windows.Forms.ComboBox m_SendFromComboBox;
		private System.Windows.Forms.Label m_SendFromLabel;
		private System.Windows.Forms.CheckBox m_CRLFFlagCheckBox;
		private System.Windows.Forms.CheckBox m_DeleteAfterSendCheckBox;
		private System.Windows.Forms.Button m_OKButton;
		private System.Windows.Forms.Button m_CancelButton;
		private System.Windows.Forms.ComboBox m_GroupComboBox;
		private System.Windows.Forms.Button m_FilePathButton;
		private System.Windows.Forms.FolderBrowserDialog m_FolderBrowserDialog;
		private System.Windows.Forms.CheckBox m_BinaryCheckBox;
		private System.Windows.Forms.ErrorProvider m_ErrorProvider;
		private System.Windows.Forms.CheckBox m_DefaultCheckBox;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public frmSendClassEdit(Melratro.Dordanor.Tm.Util.OrderedHashtable existingSendClasses, Melratro.Dordanor.Tm.Util.OrderedHashtable existingMailboxes, Melratro.Dordanor.Tm.Util.OrderedHashtable existingGroups, SendClass sendToModify)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();			

			// Set all our object member variables.			
			// Existing send classes.
			m_ExistingSendClasses = existingSendClasses;
			// Existing groups.
			int numGroups = existingGroups.Count;
			// The array keeps the Values order, and that order matters: the group combo box is
			// filled in this order, so a selected index is used directly as an index into this
			// array when saving.
			m_ExistingGroups = new Group[numGroups];
			existingGroups.Values.CopyTo(m_ExistingGroups, 0);
			// Existing mailboxes.
			m_ExistingMailboxes = new ArrayList();
			string currAccount = "";
			string currUserID = "";
			// Only the first mailbox with a given Account/UserID pair is kept. For example, (X,
			// u1), (X, u1), (Y, u1) gives a list of two entries.
			foreach (Mailbox mailbox in existingMailboxes.Values)
			{
				currAccount = mailbox.Account;
				currUserID = mailbox.UserID;
				if (m_ExistingMailboxes.Count == 0)
				{
					m_ExistingMailboxes.Add(mailbox);
				}
				else // Iterate over existing mailboxes and check for duplicates.
				{
					bool foundMatch = false;
					// The scan runs over the whole list with no early exit, so each added mailbox
					// costs one pass over the list built so far.
					foreach (Mailbox curMailbox in m_ExistingMailboxes)
					{
						if ((currAccount == curMailbox.Account) && (currUserID == curMailbox.UserID))
						{
							foundMatch = true;
						}
					}
					if (!foundMatch)
					{
						m_ExistingMailboxes.Add(mailbox);
					}
				}
			}
			// This send class will be modified.
			m_EditSendClass = sendToModify;

			// Set up the controls.
			InitEditSendClassForm();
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

		#region Windows Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSendClassEdit));
			this.m_SendClassEditGroupBox = new System.Windows.Forms.GroupBox();
			this.m_DefaultCheckBox = new System.Windows.Forms.CheckBox();
			this.m_FilePathButton = new System.Windows.Forms.Button();
			this.m_GroupComboBox = new System.Windows.Forms.ComboBox();
			this.m_DeleteAfterSendCheckBox = new System.Windows.Forms.CheckBox();
			this.m_CRLFFlagCheckBox = new System.Windows.Forms.CheckBox();
			this.m_BinaryCheckBox = new System.Windows.Forms.CheckBox();
			this.m_SendFromLabel = new System.Windows.Forms.Label();
			this.m_SendFromComboBox = new System.Windows.Forms.ComboBox();
			this.m_ArchiveDaysNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.m_BatchModeComboBox = new System.Windows.Forms.ComboBox();
			this.m_ArchiveDaysLabel = new System.Windows.Forms.Label();
			this.m_GroupLabel = new System.Windows.Forms.Label();
			this.m_BatchModeLabel = new System.Windows.Forms.Label();
			this.m_CompressionCheckBox = new System.Windows.Forms.CheckBox();
			this.m_InfinityArchiveDaysCheckBox = new System.Windows.Forms.CheckBox();
			this.m_FilePathTextBox = new System.Windows.Forms.TextBox();
			this.m_FilePathLabel = new System.Windows.Forms.Label();
			this.m_CodeTextBox = new System.Windows.Forms.TextBox();
			this.m_CodeLabel = new System.Windows.Forms.Label();
			this.m_NameLabel = new System.Windows.Forms.Label();
			this.m_NameTextBox = new System.Windows.Forms.TextBox();
			this.m_OKButton = new System.Windows.Forms.Button();
			this.m_CancelButton = new System.Windows.Forms.Button();
			this.m_FolderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
			this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.m_SendClassEditGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_ArchiveDaysNumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// m_SendClassEditGroupBox
			// 
			this.m_SendClassEditGroupBox.Controls.Add(this.m_DefaultCheckBox);
			this.m_SendClassEditGroupBox.Controls.Add(this.m_FilePathButton);
			this.m_SendClassEditGroupBox.Controls.Add(this.m_GroupComboBox);
			this.m_SendClassEditGroupBox.Controls.Add(this.m_DeleteAfterSendCheckBox);
			this.m_SendClassEditGroupBox.Controls.Add(this.m_CRLFFlagCheckBox);
			this.m_SendClassEditGroupBox.Controls.Add(this.m_BinaryCheckBox);
			this.m_SendClassEditGroupBox.Controls.Add(this.m_SendFromLabel);
			this.m_SendClassEditGroupBox.Controls.Add(this.m_SendFromComboBox);
			this.m_SendClassEditGroupBox.Controls.Add(this.m_ArchiveDaysNumericUpDown);
			this.m_SendClassEditGroupBox.Controls.Add(this.m_BatchModeComboBox);
			this.m_SendClassEditGroupBox.Controls.Add(this.m_ArchiveDaysLabel);
			this.m_SendClassEditGroupBox.Controls.Add(this.m_GroupLabel);
			this.m_SendClassEditGroupBox.Controls.Add(this.m_BatchModeLabel);
			this.m_SendClassEditGroupBox.Controls.Add(this.m_CompressionCheckBox);
			this.m_SendClassEditGroupBox.Controls.Add(this.m_InfinityArchiveDaysCheckBox);
			this.m_SendClassEditGroupBox.Controls.Add(this.m_FilePathTextBox);
			this.m_SendClassEditGroupBox.Controls.Add(this.m_FilePathLabel);
			this.m_SendClassEditGroupBox.Controls.Add(this.m_CodeTextBox);
			this.m_SendClassEditGroupBox.Controls.Add(this.m_CodeLabel);
			this.m_SendClassEditGroupBox.Controls.Add(this.m_NameLabel);
			this.m_SendClassEditGroupBox.Controls.Add(this.m_NameTextBox);
			this.m_SendClassEditGroupBox.Location = new System.Drawing.Point(24, 18);
			this.m_SendClassEditGroupBox.Name = "m_SendClassEditGroupBox";
			this.m_SendClassEditGroupBox.Size = new System.Drawing.Size(557, 342);
			this.m_SendClassEditGroupBox.TabIndex = 10;
			this.m_SendClassEditGroupBox.TabStop = false;
			this.m_SendClassEditGroupBox.Text = "Send Class";
			// 
			// m_DefaultCheckBox
			// 
			this.m_DefaultCheckBox.Location = new System.Drawing.Point(317, 250);
			this.m_DefaultCheckBox.Name = "m_DefaultCheckBox";
			this.m_DefaultCheckBox.Size = new System.Drawing.Size(96, 28);
			this.m_DefaultCheckBox.TabIndex = 9;
			this.m_DefaultCheckBox.Text = "Default";
			// 
			// m_FilePathButton
			// 
			this.m_FilePathButton.Location = new System.Drawing.Point(506, 147);
			this.m_FilePathButton.Name = "m_FilePathButton";
			this.m_FilePathButton.Size = new System.Drawing.Size(29, 27);
			this.m_FilePathButton.TabIndex = 20;
			this.m_FilePathButton.TabStop = false;
			this.m_FilePathButton.Text = "...";
			this.m_FilePathButton.Click += new System.EventHandler(this.m_FilePathButton_Click);
			// 
			// m_GroupComboBox
			// 
			this.m_GroupComboBox.Location = new System.Drawing.Point(317, 92);
			this.m_GroupComboBox.Name = "m_GroupComboBox";
			this.m_GroupComboBox.Size = new System.Drawing.Size(221, 24);
			this.m_GroupComboBox.TabIndex = 3;
			// 
			// m_DeleteAfterSendCheckBox
			// 
			this.m_DeleteAfterSendCheckBox.Location = new System.Drawing.Point(316, 287);
			this.m_DeleteAfterSendCheckBox.Name = "m_DeleteAfterSendCheckBox";
			this.m_DeleteAfterSendCheckBox.Size = new System.Drawing.Size(144, 28);
			this.m_DeleteAfterSendCheckBox.TabIndex = 12;
			this.m_DeleteAfterSendCheckBox.Text = "Delete After Send";
			// 
			// m_CRLFFlagCheckBox
			// 
			this.m_CRLFFlagCheckBox.Location = new System.Drawing.Point(192, 286);
			this.m_CRLFFlagCheckBox.Name = "m_CRLFFlagCheckBox";
			this.m_CRLFFlagCheckBox.Size = new System.Drawing.Size(96, 28);
			this.m_CRLFFlagCheckBox.TabIndex = 11;
			this.m_CRLFFlagCheckBox.Text = "CRLF Flag";
			// 
			// m_BinaryCheckBox
			// 
			this.m_BinaryCheckBox.Location = new System.Drawing.Point(192, 249);
			this.m_BinaryCheckBox.Name = "m_BinaryCheckBox";
			this.m_BinaryCheckBox.Size = new System.Drawing.Size(67, 28);
			this.m_BinaryCheckBox.TabIndex = 8;
			this.m_BinaryCheckBox.Text = "Binary";
			// 
			// m_SendFromLabel
			// 
			this.m_SendFromLabel.Location = new System.Drawing.Point(144, 185);
			this.m_SendFromLabel.Name = "m_SendFromLabel";
			this.m_SendFromLabel.Size = new System.Drawing.Size(86, 16);
			this.m_SendFromLabel.TabIndex = 18;
			this.m_SendFromLabel.Text = "Send From:";
			// 
			// m_SendFromComboBox
			// 
			this.m_SendFromComboBox.Location = new System.Drawing.Point(144, 203);
			this.m_SendFromComboBox.Name = "m_SendFromComboBox";
			this.m_SendFromComboBox.Size = new System.Drawing.Size(221, 24);
			this.m_SendFromComboBox.TabIndex = 6;
			// 
			// m_ArchiveDaysNumericUpDown
			// 
			this.m_ArchiveDaysNumericUpDown.Location = new System.Drawing.Point(19, 203);
			this.m_ArchiveDaysNumericUpDown.Maximum = new System.Decimal(new int[] {
																					   365,
																					   0,
																					   0,
																					   0});
			this.m_ArchiveDaysNumericUpDown.Name = "m_ArchiveDaysNumericUpDown";
			this.m_ArchiveDaysNumericUpDown.Size = new System.Drawing.Size(48, 22);
			this.m_ArchiveDaysNumericUpDown.TabIndex = 5;
			// 
			// m_BatchModeComboBox
			// 
			this.m_BatchModeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_BatchModeComboBox.Items.AddRange(new object[] {
																	 "(A) - Always",
																	 "(S) - Select"});
			this.m_BatchModeComboBox.Location = new System.Drawing.Point(317, 46);
			this.m_BatchModeComboBox.Name = "m_BatchModeComboBox";
			this.m_BatchModeComboBox.Size = new System.Drawing.Size(221, 24);
			this.m_BatchModeComboBox.TabIndex = 1;
			// 
			// m_ArchiveDaysLabel
			// 
			this.m_ArchiveDaysLabel.Location = new System.Drawing.Point(19, 187);
			this.m_ArchiveDaysLabel.Name = "m_ArchiveDaysLabel";
			this.m_ArchiveDaysLabel.Size = new System.Drawing.Size(96, 16);
			this.m_ArchiveDaysLabel.TabIndex = 17;
			this.m_ArchiveDaysLabel.Text = "Archive Days:";
			// 
			// m_GroupLabel
			// 
			this.m_GroupLabel.Location = new System.Drawing.Point(317, 74);
			this.m_GroupLabel.Name = "m_GroupLabel";
			this.m_GroupLabel.Size = new System.Drawing.Size(48, 16);
			this.m_GroupLabel.TabIndex = 15;
			this.m_GroupLabel.Text = "Group:";
			// 
			// m_BatchModeLabel
			// 
			this.m_BatchModeLabel.Location = new System.Drawing.Point(317, 28);
			this.m_BatchModeLabel.Name = "m_BatchModeLabel";
			this.m_BatchModeLabel.Size = new System.Drawing.Size(86, 16);
			this.m_BatchModeLabel.TabIndex = 13;
			this.m_BatchModeLabel.Text = "Batch Mode:";
			// 
			// m_CompressionCheckBox
			// 
			this.m_CompressionCheckBox.Location = new System.Drawing.Point(19, 286);
			this.m_CompressionCheckBox.Name = "m_CompressionCheckBox";
			this.m_CompressionCheckBox.Size = new System.Drawing.Size(115, 28);
			this.m_CompressionCheckBox.TabIndex = 10;
			this.m_CompressionCheckBox.Text = "Compression";
			this.m_CompressionCheckBox.CheckStateChanged += new System.EventHandler(this.m_CompressionCheckBox_CheckStateChanged);
			// 
			// m_InfinityArchiveDaysCheckBox
			// 
			this.m_InfinityArchiveDaysCheckBox.Location = new System.Drawing.Point(19, 249);
			this.m_InfinityArchiveDaysCheckBox.Name = "m_InfinityArchiveDaysCheckBox";
			this.m_InfinityArchiveDaysCheckBox.Size = new System.Drawing.Size(135, 28);
			this.m_InfinityArchiveDaysCheckBox.TabIndex = 7;
			this.m_InfinityArchiveDaysCheckBox.Text = "No Archive Limit";
			this.m_InfinityArchiveDaysCheckBox.CheckedChanged += new System.EventHandler(this.m_InfinityArchiveDaysCheckBox_CheckedChanged);
			// 
			// m_FilePathTextBox
			// 
			this.m_FilePathTextBox.Location = new System.Drawing.Point(19, 148);
			this.m_FilePathTextBox.MaxLength = 255;
			this.m_FilePathTextBox.Name = "m_FilePathTextBox";
			this.m_FilePathTextBox.Size = new System.Drawing.Size(461, 22);
			this.m_FilePathTextBox.TabIndex = 4;
			// 
			// m_FilePathLabel
			// 
			this.m_FilePathLabel.Location = new System.Drawing.Point(19, 129);
			this.m_FilePathLabel.Name = "m_FilePathLabel";
			this.m_FilePathLabel.Size = new System.Drawing.Size(77, 16);
			this.m_FilePathLabel.TabIndex = 16;
			this.m_FilePathLabel.Text = "File Path:";
			// 
			// m_CodeTextBox
			// 
			this.m_CodeTextBox.Enabled = false;
			this.m_CodeTextBox.Location = new System.Drawing.Point(19, 95);
			this.m_CodeTextBox.MaxLength = 12;
			this.m_CodeTextBox.Name = "m_CodeTextBox";
			this.m_CodeTextBox.Size = new System.Drawing.Size(250, 22);
			this.m_CodeTextBox.TabIndex = 2;
			// 
			// m_CodeLabel
			// 
			this.m_CodeLabel.Location = new System.Drawing.Point(19, 76);
			this.m_CodeLabel.Name = "m_CodeLabel";
			this.m_CodeLabel.Size = new System.Drawing.Size(58, 16);
			this.m_CodeLabel.TabIndex = 14;
			this.m_CodeLabel.Text = "Code:";
			// 
			// m_NameLabel
			// 
			this.m_NameLabel.Location = new System.Drawing.Point(19, 27);
			this.m_NameLabel.Name = "m_NameLabel";
			this.m_NameLabel.Size = new System.Drawing.Size(58, 16);
			this.m_NameLabel.TabIndex = 12;
			this.m_NameLabel.Text = "Name:";
			// 
			// m_NameTextBox
			// 
			this.m_NameTextBox.Location = new System.Drawing.Point(19, 46);
			this.m_NameTextBox.MaxLength = 50;
			this.m_NameTextBox.Name = "m_NameTextBox";
			this.m_NameTextBox.Size = new System.Drawing.Size(250, 22);
			this.m_NameTextBox.TabIndex = 0;
			// 
			// m_OKButton
			// 
			this.m_OKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_OKButton.Location = new System.Drawing.Point(352, 370);
			this.m_OKButton.Name = "m_OKButton";
			this.m_OKButton.Size = new System.Drawing.Size(106, 27);
			this.m_OKButton.TabIndex = 11;
			this.m_OKButton.TabStop = false;
			this.m_OKButton.Text = "OK";
			this.m_OKButton.Click += new System.EventHandler(this.m_OKButton_Click);
			// 
			// m_CancelButton
			// 
			this.m_CancelButton.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
			this.m_CancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_CancelButton.Location = new System.Drawing.Point(470, 369);
			this.m_CancelButton.Name = "m_CancelButton";
			this.m_CancelButton.Size = new System.Drawing.Size(106, 27);
			this.m_CancelButton.TabIndex = 12;
			this.m_CancelButton.TabStop = false;
			this.m_CancelButton.Text = "Cancel";
			this.m_CancelButton.Click += new System.EventHandler(this.m_CancelButton_Click);
			// 
			// m_ErrorProvider
			// 
			this.m_ErrorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
			this.m_ErrorProvider.ContainerControl = this;
			// 
			// frmSendClassEdit
			// 
			this.AcceptButton = this.m_OKButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.m_CancelButton;
			this.ClientSize = new System.Drawing.Size(597, 413);
			this.Controls.Add(this.m_CancelButton);
			this.Controls.Add(this.m_OKButton);
			this.Controls.Add(this.m_SendClassEditGroupBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmSendClassEdit";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Send Class";
			this.m_SendClassEditGroupBox.ResumeLayout(false);
			this.m_SendClassEditGroupBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_ArchiveDaysNumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		
		/// <summary>
		/// Compares codes without regard to case by upper-casing both sides, so "ab1" matches
		/// "AB1". Returns the first match in Values order, or null if none matches. classCode must
		/// not be null.
		/// </summary>
		private SendClass FindMatchingSendClass(string classCode)
		{
			SendClass matchSendClass = null;
			foreach (SendClass sendClass in m_ExistingSendClasses.Values)
			{
				if (classCode.ToUpper() == sendClass.ClassCode.ToUpper())
				{
					matchSendClass = sendClass;
					break;
				}
			}
			return matchSendClass;
		}

		/// <summary>
		/// Clears the marks from the previous attempt, so only the errors found in this pass are
		/// shown.
		/// </summary>
		private void ClearErrorProviders()
		{
			m_ErrorProvider.SetError(m_CodeTextBox, string.Empty);
			m_ErrorProvider.SetError(m_FilePathTextBox, string.Empty);
			m_ErrorProvider.SetError(m_BatchModeComboBox, string.Empty);
		}

		/// <summary>
		/// Validate all the entries, and saved the specified values to the 
		/// send class being created/modified.
		/// </summary>
		private void ValidateAndSaveEntries()
		{	
			bool valid = true;
			ClearErrorProviders();

			// The code is tested untrimmed here, while the file path below is tested after
			// trimming.
			if (m_CodeTextBox.Text.Length == 0)
			{
				m_ErrorProvider.SetError(m_CodeTextBox, "Code cannot be blank.");
				// Only a valid entry sets DialogResult.OK, so leaving it at None keeps the dialog
				// open. Every check runs, so all blank fields get flagged in one pass.
				DialogResult = DialogResult.None;
				valid = false;
			}

			if (m_FilePathTextBox.Text.Trim().Length == 0)
			{
				m_ErrorProvider.SetError(m_FilePathTextBox, "File path cannot be blank.");
				DialogResult = DialogResult.None;
				valid = false;
			}

			// The batch combo box is a two-item drop-down list, so its text is empty only when
			// nothing is selected.
			if (m_BatchModeComboBox.Text.Length == 0)
			{
				m_ErrorProvider.SetError(m_BatchModeComboBox, "Batch mode cannot be blank.");
				DialogResult = DialogResult.None;
				valid = false;
			}

			// Ensure that we do not have an existing send class. 
			if (valid)
			{
				// This check runs only when the required fields passed, so the duplicate warning
				// never appears together with blank-field marks.
				string soughtClassCode = m_CodeTextBox.Text.Trim();
				SendClass matchingSendClass = FindMatchingSendClass(soughtClassCode);
				// We found an existing class with the same class code.
				if ((matchingSendClass != null) && (m_EditSendClass != FindMatchingSendClass(soughtClassCode)))
				{
					valid = false;
					DialogResult = DialogResult.None;
					MessageBox.Show(this,"This send class already exists. Please use a different class code to save.", "Send Class Exists", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}

			// Save the settings.
			if (valid)
			{
				// -1 stands for no archive limit; InitEditSendClassForm reads any value below 0
				// back as the no-limit state.
				if (m_InfinityArchiveDaysCheckBox.Checked)
				{
					m_EditSendClass.ArchiveDays = -1;
				}
				else
				{
					m_EditSendClass.ArchiveDays = (int)m_ArchiveDaysNumericUpDown.Value;
				}
				
				// Mirrors the combo box item order: index 0 is "(A) - Always" and any other index
				// is stored as "S".
				if (m_BatchModeComboBox.SelectedIndex == 0)
				{
					m_EditSendClass.BatchMode = "A";
				}
				else
				{
					m_EditSendClass.BatchMode = "S";
				}

				int selGroupIndex = m_GroupComboBox.SelectedIndex;
				Group groupInfo = null;
				string groupCode = "";
				// With no group selected the index is -1, and an empty group code is stored.
				if (selGroupIndex > -1)
				{
					groupInfo = m_ExistingGroups[selGroupIndex];
					groupCode = groupInfo.GroupCode;
				}

				m_EditSendClass.GroupCode = groupCode;
				m_EditSendClass.ClassCode = m_CodeTextBox.Text.Trim();
				m_EditSendClass.LocalPath = m_FilePathTextBox.Text.Trim();
				// The stored text has the form Account.UserID when it is picked from the list.
				// Because this combo box is not a drop-down list, typed text is stored as it
				// stands.
				m_EditSendClass.SendFrom =  m_SendFromComboBox.Text.Trim();
				m_EditSendClass.CompressCRLF = m_CRLFFlagCheckBox.Checked;
				m_EditSendClass.Compression = m_CompressionCheckBox.Checked;
				m_EditSendClass.DefaultClass = m_DefaultCheckBox.Checked;
				m_EditSendClass.DeleteAfterSend = m_DeleteAfterSendCheckBox.Checked;
				m_EditSendClass.Name = m_NameTextBox.Text.Trim();
				m_EditSendClass.SendBinary = m_BinaryCheckBox.Checked;
				// Set last, so the dialog closes only after every property above has been written.
				DialogResult = DialogResult.OK;
			}
		}		
		
		/// <summary>
		/// Setup the controls in this form with all the values to be modified.
		/// </summary>
		private void InitEditSendClassForm()
		{		
			// Class editor for an existing Send Class.
			string classCode = m_EditSendClass.ClassCode;
			// Reads every value from m_EditSendClass, so that field must be non-null before this
			// runs.
			string name = m_EditSendClass.Name;
			string path = m_EditSendClass.LocalPath;
			string batchMode = m_EditSendClass.BatchMode;
			string group = m_EditSendClass.GroupCode;
			int archiveDays = m_EditSendClass.ArchiveDays;
			string sendFrom = m_EditSendClass.SendFrom;

			bool compression = m_EditSendClass.Compression;
			bool binary = m_EditSendClass.SendBinary;
			bool compressCRLF = m_EditSendClass.CompressCRLF;
			bool deleteAfterSend = m_EditSendClass.DeleteAfterSend;
			bool defaultClass = m_EditSendClass.DefaultClass;
				
			// Set up the fields.
			this.Text = "Edit Send Class";
			m_CodeTextBox.Text = classCode;
			m_NameTextBox.Text = name;
			m_FilePathTextBox.Text = path;
			DynamicPathParser parser = new DynamicPathParser();
			path = parser.ParseDynamicPath(path);

			// Any stored value other than "A", null included, selects the second item, "(S) -
			// Select".
			if (batchMode == "A")
			{
				m_BatchModeComboBox.SelectedIndex = 0;
			}
			else
			{
				m_BatchModeComboBox.SelectedIndex = 1;
			}
					
			// We need to iterate over all the groups to determine which
			// one we should select in the combo box.
			string currGroup = "";
			Group groupInfo = null;
			// Items are added in array order so that index i matches m_ExistingGroups[i] when
			// saving. If no code matches, nothing is selected; if several match, the last one
			// wins.
			for (int i = 0; i < m_ExistingGroups.Length; i++)
			{
				groupInfo = m_ExistingGroups[i];
				currGroup = groupInfo.GroupCode;
				m_GroupComboBox.Items.Add(currGroup);
				if (currGroup == group)
				{
					m_GroupComboBox.SelectedIndex = i;
				}
			}
					
			// Check the archive days.
			if (archiveDays > -1)
			{
				// A stored ArchiveDays over the box's 365 shows as 365, as NumericUpDown throws
				// on a value outside its range.
				m_ArchiveDaysNumericUpDown.Value = Math.Min(m_ArchiveDaysNumericUpDown.Maximum, archiveDays);
			}
			else
			{
				// Checking the no-limit box also fires its CheckedChanged handler, which repeats
				// the reset to 0 and the disabling.
				m_ArchiveDaysNumericUpDown.Value = 0;
				m_ArchiveDaysNumericUpDown.Enabled = false;
				m_InfinityArchiveDaysCheckBox.Checked = true; 
			}

			// Determine which mailbox should be selected.
			Mailbox currMailbox = null;
			string currAccount = "";
			string currUserID = "";
			string currID = "";
			// Each item text is Account + "." + UserID; for example, account "ACC" and user "U1"
			// give "ACC.U1". That text is compared exactly with the stored SendFrom.
			for (int i = 0; i < m_ExistingMailboxes.Count; i++)
			{
				currMailbox = m_ExistingMailboxes[i] as Mailbox;
				currAccount = currMailbox.Account;
				currUserID = currMailbox.UserID;
				currID = currAccount + "." + currUserID;
				m_SendFromComboBox.Items.Add(currID);
				if (sendFrom == currID)
				{
					m_SendFromComboBox.SelectedIndex = i;
				}
			}

			// We need to check if compression is enabled, since that will control
			// which checkboxes are available to be checked.
			if (compression)
			{
				// The CRLF box is set directly here because, when compression is false, assigning
				// false to an already unchecked box fires no state-change event.
				m_CRLFFlagCheckBox.Enabled = true;
			}
			else
			{
				m_CRLFFlagCheckBox.Enabled = false;
			}

			// Check the remaining checkboxes.
			m_CompressionCheckBox.Checked = compression;
			// When compression is true, the assignment above fires
			// m_CompressionCheckBox_CheckStateChanged, which disables Binary and checks it. This
			// line then sets Binary to its stored value.
			m_BinaryCheckBox.Checked = binary;
			m_CRLFFlagCheckBox.Checked = compressCRLF;
			m_DeleteAfterSendCheckBox.Checked = deleteAfterSend;
			m_DefaultCheckBox.Checked = defaultClass;
		}

		#region Event Handlers

		private void m_CancelButton_Click(object sender, System.EventArgs e)
		{
			// The designer gives the Cancel button DialogResult.Cancel, so the caller sees Cancel
			// and nothing has been written to the send class.
			this.Close();
		}

		private void m_OKButton_Click(object sender, System.EventArgs e)
		{
			// The OK button has no DialogResult of its own, so the dialog stays open unless
			// ValidateAndSaveEntries sets DialogResult.OK.
			ValidateAndSaveEntries();
		}

		private void m_InfinityArchiveDaysCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			if (m_InfinityArchiveDaysCheckBox.Checked)
			{
				// The value is reset to 0, so turning the limit back on starts from 0 rather than
				// the old count.
				m_ArchiveDaysNumericUpDown.Value = 0;
				m_ArchiveDaysNumericUpDown.Enabled = false;
			}
			else
			{
				m_ArchiveDaysNumericUpDown.Enabled = true;
			}
		}

		private void m_FilePathButton_Click(object sender, System.EventArgs e)
		{
			DialogResult result = m_FolderBrowserDialog.ShowDialog(this);
			// If the folder dialog is cancelled, the typed path is left as it was.
			if (result == DialogResult.OK)
			{
				this.m_FilePathTextBox.Text = m_FolderBrowserDialog.SelectedPath;
			}
		}

		private void m_CompressionCheckBox_CheckStateChanged(object sender, System.EventArgs e)
		{
			if (m_CompressionCheckBox.Checked)
			{
				// Compression forces Binary on and locks it.
				m_CRLFFlagCheckBox.Enabled = true;
				m_BinaryCheckBox.Enabled = false;
				m_BinaryCheckBox.Checked = true;
			}
			else
			{
				// Turning compression off clears and locks CRLF and unlocks Binary, but leaves
				// Binary checked.
				m_CRLFFlagCheckBox.Checked = false;
				m_CRLFFlagCheckBox.Enabled = false;
				m_BinaryCheckBox.Enabled = true;
			}			
		}

		#endregion
	}
}
