using System.Diagnostics;
using MeltaTix.Utilities;

namespace MeltaTix
{
    /// <summary>
    /// Keeps the state of the application across restarts.
    /// </summary>
    static class ApplicationState
    {
        /// <summary>
        /// Saves the user settings so that they survive a restart.
        /// </summary>
        public static void Serialize()
        {
            Properties.Settings.Default.Save();
            Trace.WriteLine($"{GeneralMethods.GenerateTimeStamp()} Settings saved.");
        }
    }
}
