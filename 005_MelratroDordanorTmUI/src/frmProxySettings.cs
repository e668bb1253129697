/*
 * Shows a fixed-size dialog that edits proxy settings kept by TMUserConfigManager under keys such
 * as ProxyAddress, ProxyPort and UseProxyServer. The constructor builds the controls, then
 * InitProxyForm loads the stored values and sets the checkboxes, whose CheckedChanged handlers
 * decide which fields are enabled. Unchecking the proxy box disables every proxy field, while
 * checking the NTLM box disables only user ID, password and domain. OK runs SaveProxySettings,
 * which requires an address when a proxy is used, writes every value back and closes; Cancel
 * closes without writing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Melratro.Dordanor.Tm.Util;
using Melratro.Dordanor.Tm;

namespace Melratro.Dordanor.Tm.UI
{
	public class frmProxySettings : System.Windows.Forms.Form
	{
		#region Windows Controls
		/// <summary>
		/// Marks the address box with the missing-address message during SaveProxySettings; it
		/// never blinks and is created on components, so disposing the form releases it.
		/// </summary>
		private System.Windows.Forms.ErrorProvider m_ErrorProvider;
		private System.Windows.Forms.GroupBox m_ProxySettingsGroupBox;
		private System.Windows.Forms.CheckBox m_NTLMAuthenticationCheckbox;
		private System.Windows.Forms.Label m_DomainLabel;
		private System.Windows.Forms.TextBox m_DomainTextBox;
		private System.Windows.Forms.Label m_PasswordLabel;
		private System.Windows.Forms.TextBox m_PasswordTextBox;
		private System.Windows.Forms.Label m_UserIDLabel;
		private System.Windows.Forms.TextBox m_UserIDTextBox;
		private System.Windows.Forms.Label m_ServerAddressLabel;
		private System.Windows.Forms.TextBox m_ProxyAddressTextBox;
		private System.Windows.Forms.Button m_ProxyCancelButton;
		private System.Windows.Forms.Button m_ProxyOKButton;
		private System.Windows.Forms.CheckBox m_UseProxyServerCheckbox;
		private System.Windows.Forms.TextBox m_PortTextBox;
		private System.Windows.Forms.Label m_PortLabel;
		private System.ComponentModel.IContainer components;
		#endregion

		#region Constructor and Destructor
		public frmProxySettings()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Must follow InitializeComponent, because it fills controls that exist only
			// afterwards and relies on the CheckedChanged handlers wired there.
			InitProxyForm();
		}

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
		#endregion

		#region Private Helper Methods
		#region Windows Form Designer generated code
		/// <summary>
		/// All inputs sit in one group box, OK and Cancel are the form's accept and cancel buttons,
		/// and the port box accepts at most five characters.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmProxySettings));
			this.m_ProxySettingsGroupBox = new System.Windows.Forms.GroupBox();
			this.m_PortLabel = new System.Windows.Forms.Label();
			this.m_PortTextBox = new System.Windows.Forms.TextBox();
			this.m_UseProxyServerCheckbox = new System.Windows.Forms.CheckBox();
			this.m_NTLMAuthenticationCheckbox = new System.Windows.Forms.CheckBox();
			this.m_DomainLabel = new System.Windows.Forms.Label();
			this.m_DomainTextBox = new System.Windows.Forms.TextBox();
			this.m_PasswordLabel = new System.Windows.Forms.Label();
			this.m_PasswordTextBox = new System.Windows.Forms.TextBox();
			this.m_UserIDLabel = new System.Windows.Forms.Label();
			this.m_UserIDTextBox = new System.Windows.Forms.TextBox();
			this.m_ServerAddressLabel = new System.Windows.Forms.Label();
			this.m_ProxyAddressTextBox = new System.Windows.Forms.TextBox();
			this.m_ProxyCancelButton = new System.Windows.Forms.Button();
			this.m_ProxyOKButton = new System.Windows.Forms.Button();
			this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.m_ProxySettingsGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// m_ProxySettingsGroupBox
			// 
			this.m_ProxySettingsGroupBox.Controls.Add(this.m_PortLabel);
			this.m_ProxySettingsGroupBox.Controls.Add(this.m_PortTextBox);
			this.m_ProxySettingsGroupBox.Controls.Add(this.m_UseProxyServerCheckbox);
			this.m_ProxySettingsGroupBox.Controls.Add(this.m_NTLMAuthenticationCheckbox);
			this.m_ProxySettingsGroupBox.Controls.Add(this.m_DomainLabel);
			this.m_ProxySettingsGroupBox.Controls.Add(this.m_DomainTextBox);
			this.m_ProxySettingsGroupBox.Controls.Add(this.m_PasswordLabel);
			this.m_ProxySettingsGroupBox.Controls.Add(this.m_PasswordTextBox);
			this.m_ProxySettingsGroupBox.Controls.Add(this.m_UserIDLabel);
			this.m_ProxySettingsGroupBox.Controls.Add(this.m_UserIDTextBox);
			this.m_ProxySettingsGroupBox.Controls.Add(this.m_ServerAddressLabel);
			this.m_ProxySettingsGroupBox.Controls.Add(this.m_ProxyAddressTextBox);
			this.m_ProxySettingsGroupBox.Location = new System.Drawing.Point(8, 8);
			this.m_ProxySettingsGroupBox.Name = "m_ProxySettingsGroupBox";
			this.m_ProxySettingsGroupBox.Size = new System.Drawing.Size(504, 248);
			this.m_ProxySettingsGroupBox.TabIndex = 0;
			this.m_ProxySettingsGroupBox.TabStop = false;
			this.m_ProxySettingsGroupBox.Text = "Proxy Settings";
			// 
			// m_PortLabel
			// 
			this.m_PortLabel.Location = new System.Drawing.Point(376, 80);
			this.m_PortLabel.Name = "m_PortLabel";
			this.m_PortLabel.Size = new System.Drawing.Size(32, 16);
			this.m_PortLabel.TabIndex = 9;
			this.m_PortLabel.Text = "Port";
			// 
			// m_PortTextBox
			// 
			this.m_PortTextBox.Location = new System.Drawing.Point(408, 80);
			this.m_PortTextBox.MaxLength = 5;
			this.m_PortTextBox.Name = "m_PortTextBox";
			this.m_PortTextBox.Size = new System.Drawing.Size(72, 22);
			this.m_PortTextBox.TabIndex = 2;
			// 
			// m_UseProxyServerCheckbox
			// 
			this.m_UseProxyServerCheckbox.Location = new System.Drawing.Point(35, 32);
			this.m_UseProxyServerCheckbox.Name = "m_UseProxyServerCheckbox";
			this.m_UseProxyServerCheckbox.Size = new System.Drawing.Size(397, 32);
			this.m_UseProxyServerCheckbox.TabIndex = 0;
			this.m_UseProxyServerCheckbox.Text = "Use a proxy server for DORDANOR or Internet IE communication";
			this.m_UseProxyServerCheckbox.CheckedChanged += new System.EventHandler(this.UseProxyServerCheckbox_CheckedChanged);
			// 
			// m_NTLMAuthenticationCheckbox
			// 
			this.m_NTLMAuthenticationCheckbox.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.m_NTLMAuthenticationCheckbox.Location = new System.Drawing.Point(136, 208);
			this.m_NTLMAuthenticationCheckbox.Name = "m_NTLMAuthenticationCheckbox";
			this.m_NTLMAuthenticationCheckbox.Size = new System.Drawing.Size(224, 32);
			this.m_NTLMAuthenticationCheckbox.TabIndex = 6;
			this.m_NTLMAuthenticationCheckbox.Text = "Integrated Authentication (NTLM)";
			this.m_NTLMAuthenticationCheckbox.CheckedChanged += new System.EventHandler(this.NTLMAuthenticationCheckbox_CheckedChanged);
			// 
			// m_DomainLabel
			// 
			this.m_DomainLabel.Location = new System.Drawing.Point(32, 176);
			this.m_DomainLabel.Name = "m_DomainLabel";
			this.m_DomainLabel.Size = new System.Drawing.Size(80, 16);
			this.m_DomainLabel.TabIndex = 7;
			this.m_DomainLabel.Text = "Domain";
			// 
			// m_DomainTextBox
			// 
			this.m_DomainTextBox.Location = new System.Drawing.Point(136, 176);
			this.m_DomainTextBox.MaxLength = 255;
			this.m_DomainTextBox.Name = "m_DomainTextBox";
			this.m_DomainTextBox.Size = new System.Drawing.Size(224, 22);
			this.m_DomainTextBox.TabIndex = 5;
			// 
			// m_PasswordLabel
			// 
			this.m_PasswordLabel.Location = new System.Drawing.Point(32, 144);
			this.m_PasswordLabel.Name = "m_PasswordLabel";
			this.m_PasswordLabel.Size = new System.Drawing.Size(80, 16);
			this.m_PasswordLabel.TabIndex = 5;
			this.m_PasswordLabel.Text = "Password";
			// 
			// m_PasswordTextBox
			// 
			this.m_PasswordTextBox.Location = new System.Drawing.Point(136, 144);
			this.m_PasswordTextBox.MaxLength = 255;
			this.m_PasswordTextBox.Name = "m_PasswordTextBox";
			this.m_PasswordTextBox.Size = new System.Drawing.Size(224, 22);
			this.m_PasswordTextBox.TabIndex = 4;
			// 
			// m_UserIDLabel
			// 
			this.m_UserIDLabel.Location = new System.Drawing.Point(32, 112);
			this.m_UserIDLabel.Name = "m_UserIDLabel";
			this.m_UserIDLabel.Size = new System.Drawing.Size(56, 16);
			this.m_UserIDLabel.TabIndex = 3;
			this.m_UserIDLabel.Text = "User ID";
			// 
			// m_UserIDTextBox
			// 
			this.m_UserIDTextBox.Location = new System.Drawing.Point(136, 112);
			this.m_UserIDTextBox.MaxLength = 255;
			this.m_UserIDTextBox.Name = "m_UserIDTextBox";
			this.m_UserIDTextBox.Size = new System.Drawing.Size(224, 22);
			this.m_UserIDTextBox.TabIndex = 3;
			// 
			// m_ServerAddressLabel
			// 
			this.m_ServerAddressLabel.Location = new System.Drawing.Point(32, 80);
			this.m_ServerAddressLabel.Name = "m_ServerAddressLabel";
			this.m_ServerAddressLabel.Size = new System.Drawing.Size(98, 16);
			this.m_ServerAddressLabel.TabIndex = 1;
			this.m_ServerAddressLabel.Text = "Server Address";
			// 
			// m_ProxyAddressTextBox
			// 
			this.m_ProxyAddressTextBox.Location = new System.Drawing.Point(136, 80);
			this.m_ProxyAddressTextBox.MaxLength = 255;
			this.m_ProxyAddressTextBox.Name = "m_ProxyAddressTextBox";
			this.m_ProxyAddressTextBox.Size = new System.Drawing.Size(224, 22);
			this.m_ProxyAddressTextBox.TabIndex = 1;
			// 
			// m_ProxyCancelButton
			// 
			this.m_ProxyCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_ProxyCancelButton.Location = new System.Drawing.Point(408, 262);
			this.m_ProxyCancelButton.Name = "m_ProxyCancelButton";
			this.m_ProxyCancelButton.Size = new System.Drawing.Size(106, 28);
			this.m_ProxyCancelButton.TabIndex = 8;
			this.m_ProxyCancelButton.Text = "Cancel";
			this.m_ProxyCancelButton.Click += new System.EventHandler(this.ProxyCancelButton_Click);
			// 
			// m_ProxyOKButton
			// 
			this.m_ProxyOKButton.Location = new System.Drawing.Point(296, 262);
			this.m_ProxyOKButton.Name = "m_ProxyOKButton";
			this.m_ProxyOKButton.Size = new System.Drawing.Size(106, 28);
			this.m_ProxyOKButton.TabIndex = 7;
			this.m_ProxyOKButton.Text = "OK";
			this.m_ProxyOKButton.Click += new System.EventHandler(this.ProxyOKButton_Click);
			// 
			// m_ErrorProvider
			// 
			this.m_ErrorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
			this.m_ErrorProvider.ContainerControl = this;
			// 
			// frmProxySettings
			// 
			this.AcceptButton = this.m_ProxyOKButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.m_ProxyCancelButton;
			this.ClientSize = new System.Drawing.Size(530, 304);
			this.Controls.Add(this.m_ProxyOKButton);
			this.Controls.Add(this.m_ProxyCancelButton);
			this.Controls.Add(this.m_ProxySettingsGroupBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmProxySettings";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Proxy Settings";
			this.m_ProxySettingsGroupBox.ResumeLayout(false);
			this.m_ProxySettingsGroupBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
			this.ResumeLayout(false);

		}
        #endregion

        /// <summary>
        /// Checking a box here raises its CheckedChanged handler, so enabling runs through the
        /// handlers. With the proxy on, the proxy box is checked before NTLM, so its handler
        /// enables everything and the later NTLM change disables the identity fields. With the
        /// proxy off, the box stays unchecked and raises no event, so the fields are disabled
        /// directly.
        /// </summary>
        private void InitProxyForm()
		{
			m_ProxyAddressTextBox.Text = TMUserConfigManager.GetConfigValue("ProxyAddress");
			m_PortTextBox.Text = TMUserConfigManager.GetConfigValue("ProxyPort");
			m_UserIDTextBox.Text = TMUserConfigManager.GetConfigValue("ProxyUserID");
			m_PasswordTextBox.Text = TMUserConfigManager.GetConfigValue("ProxyPassword");
			m_DomainTextBox.Text = TMUserConfigManager.GetConfigValue("ProxyDomain");

			// Lower-casing before comparing matches the lower-case strings SaveProxySettings
			// writes, so a stored "True" also counts.
			string useProxyServerValue = TMUserConfigManager.GetConfigValue("UseProxyServer").ToLower();
			if (useProxyServerValue == "true")
			{
				m_UseProxyServerCheckbox.Checked = true;
			}
			else
			{
				DisableProxySpecificControls();
			}

			string ntlmValue = TMUserConfigManager.GetConfigValue("ProxyNTLM").ToLower();
			if (ntlmValue == "true")
			{
				m_NTLMAuthenticationCheckbox.Checked = true;
			}
		}

		private void DisableIdentificationControls()
		{
			m_UserIDTextBox.Enabled = false;
			m_PasswordTextBox.Enabled = false;
			m_DomainTextBox.Enabled = false;
		}

		private void EnableIdentificationControls()
		{
			m_UserIDTextBox.Enabled = true;
			m_PasswordTextBox.Enabled = true;
			m_DomainTextBox.Enabled = true;
		}

		/// <summary>
		/// Validation and writing share one try block: a failing SetConfigValue shows the error
		/// dialog, publishes the exception and leaves the form open, possibly after earlier keys
		/// were already written.
		/// </summary>
		private void SaveProxySettings()
		{
			try
			{
				bool valid = true;

				// for server address required field
				m_ErrorProvider.SetError(m_ProxyAddressTextBox, string.Empty);

				if (m_UseProxyServerCheckbox.Checked && m_ProxyAddressTextBox.Text.Length == 0)
				{
					valid = false;
					m_ErrorProvider.SetError(m_ProxyAddressTextBox, "A server address is required if using a proxy.");
					// Resetting the result keeps a modally shown form open so the user can correct
					// the address.
					this.DialogResult = DialogResult.None;
				}

				if (valid)
				{
					// Boolean.ToString gives "True" or "False"; lowering it matches InitProxyForm.
					// The text fields are saved even when the proxy is off.
					TMUserConfigManager.SetConfigValue("UseProxyServer", m_UseProxyServerCheckbox.Checked.ToString().ToLower());
					TMUserConfigManager.SetConfigValue("ProxyPort", m_PortTextBox.Text.ToLower());
					TMUserConfigManager.SetConfigValue("ProxyAddress", m_ProxyAddressTextBox.Text);
					TMUserConfigManager.SetConfigValue("ProxyUserID", m_UserIDTextBox.Text);
					TMUserConfigManager.SetConfigValue("ProxyPassword", m_PasswordTextBox.Text);
					TMUserConfigManager.SetConfigValue("ProxyDomain", m_DomainTextBox.Text);
					TMUserConfigManager.SetConfigValue("ProxyNTLM", m_NTLMAuthenticationCheckbox.Checked.ToString().ToLower());

					this.Close();
				}
			}
			catch (System.Exception ex)
			{
				TMErrorDialog.DisplayExceptionUI(ex, "Unable to save all proxy settings.");
				TMExceptionManager.Publish(ex);
			}
		}

		private void EnableProxySpecificControls()
		{
			m_ProxyAddressTextBox.Enabled = true;
			m_PortTextBox.Enabled = true;
			m_UserIDTextBox.Enabled = true;
			m_PasswordTextBox.Enabled = true;
			m_DomainTextBox.Enabled = true;
			m_NTLMAuthenticationCheckbox.Enabled = true;
		}

		private void DisableProxySpecificControls()
		{
			m_ProxyAddressTextBox.Enabled = false;
			m_PortTextBox.Enabled = false;
			m_UserIDTextBox.Enabled = false;
			m_PasswordTextBox.Enabled = false;
			m_DomainTextBox.Enabled = false;
			m_NTLMAuthenticationCheckbox.Enabled = false;
		}
        #endregion

        #region Event Handlers
		/// <summary>
		/// Cancel is also the form's CancelButton, so Escape closes the form without writing
		/// anything.
		/// </summary>
		private void ProxyCancelButton_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void ProxyOKButton_Click(object sender, System.EventArgs e)
		{
			SaveProxySettings();
		}

		/// <summary>
		/// EnableProxySpecificControls re-enables the identity fields too, so the NTLM check must
		/// come after it to disable them again.
		/// </summary>
		private void UseProxyServerCheckbox_CheckedChanged(object sender, System.EventArgs e)
		{
			if (m_UseProxyServerCheckbox.Checked)
			{
				EnableProxySpecificControls();
				if (m_NTLMAuthenticationCheckbox.Checked)
				{
					DisableIdentificationControls();
				}
			}
			else
			{
				DisableProxySpecificControls();
			}
		}

		/// <summary>
		/// The NTLM box is itself disabled while the proxy is off, so from the UI this runs only
		/// with the proxy fields enabled.
		/// </summary>
		private void NTLMAuthenticationCheckbox_CheckedChanged(object sender, System.EventArgs e)
		{
			if (m_NTLMAuthenticationCheckbox.Checked)
			{
				DisableIdentificationControls();
			}
			else
			{
				EnableIdentificationControls();
			}
		}
		#endregion
	}
}
