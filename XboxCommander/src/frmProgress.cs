using System;
using System.Windows.Forms;
using MHXboxLib;

namespace XboxCommander
{
	/// <summary>
	/// Shows the progress of the creation of a xISO image from a folder.
	/// </summary>
	public class frmProgress : frmXisoProgress
	{
		public frmProgress() : base("Create xISO", "Are you sure you want to abort the creation of the xISO?",
			"An error occurred while creating the xISO:\n")
		{
		}

		/// <summary>
		/// Writes the image of sourceFolder to outputFile on a worker thread; ShowDialog blocks
		/// until one of the end handlers closes the form.
		/// </summary>
		public DialogResult CreateISO(string outputFile, string sourceFolder)
		{
			XisoCreateClass createClass = new XisoCreateClass();
			createClass.OnStartCreationOfXISO += new StartCreationOfXISO(this.thread_OnStartCreationOfXISO);
			createClass.OnStartProcessItem += new StartProcessOfItem(this.thread_OnStartProcessItem);
			createClass.OnStartWritingFile += new StartProcessWritingFile(this.thread_OnStartWritingFile);
			createClass.OnWritingFile += new WritingFile(this.thread_OnWritingFile);

			return Run(delegate()
			{
				string error = null;
				try
				{
					createClass.CreateXiso(outputFile, sourceFolder);
				}
				catch(Exception e)
				{
					error = e.Message;
				}
				if(error != null)
					thread_OnException(error);
				else if(createClass.Aborted)
					thread_OnAborted();
				else
					thread_OnFinished();
			}, createClass.Abort);
		}
	}
}
