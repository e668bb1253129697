/*
 * A dialog for adding a new mailbox or editing an existing one, with the mode chosen by which
 * constructor is called. Both constructors copy the active sites out of the site table into a list
 * and fail if there are none or more than two. The list's order fixes the Location combo's
 * indices, which later map back to sites by position. On OK, ValidateAndSaveBoxEntry checks the
 * fields, the chosen site and duplicates among the existing mailboxes. In add mode it creates a
 * Mailbox exposed through AddedMailbox; in edit mode it writes into the mailbox passed in.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Melratro.Dordanor.Tm.UI
{
	/// <summary>
	/// Summary description for frmMailboxEdit.
	/// </summary>
	public class frmMailboxEdit : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox m_MailboxEditGroupBox;
		private System.Windows.Forms.TextBox m_AccountTextBox;
		private System.Windows.Forms.Label m_AccountLabel;
		private System.Windows.Forms.Label m_UserIDLabel;
		private System.Windows.Forms.TextBox m_UserIDTextBox;
		private System.Windows.Forms.Label m_PasswordLabel;
		private System.Windows.Forms.TextBox m_PasswordTextBox;
		private System.Windows.Forms.CheckBox m_OnlineCheckBox;
		private System.Windows.Forms.Button m_OKButton;
		private System.Windows.Forms.Button m_CancelButton;
		private System.Windows.Forms.ComboBox m_LocationComboBox;
		private System.Windows.Forms.Label m_LocationLabel;
		private System.Windows.Forms.ErrorProvider m_ErrorProvider;
		private System.Windows.Forms.TextBox m_ConfirmPasswordTextBox;
		private System.Windows.Forms.Label m_ConfirmPasswordLabel;
		/// <summary>
		/// Set only when a new mailbox passes validation in add mode, and stays null after Cancel
		/// or in edit mode.
		/// </summary>
		private Mailbox m_AddMailbox		= null;
		/// <summary>
		/// Non-null selects edit mode; validation writes the changed values straight into this
		/// object.
		/// </summary>
		private Mailbox m_EditMailbox		= null;
		/// <summary>
		/// Mailboxes checked for duplicates; only its Values are read.
		/// </summary>
		private Util.OrderedHashtable m_ExistingBoxes = null;
		/// <summary>
		/// Active sites in the same order as the Location combo items, so a combo index is also an
		/// index into this list.
		/// </summary>
		private ArrayList m_ExistingSites = null;
		/// <summary>
		/// The full site table keyed by site code; edit mode looks up the mailbox's site here, so
		/// that site need not be active.
		/// </summary>
		private Util.OrderedHashtable m_ExistingHashSites = null;

		private System.ComponentModel.IContainer components;

		public Mailbox AddedMailbox
		{
			get { return m_AddMailbox; }
		}

		#region Constructors
		/// <summary>
		/// The order matters: the active-site list must be built before InitEditMailboxForm fills
		/// the combo from it. The existingSites argument is passed by ref but is never reassigned.
		/// </summary>
		public frmMailboxEdit(Util.OrderedHashtable existingMailboxes, ref Util.OrderedHashtable existingSites, Mailbox editMailbox)
		{	
			InitializeComponent();

			InitFormCommonItems();
			m_EditMailbox = editMailbox;
			m_ExistingBoxes = existingMailboxes;
			m_ExistingHashSites = existingSites;
			// Convert active sites to an ArrayList
			PutSitesToMemberArray(m_ExistingHashSites);
			InitEditMailboxForm();
		}

		/// <summary>
		/// Follows the same sequence as the edit constructor, but ends by filling the combo and
		/// preselecting a default site.
		/// </summary>
		public frmMailboxEdit(Util.OrderedHashtable existingMailboxes, ref Util.OrderedHashtable existingSites)
		{
			InitializeComponent();
			
			InitFormCommonItems();
			m_ExistingHashSites = existingSites;

			m_ExistingBoxes = existingMailboxes;
			// Convert active sites to an ArrayList
			PutSitesToMemberArray(m_ExistingHashSites);
			InitAddMailboxForm();
		}
		#endregion

		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null) 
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMailboxEdit));
			this.m_MailboxEditGroupBox					= new System.Windows.Forms.GroupBox();
			this.m_ConfirmPasswordTextBox				= new System.Windows.Forms.TextBox();
			this.m_ConfirmPasswordLabel					= new System.Windows.Forms.Label();
			this.m_LocationLabel						= new System.Windows.Forms.Label();
			this.m_LocationComboBox						= new System.Windows.Forms.ComboBox();
			this.m_OnlineCheckBox						= new System.Windows.Forms.CheckBox();
			this.m_PasswordTextBox						= new System.Windows.Forms.TextBox();
			this.m_PasswordLabel						= new System.Windows.Forms.Label();
			this.m_UserIDTextBox						= new System.Windows.Forms.TextBox();
			this.m_UserIDLabel							= new System.Windows.Forms.Label();
			this.m_AccountLabel							= new System.Windows.Forms.Label();
			this.m_AccountTextBox						= new System.Windows.Forms.TextBox();
			this.m_OKButton								= new System.Windows.Forms.Button();
			this.m_CancelButton							= new System.Windows.Forms.Button();
			this.m_ErrorProvider						= new System.Windows.Forms.ErrorProvider(this.components);
			this.m_MailboxEditGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// m_MailboxEditGroupBox
			// 
			this.m_MailboxEditGroupBox.Controls.Add(this.m_ConfirmPasswordTextBox);
			this.m_MailboxEditGroupBox.Controls.Add(this.m_ConfirmPasswordLabel);
			this.m_MailboxEditGroupBox.Controls.Add(this.m_LocationLabel);
			this.m_MailboxEditGroupBox.Controls.Add(this.m_LocationComboBox);
			this.m_MailboxEditGroupBox.Controls.Add(this.m_OnlineCheckBox);
			this.m_MailboxEditGroupBox.Controls.Add(this.m_PasswordTextBox);
			this.m_MailboxEditGroupBox.Controls.Add(this.m_PasswordLabel);
			this.m_MailboxEditGroupBox.Controls.Add(this.m_UserIDTextBox);
			this.m_MailboxEditGroupBox.Controls.Add(this.m_UserIDLabel);
			this.m_MailboxEditGroupBox.Controls.Add(this.m_AccountLabel);
			this.m_MailboxEditGroupBox.Controls.Add(this.m_AccountTextBox);
			this.m_MailboxEditGroupBox.Location = new System.Drawing.Point(16, 16);
			this.m_MailboxEditGroupBox.Name = "m_MailboxEditGroupBox";
			this.m_MailboxEditGroupBox.Size = new System.Drawing.Size(392, 296);
			this.m_MailboxEditGroupBox.TabIndex = 0;
			this.m_MailboxEditGroupBox.TabStop = false;
			this.m_MailboxEditGroupBox.Text = "Mailbox";
			// 
			// m_ConfirmPasswordTextBox
			// 
			this.m_ConfirmPasswordTextBox.Location = new System.Drawing.Point(16, 176);
			this.m_ConfirmPasswordTextBox.MaxLength = 50;
			this.m_ConfirmPasswordTextBox.Name = "m_ConfirmPasswordTextBox";
			this.m_ConfirmPasswordTextBox.Size = new System.Drawing.Size(360, 20);
			this.m_ConfirmPasswordTextBox.TabIndex = 4;
			// 
			// m_ConfirmPasswordLabel
			// 
			this.m_ConfirmPasswordLabel.Location = new System.Drawing.Point(16, 160);
			this.m_ConfirmPasswordLabel.Name = "m_ConfirmPasswordLabel";
			this.m_ConfirmPasswordLabel.Size = new System.Drawing.Size(111, 14);
			this.m_ConfirmPasswordLabel.TabIndex = 14;
			this.m_ConfirmPasswordLabel.Text = "Confirm Password:";
			// 
			// m_LocationLabel
			// 
			this.m_LocationLabel.Location = new System.Drawing.Point(16, 208);
			this.m_LocationLabel.Name = "m_LocationLabel";
			this.m_LocationLabel.Size = new System.Drawing.Size(88, 16);
			this.m_LocationLabel.TabIndex = 12;
			this.m_LocationLabel.Text = "Location:";
			// 
			// m_LocationComboBox
			// 
			this.m_LocationComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_LocationComboBox.Location = new System.Drawing.Point(16, 224);
			this.m_LocationComboBox.Name = "m_LocationComboBox";
			this.m_LocationComboBox.Size = new System.Drawing.Size(256, 21);
			this.m_LocationComboBox.TabIndex = 5;
			this.m_LocationComboBox.SelectionChangeCommitted += new System.EventHandler(this.m_LocationComboBox_SelectionChangeCommitted);
			// 
			// m_OnlineCheckBox
			// 
			this.m_OnlineCheckBox.Location = new System.Drawing.Point(16, 264);
			this.m_OnlineCheckBox.Name = "m_OnlineCheckBox";
			this.m_OnlineCheckBox.Size = new System.Drawing.Size(56, 24);
			this.m_OnlineCheckBox.TabIndex = 6;
			this.m_OnlineCheckBox.Text = "Online";
			// 
			// m_PasswordTextBox
			// 
			this.m_PasswordTextBox.Location = new System.Drawing.Point(16, 128);
			this.m_PasswordTextBox.MaxLength = 50;
			this.m_PasswordTextBox.Name = "m_PasswordTextBox";
			this.m_PasswordTextBox.Size = new System.Drawing.Size(360, 20);
			this.m_PasswordTextBox.TabIndex = 3;
			// 
			// m_PasswordLabel
			// 
			this.m_PasswordLabel.Location = new System.Drawing.Point(16, 112);
			this.m_PasswordLabel.Name = "m_PasswordLabel";
			this.m_PasswordLabel.Size = new System.Drawing.Size(111, 14);
			this.m_PasswordLabel.TabIndex = 10;
			this.m_PasswordLabel.Text = "Mailbox Password:";
			// 
			// m_UserIDTextBox
			// 
			this.m_UserIDTextBox.Location = new System.Drawing.Point(16, 82);
			this.m_UserIDTextBox.MaxLength = 12;
			this.m_UserIDTextBox.Name = "m_UserIDTextBox";
			this.m_UserIDTextBox.Size = new System.Drawing.Size(168, 20);
			this.m_UserIDTextBox.TabIndex = 1;
			// 
			// m_UserIDLabel
			// 
			this.m_UserIDLabel.Location = new System.Drawing.Point(16, 66);
			this.m_UserIDLabel.Name = "m_UserIDLabel";
			this.m_UserIDLabel.Size = new System.Drawing.Size(48, 14);
			this.m_UserIDLabel.TabIndex = 9;
			this.m_UserIDLabel.Text = "User ID:";
			// 
			// m_AccountLabel
			// 
			this.m_AccountLabel.Location = new System.Drawing.Point(16, 24);
			this.m_AccountLabel.Name = "m_AccountLabel";
			this.m_AccountLabel.Size = new System.Drawing.Size(48, 14);
			this.m_AccountLabel.TabIndex = 8;
			this.m_AccountLabel.Text = "Account:";
			// 
			// m_AccountTextBox
			// 
			this.m_AccountTextBox.Location = new System.Drawing.Point(16, 40);
			this.m_AccountTextBox.MaxLength = 12;
			this.m_AccountTextBox.Name = "m_AccountTextBox";
			this.m_AccountTextBox.Size = new System.Drawing.Size(168, 20);
			this.m_AccountTextBox.TabIndex = 0;
			// 
			// m_OKButton
			// 
			this.m_OKButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.m_OKButton.Location = new System.Drawing.Point(224, 321);
			this.m_OKButton.Name = "m_OKButton";
			this.m_OKButton.Size = new System.Drawing.Size(89, 24);
			this.m_OKButton.TabIndex = 8;
			this.m_OKButton.TabStop = false;
			this.m_OKButton.Text = "OK";
			this.m_OKButton.Click += new System.EventHandler(this.m_OKButton_Click);
			// 
			// m_CancelButton
			// 
			this.m_CancelButton.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
			this.m_CancelButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.m_CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_CancelButton.Location = new System.Drawing.Point(320, 321);
			this.m_CancelButton.Name = "m_CancelButton";
			this.m_CancelButton.Size = new System.Drawing.Size(88, 24);
			this.m_CancelButton.TabIndex = 9;
			this.m_CancelButton.TabStop = false;
			this.m_CancelButton.Text = "Cancel";
			this.m_CancelButton.Click += new System.EventHandler(this.m_CancelButton_Click);
			// 
			// m_ErrorProvider
			// 
			this.m_ErrorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
			this.m_ErrorProvider.ContainerControl = this;
			// 
			// frmMailboxEdit
			// 
			this.AcceptButton = this.m_OKButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.AutoSize = true;
			this.CancelButton = this.m_CancelButton;
			this.ClientSize = new System.Drawing.Size(433, 359);
			this.Controls.Add(this.m_CancelButton);
			this.Controls.Add(this.m_OKButton);
			this.Controls.Add(this.m_MailboxEditGroupBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmMailboxEdit";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Mailbox";
			this.m_MailboxEditGroupBox.ResumeLayout(false);
			this.m_MailboxEditGroupBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Rebuilds the active-site list from scratch. Its exceptions propagate out of the
		/// constructor, so with zero active sites, or three or more, the dialog is never created.
		/// Example: sites A (active), B (inactive) and C (active) give the list [A, C].
		/// </summary>
		private void PutSitesToMemberArray(Util.OrderedHashtable sites)
		{
			m_ExistingSites = new ArrayList();

			foreach (TMSite aSite in sites.Values)
			{
				if (aSite.Active)  // Check for an active site
				{
					m_ExistingSites.Add(aSite);
				}
			}
			if (m_ExistingSites.Count == 0)
			{
				throw new Exception("No active sites are available. Transfer Manager requires active sites. Go to Site Settings in the Configuration menu and set an active site.");
			}
			if (m_ExistingSites.Count > 2)
			{
				throw new Exception("There are more than two active sites. Transfer Manager does not allow more than two active sites. Go to Site Settings in the Configuration menu and set an active site.");
			}
		}

		/// <summary>
		/// Clears the four fields that validation can mark; the password box itself is never
		/// marked, because a mismatch is shown on the confirm box.
		/// </summary>
		private void ClearErrorProviders()
		{
			m_ErrorProvider.SetError(m_AccountTextBox, string.Empty);
			m_ErrorProvider.SetError(m_UserIDTextBox, string.Empty);
			m_ErrorProvider.SetError(m_LocationComboBox, string.Empty);
			m_ErrorProvider.SetError(m_ConfirmPasswordTextBox, string.Empty);
		}

		/// <summary>
		/// The dialog closes with DialogResult.OK only once every check passes; each failure
		/// leaves DialogResult at None to keep the dialog open. All blank and password checks run
		/// together so every bad field is marked at once. Site and duplicate checks run only after
		/// those pass.
		/// </summary>
		private void ValidateAndSaveBoxEntry()
		{
			bool continueValidation = true;
            ClearErrorProviders();
			if (m_AccountTextBox.Text.Trim().Length == 0)
			{
				m_ErrorProvider.SetError(m_AccountTextBox, "Account cannot be blank.");
				DialogResult = System.Windows.Forms.DialogResult.None;
				continueValidation = false;
			}

			if (m_UserIDTextBox.Text.Trim().Length == 0)
			{
				m_ErrorProvider.SetError(m_UserIDTextBox, "User ID cannot be blank.");
				DialogResult = System.Windows.Forms.DialogResult.None;
				continueValidation = false;
			}

			// The combo is a drop-down list, so its Text is empty only when nothing is selected.
			if (m_LocationComboBox.Text.Length == 0)
			{
				m_ErrorProvider.SetError(m_LocationComboBox, "Location cannot be blank.");
				DialogResult = System.Windows.Forms.DialogResult.None;
				continueValidation = false;
			}

			// Ensure password was confirmed
			if (m_PasswordTextBox.Text != m_ConfirmPasswordTextBox.Text)
			{
				m_ErrorProvider.SetError(m_ConfirmPasswordTextBox, "Password does not match.");
				DialogResult = System.Windows.Forms.DialogResult.None;
				continueValidation = false;
			}

			if (continueValidation)
			{
				// See what site the user chose and notify them
				int selectedIndex = m_LocationComboBox.SelectedIndex;
				// Passing the Location check means an item is selected, so the index is valid for
				// m_ExistingSites.
				TMSite selectedTMSite = GetSelectedSite(selectedIndex);
				string selectedSiteCode = selectedTMSite.SiteCode;

				// Blacklisted sites can still be in the list, because only Active filters it, so
				// they are rejected here.
				if (selectedTMSite.Blacklisted)
				{
					m_ErrorProvider.SetError(m_LocationComboBox, "Location is no longer supported.");
					DialogResult = System.Windows.Forms.DialogResult.None;
					continueValidation = false;
				}

				// Non-DORDANOR sites need the user's confirmation; answering No keeps the dialog open.
				if (continueValidation && !selectedTMSite.DORDANOR)
				{
					DialogResult dlgRes = MessageBox.Show(this, "New DORDANOR mailboxes are not automatically created with a corresponding Information Exchange mailbox. Are you sure this IE mailbox exists?",
						"Mailbox Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
					if (dlgRes == DialogResult.No)
					{
						DialogResult = System.Windows.Forms.DialogResult.None;
						continueValidation = false;
					}
				}

				// Only save the box if the above validation passed
				if (continueValidation)
				{
					Mailbox ecMailbox = null;
            
					// Account, user ID and password are all stored trimmed.
					string account		= m_AccountTextBox.Text.Trim();
					string userID		= m_UserIDTextBox.Text.Trim();
					string password		= m_PasswordTextBox.Text.Trim();

                    if (m_EditMailbox != null)
                    {
                        // In edit mode a match is allowed only if it is the mailbox being edited.
                        // Example: editing ab/u1 at site X to AB/U1 at X finds itself, since
                        // matching ignores case, and it saves. Changing it to an account another
                        // mailbox already uses at X is refused.
                        Mailbox foundBox = this.FindMatchingMailbox(account, userID, selectedSiteCode);
                        if (foundBox != null)
                        {
                            if (m_EditMailbox == FindMatchingMailbox(account, userID, selectedSiteCode))
                            {
                                // Back to original - fine to save
                                ecMailbox = m_EditMailbox;
                            }
                            else
                            {
                                // Already existing - show error message
                                continueValidation = false;
                                DialogResult = System.Windows.Forms.DialogResult.None;
                                ShowExistingMailboxMessage();
                            }
                        }
                        else
                        {
                            ecMailbox = m_EditMailbox;
                        }
                    }
                    else if (FindMatchingMailbox(account, userID, selectedSiteCode) != null)
                    {
                        // In add mode any match, ignoring case, is a duplicate.
                        continueValidation = false;
                        DialogResult = System.Windows.Forms.DialogResult.None;
                        ShowExistingMailboxMessage();
                    }
                    else
                    {
                        // Create a new mailbox -  m_EditMailbox is null
                        ecMailbox = new Mailbox();
                    }

                    if (continueValidation)
                    {
                        // In edit mode this is the caller's own object, so the caller's mailbox
                        // changes even though nothing is returned.
                        ecMailbox.Account = account;
                        ecMailbox.UserID = userID;
                        ecMailbox.Password = password;
                        ecMailbox.SiteCode = selectedSiteCode;
                        ecMailbox.Online = m_OnlineCheckBox.Checked;

                        if (m_EditMailbox == null)
                        {
                            m_AddMailbox = ecMailbox;
                        }	
						// The dialog closes once the Click handler returns, because the OK button
						// carries no DialogResult of its own.
						DialogResult = System.Windows.Forms.DialogResult.OK;
					}
				}
				else
				{
					DialogResult = System.Windows.Forms.DialogResult.None;
				}
			}
		}

        private void ShowExistingMailboxMessage()
        {
            MessageBox.Show(this, "This mailbox already exists. Please change the properties of the mailbox to save it.", "Mailbox Exists", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        /// <summary>
        /// Returns the first mailbox whose account, user ID and site code all equal the given ones,
        /// ignoring case through ToUpper. It returns null when nothing matches or the table is
        /// empty.
        /// </summary>
        private Mailbox FindMatchingMailbox(string account, string userID, string siteCode)
        {
            Mailbox found = null;

            foreach(Mailbox box in m_ExistingBoxes.Values)
            {
                if (account.ToUpper() == box.Account.ToUpper() &&
                    userID.ToUpper() == box.UserID.ToUpper() &&
                    siteCode.ToUpper() == box.SiteCode.ToUpper())
                {
                    found = box;
                    break;
                }
            }
            return found;
        }

		private void InitFormCommonItems()
		{
			// Both constructors call this before any password text is loaded.
			m_PasswordTextBox.PasswordChar = '*';
			m_ConfirmPasswordTextBox.PasswordChar = '*';
		}

		private void InitAddMailboxForm()
		{
			this.Text = "Add Mailbox";
			DisplayAvailableSites();
			SelectDefaultSite();
		}

		/// <summary>
		/// Picks the first DORDANOR site. If there is none, nothing is selected and the Location check
		/// flags the field on OK.
		/// </summary>
		private void SelectDefaultSite()
		{
			for (int i = 0; i < m_ExistingSites.Count; i++)
			{
				TMSite selItem = m_ExistingSites[i] as TMSite;

				if (selItem?.DORDANOR == true)
				{
					m_LocationComboBox.SelectedIndex = i;
					break;
				}
			}
		}

		/// <summary>
		/// Adds site names in list order, which keeps combo indices and list indices aligned.
		/// </summary>
		private void DisplayAvailableSites()
		{
			foreach (TMSite aSite in m_ExistingSites)
			{
				m_LocationComboBox.Items.Add(aSite.Name);
			}
		}

		private void InitEditMailboxForm()
		{
			string account 	= m_EditMailbox.Account;
			string userID 	= m_EditMailbox.UserID;
			string password = m_EditMailbox.Password;
			string siteCode = m_EditMailbox.SiteCode;
			bool   online 	= m_EditMailbox.Online;
			bool dialRequired = false;

			this.Text = "Edit Mailbox";

			// The mailbox's site is read from the full table rather than from the active list.
			TMSite selectedSite = (TMSite) m_ExistingHashSites[siteCode];
		
			dialRequired = selectedSite.DialRequired;
			DisplayAvailableSites();

			m_AccountTextBox.Text 			= account;
			m_UserIDTextBox.Text 			= userID;
			m_PasswordTextBox.Text 			= password;
			m_ConfirmPasswordTextBox.Text 	= password;
			m_OnlineCheckBox.Checked 		= online;
			bool privateSite = selectedSite.Private;

			// If the mailbox's site is not among the active sites, GetSiteSelectIndex returns 0
			// and the first active site is shown instead.
			int selectedIndex = GetSiteSelectIndex(siteCode);	
			m_LocationComboBox.SelectedIndex = selectedIndex;
		}

		/// <summary>
		/// Linear search by exact, case-sensitive site code. It falls back to 0 on no match, so the
		/// result is a valid index while the list is non-empty, which the constructors ensure.
		/// </summary>
		private int GetSiteSelectIndex(string SiteCode)
		{
			int selectNumber = 0, counter = 0;
			TMSite aSite = null;

			for (counter = 0; counter < m_ExistingSites.Count; counter++)
			{
				aSite = (TMSite) m_ExistingSites[counter];
				if (SiteCode == aSite.SiteCode)
				{
					selectNumber = counter;
					break;
				}
			}
			return selectNumber;
		}

		/// <summary>
		/// There is no range check; callers pass an index already known to be 0 or more.
		/// </summary>
		private TMSite GetSelectedSite(int selectedIndex)
		{
			return (TMSite) m_ExistingSites[selectedIndex];
		}

		private void m_CancelButton_Click(object sender, System.EventArgs e)
		{
			// The button also carries DialogResult.Cancel, so the caller sees Cancel.
			Close();
		}

		/// <summary>
		/// SelectionChangeCommitted fires only for user choices, not for SelectedIndex set in code;
		/// -1 means nothing is selected.
		/// </summary>
		private void m_LocationComboBox_SelectionChangeCommitted(object sender, System.EventArgs e)
		{
			int selectedIndex = m_LocationComboBox.SelectedIndex;
			if (selectedIndex > -1)
			{
				bool privateSite = false;
				TMSite aSite = GetSelectedSite(selectedIndex);
				privateSite = aSite.Private;
			}
		}

		private void m_OKButton_Click(object sender, System.EventArgs e)
		{
			// Validation alone decides whether the dialog closes, through the DialogResult it
			// sets.
			ValidateAndSaveBoxEntry();		
		}
		
	}
}
