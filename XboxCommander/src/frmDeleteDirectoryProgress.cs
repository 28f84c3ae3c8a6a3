/*
 * Runs a directory deletion on an MHDeleteDirectoryThread worker and shows its progress in a modal
 * dialog. DeleteDirectory creates the worker, subscribes the thread_ handlers, starts the deletion
 * and then blocks in ShowDialog. Each thread_ handler checks InvokeRequired and, when needed, uses
 * Control.Invoke to run its matching ...Method on the UI thread, which updates the labels and
 * progress bar. The closing flag is shared by the handlers: FormClosing refuses every close until
 * the finish, abort or error handler sets it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using MHXboxLib;

namespace XboxCommander
{
    public partial class frmDeleteDirectoryProgress : System.Windows.Forms.Form
    {
		/// <summary>
		/// Gate read by FormClosing; only the outcome handlers set it to true, immediately before
		/// calling Close.
		/// </summary>
		private bool						closing							= false;
		/// <summary>
		/// Worker created anew by each DeleteDirectory call; btnCancel_Click aborts it.
		/// </summary>
		private MHDeleteDirectoryThread		deleteThread;


		public frmDeleteDirectoryProgress()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// The worker's events are marshalled through this label, so its window must exist
			// even when the worker ends before the dialog is shown.
			IntPtr handle						= lblCurrentFile.Handle;
		}

		public string CurrentFile
		{
			set
			{
			}
	
		}
		public long TotalNrOfFiles
		{
			set
			{
				// Convert.ToInt32 throws OverflowException for a count above int.MaxValue.
				pbrTotalProcess.Maximum = Convert.ToInt32(value);
			}
		}
		public long CurrentFileNr
		{
			set
			{
				// ProgressBar rejects a value outside Minimum..Maximum with
				// ArgumentOutOfRangeException, so TotalNrOfFiles must be set first.
				pbrTotalProcess.Value = Convert.ToInt32(value);
			}
		}
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
            // Only Yes aborts; No, Cancel or closing the box leaves the deletion running. Since
            // btnCancel is also the AcceptButton, pressing Enter opens this prompt.
            if (MessageBoxEx.Show(this, "Are you sure you want to abort the deletion?", "Abort", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes)
            {

				// The wait cursor stays until OnAbortMethod resets it once the worker reports the
				// abort.
				Cursor								= Cursors.WaitCursor;
				// Keeps the dialog open; it closes only when the worker's OnAborted event reaches
				// OnAbortMethod.
				closing								= false;
				deleteThread.Abort();

			}
		
		}

        public void OnStartProcessOfItemMethod(int currentItem, int totalItems)
        {
            lblCurrentItem.Text = currentItem.ToString();
            lblTotalNrOfItems.Text = totalItems.ToString();
            // Maximum is set before Value so a growing total never leaves Value above the old
            // Maximum; for example 3 of 10 fills the bar to 30%.
            pbrTotalProcess.Maximum = totalItems;
            pbrTotalProcess.Value = currentItem;
        }
		public void thread_OnStartProcessOfItem(int currentItem, int totalItems)
		{
			if(lblCurrentItem.InvokeRequired == true)
			{
				// Invoke is synchronous, so the calling thread waits until the UI update has run.
				lblCurrentItem.Invoke(new frmDeleteDirectoryProgress.OnStartProcessOfItem(this.OnStartProcessOfItemMethod), new object[] { currentItem, totalItems});
			}
			else
			{
                this.OnStartProcessOfItemMethod(currentItem, totalItems);
			}    
		}

		public void OnFinishedMethod()
		{
            // Fills the bar regardless of how many progress updates arrived.
            pbrTotalProcess.Value = pbrTotalProcess.Maximum;
			lblCurrentFile.Text					= "";
			// Modal, so the worker's Invoke call stays blocked until the user confirms.
			MessageBoxEx.Show(this, "Finished", "Finished", MessageBoxButtons.OK, MessageBoxIcon.Information);
			// Must be set before Close, or FormClosing would cancel it.
			closing								= true;
			Close();
		}
		public void thread_OnFinished()
		{
			if(lblCurrentFile.InvokeRequired == true)
			{
                lblCurrentFile.Invoke(new frmDeleteDirectoryProgress.OnFinished(this.OnFinishedMethod));
			}
			else
			{
				this.OnFinishedMethod();
			}    
		}
		public delegate void OnFinished();

		public void OnExceptionMethod()
		{
			lblCurrentFile.Text					= "";
			MessageBoxEx.Show(this, "An error occured during the deletion.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			// Must be set before Close, or FormClosing would cancel it.
			closing								= true;
			Close();
		}
		public void thread_OnException()
		{
			if(lblCurrentFile.InvokeRequired == true)
			{
                lblCurrentFile.Invoke(new frmDeleteDirectoryProgress.OnException(this.OnExceptionMethod));
			}
			else
			{
				this.OnExceptionMethod();
			}    
		}
		public delegate void OnException();
		/// <summary>
		/// Handlers are attached before the worker starts so no early event is lost; the
		/// constructor's handle creation lets those events be marshalled before ShowDialog runs.
		/// Returns only after an outcome handler closes the dialog.
		/// </summary>
		public DialogResult DeleteDirectory(string path, bool calculateTotalItemsDelete)
		{
			deleteThread						= new MHDeleteDirectoryThread();
			deleteThread.OnFinished				+= new Finished(this.thread_OnFinished);
			deleteThread.OnAborted				+= new Finished(this.thread_OnAborted);
			deleteThread.OnException			+= new Finished(this.thread_OnException);
			deleteThread.OnDeletingDirectory	+= new DeletingDirectory(this.thread_OnDeletingDirectory);
			deleteThread.OnDeletingFile			+= new DeletingFile(this.thread_OnDeletingDirectory);
			deleteThread.OnStartCalculating		+= new StartCalculating(this.thread_OnStartCalculating);
			deleteThread.OnFinishedCalculating	+= new FinishedCalculating(this.thread_OnFinishedCalculating);

			deleteThread.DeleteDirectory(path, calculateTotalItemsDelete);
			return ShowDialog();
		}
		/// <summary>
		/// Same flow as the other overload, but the target passed as deleteFrom is handed to the
		/// worker.
		/// </summary>
		public DialogResult DeleteDirectory(string path, MHXbox deleteFrom, bool calculateTotalItemsDelete)
		{
			deleteThread						= new MHDeleteDirectoryThread();
			deleteThread.OnFinished				+= new Finished(this.thread_OnFinished);
			deleteThread.OnDeletingDirectory	+= new DeletingDirectory(this.thread_OnDeletingDirectory);
			deleteThread.OnDeletingFile			+= new DeletingFile(this.thread_OnDeletingDirectory);
			deleteThread.OnStartCalculating		+= new StartCalculating(this.thread_OnStartCalculating);
			deleteThread.OnFinishedCalculating	+= new FinishedCalculating(this.thread_OnFinishedCalculating);
			deleteThread.OnAborted				+= new Finished(this.thread_OnAborted);
			deleteThread.OnException			+= new Finished(this.thread_OnException);

			deleteThread.DeleteDirectory(path, deleteFrom, calculateTotalItemsDelete);
			return ShowDialog();
		}
		public void OnStartCalculatingMethod()
		{
			lblCurrentFile.Text					= "Start calculating";
		}
		public void thread_OnStartCalculating()
		{
			if(lblCurrentFile.InvokeRequired == true)
			{
                lblCurrentFile.Invoke(new OnStartCalculating(this.OnStartCalculatingMethod));
			}
			else
			{
				this.OnStartCalculatingMethod();
			}    
		}

		public void OnFinishedCalculatingMethod()
		{
			lblCurrentFile.Text					= "Finished calculating";
		}
		public void thread_OnFinishedCalculating()
		{
			if(lblCurrentFile.InvokeRequired == true)
			{
                lblCurrentFile.Invoke(new OnFinishedCalculating(this.OnFinishedCalculatingMethod));
			}
			else
			{
				this.OnFinishedCalculatingMethod();
			}    
		}



		/// <summary>
		/// Shows the item name and the counters as text; the progress bar is not touched here.
		/// </summary>
		public void OnDeletingDirectoryMethod(DeleteEventArgs e)
		{
			lblCurrentFile.Text					= e.Name;
			lblCurrentItem.Text					= e.CurrentItem.ToString();
			lblTotalNrOfItems.Text				= e.TotalItems.ToString();

		}
		public void thread_OnDeletingDirectory(DeleteEventArgs e)
		{
			if(lblCurrentFile.InvokeRequired == true)
			{
                lblCurrentFile.Invoke(new frmDeleteDirectoryProgress.OnDeletingDirectory(this.OnDeletingDirectoryMethod), new object[] {e});
			}
			else
			{
				this.OnDeletingDirectoryMethod(e);
			}    
		}

		public void OnDeletingFileMethod(string name, int totalNrOfItems, int currentItem)
		{
			lblCurrentFile.Text					= name;
			lblCurrentItem.Text					= currentItem.ToString();
			lblTotalNrOfItems.Text				= totalNrOfItems.ToString();

		}
        public void thread_OnDeletingFile(string name, int totalNrOfItems, int currentItem)
        {
            if (lblCurrentFile.InvokeRequired == true)
            {
                lblCurrentFile.Invoke(new frmDeleteDirectoryProgress.OnDeletingFile(this.OnDeletingFileMethod), new object[] { name, totalNrOfItems, currentItem });
            }
            else
            {
                this.OnDeletingFileMethod(name, totalNrOfItems, currentItem);
            }
        }
		public void OnAbortMethod()
		{
			// Undoes the wait cursor set when the user confirmed the abort.
			Cursor								= Cursors.Default;

			MessageBoxEx.Show(this, "Aborted", "Aborted", MessageBoxButtons.OK, MessageBoxIcon.Error);
			closing								= true;
			Close();
		}
		public void thread_OnAborted()
		{
			if(lblCurrentFile.InvokeRequired == true)
			{
                lblCurrentFile.Invoke(new frmDeleteDirectoryProgress.OnAbort(this.OnAbortMethod));
			}
			else
			{
				this.OnAbortMethod();
			}    
		}

		/// <summary>
		/// Delegate signatures used with Control.Invoke to call the matching ...Method on the UI
		/// thread.
		/// </summary>
		public delegate void OnStartCalculating();
		public delegate void OnFinishedCalculating();
        public delegate void OnDeletingDirectory(DeleteEventArgs e);
        public delegate void OnDeletingFile(string name, int totalNrOfItems, int currentItem);
		public delegate void OnAbort();
		public delegate void OnStartProcessOfItem(int currentItem, int totalItems);

		private void frmDeleteDirectoryProgress_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// Blocks the title-bar close button and Alt+F4 while the deletion runs, so the dialog
			// ends only through a finish, abort or error handler.
			if(closing == false)
			{
				e.Cancel						= true;
			}
		}
	}
}
