/*
 * Shows a modal dialog that tracks the upload of a local folder to an MHXbox through an
 * MHDirectoryUploadThread. UploadDirectory attaches this form's handlers to the worker's events,
 * starts the upload and then blocks in ShowDialog. Each thread_* handler passes its event to the
 * matching *Method, using Control.Invoke on a label when it is called off the UI thread, and the
 * *Method updates the bars and labels. The shared closing flag keeps the dialog open until a
 * finished, exception or aborted event arrives.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using MHXboxLib;

namespace XboxCommander
{
	/// <summary>
	/// Shows the progress of a folder upload.
	/// </summary>
	public class frmUploadDirectoryProgress : System.Windows.Forms.Form
	{
		/// <summary>
		/// Set to true only by the finish, error and abort handlers, just before they call Close.
		/// Until then, the FormClosing handler refuses every close attempt.
		/// </summary>
		private bool closing;
		/// <summary>
		/// Created anew on each UploadDirectory call. btnCancel_Click uses it to ask the worker to
		/// abort.
		/// </summary>
		private MHDirectoryUploadThread uploadThread;
		private System.Windows.Forms.Label lblTotalNrOfItems;
		private System.Windows.Forms.Label lblCurrentItem;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.ProgressBar pbrTotalProcess;
		private System.Windows.Forms.Label lblCurrentFile;
		private System.Windows.Forms.ProgressBar pbrCurrentFile;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button btnCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		public frmUploadDirectoryProgress()
		{
			InitializeComponent();
			// The worker's events are marshalled through these labels, so their windows must
			// exist even when the worker ends before the dialog is shown.
			IntPtr handle = lblCurrentItem.Handle;
			handle = lblCurrentFile.Handle;
		}
		/// <summary>
		/// Convert.ToInt32 throws OverflowException for values above int.MaxValue, so these four
		/// setters accept only sizes and counts that fit in an int. A Value outside
		/// Minimum..Maximum makes the ProgressBar throw.
		/// </summary>
		public long TotalFileSize
		{
			set
			{
				pbrCurrentFile.Maximum = Convert.ToInt32(value);
			}
		}
		public long CurrentFilePosition
		{
			set
			{
				pbrCurrentFile.Value = Convert.ToInt32(value);
			}
		}

		public long TotalNrOfFiles
		{
			set
			{
				pbrTotalProcess.Maximum = Convert.ToInt32(value);
			}
		}
		public long CurrentFileNr
		{
			set
			{
				pbrTotalProcess.Value = Convert.ToInt32(value);
			}
		}
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// Only Yes aborts; No and Cancel leave the upload running. Because btnCancel is also
			// the AcceptButton, pressing Enter opens this prompt too.
			if(MessageBoxEx.Show(this, "Are you sure you want to abort uploading?", "Abort",  MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				this.Cursor = Cursors.WaitCursor;
				// The dialog stays open until the worker reports the abort. OnAbortMethod then
				// restores the cursor and closes it.
				closing = false;
				uploadThread.Abort();
			}
		}

		/// <summary>
		/// Returns only after one of the end handlers closes the dialog. The handlers are attached
		/// before the worker's UploadDirectory is called, so no event raised at its start is lost.
		/// </summary>
		public DialogResult UploadDirectory(string path, MHXbox uploadTo)
		{
			uploadThread = new MHDirectoryUploadThread();
			uploadThread.OnFinished += new Finished(this.thread_OnFinished);
			uploadThread.OnWritingFile += new MHXboxLib.WritingFile(this.thread_OnWritingFile);
			uploadThread.OnStartProcessItem +=new MHXboxLib.StartProcessOfItem(this.thread_OnStartProcessOfItem);
			uploadThread.OnAborted += new Finished(this.thread_OnAborted);
			uploadThread.OnException += new Finished(this.thread_OnException);
			uploadThread.UploadDirectory(path, uploadTo);

			return this.ShowDialog();
		}

		public delegate void OnStartProcessOfItem(int currentItem, int totalItems);
		public delegate void OnWritingFile(string filename, long position, long total);

		public void OnStartProcessOfItemMethod(int currentItem, int totalItems)
		{
			lblCurrentItem.Text = currentItem.ToString();
			lblTotalNrOfItems.Text = totalItems.ToString();
			// Maximum is set before Value because the bar rejects a Value above its Maximum. For
			// example, with the default Maximum of 100, item 120 of 150 is accepted only after
			// Maximum has become 150.
			pbrTotalProcess.Maximum = totalItems;
			pbrTotalProcess.Value = currentItem;
		}
		/// <summary>
		/// The worker's size argument is dropped. Invoke runs OnStartProcessOfItemMethod on the
		/// thread that owns the label and waits for it to return.
		/// </summary>
		public void thread_OnStartProcessOfItem(int currentItem, int totalItems, long size)
		{
			if(lblCurrentItem.InvokeRequired)
			{
				lblCurrentItem.Invoke(new OnStartProcessOfItem(OnStartProcessOfItemMethod), new object[] {currentItem, totalItems});
			}
			else
				OnStartProcessOfItemMethod(currentItem, totalItems);
		}

		public void OnWritingFileMethod(string filename, long position, long total)
		{
			lblCurrentFile.Text = filename;
			// Sizes beyond the int range are scaled down to fit the bar.
			ProgressBars.Set(pbrCurrentFile, position, total);
		}
		public void thread_OnWritingFile(string fileName, long position, long total)
		{
			// Checks lblCurrentItem, while the end handlers check lblCurrentFile. Both labels
			// belong to this form, so either one gives the same answer.
			if(lblCurrentItem.InvokeRequired)
			{
				lblCurrentItem.Invoke(new OnWritingFile(OnWritingFileMethod), new object[] {fileName, position, total});
			}
			else
				OnWritingFileMethod(fileName, position, total);
		}

		public void thread_OnStartProcessWritingFile(string fileName)
		{
		}
		public delegate void OnFinished();
		public void OnFinishedMethod()
		{
			pbrCurrentFile.Value = 0;
			// Fills the total bar to its Maximum, whatever item was reported last. The message box
			// is modal, and because thread_OnFinished uses Invoke, the calling thread stays
			// blocked until the box is dismissed.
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
				lblCurrentFile.Invoke(new OnFinished(OnFinishedMethod), new object[] {});
			}
			else
				OnFinishedMethod();
		}

		public delegate void OnException();
		/// <summary>
		/// Unlike the finished path, both bars go back to zero here instead of showing full.
		/// </summary>
		public void OnExceptionMethod()
		{
			pbrCurrentFile.Value = 0;
			pbrTotalProcess.Value = 0;
			lblCurrentFile.Text = "";
			MessageBoxEx.Show(this, "An error occured during the upload.", "Error",  MessageBoxButtons.OK, MessageBoxIcon.Error);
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

		public delegate void OnAbort();
		public void OnAbortMethod()
		{
			// Undoes the wait cursor set in btnCancel_Click. The bars and the file label keep
			// whatever they showed when the abort happened.
			this.Cursor = Cursors.Default;
			MessageBoxEx.Show(this, "Aborted", "Aborted",  MessageBoxButtons.OK, MessageBoxIcon.Error);
			this.closing = true;
			this.Close();
		}
		public void thread_OnAborted()
		{
			if(lblCurrentFile.InvokeRequired)
			{
				lblCurrentFile.Invoke(new OnAbort(OnAbortMethod), new object[] {});
			}
			else
				OnAbortMethod();
		}
		/// <summary>
		/// Cancels any close while closing is false, so only the finished, error or abort handlers
		/// can dismiss the dialog.
		/// </summary>
		private void frmUploadDirectoryProgress_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmUploadDirectoryProgress));
			this.lblTotalNrOfItems = new System.Windows.Forms.Label();
			this.lblCurrentItem = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.pbrTotalProcess = new System.Windows.Forms.ProgressBar();
			this.lblCurrentFile = new System.Windows.Forms.Label();
			this.pbrCurrentFile = new System.Windows.Forms.ProgressBar();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblTotalNrOfItems
			// 
			this.lblTotalNrOfItems.Location = new System.Drawing.Point(368, 112);
			this.lblTotalNrOfItems.Name = "lblTotalNrOfItems";
			this.lblTotalNrOfItems.Size = new System.Drawing.Size(100, 23);
			this.lblTotalNrOfItems.TabIndex = 4;
			this.lblTotalNrOfItems.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblCurrentItem
			// 
			this.lblCurrentItem.Location = new System.Drawing.Point(24, 112);
			this.lblCurrentItem.Name = "lblCurrentItem";
			this.lblCurrentItem.Size = new System.Drawing.Size(100, 23);
			this.lblCurrentItem.TabIndex = 5;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.pbrTotalProcess);
			this.groupBox2.Controls.Add(this.lblCurrentFile);
			this.groupBox2.Controls.Add(this.lblTotalNrOfItems);
			this.groupBox2.Controls.Add(this.lblCurrentItem);
			this.groupBox2.Controls.Add(this.pbrCurrentFile);
			this.groupBox2.Location = new System.Drawing.Point(12, 12);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(488, 152);
			this.groupBox2.TabIndex = 9;
			this.groupBox2.TabStop = false;
			// 
			// pbrTotalProcess
			// 
			this.pbrTotalProcess.Location = new System.Drawing.Point(24, 88);
			this.pbrTotalProcess.Name = "pbrTotalProcess";
			this.pbrTotalProcess.Size = new System.Drawing.Size(448, 16);
			this.pbrTotalProcess.TabIndex = 2;
			// 
			// lblCurrentFile
			// 
			this.lblCurrentFile.Location = new System.Drawing.Point(112, 48);
			this.lblCurrentFile.Name = "lblCurrentFile";
			this.lblCurrentFile.Size = new System.Drawing.Size(296, 23);
			this.lblCurrentFile.TabIndex = 3;
			this.lblCurrentFile.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// pbrCurrentFile
			// 
			this.pbrCurrentFile.Location = new System.Drawing.Point(24, 24);
			this.pbrCurrentFile.Name = "pbrCurrentFile";
			this.pbrCurrentFile.Size = new System.Drawing.Size(448, 16);
			this.pbrCurrentFile.TabIndex = 1;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.btnCancel);
			this.groupBox1.Location = new System.Drawing.Point(12, 172);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(488, 56);
			this.groupBox1.TabIndex = 8;
			this.groupBox1.TabStop = false;
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(192, 24);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 0;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// frmUploadDirectoryProgress
			// 
			this.AcceptButton = this.btnCancel;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(514, 244);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmUploadDirectoryProgress";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Upload folder";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmUploadDirectoryProgress_FormClosing);
			this.groupBox2.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
