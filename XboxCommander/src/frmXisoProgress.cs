/*
 * Base dialog for the xISO creation and extraction progress forms. A subclass passes its title,
 * abort question and error prefix, then calls Run, which starts the work on a background thread
 * and shows the form modally. The worker reports through the thread_ methods, and each one
 * forwards to its UI-thread twin through Invoke on lblCurrentFile. Only the three end handlers
 * (finished, aborted, exception) set closing, so only they can close the form, and each work
 * delegate shown ends by calling one of them. Cancel only asks the worker to stop, and the form
 * waits for it to report the end.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace XboxCommander
{
	/// <summary>
	/// The progress of the creation (frmProgress) or extraction (frmExtractIsoProgress) of a xISO
	/// image, with a Cancel that aborts it.
	/// </summary>
	public class frmXisoProgress : System.Windows.Forms.Form
	{
		/// <summary>
		/// Stays false until an end handler runs; while false, FormClosing cancels every close, and
		/// btnCancel no longer calls abort once it is true.
		/// </summary>
		private bool closing;
		private readonly string abortQuestion;
		private readonly string errorText;
		/// <summary>
		/// Set by Run before the worker starts; btnCancel is the only caller.
		/// </summary>
		private ThreadStart abort;
		/// <summary>
		/// Last percentage sent for the current file, so that only changes cross to the UI thread.
		/// </summary>
		private int lastPercent = -1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.ProgressBar pbrCurrentFile;
		private System.Windows.Forms.Label lblCurrentFile;
		private System.Windows.Forms.ProgressBar pbrTotalProcess;
		private System.Windows.Forms.Label lblCurrentItem;
		private System.Windows.Forms.Label lblTotalSize;
		private System.Windows.Forms.Label lblTotalNrOfItems;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button btnCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		protected frmXisoProgress(string title, string abortQuestion, string errorText)
		{
			InitializeComponent();
			this.Text = title;
			this.abortQuestion = abortQuestion;
			this.errorText = errorText;
			// The worker's events are marshalled through this label, so its window must exist
			// even when the worker ends before the dialog is shown.
			IntPtr handle = lblCurrentFile.Handle;
		}

		/// <summary>
		/// Runs work on a worker thread, which ends by calling one of the end handlers; ShowDialog
		/// blocks until that handler closes the form. Cancel calls abort.
		/// </summary>
		protected DialogResult Run(ThreadStart work, ThreadStart abort)
		{
			this.abort = abort;
			Thread worker = new Thread(work);
			// A background thread does not keep the process alive if the application exits while
			// the work is still running.
			worker.IsBackground = true;
			worker.Start();

			// The worker may report before the dialog appears; Invoke still works because the
			// constructor already created the label's handle.
			return this.ShowDialog();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// Only Yes aborts. The check on closing comes after the question because an end
			// handler can run through Invoke while this message box is open.
			if(MessageBoxEx.Show(this, abortQuestion, "Abort",  MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes && !closing)
			{
				// The dialog stays open until the worker stops and OnAbortMethod closes it.
				this.Cursor = Cursors.WaitCursor;
				abort();
			}
		}

		public delegate void OnStartCreationOfXISO(long size);
		public void OnStartCreationOfXISOMethod(long size)
		{
			// Integer division truncates, so 5,000,000 bytes gives 4882 and shows "Total 4,882
			// KB", with group separators from the current culture.
			lblTotalSize.Text = "Total " + (size / 1024).ToString("N0") + " KB";
		}
		public void thread_OnStartCreationOfXISO(long size)
		{
			if(lblCurrentFile.InvokeRequired)
				lblCurrentFile.Invoke(new OnStartCreationOfXISO(OnStartCreationOfXISOMethod), new object[] {size});
			else
				OnStartCreationOfXISOMethod(size);
		}

		public delegate void OnStartProcessItem(int currentItem, int totalItems);
		public void OnStartProcessItemMethod(int currentItem, int totalItems)
		{
			// The classes may count a record more than the total, which is not shown.
			currentItem = Math.Min(currentItem, totalItems);
			lblCurrentItem.Text = currentItem.ToString();
			lblTotalNrOfItems.Text = totalItems.ToString();
			// Maximum before Value, since a Value outside Minimum..Maximum throws.
			pbrTotalProcess.Maximum = Math.Max(totalItems, 1);
			pbrTotalProcess.Value = Math.Max(currentItem, 0);
		}
		/// <summary>
		/// The size argument is not used.
		/// </summary>
		public void thread_OnStartProcessItem(int currentItem, int totalItems, long size)
		{
			if(lblCurrentFile.InvokeRequired)
				lblCurrentFile.Invoke(new OnStartProcessItem(OnStartProcessItemMethod), new object[] {currentItem, totalItems});
			else
				OnStartProcessItemMethod(currentItem, totalItems);
		}

		public delegate void OnWritingFile(string fileName, int percent);
		public void OnWritingFileMethod(string fileName, int percent)
		{
			lblCurrentFile.Text = fileName;
			// The bar counts percent, since file sizes may exceed the int range.
			pbrCurrentFile.Value = percent;
		}
		public void thread_OnStartWritingFile(string fileName, long size)
		{
			// The 0% shown at once is recorded, so later write events that still round to 0% are
			// dropped.
			lastPercent = 0;
			if(lblCurrentFile.InvokeRequired)
				lblCurrentFile.Invoke(new OnWritingFile(OnWritingFileMethod), new object[] {fileName, 0});
			else
				OnWritingFileMethod(fileName, 0);
		}
		public void thread_OnWritingFile(string fileName, long position, long total)
		{
			// Example: position 512 of total 2048 gives 51200 / 2048 = 25. A zero total counts as
			// done, and Min keeps an overshooting position at 100. The product is computed in long
			// before the cast.
			int percent = total > 0 ? (int)Math.Min(100, position * 100 / total) : 100;
			// Repeated percentages are dropped so that each chunk written does not wait on the UI
			// thread.
			if(percent == lastPercent)
				return;
			lastPercent = percent;
			if(lblCurrentFile.InvokeRequired)
				lblCurrentFile.Invoke(new OnWritingFile(OnWritingFileMethod), new object[] {fileName, percent});
			else
				OnWritingFileMethod(fileName, percent);
		}

		public delegate void OnEnd(string message);
		public void OnFinishedMethod(string message)
		{
			// Both bars are filled before the message box, so the user sees the finished state
			// behind it.
			pbrCurrentFile.Value = pbrCurrentFile.Maximum;
			pbrTotalProcess.Value = pbrTotalProcess.Maximum;
			MessageBoxEx.Show(this, "Finished", "Finished",  MessageBoxButtons.OK, MessageBoxIcon.Information);
			this.closing = true;
			this.Close();
		}
		public void thread_OnFinished()
		{
			if(lblCurrentFile.InvokeRequired)
				lblCurrentFile.Invoke(new OnEnd(OnFinishedMethod), new object[] {""});
			else
				OnFinishedMethod("");
		}

		public void OnAbortMethod(string message)
		{
			// Undoes the wait cursor that btnCancel set.
			this.Cursor = Cursors.Default;
			MessageBoxEx.Show(this, "Aborted", "Aborted",  MessageBoxButtons.OK, MessageBoxIcon.Error);
			this.closing = true;
			this.Close();
		}
		public void thread_OnAborted()
		{
			if(lblCurrentFile.InvokeRequired)
				lblCurrentFile.Invoke(new OnEnd(OnAbortMethod), new object[] {""});
			else
				OnAbortMethod("");
		}

		public void OnExceptionMethod(string message)
		{
			this.Cursor = Cursors.Default;
			// Both subclasses pass an errorText that ends in a newline, so the message starts on
			// its own line.
			MessageBoxEx.Show(this, errorText + message, "Error",  MessageBoxButtons.OK, MessageBoxIcon.Error);
			this.closing = true;
			this.Close();
		}
		public void thread_OnException(string message)
		{
			if(lblCurrentFile.InvokeRequired)
				lblCurrentFile.Invoke(new OnEnd(OnExceptionMethod), new object[] {message});
			else
				OnExceptionMethod(message);
		}

		/// <summary>
		/// Cancels every close, including the title-bar button, until an end handler sets closing.
		/// </summary>
		private void frmXisoProgress_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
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
			this.pbrCurrentFile = new System.Windows.Forms.ProgressBar();
			this.lblCurrentFile = new System.Windows.Forms.Label();
			this.pbrTotalProcess = new System.Windows.Forms.ProgressBar();
			this.lblCurrentItem = new System.Windows.Forms.Label();
			this.lblTotalSize = new System.Windows.Forms.Label();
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
			this.groupBox2.Controls.Add(this.lblTotalSize);
			this.groupBox2.Controls.Add(this.lblTotalNrOfItems);
			this.groupBox2.Location = new System.Drawing.Point(12, 12);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(488, 152);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			// 
			// pbrCurrentFile
			// 
			this.pbrCurrentFile.Location = new System.Drawing.Point(24, 24);
			this.pbrCurrentFile.Name = "pbrCurrentFile";
			this.pbrCurrentFile.Size = new System.Drawing.Size(448, 16);
			this.pbrCurrentFile.TabIndex = 0;
			// 
			// lblCurrentFile
			// 
			this.lblCurrentFile.Location = new System.Drawing.Point(24, 48);
			this.lblCurrentFile.Name = "lblCurrentFile";
			this.lblCurrentFile.Size = new System.Drawing.Size(448, 23);
			this.lblCurrentFile.TabIndex = 1;
			this.lblCurrentFile.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// pbrTotalProcess
			// 
			this.pbrTotalProcess.Location = new System.Drawing.Point(24, 88);
			this.pbrTotalProcess.Name = "pbrTotalProcess";
			this.pbrTotalProcess.Size = new System.Drawing.Size(448, 16);
			this.pbrTotalProcess.TabIndex = 2;
			// 
			// lblCurrentItem
			// 
			this.lblCurrentItem.Location = new System.Drawing.Point(24, 112);
			this.lblCurrentItem.Name = "lblCurrentItem";
			this.lblCurrentItem.Size = new System.Drawing.Size(100, 23);
			this.lblCurrentItem.TabIndex = 3;
			// 
			// lblTotalSize
			// 
			this.lblTotalSize.Location = new System.Drawing.Point(144, 112);
			this.lblTotalSize.Name = "lblTotalSize";
			this.lblTotalSize.Size = new System.Drawing.Size(200, 23);
			this.lblTotalSize.TabIndex = 4;
			this.lblTotalSize.TextAlign = System.Drawing.ContentAlignment.TopCenter;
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
			this.groupBox1.TabIndex = 0;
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
			// frmXisoProgress
			// 
			this.AcceptButton = this.btnCancel;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(514, 244);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmXisoProgress";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmXisoProgress_FormClosing);
			this.groupBox2.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
