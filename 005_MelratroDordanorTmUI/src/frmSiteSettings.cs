/*
 * Lets the user pick one active site from each of two site groups and saves the choice to
 * configuration. On construction it loads all sites, splits them by their DORDANOR flag, fills one
 * drop-down per group in list order and preselects the site flagged active. Pressing OK checks
 * that both drop-downs have a selection and that neither chosen site is blacklisted. Only then
 * does it clear the Active flag on every site in each group, set it on the chosen one and write
 * each group back through TMConfigManager. Any exception on that path is published and shown, and
 * the dialog stays open.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Melratro.Dordanor.Tm.Util;


namespace Melratro.Dordanor.Tm.UI
{
	public class frmSiteSettings : System.Windows.Forms.Form
	{
		#region					MAIN
		public frmSiteSettings()
		{
			InitializeComponent();
			InitSiteConfigForm();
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
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion //PROLOG

		#region					MEMBERS
		private System.Windows.Forms.GroupBox m_DORDANORSiteGroupBox;
		private System.Windows.Forms.ComboBox m_DORDANORSiteComboBox;
		private System.Windows.Forms.Label m_DORDANORSiteLabel;
		private System.Windows.Forms.Button m_OKButton;
		private System.Windows.Forms.Button m_CancelButton;
		private System.Windows.Forms.ErrorProvider m_ErrorProvider;
		/// <summary>
		/// Sites whose DORDANOR flag is set, in configuration order; item i here is item i in the
		/// DORDANOR drop-down.
		/// </summary>
		private ArrayList m_DORDANORSites;
		/// <summary>
		/// The remaining sites, kept aligned with the IE drop-down in the same way.
		/// </summary>
		private ArrayList m_IESites;
		private OrderedHashtable m_Mailboxes;
		private System.Windows.Forms.GroupBox m_IESiteGroupBox;
		private System.Windows.Forms.Label m_IESiteLabel;
		private System.Windows.Forms.ComboBox m_IESiteComboBox;
		private System.ComponentModel.IContainer components;
		#endregion  //MEMBERS

		#region					METHODS

		/// <summary>
		/// Every site whose DORDANOR flag is false goes to the IE list. Combo items are added in list
		/// order, so each combo's SelectedIndex indexes its list directly; the two must stay in
		/// step.
		/// </summary>
		private void InitSiteConfigForm()
		{
			OrderedHashtable sitePrefs = TMConfigManager.GetFullConfigList(new TMSite());
			m_DORDANORSites = new ArrayList();
			m_IESites = new ArrayList();

			m_Mailboxes = TMConfigManager.GetFullConfigList(new Mailbox());

			//array of site objs of the correct type only
			foreach (TMSite item in sitePrefs.Values)
			{
				if(item.DORDANOR)
				{
					m_DORDANORSites.Add(item);
				}
				else
				{
					m_IESites.Add(item);
				}
			}

			// A group with no sites gets a disabled, empty drop-down, so nothing is preselected
			// there.
			if(m_DORDANORSites.Count == 0)
			{
				m_DORDANORSiteComboBox.Enabled = false;
			}
			else
			{
				PopulateDORDANORSiteComboBox();
				SetSelectedDORDANORSite();
			}

			if(m_IESites.Count == 0)
			{
				m_IESiteComboBox.Enabled = false;
			}
			else
			{
				PopulateIESiteComboBox();
				SetSelectedIESite();
			}
		}

		private void PopulateIESiteComboBox()
		{
			foreach (TMSite item in m_IESites)
			{
				m_IESiteComboBox.Items.Add(item.Name);
			}
		}

		private void PopulateDORDANORSiteComboBox()
		{
			foreach (TMSite item in m_DORDANORSites)
			{
				m_DORDANORSiteComboBox.Items.Add(item.Name);
			}
		}

		private void SetSelectedIESite()
		{
			// Starts at -1 so the first increment gives 0. Each active site sets the selection in
			// turn, so if several are active the last one wins; with none active the drop-down
			// stays unselected.
			int index = -1;

			foreach (TMSite item in this.m_IESites)
			{
				index++;

				if(item.Active)
				{
					m_IESiteComboBox.SelectedIndex = index;
				}
			}
		}

		private void SetSelectedDORDANORSite()
		{
			int index = -1;

			foreach (TMSite item in this.m_DORDANORSites)
			{
				index++;

				if (item.Active)
				{
					this.m_DORDANORSiteComboBox.SelectedIndex = index;
				}
			}
		}

		/// <remarks>
		/// <para>Perform OK button form validation and site setting data saves.</para>
		/// </remarks>
		private void ValidateAndSaveSiteConfig()
		{
			bool valid = true;

			//reset form level error messages
			m_ErrorProvider.SetError(m_DORDANORSiteComboBox, "");
			m_ErrorProvider.SetError(m_IESiteComboBox, "");

			// For a DropDownList combo, Text is empty while nothing is selected.
			if(m_DORDANORSiteComboBox.Text.Length == 0)
			{
				//set error condition
				m_ErrorProvider.SetError(
					m_DORDANORSiteComboBox, 
					"An DORDANOR site must be selected before saving. Click cancel to exit."
					);

				// Setting DialogResult to None keeps a modal dialog open so the user can correct
				// the choice.
				DialogResult = DialogResult.None;
				valid = false;
			}

			if(m_IESiteComboBox.Text.Length == 0)
			{
				//set error condition
				m_ErrorProvider.SetError(
					m_IESiteComboBox, 
					"An IE site must be selected before saving. Click cancel to exit."
					);

				DialogResult = DialogResult.None;
				valid = false;
			}

			// Blacklist checks run only after both drop-downs have a selection, since
			// ValidateSites indexes the site lists with the selected indexes.
			if (valid)
			{
				valid = ValidateSites();
			}

			//if still valid, save the users setttings
			if (valid)
			{
				// DORDANOR is written first. If the IE write then throws, the DORDANOR change stays saved
				// and the dialog stays open.
				ValidateAndSaveDORDANORSites();
				ValidateAndSaveIESites();
				Close();
			}
		}

		/// <summary>
		/// Clears Active on every IE site and sets it on the one at the drop-down's selected index,
		/// so after saving exactly one IE site is active; the whole list is then written back.
		/// </summary>
		private void ValidateAndSaveIESites()
		{
			//retrieve current item from site settings combo box
			int selectedSite = m_IESiteComboBox.SelectedIndex;

			//reset active flag for all sites
			foreach (TMSite item in m_IESites)
			{
				//set inactive
				item.Active = false;
			}

			//set active site
			TMSite site = (TMSite)m_IESites[selectedSite];
			
			//set active
			site.Active = true;

			//write updated DB
			if (m_IESites.Count > 0)
			{
				TMConfigManager.UpdateList(m_IESites);
			}
		}

		/// <returns>TRUE if there are no errors</returns>
		private bool ValidateSites()
		{
			// Both sites are checked before returning, so a blacklisted choice in each drop-down
			// gets its own error mark in the same pass.
			bool valid = true;

			//retrieve current item from site settings combo box
			int selectedDORDANORSite = m_DORDANORSiteComboBox.SelectedIndex;

			TMSite DORDANORSite = (TMSite)m_DORDANORSites[selectedDORDANORSite];

			if (DORDANORSite.Blacklisted)
			{
				//set error condition
				m_ErrorProvider.SetError(
					m_DORDANORSiteComboBox, 
					"The selected DORDANOR site is no longer supported. Select a different site or click cancel to exit."
					);

				DialogResult = DialogResult.None;
				valid = false;
			}

			//retrieve current item from site settings combo box
			int selectedIESite = m_IESiteComboBox.SelectedIndex;

			TMSite IESite = (TMSite)m_IESites[selectedIESite];

			if (IESite.Blacklisted)
			{
				//set error condition
				m_ErrorProvider.SetError(
					m_IESiteComboBox, 
					"The selected IE site is no longer supported. Select a different site or click cancel to exit."
					);

				DialogResult = DialogResult.None;
				valid = false;
			}

			return valid;
		}

		/// <summary>
		/// Follows the same pattern as the IE save: only the selected DORDANOR site ends up active,
		/// then the list is written back.
		/// </summary>
		private void ValidateAndSaveDORDANORSites()
		{
			//retrieve current item from site settings combo box
			int selectedSite = m_DORDANORSiteComboBox.SelectedIndex;

			//reset active flag for all sites
			foreach (TMSite item in m_DORDANORSites)
			{
				//set inactive
				item.Active = false;
			}

			//set active site
			TMSite site = (TMSite)m_DORDANORSites[selectedSite];

			//set active
			site.Active = true;

			//write updated DB
			if (m_DORDANORSites.Count > 0)
			{
				TMConfigManager.UpdateList(m_DORDANORSites);
			}
		}

		#endregion //METHODS

		#region					EVENTS

		/// <summary>
		/// This button has DialogResult Cancel and is the form's CancelButton, so Esc also lands
		/// here and nothing is saved.
		/// </summary>
		private void m_CancelButton_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void m_OKButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The finally block restores the default cursor whether the save succeeds, fails
				// validation or throws.
				Cursor.Current = Cursors.WaitCursor;

				ValidateAndSaveSiteConfig();		
			}
			catch (Exception ex)
			{
				TMExceptionManager.Publish(ex);
				TMErrorDialog.DisplayExceptionUI(ex, "Unable to save site configuration.");
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSiteSettings));
			this.m_DORDANORSiteGroupBox = new System.Windows.Forms.GroupBox();
			this.m_DORDANORSiteLabel = new System.Windows.Forms.Label();
			this.m_DORDANORSiteComboBox = new System.Windows.Forms.ComboBox();
			this.m_OKButton = new System.Windows.Forms.Button();
			this.m_CancelButton = new System.Windows.Forms.Button();
			this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.m_IESiteGroupBox = new System.Windows.Forms.GroupBox();
			this.m_IESiteLabel = new System.Windows.Forms.Label();
			this.m_IESiteComboBox = new System.Windows.Forms.ComboBox();
			this.m_DORDANORSiteGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
			this.m_IESiteGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_DORDANORSiteGroupBox
			// 
			this.m_DORDANORSiteGroupBox.Controls.Add(this.m_DORDANORSiteLabel);
			this.m_DORDANORSiteGroupBox.Controls.Add(this.m_DORDANORSiteComboBox);
			this.m_DORDANORSiteGroupBox.Location = new System.Drawing.Point(15, 15);
			this.m_DORDANORSiteGroupBox.Name = "m_DORDANORSiteGroupBox";
			this.m_DORDANORSiteGroupBox.Size = new System.Drawing.Size(353, 113);
			this.m_DORDANORSiteGroupBox.TabIndex = 0;
			this.m_DORDANORSiteGroupBox.TabStop = false;
			this.m_DORDANORSiteGroupBox.Text = "DORDANOR Site Configuration";
			// 
			// m_DORDANORSiteLabel
			// 
			this.m_DORDANORSiteLabel.Location = new System.Drawing.Point(16, 32);
			this.m_DORDANORSiteLabel.Name = "m_DORDANORSiteLabel";
			this.m_DORDANORSiteLabel.Size = new System.Drawing.Size(240, 24);
			this.m_DORDANORSiteLabel.TabIndex = 1;
			this.m_DORDANORSiteLabel.Text = "Select the site for connecting to DORDANOR:";
			// 
			// m_DORDANORSiteComboBox
			// 
			this.m_DORDANORSiteComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_DORDANORSiteComboBox.Location = new System.Drawing.Point(16, 56);
			this.m_DORDANORSiteComboBox.Name = "m_DORDANORSiteComboBox";
			this.m_DORDANORSiteComboBox.Size = new System.Drawing.Size(280, 24);
			this.m_DORDANORSiteComboBox.TabIndex = 0;
			// 
			// m_OKButton
			// 
			this.m_OKButton.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.m_OKButton.Location = new System.Drawing.Point(149, 265);
			this.m_OKButton.Name = "m_OKButton";
			this.m_OKButton.Size = new System.Drawing.Size(105, 27);
			this.m_OKButton.TabIndex = 8;
			this.m_OKButton.TabStop = false;
			this.m_OKButton.Text = "OK";
			this.m_OKButton.Click += new System.EventHandler(this.m_OKButton_Click);
			// 
			// m_CancelButton
			// 
			this.m_CancelButton.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.m_CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_CancelButton.Location = new System.Drawing.Point(261, 265);
			this.m_CancelButton.Name = "m_CancelButton";
			this.m_CancelButton.Size = new System.Drawing.Size(105, 27);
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
			// m_IESiteGroupBox
			// 
			this.m_IESiteGroupBox.Controls.Add(this.m_IESiteLabel);
			this.m_IESiteGroupBox.Controls.Add(this.m_IESiteComboBox);
			this.m_IESiteGroupBox.Location = new System.Drawing.Point(16, 142);
			this.m_IESiteGroupBox.Name = "m_IESiteGroupBox";
			this.m_IESiteGroupBox.Size = new System.Drawing.Size(353, 113);
			this.m_IESiteGroupBox.TabIndex = 10;
			this.m_IESiteGroupBox.TabStop = false;
			this.m_IESiteGroupBox.Text = "IE Site Configuration";
			// 
			// m_IESiteLabel
			// 
			this.m_IESiteLabel.Location = new System.Drawing.Point(16, 32);
			this.m_IESiteLabel.Name = "m_IESiteLabel";
			this.m_IESiteLabel.Size = new System.Drawing.Size(240, 24);
			this.m_IESiteLabel.TabIndex = 1;
			this.m_IESiteLabel.Text = "Select the site for connecting to IE:";
			// 
			// m_IESiteComboBox
			// 
			this.m_IESiteComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_IESiteComboBox.Location = new System.Drawing.Point(16, 56);
			this.m_IESiteComboBox.Name = "m_IESiteComboBox";
			this.m_IESiteComboBox.Size = new System.Drawing.Size(280, 24);
			this.m_IESiteComboBox.TabIndex = 0;
			// 
			// frmSiteSettings
			// 
			this.AcceptButton = this.m_OKButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.m_CancelButton;
			this.ClientSize = new System.Drawing.Size(394, 304);
			this.Controls.Add(this.m_IESiteGroupBox);
			this.Controls.Add(this.m_CancelButton);
			this.Controls.Add(this.m_OKButton);
			this.Controls.Add(this.m_DORDANORSiteGroupBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmSiteSettings";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Site Settings";
			this.m_DORDANORSiteGroupBox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
			this.m_IESiteGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion  //DESIGNER
	}
}
