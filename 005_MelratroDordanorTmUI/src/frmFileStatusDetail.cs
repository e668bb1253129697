/*
 * A fixed-size dialog that shows a block of status text in a read-only, vertically scrolling text
 * box and closes on OK or Enter. The constructor builds the controls before filling in the text,
 * because the text box does not exist until InitializeComponent has run.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Melratro.Dordanor.Tm.UI
{
	/// <summary>
	/// Summary description for frmFileStatusDetail
	/// </summary>
	public class frmFileStatusDetail : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button m_OKButton;
		private System.Windows.Forms.GroupBox m_FileStatusDetailGroupBox;
		private System.Windows.Forms.TextBox m_FileStatusTextBox;

		private System.ComponentModel.Container components = null;

		
		public frmFileStatusDetail(string fileStatusDetail)
		{
			InitializeComponent();
			
			DisplayStatusDetail(fileStatusDetail);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmFileStatusDetail));
			this.m_OKButton = new System.Windows.Forms.Button();
			this.m_FileStatusDetailGroupBox = new System.Windows.Forms.GroupBox();
			this.m_FileStatusTextBox = new System.Windows.Forms.TextBox();
			this.m_FileStatusDetailGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_OKButton
			// 
			this.m_OKButton.Location = new System.Drawing.Point(359, 183);
			this.m_OKButton.Name = "m_OKButton";
			this.m_OKButton.Size = new System.Drawing.Size(105, 28);
			this.m_OKButton.TabIndex = 0;
			this.m_OKButton.Text = "OK";
			this.m_OKButton.Click += new System.EventHandler(this.m_OKButton_Click);
			// 
			// m_FileStatusDetailGroupBox
			// 
			this.m_FileStatusDetailGroupBox.Controls.Add(this.m_FileStatusTextBox);
			this.m_FileStatusDetailGroupBox.Location = new System.Drawing.Point(17, 9);
			this.m_FileStatusDetailGroupBox.Name = "m_FileStatusDetailGroupBox";
			this.m_FileStatusDetailGroupBox.Size = new System.Drawing.Size(451, 166);
			this.m_FileStatusDetailGroupBox.TabIndex = 1;
			this.m_FileStatusDetailGroupBox.TabStop = false;
			this.m_FileStatusDetailGroupBox.Text = "File Status Detail";
			// 
			// m_FileStatusTextBox
			// 
			this.m_FileStatusTextBox.BackColor = System.Drawing.SystemColors.Window;
			this.m_FileStatusTextBox.Location = new System.Drawing.Point(19, 28);
			this.m_FileStatusTextBox.MaxLength = 0;
			this.m_FileStatusTextBox.Multiline = true;
			this.m_FileStatusTextBox.Name = "m_FileStatusTextBox";
			this.m_FileStatusTextBox.ReadOnly = true;
			this.m_FileStatusTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.m_FileStatusTextBox.Size = new System.Drawing.Size(413, 120);
			this.m_FileStatusTextBox.TabIndex = 0;
			this.m_FileStatusTextBox.TabStop = false;
			// 
			// frmFileStatusDetail
			// 
			this.AcceptButton = this.m_OKButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(480, 218);
			this.Controls.Add(this.m_FileStatusDetailGroupBox);
			this.Controls.Add(this.m_OKButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmFileStatusDetail";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Status Detail";
			this.m_FileStatusDetailGroupBox.ResumeLayout(false);
			this.m_FileStatusDetailGroupBox.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		private void DisplayStatusDetail(string fileStatusDetail)
		{
			// Null and empty both fall back to the stock sentence, while text made only of spaces
			// is shown as given.
			if ((fileStatusDetail == null) || (fileStatusDetail.Length == 0))
			{
				fileStatusDetail = "No further status information available.";
			}
			m_FileStatusTextBox.Text = fileStatusDetail;
		}

		private void m_OKButton_Click(object sender, System.EventArgs e)
		{
			Close();
		}
	}
}
