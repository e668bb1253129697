/*
 * Decrypts a string pasted into the top box and shows the result in the read-only lower box.
 * Decrypt, or the Enter key, trims the input and passes it to AES.Decrypt, and any exception is
 * shown in a message box without ending the program. Exit, or Escape, closes the form, which ends
 * Application.Run in Main.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Melratro.Dordanor.Tm.UtilityApps.DecryptTool
{
	public class frmDecryptTool : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox m_EncryptedDataTextBox;
		private System.Windows.Forms.Label m_EncryptedDataLabel;
		private System.Windows.Forms.Label m_DecryptedDataLabel;
		private System.Windows.Forms.TextBox m_DecryptedDataTextBox;
		private System.Windows.Forms.Button m_DecryptButton;
		private System.Windows.Forms.Button m_ExitButton;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmDecryptTool()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
				if (components != null)
					components.Dispose();

			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmDecryptTool));
			this.m_EncryptedDataTextBox = new System.Windows.Forms.TextBox();
			this.m_EncryptedDataLabel = new System.Windows.Forms.Label();
			this.m_DecryptedDataLabel = new System.Windows.Forms.Label();
			this.m_DecryptedDataTextBox = new System.Windows.Forms.TextBox();
			this.m_DecryptButton = new System.Windows.Forms.Button();
			this.m_ExitButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_EncryptedDataTextBox
			// 
			this.m_EncryptedDataTextBox.Location = new System.Drawing.Point(19, 46);
			this.m_EncryptedDataTextBox.Name = "m_EncryptedDataTextBox";
			this.m_EncryptedDataTextBox.Size = new System.Drawing.Size(557, 22);
			this.m_EncryptedDataTextBox.TabIndex = 0;
			// 
			// m_EncryptedDataLabel
			// 
			this.m_EncryptedDataLabel.Location = new System.Drawing.Point(19, 18);
			this.m_EncryptedDataLabel.Name = "m_EncryptedDataLabel";
			this.m_EncryptedDataLabel.Size = new System.Drawing.Size(120, 19);
			this.m_EncryptedDataLabel.TabIndex = 1;
			this.m_EncryptedDataLabel.Text = "Encrypted Data";
			// 
			// m_DecryptedDataLabel
			// 
			this.m_DecryptedDataLabel.Location = new System.Drawing.Point(19, 92);
			this.m_DecryptedDataLabel.Name = "m_DecryptedDataLabel";
			this.m_DecryptedDataLabel.Size = new System.Drawing.Size(120, 19);
			this.m_DecryptedDataLabel.TabIndex = 3;
			this.m_DecryptedDataLabel.Text = "Decrypted Data";
			// 
			// m_DecryptedDataTextBox
			// 
			this.m_DecryptedDataTextBox.Location = new System.Drawing.Point(19, 120);
			this.m_DecryptedDataTextBox.Name = "m_DecryptedDataTextBox";
			this.m_DecryptedDataTextBox.ReadOnly = true;
			this.m_DecryptedDataTextBox.Size = new System.Drawing.Size(557, 22);
			this.m_DecryptedDataTextBox.TabIndex = 2;
			// 
			// m_DecryptButton
			// 
			this.m_DecryptButton.Location = new System.Drawing.Point(128, 166);
			this.m_DecryptButton.Name = "m_DecryptButton";
			this.m_DecryptButton.Size = new System.Drawing.Size(144, 37);
			this.m_DecryptButton.TabIndex = 4;
			this.m_DecryptButton.Text = "Decrypt";
			this.m_DecryptButton.Click += new System.EventHandler(this.m_DecryptButton_Click);
			// 
			// m_ExitButton
			// 
			this.m_ExitButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_ExitButton.Location = new System.Drawing.Point(320, 166);
			this.m_ExitButton.Name = "m_ExitButton";
			this.m_ExitButton.Size = new System.Drawing.Size(144, 37);
			this.m_ExitButton.TabIndex = 5;
			this.m_ExitButton.Text = "Exit";
			this.m_ExitButton.Click += new System.EventHandler(this.m_ExitButton_Click);
			// 
			// frmDecryptTool
			// 
			this.AcceptButton = this.m_DecryptButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.m_ExitButton;
			this.ClientSize = new System.Drawing.Size(494, 195);
			this.Controls.Add(this.m_ExitButton);
			this.Controls.Add(this.m_DecryptButton);
			this.Controls.Add(this.m_DecryptedDataLabel);
			this.Controls.Add(this.m_DecryptedDataTextBox);
			this.Controls.Add(this.m_EncryptedDataLabel);
			this.Controls.Add(this.m_EncryptedDataTextBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "frmDecryptTool";
			this.Text = "MELRATRO Transfer Manager Decryption Tool";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new frmDecryptTool());
		}

		private void m_ExitButton_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void m_DecryptButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				AES tmAes = new AES();
				// The text is trimmed before decrypting. If Decrypt throws, the lower box keeps
				// its previous text, because the assignment runs only after Decrypt returns.
				m_DecryptedDataTextBox.Text = tmAes.Decrypt(m_EncryptedDataTextBox.Text.Trim());
			}
			catch (Exception ex)
			{
				// The catch covers building the AES object as well as decrypting, and only the
				// exception's message is shown.
				MessageBox.Show(ex.Message, "Decryption Error");
			}
		}
	}
}
