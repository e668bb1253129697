/*
 * Writes a small ".xfr" companion file beside each matching file in a directory, holding a
 * recipient line and the file's full path. Main copies up to four command-line arguments into the
 * form's properties and runs the form. On the first Activated event the form shows those settings,
 * calls CreateXFRs, then waits six seconds and exits. With no recipient argument, only the help
 * text is shown and the form stays open until the user closes it.
 */
using System;
using System.IO;
using System.Threading;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Melratro.Dordanor.Tm.UtilityApps.AutoXfr
{
	public class AutoXfr : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtHelp;
		private System.ComponentModel.Container components;
		private System.Windows.Forms.Label lblDirectory;
		private System.Windows.Forms.Label lblRecipient;
		private System.Windows.Forms.Label lblClassCode;
		private System.Windows.Forms.Label lblFileCount;
		private System.Windows.Forms.TextBox txtException;

		public AutoXfr()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutoXfr));
			this.txtHelp = new System.Windows.Forms.TextBox();
			this.lblDirectory = new System.Windows.Forms.Label();
			this.lblRecipient = new System.Windows.Forms.Label();
			this.lblClassCode = new System.Windows.Forms.Label();
			this.lblFileCount = new System.Windows.Forms.Label();
			this.txtException = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// txtHelp
			// 
			this.txtHelp.AcceptsReturn = true;
			this.txtHelp.AcceptsTab = true;
			this.txtHelp.BackColor = System.Drawing.Color.White;
			this.txtHelp.Enabled = false;
			this.txtHelp.ForeColor = System.Drawing.Color.Black;
			this.txtHelp.Location = new System.Drawing.Point(10, 9);
			this.txtHelp.Multiline = true;
			this.txtHelp.Name = "txtHelp";
			this.txtHelp.Size = new System.Drawing.Size(336, 222);
			this.txtHelp.TabIndex = 0;
			this.txtHelp.Text = resources.GetString("txtHelp.Text");
			// 
			// lblDirectory
			// 
			this.lblDirectory.Location = new System.Drawing.Point(10, 9);
			this.lblDirectory.Name = "lblDirectory";
			this.lblDirectory.Size = new System.Drawing.Size(336, 56);
			this.lblDirectory.TabIndex = 1;
			this.lblDirectory.Tag = "Creating XFR files in:  ";
			this.lblDirectory.Text = "Creating XFR Files in ()";
			// 
			// lblRecipient
			// 
			this.lblRecipient.Location = new System.Drawing.Point(10, 74);
			this.lblRecipient.Name = "lblRecipient";
			this.lblRecipient.Size = new System.Drawing.Size(336, 18);
			this.lblRecipient.TabIndex = 2;
			this.lblRecipient.Tag = "Addressing files to:  ";
			this.lblRecipient.Text = "Addressing files to ()";
			// 
			// lblClassCode
			// 
			this.lblClassCode.Location = new System.Drawing.Point(10, 102);
			this.lblClassCode.Name = "lblClassCode";
			this.lblClassCode.Size = new System.Drawing.Size(336, 18);
			this.lblClassCode.TabIndex = 3;
			this.lblClassCode.Tag = "Class Code is:  ";
			this.lblClassCode.Text = "Class Code is ()";
			// 
			// lblFileCount
			// 
			this.lblFileCount.Location = new System.Drawing.Point(10, 212);
			this.lblFileCount.Name = "lblFileCount";
			this.lblFileCount.Size = new System.Drawing.Size(336, 19);
			this.lblFileCount.TabIndex = 4;
			this.lblFileCount.Tag = " files created.";
			this.lblFileCount.Text = "0 files created.";
			// 
			// txtException
			// 
			this.txtException.AcceptsReturn = true;
			this.txtException.AcceptsTab = true;
			this.txtException.BackColor = System.Drawing.Color.White;
			this.txtException.Enabled = false;
			this.txtException.ForeColor = System.Drawing.Color.Black;
			this.txtException.Location = new System.Drawing.Point(8, 120);
			this.txtException.Multiline = true;
			this.txtException.Name = "txtException";
			this.txtException.Size = new System.Drawing.Size(336, 83);
			this.txtException.TabIndex = 5;
			this.txtException.Visible = false;
			// 
			// AutoXfr
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(295, 205);
			this.Controls.Add(this.txtHelp);
			this.Controls.Add(this.txtException);
			this.Controls.Add(this.lblFileCount);
			this.Controls.Add(this.lblClassCode);
			this.Controls.Add(this.lblRecipient);
			this.Controls.Add(this.lblDirectory);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "AutoXfr";
			this.Text = "Auto XFR Help";
			this.Activated += new System.EventHandler(this.AutoXfr_Activated);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		string m_recipientString = "";
		public string RecipientString
		{
			set{m_recipientString = value; }
			get{return m_recipientString; }
		}


		string m_searchString = "*.*";
		public string SearchString
		{
			set{m_searchString = value; }
			get{return m_searchString; }
		}

		/// <summary>
		/// Captured when the form is constructed, so the default is the working directory at
		/// startup.
		/// </summary>
		string m_filePathString = Directory.GetCurrentDirectory();
		public string FilePathString
		{
			set{m_filePathString = value; }
			get{return m_filePathString; }
		}

		string m_overClassString = "";
		public string OverClassString
		{
			get{return m_overClassString;}
			set{m_overClassString = value;}
		}

		[STAThread]
		static void Main(string[] args)
		{
			AutoXfr ax = new AutoXfr();
			if(args.Length != 0) 
			{
				ax.RecipientString = args[0];
				if(args.Length > 1)
					ax.SearchString = args[1];
				// Quotes are stripped whether or not an argument was given, so the defaults also
				// pass through here.
				ax.SearchString = ax.SearchString.Replace("\"", "");
				if(args.Length > 2)
					ax.FilePathString = args[2];
				ax.FilePathString = ax.FilePathString.Replace("\"", "");
				if(args.Length >3)
					ax.OverClassString = args[3];
				ax.OverClassString = ax.OverClassString.Replace("\"", "");
				// Upper-casing makes the "MUO_CLM" check below case-insensitive, and the class
				// code is written into the files in upper case.
				ax.OverClassString = ax.OverClassString.ToUpper();

				//kludge to override search string for multiple transition runs
				if(ax.OverClassString == "MUO_CLM")
				{
					// This replaces any search pattern that was passed as the second argument.
					ax.SearchString = "TRANS.DAT";
				}
			}
			Application.Run(ax);
		}

		/// <summary>
		/// Activated fires each time the window regains focus, so this flag makes the file
		/// generation run only once.
		/// </summary>
		bool bInitialActivation = false;


		//execute file generation
		private void AutoXfr_Activated(object sender, System.EventArgs e)
		{
			//this is the functional section
			if (bInitialActivation == false)
			{
				bInitialActivation = true;
				if(RecipientString.Length > 0)
				{
					try
					{
						//show info
						txtHelp.Visible = false;
						this.Text = "Autocreate XFRs";
						// Each label's Tag holds its caption prefix, and the value is appended to
						// it.
						lblDirectory.Text = lblDirectory.Tag + FilePathString;
						lblRecipient.Text = lblRecipient.Tag + RecipientString;
						if(OverClassString.Length == 0)
							lblClassCode.Visible = false;
						else
							lblClassCode.Text = lblClassCode.Tag + OverClassString;
						// Lets the labels repaint before CreateXFRs blocks the UI thread.
						Application.DoEvents();

						//create files
						CreateXFRs();

						//end function
						return;
					}
					catch(Exception ex)
					{
						txtException.Text = ex.Message;
						txtException.Visible = true;
						Application.DoEvents();
						return;
					}
					finally
					{
						//end function
						TimeSpan ts = new TimeSpan(0, 0, 6);
						// The finally block runs after either return, so success and failure both
						// keep the window up for six seconds before exiting.
						Thread.Sleep(ts);
						Application.Exit();
					}
				}
			}
		}//end function

		//this function creates the XFRs
		private void CreateXFRs()
		{
			string[] filenames;
			int filecount = 0;
			// Throws if the directory does not exist; Activated catches that and shows the message
			// in txtException.
			filenames = Directory.GetFiles(FilePathString, SearchString);
			foreach(string filename in filenames)
			{
				//is this already an XFR
				string testName = filename.ToUpper();
				// Skips existing .xfr files in any letter case, so a rerun does not produce names
				// like "a.dat.xfr.xfr".
				if(!testName.EndsWith(".XFR"))
				{
					//otherwise create
					string outputName = filename + ".xfr";
					// CreateText overwrites an existing .xfr of the same name.
					using(StreamWriter sw = File.CreateText(outputName))
					{
						// For example, recipient "R1" with class "ABC" gives the first line
						// "R1/ABC"; with no class it is just "R1".
						if(OverClassString.Length == 0)
							sw.WriteLine(RecipientString);
						else
							sw.WriteLine(RecipientString + "/" + OverClassString);
						sw.WriteLine(Path.GetFullPath(filename));
					}

					//count and display
					filecount++;
					// After the third file, for example, the label reads "3 files created."
					lblFileCount.Text = filecount.ToString() + lblFileCount.Tag;
					Application.DoEvents();

				}//end if not xfr file
			}
		}//end function
		
		private void txtHelp_TextChanged(object sender, System.EventArgs e)
		{
		
		}//end function

	}//end class
}//end namespace
