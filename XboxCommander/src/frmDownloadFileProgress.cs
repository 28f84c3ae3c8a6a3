using System;
using System.Threading;
using System.Windows.Forms;
using MHXboxLib;

namespace XboxCommander
{
	/// <summary>
	/// Downloads one file from an Xbox on a worker thread and shows its progress. The form closes
	/// itself when the download finishes or fails.
	/// </summary>
	public class frmDownloadFileProgress : frmFileProgress
	{
		private Thread thread;
		private MHXbox downloadFrom;
		private string remotePath;
		private string localFile;
		private MHXboxLib.DownloadingFile downloadingHandler;

		public frmDownloadFileProgress() : base("Download file")
		{
		}

		/// <summary>
		/// Starts the worker and blocks in ShowDialog until an end handler closes the form.
		/// </summary>
		public DialogResult DownloadFile(string remotePath, MHXbox downloadFrom, string localFile)
		{
			this.remotePath = remotePath;
			this.downloadFrom = downloadFrom;
			this.localFile = localFile;
			ShowFileName(remotePath.Substring(remotePath.LastIndexOf('/') + 1));
			downloadingHandler = new MHXboxLib.DownloadingFile(this.thread_OnWritingFile);

			thread = new Thread(new ThreadStart(ThreadFunction));
			thread.Start();

			return this.ShowDialog();
		}

		/// <summary>
		/// Runs on the worker. The handler is attached and detached here, so progress callbacks
		/// arrive off the UI thread and a reused MHXbox does not call this form again.
		/// </summary>
		private void ThreadFunction()
		{
			bool failed = false;
			downloadFrom.OnDownloadingFile += downloadingHandler;
			try
			{
				downloadFrom.DownloadFile(remotePath, localFile);
			}
			catch(Exception)
			{
				failed = true;
			}
			finally
			{
				downloadFrom.OnDownloadingFile -= downloadingHandler;
			}

			if(failed)
				thread_OnException();
			else
				thread_OnFinished();
		}
	}
}
