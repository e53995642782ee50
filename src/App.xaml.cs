using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using MeltaTix.Utilities;

namespace MeltaTix
{
    /// <summary>
    /// The application: sends the Trace lines to the log file from the start, then opens AppWindow.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(GeneralMethods.LogFile));
            Trace.Listeners.Add(new TextWriterTraceListener(GeneralMethods.LogFile));
            Trace.AutoFlush = true;
            Trace.WriteLine($"{GeneralMethods.GenerateTimeStamp()} Started {string.Join(" ", e.Args)}");

            if (string.IsNullOrEmpty(MeltaTix.Properties.Settings.Default.OutDir))
                MeltaTix.Properties.Settings.Default.OutDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");

            base.OnStartup(e);
        }
    }
}
