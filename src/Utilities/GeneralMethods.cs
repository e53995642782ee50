using System;
using System.IO;

namespace MeltaTix.Utilities
{
    /// <summary>
    /// Helpers shared by the whole program: the log file and the time stamp of its lines.
    /// </summary>
    static class GeneralMethods
    {
        /// <summary>
        /// The file that the Trace lines go to from the start, and that "Send log" sends.
        /// </summary>
        public static readonly string LogFile = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MeltaTix", "log.txt");

        /// <summary>
        /// The time prefix of log lines, e.g. "2026-12-13 18:50:39.125".
        /// </summary>
        public static string GenerateTimeStamp()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
        }
    }
}
