using System;
using System.Diagnostics;

namespace MeltaTix.Utilities
{
    /// <summary>
    /// Failure reporting: every caught exception goes to the log through here.
    /// </summary>
    static class ExceptionMethods
    {
        /// <summary>
        /// Writes the exception, with its stack trace, to the log with a time stamp.
        /// </summary>
        public static void ErrorReport(Exception e)
        {
            Trace.WriteLine($"{GeneralMethods.GenerateTimeStamp()} Error: {e}");
        }
    }
}
