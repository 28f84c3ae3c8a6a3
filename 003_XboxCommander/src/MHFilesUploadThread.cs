using System;
using System.Threading;
using System.Windows.Forms;
using MHXboxLib;

namespace XboxCommander
{
    public class MHFilesUploadThread
    {
        private Thread thread;

        public WritingFile OnWritingFile;

        public StartProcessOfItem OnStartProcessOfItem = null;

        public Finished OnFinished = null;

        public Finished OnAborted = null;

        private String[] files;

        private MHXbox uploadTo;

        public void UploadFile(String[] files, MHXbox uploadTo)
        {
            this.uploadTo = uploadTo;
            this.files = files;

            thread = new Thread(new ThreadStart(ThreadFunction));
            thread.Start();
        }

        protected void ThreadFunction()
        {            
            // Handlers are attached before the upload starts so the first item and write callbacks
            // are reported; they run on the worker thread, so form code must marshal back to the
            // UI thread.
            uploadTo.OnWritingFile += OnWritingFile;
            uploadTo.OnStartProcessItem += OnStartProcessOfItem;

            uploadTo.UploadFiles(files);
            
            // Raised on the worker thread, only after UploadFiles returns normally.
            if (OnFinished != null)
                OnFinished();
        }

        public void Abort()
        {
        }
    }
}
