/*
 * Holds a named item's place within a run of directories and files: the constructor fills the four
 * fields, each property reads or replaces one of them, and TotalItems is worked out from the two
 * totals on every read.
 */
namespace MHXboxLib
{
    #region ContainrAlike Classes
    public class DeleteEventArgs
    {




        int m_totalDirectories = 0;
        int m_totalFiles = 0;
        int m_currentItem = 0;
        string m_name = null;



        /// <summary>
        /// No check is made here, so null names and negative counts are stored just as given.
        /// </summary>
        public DeleteEventArgs(string name, int totalDirectories, int totalFiles, int currentItem)
        {




            m_totalDirectories = totalDirectories;
            m_totalFiles = totalFiles;
            m_currentItem = currentItem;

            m_name = name;
        }



        #region Properties
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }


        public int TotalDirectories
        {
            get { return m_totalDirectories; }
            set { m_totalDirectories = value; }
        }

        public int TotalFiles
        {
            get { return m_totalFiles; }
            set { m_totalFiles = value; }
        }


        public int CurrentItem
        {
            get { return m_currentItem; }
            set { m_currentItem = value; }
        }

        /// <summary>
        /// The directory and file totals together.
        /// </summary>
        public int TotalItems
        {
            // Computed on each read, so any change through the setters shows at once; 3
            // directories and 5 files give 8.
            get { return m_totalDirectories + m_totalFiles; }
        }

        #endregion




    }
    #endregion
}
