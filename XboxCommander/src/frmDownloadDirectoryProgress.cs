/*
 * Shows a download folder dialog whose worker and UI threads share only fields and handlers.
 * DownloadDirectory stores the arguments and builds the handler delegates, then starts the worker,
 * then blocks in ShowDialog. The worker subscribes those handlers to the MHXbox, runs the
 * download, unsubscribes, and then calls exactly one end handler. Each thread_ method forwards to
 * its matching Method on the UI thread through Invoke on a label. The end methods set closing
 * before Close, because the FormClosing handler refuses every close while it is false.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using MHXboxLib;

namespace XboxCommander
{
	/// <summary>
	/// Downloads a folder with its tree from an Xbox on a worker thread and shows the current file
	/// and the overall progress. The form closes itself when the download finishes, fails or has
	/// been aborted with Cancel.
	/// </summary>
	public class frmDownloadDirectoryProgress : System.Windows.Forms.Form
	{
		/// <summary>
		/// Set only by the finish, error and abort methods, just before Close; while false,
		/// FormClosing cancels every close.
		/// </summary>
		private bool closing;
		private Thread thread;
		private MHXbox downloadFrom;
		private string remotePath;
		private string localParentFolder;
		/// <summary>
		/// These delegate objects are what the worker adds to and later removes from the MHXbox
		/// events.
		/// </summary>
		private MHXboxLib.DownloadingFile downloadingHandler;
		private MHXboxLib.StartProcessOfItem startProcessItemHandler;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.ProgressBar pbrCurrentFile;
		private System.Windows.Forms.Label lblCurrentFile;
		private System.Windows.Forms.ProgressBar pbrTotalProcess;
		private System.Windows.Forms.Label lblCurrentItem;
		private System.Windows.Forms.Label lblTotalNrOfItems;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button btnCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmDownloadDirectoryProgress()
		{
			InitializeComponent();
			// The worker's events are marshalled through these labels, so their windows must
			// exist even when the worker ends before the dialog is shown.
			IntPtr handle = lblCurrentItem.Handle;
			handle = lblCurrentFile.Handle;
		}

		/// <summary>
		/// Starts the worker and blocks in ShowDialog until an end handler closes the form.
		/// </summary>
		public DialogResult DownloadDirectory(string remotePath, MHXbox downloadFrom, string localParentFolder)
		{
			this.remotePath = remotePath;
			this.downloadFrom = downloadFrom;
			this.localParentFolder = localParentFolder;
			// The fields are filled before the thread starts, so the worker reads complete values.
			downloadingHandler = new MHXboxLib.DownloadingFile(this.thread_OnDownloadingFile);
			startProcessItemHandler = new MHXboxLib.StartProcessOfItem(this.thread_OnStartProcessOfItem);

			thread = new Thread(new ThreadStart(ThreadFunction));
			thread.Start();

			return this.ShowDialog();
		}

		/// <summary>
		/// Runs on the worker. The handlers are attached and detached here, so progress callbacks
		/// arrive off the UI thread and a reused MHXbox does not call this form again.
		/// </summary>
		private void ThreadFunction()
		{
			bool failed = false;
			downloadFrom.OnDownloadingFile += downloadingHandler;
			downloadFrom.OnStartProcessItem += startProcessItemHandler;
			try
			{
				downloadFrom.DownloadDirectory(remotePath, localParentFolder);
			}
			catch(Exception)
			{
				failed = true;
			}
			finally
			{
				downloadFrom.OnDownloadingFile -= downloadingHandler;
				downloadFrom.OnStartProcessItem -= startProcessItemHandler;
			}

			// A thrown exception is reported as an error even if Cancel was pressed; Aborted() is
			// consulted only when DownloadDirectory returned normally.
			if(failed)
				thread_OnException();
			else if(downloadFrom.Aborted())
				thread_OnAborted();
			else
				thread_OnFinished();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			if(MessageBoxEx.Show(this, "Are you sure you want to abort downloading?", "Abort",  MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				// The dialog stays open until the worker stops and reports the abort; the abort
				// handler restores the cursor.
				this.Cursor = Cursors.WaitCursor;
				// This only asks the MHXbox to stop; the worker sees Aborted() afterwards and
				// routes to the abort handler.
				downloadFrom.Abort();
			}
		}

		public delegate void OnStartProcessOfItem(int currentItem, int totalItems);
		public void OnStartProcessOfItemMethod(int currentItem, int totalItems)
		{
			lblCurrentItem.Text = currentItem.ToString();
			lblTotalNrOfItems.Text = totalItems.ToString();
			// The total bar counts items, for example item 3 of 10 sets Maximum 10 and Value 3.
			ProgressBars.Set(pbrTotalProcess, currentItem, totalItems);
			// A new item starts with an empty file bar.
			pbrCurrentFile.Value = 0;
		}
		public void thread_OnStartProcessOfItem(int currentItem, int totalItems, long size)
		{
			// Invoke is synchronous, so the worker waits here until the UI thread has updated the
			// labels and bars.
			if(lblCurrentItem.InvokeRequired)
			{
				lblCurrentItem.Invoke(new OnStartProcessOfItem(OnStartProcessOfItemMethod), new object[] {currentItem, totalItems});
			}
			else
				OnStartProcessOfItemMethod(currentItem, totalItems);
		}

		public delegate void OnDownloadingFile(string fileName, long position, long total);
		public void OnDownloadingFileMethod(string fileName, long position, long total)
		{
			lblCurrentFile.Text = fileName;
			// Large sizes are scaled, for example position 3,000,000,000 of 5,000,000,000 is
			// halved twice to 750,000,000 of 1,250,000,000, still 60 percent.
			ProgressBars.Set(pbrCurrentFile, position, total);
		}
		public void thread_OnDownloadingFile(string fileName, long position, long total)
		{
			if(lblCurrentFile.InvokeRequired)
			{
				lblCurrentFile.Invoke(new OnDownloadingFile(OnDownloadingFileMethod), new object[] {fileName, position, total});
			}
			else
				OnDownloadingFileMethod(fileName, position, total);
		}

		public delegate void OnEnd();

		public void OnFinishedMethod()
		{
			pbrCurrentFile.Value = 0;
			// The total bar is filled regardless of the last item number reported.
			pbrTotalProcess.Value = pbrTotalProcess.Maximum;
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
			// The cursor is reset because Cancel may have set the wait cursor before the failure
			// happened.
			this.Cursor = Cursors.Default;
			pbrCurrentFile.Value = 0;
			lblCurrentFile.Text = "";
			MessageBoxEx.Show(this, "An error occured during the download.", "Error",  MessageBoxButtons.OK, MessageBoxIcon.Error);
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
			// Undoes the wait cursor set when the user confirmed Cancel.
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
		private void frmDownloadDirectoryProgress_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			if(!this.closing)
			{
				// Closing without the flag would leave the worker running with handlers that call
				// into a closed form.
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
			this.pbrCurrentFile = new System.Windows.Forms.ProgressBar();
			this.lblCurrentFile = new System.Windows.Forms.Label();
			this.pbrTotalProcess = new System.Windows.Forms.ProgressBar();
			this.lblCurrentItem = new System.Windows.Forms.Label();
			this.lblTotalNrOfItems = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.pbrCurrentFile);
			this.groupBox2.Controls.Add(this.lblCurrentFile);
			this.groupBox2.Controls.Add(this.pbrTotalProcess);
			this.groupBox2.Controls.Add(this.lblCurrentItem);
			this.groupBox2.Controls.Add(this.lblTotalNrOfItems);
			this.groupBox2.Location = new System.Drawing.Point(12, 12);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(488, 152);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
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
			// pbrTotalProcess
			// 
			this.pbrTotalProcess.Location = new System.Drawing.Point(24, 88);
			this.pbrTotalProcess.Name = "pbrTotalProcess";
			this.pbrTotalProcess.Size = new System.Drawing.Size(448, 16);
			this.pbrTotalProcess.TabIndex = 3;
			// 
			// lblCurrentItem
			// 
			this.lblCurrentItem.Location = new System.Drawing.Point(24, 112);
			this.lblCurrentItem.Name = "lblCurrentItem";
			this.lblCurrentItem.Size = new System.Drawing.Size(100, 23);
			this.lblCurrentItem.TabIndex = 4;
			// 
			// lblTotalNrOfItems
			// 
			this.lblTotalNrOfItems.Location = new System.Drawing.Point(372, 112);
			this.lblTotalNrOfItems.Name = "lblTotalNrOfItems";
			this.lblTotalNrOfItems.Size = new System.Drawing.Size(100, 23);
			this.lblTotalNrOfItems.TabIndex = 5;
			this.lblTotalNrOfItems.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.btnCancel);
			this.groupBox1.Location = new System.Drawing.Point(12, 172);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(488, 56);
			this.groupBox1.TabIndex = 6;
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
			// frmDownloadDirectoryProgress
			// 
			this.AcceptButton = this.btnCancel;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(512, 240);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmDownloadDirectoryProgress";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Download folder";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmDownloadDirectoryProgress_FormClosing);
			this.groupBox2.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
