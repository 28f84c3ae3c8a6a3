/*
 * Orders MHXisoFileEntry objects by Name with culture-sensitive string comparison; any other
 * argument type makes the cast throw.
 */
using System.Collections;

namespace MHXboxLib;

internal class MHXisoComparer : IComparer
{
    public int Compare(object x, object y)
    {
        return string.Compare(((MHXisoFileEntry)x).Name, ((MHXisoFileEntry)y).Name);
    }
}
