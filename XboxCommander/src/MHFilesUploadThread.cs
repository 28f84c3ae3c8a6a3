/*
 * Uploads a list of files to an MHXbox in one call on a new thread, so UploadFile returns at once.
 * Both progress delegates, per write and per item, are hooked onto the MHXbox events only for the
 * run, and OnFinished or OnException then reports the outcome from the worker thread.
 */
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

        public Finished OnException = null;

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
            uploadTo.OnWritingFile += OnWritingFile;
            // The field OnStartProcessOfItem feeds the MHXbox event OnStartProcessItem; a null
            // field adds no handler.
            uploadTo.OnStartProcessItem += OnStartProcessOfItem;

            try
            {
                uploadTo.UploadFiles(files);
            }
            catch (Exception)
            {
                // Both handlers are detached on failure as well, since the return skips the detach
                // that follows the try.
                uploadTo.OnWritingFile -= OnWritingFile;
                uploadTo.OnStartProcessItem -= OnStartProcessOfItem;
                if (OnException != null)
                    OnException();
                return;
            }
            // Detached so that a later upload on the same MHXbox does not report to this
            // viewer.
            uploadTo.OnWritingFile -= OnWritingFile;
            uploadTo.OnStartProcessItem -= OnStartProcessOfItem;
            
            if (OnFinished != null)
                OnFinished();
        }

        public void Abort()
        {
        }
    }
}
