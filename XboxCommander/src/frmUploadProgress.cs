using System;
using System.Windows.Forms;
using MHXboxLib;

namespace XboxCommander
{
	/// <summary>
	/// Shows the progress of a single file upload. There is no Cancel button, because
	/// MHFileUploadThread cannot abort; the form closes itself when the upload ends.
	/// </summary>
	public class frmUploadProgress : frmFileProgress
	{
		private MHFileUploadThread uploadThread;

		public frmUploadProgress() : base("Upload file")
		{
		}

		/// <summary>
		/// Handlers are attached before the upload starts so that no event is missed. ShowDialog
		/// then blocks until an end handler closes the form.
		/// </summary>
		public DialogResult UploadFile(string path, MHXbox uploadTo)
		{
			ShowFileName(System.IO.Path.GetFileName(path));
			uploadThread = new MHFileUploadThread();
			uploadThread.OnWritingFile += new MHXboxLib.WritingFile(this.thread_OnWritingFile);
			uploadThread.OnFinished += new Finished(this.thread_OnFinished);
			uploadThread.OnException += new Finished(this.thread_OnException);
			uploadThread.UploadFile(path, uploadTo);

			return this.ShowDialog();
		}
	}
}
