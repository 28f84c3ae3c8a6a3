using System;
using System.Windows.Forms;

namespace XboxCommander
{
    public class ProgressBars
    {
        /// <summary>
        /// A ProgressBar holds ints, so sizes beyond int.MaxValue are scaled down. Maximum is set
        /// before Value, and Value is kept within 0..Maximum, since a Value outside throws.
        /// </summary>
        public static void Set(ProgressBar bar, long position, long total)
        {
            if (total < 0)
                total = 0;
            while (total > int.MaxValue)
            {
                total >>= 1;
                position >>= 1;
            }
            bar.Maximum = (int)total;
            bar.Value = (int)Math.Max(0, Math.Min(position, total));
        }
    }
}
