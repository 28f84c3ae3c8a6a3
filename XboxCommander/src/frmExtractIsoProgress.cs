using System;
using System.Threading;
using System.Windows.Forms;
using MHXboxLib;

namespace XboxCommander
{
	/// <summary>
	/// Shows the progress of the extraction of a xISO image into a local folder or onto an Xbox.
	/// </summary>
	public class frmExtractIsoProgress : frmXisoProgress
	{
		private XisoExtractClass extractClass;

		public frmExtractIsoProgress() : base("Extract xISO", "Are you sure you want to abort the extraction of the xISO?",
			"An error occurred while extracting the xISO:\n")
		{
		}

		/// <summary>
		/// Extracts isoFile into outputFolder, which Form1 gives as parent + "\" + name.
		/// </summary>
		public DialogResult ExtractISO(string isoFile, string outputFolder)
		{
			// The parent itself may use '/', so the name starts after the last separator of either kind.
			int cut = outputFolder.LastIndexOfAny(new char[] {'\\', '/'});
			string parent = cut < 0 ? "." : outputFolder.Substring(0, Math.Max(cut, 1));
			string name = outputFolder.Substring(cut + 1);
			return Extract(delegate()
			{
				// ExtractIsoToHDD moves the process's current directory, so it is put back.
				string currentDirectory = Environment.CurrentDirectory;
				try
				{
					extractClass.ExtractIsoToHDD(isoFile, parent, name);
				}
				finally
				{
					Environment.CurrentDirectory = currentDirectory;
				}
			});
		}

		/// <summary>
		/// Extracts isoFile into xboxFolder + gameFolder over the caller's open connection, which
		/// stays open.
		/// </summary>
		public DialogResult ExtractISO(string isoFile, string xboxFolder, string gameFolder, MHFtp.FTPClient ftp, bool boostMode)
		{
			return Extract(delegate()
			{
				extractClass.ExtractIsoToXBOX(isoFile, xboxFolder, gameFolder, ftp, boostMode);
			});
		}

		/// <summary>
		/// Runs the extraction on a worker thread; ShowDialog blocks until one of the end handlers
		/// closes the form.
		/// </summary>
		private DialogResult Extract(ThreadStart extraction)
		{
			extractClass = new XisoExtractClass();
			extractClass.OnStartProcessItem += new StartProcessOfItem(this.thread_OnStartProcessItem);
			extractClass.OnStartWritingFile += new StartProcessWritingFile(this.thread_OnStartWritingFile);
			extractClass.OnWritingFile += new WritingFile(this.thread_OnWritingFile);

			return Run(delegate()
			{
				try
				{
					extraction();
				}
				catch(Exception e)
				{
					// A failure while a requested abort unwinds still counts as the abort.
					if(extractClass.Aborted)
						thread_OnAborted();
					else
						thread_OnException(e.Message);
					return;
				}
				if(extractClass.Aborted)
					thread_OnAborted();
				else if(extractClass.ExceptionRaised)
					thread_OnException("The connection to the Xbox failed.");
				else
					thread_OnFinished();
			}, extractClass.Abort);
		}
	}
}
