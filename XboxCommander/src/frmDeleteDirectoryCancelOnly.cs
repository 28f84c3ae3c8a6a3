using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using MHXboxLib;

namespace XboxCommander
{
	/// <summary>
	/// Deletes a folder, locally or on an Xbox, without counting its items first: the dialog shows
	/// only the name of the item being deleted and a Cancel button. It closes itself when the
	/// deletion finishes, fails or has been aborted.
	/// </summary>
	public class frmDeleteDirectoryCancelOnly : System.Windows.Forms.Form
	{
		/// <summary>
		/// Set true just before the form closes itself. While it is false, FormClosing cancels any
		/// close.
		/// </summary>
		private bool closing;
		private MHDeleteDirectoryThread deleteThread;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label lblCurrentFile;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button btnCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmDeleteDirectoryCancelOnly()
		{
			InitializeComponent();
			// The worker's events are marshalled through this label, so its window must exist
			// even when the worker ends before the dialog is shown.
			IntPtr handle = lblCurrentFile.Handle;
		}

		/// <summary>
		/// Deletes a local folder. Handlers are attached before the worker starts so no early
		/// event is missed; ShowDialog then blocks until an end handler closes the form.
		/// </summary>
		public DialogResult DeleteDirectory(string path)
		{
			CreateThread().DeleteDirectory(path, false);
			return ShowDialog();
		}

		/// <summary>
		/// Deletes a folder on the Xbox.
		/// </summary>
		public DialogResult DeleteDirectory(string path, MHXbox deleteFrom)
		{
			CreateThread().DeleteDirectory(path, deleteFrom, false);
			return ShowDialog();
		}

		private MHDeleteDirectoryThread CreateThread()
		{
			deleteThread = new MHDeleteDirectoryThread();
			deleteThread.OnFinished += new Finished(this.thread_OnFinished);
			deleteThread.OnAborted += new Finished(this.thread_OnAborted);
			deleteThread.OnException += new Finished(this.thread_OnException);
			deleteThread.OnDeletingDirectory += new DeletingDirectory(this.thread_OnDeletingItem);
			deleteThread.OnDeletingFile += new DeletingFile(this.thread_OnDeletingItem);
			return deleteThread;
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			if(MessageBoxEx.Show(this, "Are you sure you want to abort the deletion?", "Abort",  MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				// The dialog stays open until the worker stops and reports the abort; the abort
				// handler restores the cursor.
				this.Cursor = Cursors.WaitCursor;
				deleteThread.Abort();
			}
		}

		public delegate void OnDeletingItem(DeleteEventArgs e);
		public void OnDeletingItemMethod(DeleteEventArgs e)
		{
			lblCurrentFile.Text = e.Name;
		}
		/// <summary>
		/// Files and folders are shown alike. Events arrive on the worker thread, so the update is
		/// marshalled to the UI thread.
		/// </summary>
		public void thread_OnDeletingItem(DeleteEventArgs e)
		{
			if(lblCurrentFile.InvokeRequired)
			{
				lblCurrentFile.Invoke(new OnDeletingItem(OnDeletingItemMethod), new object[] {e});
			}
			else
				OnDeletingItemMethod(e);
		}

		public delegate void OnEnd();

		public void OnFinishedMethod()
		{
			lblCurrentFile.Text = "";
			MessageBoxEx.Show(this, "Finished", "Finished",  MessageBoxButtons.OK, MessageBoxIcon.Information);
			this.closing = true;
			this.Close();
		}
		public void thread_OnFinished()
		{
			if(lblCurrentFile.InvokeRequired)
			{
				lblCurrentFile.Invoke(new OnEnd(OnFinishedMethod), new object[] {});
			}
			else
				OnFinishedMethod();
		}

		public void OnExceptionMethod()
		{
			this.Cursor = Cursors.Default;
			lblCurrentFile.Text = "";
			MessageBoxEx.Show(this, "An error occured during the deletion.", "Error",  MessageBoxButtons.OK, MessageBoxIcon.Error);
			this.closing = true;
			this.Close();
		}
		public void thread_OnException()
		{
			if(lblCurrentFile.InvokeRequired)
			{
				lblCurrentFile.Invoke(new OnEnd(OnExceptionMethod), new object[] {});
			}
			else
				OnExceptionMethod();
		}

		public void OnAbortMethod()
		{
			this.Cursor = Cursors.Default;
			MessageBoxEx.Show(this, "Aborted", "Aborted",  MessageBoxButtons.OK, MessageBoxIcon.Error);
			this.closing = true;
			this.Close();
		}
		public void thread_OnAborted()
		{
			if(lblCurrentFile.InvokeRequired)
			{
				lblCurrentFile.Invoke(new OnEnd(OnAbortMethod), new object[] {});
			}
			else
				OnAbortMethod();
		}

		/// <summary>
		/// Cancels every close, including the title-bar button, until a finish, error or abort
		/// handler sets closing.
		/// </summary>
		private void frmDeleteDirectoryCancelOnly_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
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
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.lblCurrentFile = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.lblCurrentFile);
			this.groupBox2.Location = new System.Drawing.Point(12, 12);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(488, 64);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			// 
			// lblCurrentFile
			// 
			this.lblCurrentFile.Location = new System.Drawing.Point(24, 24);
			this.lblCurrentFile.Name = "lblCurrentFile";
			this.lblCurrentFile.Size = new System.Drawing.Size(448, 23);
			this.lblCurrentFile.TabIndex = 1;
			this.lblCurrentFile.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.btnCancel);
			this.groupBox1.Location = new System.Drawing.Point(12, 84);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(488, 56);
			this.groupBox1.TabIndex = 2;
			this.groupBox1.TabStop = false;
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(206, 20);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 0;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// frmDeleteDirectoryCancelOnly
			// 
			this.AcceptButton = this.btnCancel;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(512, 152);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmDeleteDirectoryCancelOnly";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Deleting";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmDeleteDirectoryCancelOnly_FormClosing);
			this.groupBox2.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
