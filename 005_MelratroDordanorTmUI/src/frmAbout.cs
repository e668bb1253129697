/*
 * Builds a fixed-size modal about box: the designer code lays out a bold name label, two empty
 * labels and an OK button, and the constructor then fills the version from the ClientVersion
 * application setting and the client ID from the user configuration.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.Windows.Forms;

using Melratro.Dordanor.Tm.Util;

namespace Melratro.Dordanor.Tm.UI
{
	/// <summary>
	/// Help > About Transfer Manager: the program's name, its version and the client ID.
	/// </summary>
	public class frmAbout : Form
	{
		#region Private Data Members

		private Label m_NameLabel;
		private Label m_VersionLabel;
		private Label m_ClientIDLabel;
		private Button m_OKButton;

		#endregion Private Data Members

		#region Constructor(s)

		/// <summary>
		/// Creates the dialog with the version from the application settings and the client ID
		/// from the user configuration.
		/// </summary>
		public frmAbout()
		{
			// InitializeComponent must run first, because it creates the labels that the next
			// lines write to.
			InitializeComponent();

			AppSettingsReader settingsReader = new AppSettingsReader();
			m_VersionLabel.Text = "Version " + (string)settingsReader.GetValue("ClientVersion", typeof(string));
			m_ClientIDLabel.Text = "Client ID: " + TMUserConfigManager.GetConfigValue("ClientID");
		}

		#endregion Constructor(s)

		#region Windows Form Designer generated code

		/// <summary>
		/// The OK button is both AcceptButton and CancelButton, so Enter and Escape each close the
		/// dialog with DialogResult.OK.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_NameLabel = new System.Windows.Forms.Label();
			this.m_VersionLabel = new System.Windows.Forms.Label();
			this.m_ClientIDLabel = new System.Windows.Forms.Label();
			this.m_OKButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_NameLabel
			// 
			this.m_NameLabel.Font = new System.Drawing.Font(this.Font, System.Drawing.FontStyle.Bold);
			this.m_NameLabel.Location = new System.Drawing.Point(16, 16);
			this.m_NameLabel.Name = "m_NameLabel";
			this.m_NameLabel.Size = new System.Drawing.Size(340, 20);
			this.m_NameLabel.Text = "MELRATRO Transfer Manager";
			// 
			// m_VersionLabel
			// 
			this.m_VersionLabel.Location = new System.Drawing.Point(16, 44);
			this.m_VersionLabel.Name = "m_VersionLabel";
			this.m_VersionLabel.Size = new System.Drawing.Size(340, 20);
			// 
			// m_ClientIDLabel
			// 
			this.m_ClientIDLabel.Location = new System.Drawing.Point(16, 68);
			this.m_ClientIDLabel.Name = "m_ClientIDLabel";
			this.m_ClientIDLabel.Size = new System.Drawing.Size(340, 20);
			// 
			// m_OKButton
			// 
			this.m_OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_OKButton.Location = new System.Drawing.Point(140, 100);
			this.m_OKButton.Name = "m_OKButton";
			this.m_OKButton.Size = new System.Drawing.Size(90, 28);
			this.m_OKButton.TabIndex = 0;
			this.m_OKButton.Text = "OK";
			// 
			// frmAbout
			// 
			this.AcceptButton = this.m_OKButton;
			this.CancelButton = this.m_OKButton;
			this.ClientSize = new System.Drawing.Size(372, 142);
			this.Controls.Add(this.m_NameLabel);
			this.Controls.Add(this.m_VersionLabel);
			this.Controls.Add(this.m_ClientIDLabel);
			this.Controls.Add(this.m_OKButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmAbout";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About Transfer Manager";
			this.ResumeLayout(false);
		}

		#endregion Windows Form Designer generated code
	}
}
