using System;
using System.IO;
using System.Threading;
using MHXboxLib;

namespace XboxCommander
{
    /// <summary>
    /// Deletes a folder with all its contents on a worker thread, locally or on an Xbox. Files go
    /// before the folder that holds them, and every item raises OnDeletingFile or
    /// OnDeletingDirectory; all events arrive on the worker thread.
    /// </summary>
    public class MHDeleteDirectoryThread
    {
        public Finished OnFinished = null;
        public Finished OnAborted = null;
        public Finished OnException = null;

        public DeletingDirectory OnDeletingDirectory;
        public DeletingFile OnDeletingFile;

        public StartCalculating OnStartCalculating;
        public FinishedCalculating OnFinishedCalculating;

        private Thread thread = null;

        // Variables
        private string path;
        private MHXbox deleteFrom;
        private bool calculate;
        private bool m_Abort = false;
        private int totalDirectories = 0;
        private int totalFiles = 0;
        private int currentItem = 0;

        /// <summary>
        /// Deletes a local folder; when calculate is set the items are counted first, so the
        /// events carry the totals.
        /// </summary>
        public void DeleteDirectory(string path, bool calculate)
        {
            DeleteDirectory(path, null, calculate);
        }

        public void DeleteDirectory(string path, MHXbox deleteFrom, bool calculate)
        {
            this.path = path;
            this.deleteFrom = deleteFrom;
            this.calculate = calculate;

            thread = new Thread(new ThreadStart(ThreadFunction));
            thread.Start();
        }

        /// <summary>
        /// Stops the deletion before its next item; the worker then raises OnAborted.
        /// </summary>
        public void Abort()
        {
            m_Abort = true;
            if (deleteFrom != null)
            {
                deleteFrom.Abort();
            }
        }

        protected void ThreadFunction()
        {
            try
            {
                if (calculate)
                {
                    if (OnStartCalculating != null)
                        OnStartCalculating();
                    if (deleteFrom != null)
                    {
                        deleteFrom.GetTotalNumberOfItems(path, ref totalFiles, ref totalDirectories);
                    }
                    else
                    {
                        totalDirectories = 1 + Directory.GetDirectories(path, "*", SearchOption.AllDirectories).Length;
                        totalFiles = Directory.GetFiles(path, "*", SearchOption.AllDirectories).Length;
                    }
                    if (OnFinishedCalculating != null)
                        OnFinishedCalculating();
                }

                if (deleteFrom == null)
                {
                    DeleteLocalDirectory(path);
                }
                else if (!m_Abort)
                {
                    // The Xbox forgets an earlier abort when the deletion starts, so one that came
                    // while counting is checked here.
                    deleteFrom.OnDeletingDirectory += OnDeletingDirectory;
                    deleteFrom.OnDeletingFile += OnDeletingFile;
                    try
                    {
                        deleteFrom.DeleteDirectory(path, totalDirectories, totalFiles);
                    }
                    finally
                    {
                        deleteFrom.OnDeletingDirectory -= OnDeletingDirectory;
                        deleteFrom.OnDeletingFile -= OnDeletingFile;
                    }
                }
            }
            catch (Exception)
            {
                if (OnException != null)
                    OnException();
                return;
            }

            if (m_Abort)
            {
                if (OnAborted != null)
                    OnAborted();
            }
            else if (OnFinished != null)
            {
                OnFinished();
            }
        }

        private void DeleteLocalDirectory(string directory)
        {
            foreach (string file in Directory.GetFiles(directory))
            {
                if (m_Abort)
                    return;
                currentItem++;
                if (OnDeletingFile != null)
                    OnDeletingFile(new DeleteEventArgs(Path.GetFileName(file), totalDirectories, totalFiles, currentItem));
                File.Delete(file);
            }

            foreach (string subDirectory in Directory.GetDirectories(directory))
            {
                if (m_Abort)
                    return;
                DeleteLocalDirectory(subDirectory);
            }

            if (m_Abort)
                return;
            currentItem++;
            if (OnDeletingDirectory != null)
                OnDeletingDirectory(new DeleteEventArgs(new DirectoryInfo(directory).Name, totalDirectories, totalFiles, currentItem));
            Directory.Delete(directory);
        }
    }
}
