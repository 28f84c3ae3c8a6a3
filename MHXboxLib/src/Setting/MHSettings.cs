using System;

namespace MHXboxLib.Setting
{
    /// <summary>
    /// The program's options, written to the settings file as XML.
    /// </summary>
    [Serializable]
    public class MHSettings
    {
        /// <summary>
        /// "1" takes the name offered for an extracted image from its XBE, "0" from the file name.
        /// </summary>
        public string GetXbe = "1";

        /// <summary>
        /// Extracting onto an Xbox uses its boost mode when the Xbox supports it.
        /// </summary>
        public bool UseBoostMode = true;

        /// <summary>
        /// Deleting a folder counts its items first, so the progress shows the totals.
        /// </summary>
        public bool CalculateTotalItemsDelete = true;
    }
}
