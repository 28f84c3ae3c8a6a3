/*
 * Integer indexes given names: image 11 for a folder, and buttons zero to five for connect,
 * disconnect, extract, create, upload and download.
 */
using System.Windows.Forms;

namespace XboxCommander
{
    public class Constants
    {
        public const int IMAGEINDEX_FOLDER = 11;

        public const int BUTTONINDEX_CONNECT = 0;

        public const int BUTTONINDEX_DISCONNECT = 1;

        public const int BUTTONINDEX_EXTRACT = 2;

        public const int BUTTONINDEX_CREATE = 3;

        public const int BUTTONINDEX_UPLOAD = 4;

        public const int BUTTONINDEX_DOWNLOAD = 5;
    }
}
