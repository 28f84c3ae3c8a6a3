/*
 * Uploads a directory to an MHXbox on a background thread and reports progress and outcome through
 * delegates. UploadDirectory stores the target and path, then starts a thread running
 * ThreadFunction. That function attaches the caller's progress handlers to the target for the
 * length of the upload, then detaches them. At most one of OnException, OnAborted or OnFinished is
 * raised, depending on whether the upload threw or the target reports Aborted.
 */
using System;
using XboxCommander;
using System.Threading;
using MHXboxLib;

namespace XboxCommander
{
    public class MHDirectoryUploadThread
    {
        // Write out when the upload finished
        public Finished OnFinished = null;
        public Finished OnAborted = null;
        public Finished OnException = null;
        // Upload using a thread
        private Thread thread = null;

        public WritingFile OnWritingFile;

        public StartProcessOfItem OnStartProcessItem;

        // Variables
        private string path;
        private MHXbox uploadTo;

        public MHDirectoryUploadThread()
        {
        }

        public void UploadDirectory(String path, MHXbox uploadTo)
        {
            this.uploadTo = uploadTo;
            this.path = path;

            thread = new Thread(new ThreadStart(ThreadFunction));
            thread.Start();
        }

        protected void ThreadFunction()
        {
            // The handlers' current values are added here, so handlers assigned after the thread
            // starts are not attached.
            uploadTo.OnWritingFile += OnWritingFile;
            uploadTo.OnStartProcessItem += OnStartProcessItem;
            try
            {
                uploadTo.UploadDirectory(path);
            }
            catch (Exception)
            {
                // Handlers are detached before reporting, so a failed upload leaves none on the
                // target.
                uploadTo.OnWritingFile -= OnWritingFile;
                uploadTo.OnStartProcessItem -= OnStartProcessItem;
                if (OnException != null)
                    OnException();
                return;
            }

            // It it was aborted, then let the viewer know
            if (uploadTo.Aborted() && OnAborted != null)
                OnAborted();
            uploadTo.OnWritingFile -= OnWritingFile;
            uploadTo.OnStartProcessItem -= OnStartProcessItem;
            // Finished
            if (OnFinished != null && !uploadTo.Aborted())
                OnFinished();
        }

        /// <summary>
        /// Only usable after UploadDirectory has set uploadTo.
        /// </summary>
        public void Abort()
        {
            uploadTo.Abort();
        }
    }
}
