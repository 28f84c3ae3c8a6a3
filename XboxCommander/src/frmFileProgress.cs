using System;
using System.Windows.Forms;

namespace XboxCommander
{
	/// <summary>
	/// The progress of one file going to or from an Xbox, for frmUploadProgress and
	/// frmDownloadFileProgress. The form closes itself when the transfer ends.
	/// </summary>
	public class frmFileProgress : System.Windows.Forms.Form
	{
		/// <summary>
		/// Set true just before the form closes itself. While it is false, FormClosing cancels any
		/// close.
		/// </summary>
		private bool closing;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.ProgressBar pbrCurrentFile;
		private System.Windows.Forms.Label lblCurrentFile;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		protected frmFileProgress(string title)
		{
			InitializeComponent();
			this.Text = title;
			// The worker's events are marshalled through this label, so its window must exist
			// even when the worker ends before the dialog is shown.
			IntPtr handle = lblCurrentFile.Handle;
		}

		/// <summary>
		/// The name shown until the first progress event.
		/// </summary>
		protected void ShowFileName(string name)
		{
			lblCurrentFile.Text = name;
		}

		public delegate void OnWritingFile(string fileName, long position, long total);
		public void OnWritingFileMethod(string fileName, long position, long total)
		{
			lblCurrentFile.Text = fileName;
			ProgressBars.Set(pbrCurrentFile, position, total);
		}
		public void thread_OnWritingFile(string fileName, long position, long total)
		{
			if(lblCurrentFile.InvokeRequired)
			{
				lblCurrentFile.Invoke(new OnWritingFile(OnWritingFileMethod), new object[] {fileName, position, total});
			}
			else
				OnWritingFileMethod(fileName, position, total);
		}

		public delegate void OnFinished();
		public void OnFinishedMethod()
		{
			pbrCurrentFile.Value = pbrCurrentFile.Maximum;
			MessageBoxEx.Show(this, "Finished", "Finished",  MessageBoxButtons.OK, MessageBoxIcon.Information);
			this.closing = true;
			this.Close();
		}
		public void thread_OnFinished()
		{
			if(lblCurrentFile.InvokeRequired)
			{
				lblCurrentFile.Invoke(new OnFinished(OnFinishedMethod), new object[] {});
			}
			else
				OnFinishedMethod();
		}

		public delegate void OnException();
		public void OnExceptionMethod()
		{
			pbrCurrentFile.Value = 0;
			MessageBoxEx.Show(this, "An error occured during the transfer.", "Error",  MessageBoxButtons.OK, MessageBoxIcon.Error);
			this.closing = true;
			this.Close();
		}
		public void thread_OnException()
		{
			if(lblCurrentFile.InvokeRequired)
			{
				lblCurrentFile.Invoke(new OnException(OnExceptionMethod), new object[] {});
			}
			else
				OnExceptionMethod();
		}

		/// <summary>
		/// Cancels every close, including the title-bar button, until an end handler sets
		/// closing.
		/// </summary>
		private void frmFileProgress_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			if(!this.closing)
			{
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.pbrCurrentFile = new System.Windows.Forms.ProgressBar();
			this.lblCurrentFile = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.pbrCurrentFile);
			this.groupBox1.Controls.Add(this.lblCurrentFile);
			this.groupBox1.Location = new System.Drawing.Point(12, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(488, 88);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			// 
			// pbrCurrentFile
			// 
			this.pbrCurrentFile.Location = new System.Drawing.Point(24, 24);
			this.pbrCurrentFile.Name = "pbrCurrentFile";
			this.pbrCurrentFile.Size = new System.Drawing.Size(448, 16);
			this.pbrCurrentFile.TabIndex = 1;
			// 
			// lblCurrentFile
			// 
			this.lblCurrentFile.Location = new System.Drawing.Point(24, 48);
			this.lblCurrentFile.Name = "lblCurrentFile";
			this.lblCurrentFile.Size = new System.Drawing.Size(448, 23);
			this.lblCurrentFile.TabIndex = 2;
			this.lblCurrentFile.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// frmFileProgress
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(512, 112);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmFileProgress";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmFileProgress_FormClosing);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
