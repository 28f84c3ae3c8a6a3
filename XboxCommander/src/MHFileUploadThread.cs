/*
 * Uploads one file to an MHXbox on a new thread so that UploadFile returns at once, and reports
 * through delegate fields the caller sets beforehand. OnWritingFile is hooked onto the MHXbox
 * event only while the upload runs, and then OnFinished or OnException signals the outcome; both
 * of these run on the worker thread, not the caller's.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using MHXboxLib;

namespace XboxCommander
{
    public class MHFileUploadThread
    {
        private Thread thread;

        public WritingFile OnWritingFile;

        public Finished OnFinished = null;

        public Finished OnAborted = null;

        public Finished OnException = null;

        private String fileName;

        private MHXbox uploadTo;

        public void UploadFile(String fileName, MHXbox uploadTo)
        {
            this.uploadTo = uploadTo;
            this.fileName = fileName;

            thread = new Thread(new ThreadStart(ThreadFunction));
            thread.Start();
        }

        protected void ThreadFunction()
        {            
            uploadTo.OnWritingFile += OnWritingFile;

            try
            {
                uploadTo.UploadFile(fileName);
            }
            catch (Exception)
            {
                // Detached here too, before OnException, because the early return skips the detach
                // below; the exception object itself is dropped and not passed on.
                uploadTo.OnWritingFile -= OnWritingFile;
                if (OnException != null)
                    OnException();
                return;
            }
            // Detached so that a later upload on the same MHXbox does not report to this
            // viewer.
            uploadTo.OnWritingFile -= OnWritingFile;
            
            if (OnFinished != null)
                OnFinished();
        }

        public void Abort()
        {
        }
    }
}
