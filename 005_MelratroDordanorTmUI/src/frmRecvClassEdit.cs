/*
 * Modal dialog that loads one receive class into its controls, lets the user change the entries,
 * and on OK writes them back into that same ReceiveClass object. The constructor copies the groups
 * into an array, and InitRecvClassEditForm then fills every control, adding the group combo items
 * in the array's order. Because of that shared order, a group combo index maps straight back to a
 * Group. ValidateAndSaveEntries marks blank fields with the error provider and rejects a code that
 * another receive class already uses. Only after those checks does it map the combo indexes back
 * to their one-letter codes, and the DialogResult it sets decides whether the dialog closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Melratro.Dordanor.Tm;
using Melratro.Dordanor.Tm.Util;

namespace Melratro.Dordanor.Tm.UI
{
	/// <summary>
	/// Window for managing the receive class information.
	/// </summary>
	public class frmRecvClassEdit : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox m_RecvClassEditGroupBox;
		private System.Windows.Forms.Button m_FilePathButton;
		private System.Windows.Forms.ComboBox m_GroupComboBox;
		private System.Windows.Forms.ComboBox m_BatchModeComboBox;
		private System.Windows.Forms.Label m_GroupLabel;
		private System.Windows.Forms.Label m_BatchModeLabel;
		private System.Windows.Forms.TextBox m_FilePathTextBox;
		private System.Windows.Forms.Label m_FilePathLabel;
		private System.Windows.Forms.TextBox m_CodeTextBox;
		private System.Windows.Forms.Label m_CodeLabel;
		private System.Windows.Forms.Label m_NameLabel;
		private System.Windows.Forms.TextBox m_NameTextBox;
		private System.Windows.Forms.TextBox m_FileNameTextBox;
		private System.Windows.Forms.Label m_FileNameLabel;
		private System.Windows.Forms.ComboBox m_SaveBehaveComboBox;
		private System.Windows.Forms.Label m_SaveBehaveLabel;
		private System.Windows.Forms.Button m_OKButton;
		private System.Windows.Forms.Button m_CancelButton;
		private System.Windows.Forms.FolderBrowserDialog m_FolderBrowserDialog;
		private System.Windows.Forms.CheckBox m_IEDefaultCheckBox;
		/// <summary>
		/// Hidden on the form, yet InitRecvClassEditForm loads it and ValidateAndSaveEntries saves
		/// it, so the class's binary flag is written back unchanged.
		/// </summary>
		private System.Windows.Forms.CheckBox m_BinaryCheckBox;
		private System.Windows.Forms.ErrorProvider m_ErrorProvider;
		/// <summary>
		/// The caller's receive class, edited in place. Its properties are overwritten only after
		/// every check in ValidateAndSaveEntries passes, so a cancelled or rejected dialog leaves
		/// it untouched. It must be non-null, because InitRecvClassEditForm reads it during
		/// construction.
		/// </summary>
		private ReceiveClass m_EditRecvClass = null;
		/// <summary>
		/// Searched by FindMatchingRecvClass to reject duplicate class codes.
		/// </summary>
		private OrderedHashtable m_ExistingRecvClasses = null;
		/// <summary>
		/// Same order as the group combo box items, so the combo's SelectedIndex indexes this array
		/// directly.
		/// </summary>
		private Group[] m_ExistingGroups = null;
		/// <summary>
		/// Holds the error provider, which is created with this container and so is disposed
		/// through it.
		/// </summary>
		private System.ComponentModel.IContainer components;


		//*******************************************************************
		/// <summary>
		/// Initializes a new instance of the frmRecvClassEdit class.
		/// </summary>
		/// <param name="existingGroups">List of existing groups.</param>
		/// <param name="existingRecvClasses">List of current valid receive classes.</param>
		/// <param name="receiveToEdit">The selected receive class to edit.</param>
		//*******************************************************************
		public frmRecvClassEdit(OrderedHashtable existingGroups, OrderedHashtable existingRecvClasses, ReceiveClass receiveToEdit)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			m_EditRecvClass = receiveToEdit;
			m_ExistingRecvClasses = existingRecvClasses;
			
			// Create a new array of existing groups.
			int numGroups = existingGroups.Count;
			// Sized to the count so CopyTo fills it exactly. The order is whatever the Values
			// enumeration yields, and the combo items are later added in that same order.
			m_ExistingGroups = new Group[numGroups];
			existingGroups.Values.CopyTo(m_ExistingGroups, 0);

			// Must run after the fields above are set, since it reads m_EditRecvClass and
			// m_ExistingGroups.
			InitRecvClassEditForm();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmRecvClassEdit));
			this.m_RecvClassEditGroupBox = new System.Windows.Forms.GroupBox();
			this.m_SaveBehaveLabel = new System.Windows.Forms.Label();
			this.m_SaveBehaveComboBox = new System.Windows.Forms.ComboBox();
			this.m_FileNameLabel = new System.Windows.Forms.Label();
			this.m_FileNameTextBox = new System.Windows.Forms.TextBox();
			this.m_IEDefaultCheckBox = new System.Windows.Forms.CheckBox();
			this.m_FilePathButton = new System.Windows.Forms.Button();
			this.m_GroupComboBox = new System.Windows.Forms.ComboBox();
			this.m_BinaryCheckBox = new System.Windows.Forms.CheckBox();
			this.m_BatchModeComboBox = new System.Windows.Forms.ComboBox();
			this.m_GroupLabel = new System.Windows.Forms.Label();
			this.m_BatchModeLabel = new System.Windows.Forms.Label();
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
			this.m_RecvClassEditGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// m_RecvClassEditGroupBox
			// 
			this.m_RecvClassEditGroupBox.Controls.Add(this.m_SaveBehaveLabel);
			this.m_RecvClassEditGroupBox.Controls.Add(this.m_SaveBehaveComboBox);
			this.m_RecvClassEditGroupBox.Controls.Add(this.m_FileNameLabel);
			this.m_RecvClassEditGroupBox.Controls.Add(this.m_FileNameTextBox);
			this.m_RecvClassEditGroupBox.Controls.Add(this.m_IEDefaultCheckBox);
			this.m_RecvClassEditGroupBox.Controls.Add(this.m_FilePathButton);
			this.m_RecvClassEditGroupBox.Controls.Add(this.m_GroupComboBox);
			this.m_RecvClassEditGroupBox.Controls.Add(this.m_BinaryCheckBox);
			this.m_RecvClassEditGroupBox.Controls.Add(this.m_BatchModeComboBox);
			this.m_RecvClassEditGroupBox.Controls.Add(this.m_GroupLabel);
			this.m_RecvClassEditGroupBox.Controls.Add(this.m_BatchModeLabel);
			this.m_RecvClassEditGroupBox.Controls.Add(this.m_FilePathTextBox);
			this.m_RecvClassEditGroupBox.Controls.Add(this.m_FilePathLabel);
			this.m_RecvClassEditGroupBox.Controls.Add(this.m_CodeTextBox);
			this.m_RecvClassEditGroupBox.Controls.Add(this.m_CodeLabel);
			this.m_RecvClassEditGroupBox.Controls.Add(this.m_NameLabel);
			this.m_RecvClassEditGroupBox.Controls.Add(this.m_NameTextBox);
			this.m_RecvClassEditGroupBox.Location = new System.Drawing.Point(19, 18);
			this.m_RecvClassEditGroupBox.Name = "m_RecvClassEditGroupBox";
			this.m_RecvClassEditGroupBox.Size = new System.Drawing.Size(557, 314);
			this.m_RecvClassEditGroupBox.TabIndex = 10;
			this.m_RecvClassEditGroupBox.TabStop = false;
			this.m_RecvClassEditGroupBox.Text = "Receive Class";
			// 
			// m_SaveBehaveLabel
			// 
			this.m_SaveBehaveLabel.Location = new System.Drawing.Point(19, 240);
			this.m_SaveBehaveLabel.Name = "m_SaveBehaveLabel";
			this.m_SaveBehaveLabel.Size = new System.Drawing.Size(115, 16);
			this.m_SaveBehaveLabel.TabIndex = 25;
			this.m_SaveBehaveLabel.Text = "Save Behavior:";
			// 
			// m_SaveBehaveComboBox
			// 
			this.m_SaveBehaveComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_SaveBehaveComboBox.Items.AddRange(new object[] {
            "(I) - Iterate",
            "(O) - Overwrite",
            "(A) - Append"});
			this.m_SaveBehaveComboBox.Location = new System.Drawing.Point(19, 258);
			this.m_SaveBehaveComboBox.Name = "m_SaveBehaveComboBox";
			this.m_SaveBehaveComboBox.Size = new System.Drawing.Size(221, 24);
			this.m_SaveBehaveComboBox.TabIndex = 6;
			// 
			// m_FileNameLabel
			// 
			this.m_FileNameLabel.Location = new System.Drawing.Point(19, 185);
			this.m_FileNameLabel.Name = "m_FileNameLabel";
			this.m_FileNameLabel.Size = new System.Drawing.Size(77, 16);
			this.m_FileNameLabel.TabIndex = 23;
			this.m_FileNameLabel.Text = "File Name:";
			// 
			// m_FileNameTextBox
			// 
			this.m_FileNameTextBox.Location = new System.Drawing.Point(19, 203);
			this.m_FileNameTextBox.MaxLength = 255;
			this.m_FileNameTextBox.Name = "m_FileNameTextBox";
			this.m_FileNameTextBox.Size = new System.Drawing.Size(423, 22);
			this.m_FileNameTextBox.TabIndex = 5;
			// 
			// m_IEDefaultCheckBox
			// 
			this.m_IEDefaultCheckBox.Location = new System.Drawing.Point(277, 253);
			this.m_IEDefaultCheckBox.Name = "m_IEDefaultCheckBox";
			this.m_IEDefaultCheckBox.Size = new System.Drawing.Size(96, 28);
			this.m_IEDefaultCheckBox.TabIndex = 7;
			this.m_IEDefaultCheckBox.Text = "IE Default";
			// 
			// m_FilePathButton
			// 
			this.m_FilePathButton.Location = new System.Drawing.Point(509, 147);
			this.m_FilePathButton.Name = "m_FilePathButton";
			this.m_FilePathButton.Size = new System.Drawing.Size(29, 27);
			this.m_FilePathButton.TabIndex = 20;
			this.m_FilePathButton.TabStop = false;
			this.m_FilePathButton.Text = "...";
			this.m_FilePathButton.Click += new System.EventHandler(this.m_FilePathButton_Click);
			// 
			// m_GroupComboBox
			// 
			this.m_GroupComboBox.Location = new System.Drawing.Point(288, 93);
			this.m_GroupComboBox.Name = "m_GroupComboBox";
			this.m_GroupComboBox.Size = new System.Drawing.Size(221, 24);
			this.m_GroupComboBox.TabIndex = 3;
			// 
			// m_BinaryCheckBox
			// 
			this.m_BinaryCheckBox.Location = new System.Drawing.Point(464, 256);
			this.m_BinaryCheckBox.Name = "m_BinaryCheckBox";
			this.m_BinaryCheckBox.Size = new System.Drawing.Size(67, 28);
			this.m_BinaryCheckBox.TabIndex = 8;
			this.m_BinaryCheckBox.Text = "Binary";
			this.m_BinaryCheckBox.Visible = false;
			// 
			// m_BatchModeComboBox
			// 
			this.m_BatchModeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_BatchModeComboBox.Items.AddRange(new object[] {
            "(A) - Always",
            "(S) - Select"});
			this.m_BatchModeComboBox.Location = new System.Drawing.Point(288, 46);
			this.m_BatchModeComboBox.Name = "m_BatchModeComboBox";
			this.m_BatchModeComboBox.Size = new System.Drawing.Size(221, 24);
			this.m_BatchModeComboBox.TabIndex = 1;
			// 
			// m_GroupLabel
			// 
			this.m_GroupLabel.Location = new System.Drawing.Point(288, 74);
			this.m_GroupLabel.Name = "m_GroupLabel";
			this.m_GroupLabel.Size = new System.Drawing.Size(48, 16);
			this.m_GroupLabel.TabIndex = 15;
			this.m_GroupLabel.Text = "Group:";
			// 
			// m_BatchModeLabel
			// 
			this.m_BatchModeLabel.Location = new System.Drawing.Point(288, 28);
			this.m_BatchModeLabel.Name = "m_BatchModeLabel";
			this.m_BatchModeLabel.Size = new System.Drawing.Size(86, 16);
			this.m_BatchModeLabel.TabIndex = 13;
			this.m_BatchModeLabel.Text = "Batch Mode:";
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
			this.m_CodeTextBox.Size = new System.Drawing.Size(202, 22);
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
			this.m_NameTextBox.Size = new System.Drawing.Size(202, 22);
			this.m_NameTextBox.TabIndex = 0;
			// 
			// m_OKButton
			// 
			this.m_OKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_OKButton.Location = new System.Drawing.Point(355, 342);
			this.m_OKButton.Name = "m_OKButton";
			this.m_OKButton.Size = new System.Drawing.Size(106, 27);
			this.m_OKButton.TabIndex = 12;
			this.m_OKButton.TabStop = false;
			this.m_OKButton.Text = "OK";
			this.m_OKButton.Click += new System.EventHandler(this.m_OKButton_Click);
			// 
			// m_CancelButton
			// 
			this.m_CancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_CancelButton.Location = new System.Drawing.Point(470, 342);
			this.m_CancelButton.Name = "m_CancelButton";
			this.m_CancelButton.Size = new System.Drawing.Size(106, 27);
			this.m_CancelButton.TabIndex = 13;
			this.m_CancelButton.TabStop = false;
			this.m_CancelButton.Text = "Cancel";
			this.m_CancelButton.Click += new System.EventHandler(this.m_CancelButton_Click);
			// 
			// m_ErrorProvider
			// 
			this.m_ErrorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
			this.m_ErrorProvider.ContainerControl = this;
			// 
			// frmRecvClassEdit
			// 
			this.AcceptButton = this.m_OKButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.m_CancelButton;
			this.ClientSize = new System.Drawing.Size(595, 384);
			this.Controls.Add(this.m_CancelButton);
			this.Controls.Add(this.m_OKButton);
			this.Controls.Add(this.m_RecvClassEditGroupBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmRecvClassEdit";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Receive Class";
			this.m_RecvClassEditGroupBox.ResumeLayout(false);
			this.m_RecvClassEditGroupBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		//*******************************************************************
		/// <summary>
		/// If one exists, finds the matching receive class.  A receive class 
		/// is considered a match if it has the same receive class code.
		/// </summary>
		/// <param name="classCode">Class code of the receive class.</param>
		/// <returns>The matching receive class or null if none exists.</returns>
		//*******************************************************************
		private ReceiveClass FindMatchingRecvClass(string classCode)
		{
			ReceiveClass rc = null;
			// Linear scan over every receive class that returns the first whose code matches
			// ignoring case, so "abc" matches an existing "ABC".
			for (System.Collections.IEnumerator iter = m_ExistingRecvClasses.Values.GetEnumerator(); iter.MoveNext();)
			{
				ReceiveClass tempRC = iter.Current as ReceiveClass;
				if (classCode.ToUpper() == tempRC.ClassCode.ToUpper())
				{
					rc = tempRC;
					break;
				}
			}
			return rc;
		}


		//*******************************************************************
		/// <summary>
		/// Clear the error provider for all controls.
		/// </summary>
		//*******************************************************************
		private void ClearErrorProviders()
		{
			m_ErrorProvider.SetError(m_CodeTextBox, string.Empty);
			m_ErrorProvider.SetError(m_FilePathTextBox, string.Empty);
			m_ErrorProvider.SetError(m_SaveBehaveComboBox, string.Empty);
			m_ErrorProvider.SetError(m_BatchModeComboBox, string.Empty);
		} // ClearErrorProviders()


		//*******************************************************************
		/// <summary>
		/// Validates the user input and saves the value in the selected Receive Class.
		/// </summary>
		//*******************************************************************
		private void ValidateAndSaveEntries()
		{
			bool valid = true;

			// Clear the previous error providers.
			ClearErrorProviders();

			// The code text box is disabled, so the user cannot type here; this only fails when
			// the class was loaded with an empty code.
			if (m_CodeTextBox.Text.Length == 0)
			{
				m_ErrorProvider.SetError(m_CodeTextBox, "Code cannot be blank.");
				valid = false;
				// Only a valid entry sets DialogResult.OK, which closes the form. Leaving the
				// result at None keeps the dialog open so the errors stay visible.
				DialogResult = DialogResult.None;
			}
			// Trimmed, so a path made only of spaces counts as blank.
			if (m_FilePathTextBox.Text.Trim() == "")
			{
				m_ErrorProvider.SetError(m_FilePathTextBox, "File path cannot be blank.");
				valid = false;
				DialogResult = DialogResult.None;
			}
			// Both combo boxes are drop-down lists, so their text is blank only when nothing is
			// selected. Passing these checks means both have a SelectedIndex of at least 0 in the
			// save step.
			if (m_SaveBehaveComboBox.Text == "")
			{
				m_ErrorProvider.SetError(m_SaveBehaveComboBox, "Save behavior cannot be blank.");
				valid = false;
				DialogResult = DialogResult.None;
			}
			if (m_BatchModeComboBox.Text == "")
			{
				m_ErrorProvider.SetError(m_BatchModeComboBox, "Batch mode cannot be blank.");
				valid = false;
				DialogResult = DialogResult.None;
			}
			
			if (valid)
			{
				string classCode = m_CodeTextBox.Text.Trim();
				ReceiveClass matchRC = FindMatchingRecvClass(classCode);
				// A match that is a different object from the one being edited means another class
				// already owns the code. Matching the edited class itself is allowed, so an
				// unchanged code can be saved. The comparison is by reference, not by value.
				if ( (matchRC != null) && (m_EditRecvClass != FindMatchingRecvClass(classCode)) )
				{
					valid = false;
					DialogResult = DialogResult.None;				
					MessageBox.Show(this, "This receive class already exists. Please use a different class code to save.", "Receive Class Exists", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
			}
			// Checked again because the duplicate test above can clear the flag.
			if (valid)
			{
				// If we pass validation, save values.
				
				// Get the batch mode value.
				if (m_BatchModeComboBox.SelectedIndex == 0)
				{
					m_EditRecvClass.BatchMode = "A";
				}
				else
				{
					// Index 0 is "(A) - Always"; the only other item, index 1, maps to "S".
					m_EditRecvClass.BatchMode = "S";
				}

				// Get the group value.
				int selIndex = m_GroupComboBox.SelectedIndex;
				Group selGroup = null;
				string groupCode = "";
				// The group combo is an editable drop-down. Typed text that is not in the list
				// gives -1, which saves a blank group code.
				if (selIndex > -1)
				{
					// Get the group code stored with the array object.
					selGroup = m_ExistingGroups[selIndex];
					groupCode = selGroup.GroupCode;
				}
				else
				{
					// If nothing is selected, then it's the the blank group.
					groupCode = "";
				}
				m_EditRecvClass.GroupCode = groupCode;

				// Get the save behavior value.
				string saveBehavior = "";
				// Maps 0 to "I", 1 to "O" and 2 to "A", the reverse of the mapping in
				// InitRecvClassEditForm.
				if (m_SaveBehaveComboBox.SelectedIndex == 0)
				{
					saveBehavior = "I";
				}
				else if (m_SaveBehaveComboBox.SelectedIndex == 1)
				{
					saveBehavior = "O";
				}
				else
				{
					saveBehavior = "A";
				}
				m_EditRecvClass.SaveBehavior = saveBehavior;

				// Now set the rest.
				m_EditRecvClass.ClassCode = m_CodeTextBox.Text.Trim();
				// Saves whatever the text box holds, which InitRecvClassEditForm filled with the
				// parsed path. Unless the user edits it, the stored path is the parsed form rather
				// than the value originally loaded.
				m_EditRecvClass.LocalPath = m_FilePathTextBox.Text.Trim();
				m_EditRecvClass.DefaultIEClass = m_IEDefaultCheckBox.Checked;
				m_EditRecvClass.Name = m_NameTextBox.Text.Trim();
				m_EditRecvClass.ReceiveBinary = m_BinaryCheckBox.Checked;
				m_EditRecvClass.LocalFileName = m_FileNameTextBox.Text.Trim();
				// Setting OK closes a form shown with ShowDialog, and the caller can then read the
				// updated class.
				DialogResult = DialogResult.OK;
			}
		} // ValidateAndSaveEntries()

		//*******************************************************************
		/// <summary>
		/// Populate the controls with existing data.
		/// </summary>
		//*******************************************************************
		private void InitRecvClassEditForm()
		{
			// Set title.
			this.Text = "Edit Receive Class";

			// Put all the values into local variables.
			string tempCode = m_EditRecvClass.ClassCode;
			string tempBatch = m_EditRecvClass.BatchMode;
			bool defIE = m_EditRecvClass.DefaultIEClass;
			string tempGroup = m_EditRecvClass.GroupCode;
			string tempFileName = m_EditRecvClass.LocalFileName;
			string tempDir = m_EditRecvClass.LocalPath;
			string tempName = m_EditRecvClass.Name;
			bool recvBinary = m_EditRecvClass.ReceiveBinary;
			string tempBehave = m_EditRecvClass.SaveBehavior;

			// Strip out dynamic path and insert actual path.
			DynamicPathParser pathParser = new DynamicPathParser();
			// The text box shows the result of the parser rather than the stored LocalPath value.
			tempDir = pathParser.ParseDynamicPath(tempDir);
			
			// Populate the text boxes with the correct values.
			m_CodeTextBox.Text = tempCode;
			// Any batch mode other than "A", including null or empty, shows as Select.
			if (tempBatch == "A")
			{
				m_BatchModeComboBox.SelectedIndex = 0;
			}
			else
			{
				m_BatchModeComboBox.SelectedIndex = 1;
			}
			
			m_IEDefaultCheckBox.Checked = defIE;

			// Populate the group combo box.
			string groupCode = "";
			for (int i=0; i < m_ExistingGroups.Length; i++)
			{
				groupCode = m_ExistingGroups[i].GroupCode;
				m_GroupComboBox.Items.Add(groupCode);
				// Exact, case-sensitive comparison. With duplicate codes the last match stays
				// selected, and with no match nothing is selected, which saves as a blank group.
				if (groupCode == tempGroup)
				{
					// Set the default to the matched item.
					m_GroupComboBox.SelectedIndex = i;
				}
			}

			m_FileNameTextBox.Text = tempFileName;
			m_FilePathTextBox.Text = tempDir;
			m_NameTextBox.Text = tempName;
			m_BinaryCheckBox.Checked = recvBinary;
			if (tempBehave == "I")
			{
				m_SaveBehaveComboBox.SelectedIndex = 0;
			}
			else if (tempBehave == "O")
			{
				m_SaveBehaveComboBox.SelectedIndex = 1;
			}
			else
			{
				// Any value other than "I" or "O", including null, shows as Append.
				m_SaveBehaveComboBox.SelectedIndex = 2;
			}
		} // InitRecvClassEditForm()
		
		//*******************************************************************
		// Event-handlers
		//*******************************************************************
		/// <summary>
		/// Handler for the Cancel button.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void m_CancelButton_Click(object sender, System.EventArgs e)
		{
			// The button also carries DialogResult.Cancel and is the form's CancelButton, so
			// Escape closes the dialog too; m_EditRecvClass is never written on this path.
			Close();
		}

		/// <summary>
		/// Handler for the "File Path" browse button.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void m_FilePathButton_Click(object sender, System.EventArgs e)
		{
			// Open browse window.
			DialogResult res = m_FolderBrowserDialog.ShowDialog(this);
			// Only OK replaces the text; cancelling the folder browser keeps the current path.
			if (res == DialogResult.OK)
			{	
				// Set the text box to the selected path.
				m_FilePathTextBox.Text = m_FolderBrowserDialog.SelectedPath;
			}
		}

		/// <summary>
		/// Handler for the OK button.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void m_OKButton_Click(object sender, System.EventArgs e)
		{
			// If validation fails, DialogResult is left at None and the form stays open. Otherwise
			// the OK result that validation sets closes it.
			ValidateAndSaveEntries();
		}
	}
}
