/*
 * Backs the settings window. It loads the stored application settings into the controls, lets the
 * user change them and writes them back to Properties.Settings.Default. The folder picker and the
 * speed-limit check box write to Settings.Default as soon as they are used. The OK button copies
 * the remaining controls, updates the Windows logon Run entry, closes the window and then asks
 * ApplicationState to serialize. The speed-limit handlers also change DownloadsManager's thread
 * count and run the main window's pause and resume handlers. A separate button queries an update
 * service through ConnectionManager and either hands an update URL to the main window or shows
 * NoUpdateWindow.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using MeltaTix.Properties;
using Microsoft.Win32;
using System.Web.Script.Serialization;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Input;
using MeltaTix.Utilities;

namespace MeltaTix
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : Window
    {
        /// <summary>
        /// Fills each control from Settings.Default so the window opens on the stored values.
        /// </summary>
        public Settings()
        {
            InitializeComponent();

            PathBox.Text = MeltaTix.Properties.Settings.Default.OutDir;
            ThreadsSlider.Value = MeltaTix.Properties.Settings.Default.Threads;
            StartWinCheck.IsChecked = MeltaTix.Properties.Settings.Default.AutomaticAppStart;
            StartInstCheck.IsChecked = MeltaTix.Properties.Settings.Default.AutomaticInstallerLaunch;
            DownloadLimitCheck.IsChecked = MeltaTix.Properties.Settings.Default.DownloadLimit;
            DownloadLimitValue.Text = MeltaTix.Properties.Settings.Default.MaxSpeed.ToString();
            DownloadLimitTimeCheck.IsChecked = MeltaTix.Properties.Settings.Default.DlTimeLimitEnabled;
            DownloadLimitTimeFrom.Text = MeltaTix.Properties.Settings.Default.DlTimeLimitFrom;
            DownloadLimitTimeTo.Text = MeltaTix.Properties.Settings.Default.DlTimeLimitTo;
            var assembly = Assembly.GetExecutingAssembly();
            AssemblyName aName = assembly.GetName();
            System.Version ver = aName.Version;
            VerLbl.Content = ver + " (stable)";
        }

        /// <summary>
        /// Lets the user pick an output folder and accepts it only after a test file can be created
        /// there. The folder goes into Settings.Default.OutDir straight away, not on OK, so Cancel
        /// does not undo it.
        /// </summary>
        private void BrowseBtn_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
            fbd.ShowNewFolderButton = true;
            fbd.RootFolder = Environment.SpecialFolder.MyComputer;
            System.Windows.Forms.DialogResult result = fbd.ShowDialog();


            if (result == System.Windows.Forms.DialogResult.OK)
            {
                FileStream probeStream = null;
                bool accessDenied = false;
                // The probe takes a fresh random name, and FileMode.CreateNew never overwrites, so
                // no file already in the folder is touched.
                string probe = fbd.SelectedPath + @"\" + Path.GetRandomFileName();
                try
                {
                    // If creation throws for any reason, the choice is dropped with a message.
                    probeStream = new FileStream(probe, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None);
                }

                catch (Exception ex)
                {
                    // The flag, not a null stream, marks failure, so the cleanup below runs only
                    // when the probe file was actually created.
                    accessDenied = true;
                    ExceptionMethods.ErrorReport(ex);
                    System.Windows.Forms.MessageBox.Show("Selected location can't be written to. Please choose different location.");
                }

                if (!accessDenied)
                {
                    if (probeStream != null)
                    {
                        probeStream.Close();
                        probeStream.Dispose();
                    }

                    // Loops on IOException until the delete succeeds. Other exception types are
                    // not caught here and leave the handler.
                    while (true)
                    {
                        try
                        {
                            File.Delete(probe);
                        }
                        catch (IOException)
                        {
                            continue;
                        }

                        break;
                    }

                    // Even a writable folder is rejected when its path contains a character from
                    // Path.GetInvalidPathChars, and OutDir then stays unchanged.
                    if (fbd.SelectedPath.IndexOfAny(Path.GetInvalidPathChars()) != -1)
                        System.Windows.Forms.MessageBox.Show("Selected location is invalid. Please choose different location.");
                    else
                    {
                        MeltaTix.Properties.Settings.Default.OutDir = fbd.SelectedPath;
                        PathBox.Text = MeltaTix.Properties.Settings.Default.OutDir;
                    }
                }
            }
        }

        /// <summary>
        /// Copies the controls into Settings.Default, syncs the logon Run entry, closes the window
        /// and then persists application state.
        /// </summary>
        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            using Microsoft.Win32.RegistryKey key =
                               Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\BRADEMEX.com");
            MeltaTix.Properties.Settings.Default.DownloadLimit = DownloadLimitCheck.IsChecked.Value;
            // The settings are written to Settings.Default before Close, so the serialization
            // below sees the new values. An empty or too large speed keeps the previous MaxSpeed.
            if (int.TryParse(DownloadLimitValue.Text, out int maxSpeed))
                MeltaTix.Properties.Settings.Default.MaxSpeed = maxSpeed;
            MeltaTix.Properties.Settings.Default.DlTimeLimitEnabled = DownloadLimitTimeCheck.IsChecked.Value;
            MeltaTix.Properties.Settings.Default.DlTimeLimitFrom = DownloadLimitTimeFrom.Text;
            MeltaTix.Properties.Settings.Default.DlTimeLimitTo = DownloadLimitTimeTo.Text;
            // The slider value is a double. Convert.ToInt32 rounds it to the nearest integer, and
            // halves go to the even number, so 2.5 becomes 2.
            MeltaTix.Properties.Settings.Default.Threads = Convert.ToInt32(ThreadsSlider.Value);
            MeltaTix.Properties.Settings.Default.AutomaticInstallerLaunch = StartInstCheck.IsChecked.Value;

            using Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey
                   ("Software\\Microsoft\\Windows\\CurrentVersion\\Run");

            MeltaTix.Properties.Settings.Default.AutomaticAppStart = StartWinCheck.IsChecked.Value;

            // Windows starts the programs listed under the current user's Run key at logon. The
            // stored command is the base directory plus the AppDomain friendly name, with the
            // -autostart argument appended.
            if (StartWinCheck.IsChecked.Value)
                registryKey.SetValue("BRADEMEX.com Downloader", AppDomain.CurrentDomain.BaseDirectory + AppDomain.CurrentDomain.FriendlyName + " -autostart");
            else if (registryKey.GetValue("BRADEMEX.com Downloader") != null)
                registryKey.DeleteValue("BRADEMEX.com Downloader");

            // The window closes before serialization. A failure during serialization is only
            // traced and reported, and the values already written to Settings.Default stay in
            // place.
            Close();

            try
            {
                Trace.WriteLine($"{GeneralMethods.GenerateTimeStamp()} Serializing application state after saving settings.");
                ApplicationState.Serialize();
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"{GeneralMethods.GenerateTimeStamp()} Serializing application state after saving settings failed.");
                ExceptionMethods.ErrorReport(ex);
            }
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Asks the update service about the running version and compares the stable version it
        /// reports with the executing assembly's version.
        /// </summary>
        private void CheckBtn_Click(object sender, RoutedEventArgs e)
        {
            var assembly = Assembly.GetExecutingAssembly();
            AssemblyName aName = assembly.GetName();
            System.Version ver = aName.Version;
            string url;
            try
            {
                url = ConnectionManager.MakeRequest(AppWindow.ApiStable + ver.ToString().Remove(ver.ToString().Length - 2), "GET", null);
            }
            catch (WebException ex)
            {
                // With no connection to the service the reply has no status, so the Error case
                // below shows.
                ExceptionMethods.ErrorReport(ex);
                url = "{}";
            }
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // JavaScriptSerializer fills AppStatus from the JSON reply by property name, giving
            // status, current_version.version and current_version.url.
            AppStatus results = serializer.Deserialize<AppStatus>(url);
            NoUpdateWindow nuw = new NoUpdateWindow();

            switch (results.status)
            {
                #region Okay
                case "OK":
                    System.Version StableVersion = new System.Version(results.current_version.version);

                    if (ver.CompareTo(StableVersion) == -1) //new update found
                    {
                        Close();
                        Trace.WriteLine($"{GeneralMethods.GenerateTimeStamp()} New version available - {StableVersion}");
                        // The update call is queued on the application dispatcher, so it runs
                        // after this handler returns and after the settings window has closed.
                        Application.Current.Dispatcher.BeginInvoke(
                        DispatcherPriority.Normal,
                        new Action(() =>
                        {
                            AppWindow.instance.Update(results.current_version.url);
                        }));
                    }
                    else //no new update found
                    {
                        nuw.Owner = this;
                        nuw.Icon = this.Icon;
                        nuw.ShowInTaskbar = false;
                        nuw.ShowDialog();
                    }
                    break;
                #endregion 

                #region Error
                // Any status other than OK, including a missing one, shows the same NoUpdateWindow
                // as the up-to-date case.
                default:
                    nuw.Owner = this;
                    nuw.Icon = this.Icon;
                    nuw.ShowInTaskbar = false;
                    nuw.ShowDialog();
                    break;
                    #endregion
            }
        }

        private void SpeedLimitSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        private void DownloadLimitValue_KeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Removes every non-digit and shows a warning, so pasting 12a5 leaves 125. Setting Text
        /// raises this event again, but the cleaned text has no match, so it stops after one pass.
        /// </summary>
        private void DownloadLimitValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Regex.IsMatch(DownloadLimitValue.Text, "[^0-9]"))
            {
                System.Windows.Forms.MessageBox.Show("Please enter only numbers.");
                DownloadLimitValue.Text = Regex.Replace(DownloadLimitValue.Text, "[^0-9]", "");
            }
        }

        /// <summary>
        /// Applies the limit check box at once, without waiting for OK. It stores MaxSpeed and
        /// DownloadLimit and sets the download thread count.
        /// </summary>
        private void DownloadLimitCheck_Click(object sender, RoutedEventArgs e)
        {
            if (int.TryParse(DownloadLimitValue.Text, out int maxSpeed))
                MeltaTix.Properties.Settings.Default.MaxSpeed = maxSpeed;

            // An empty or too large field keeps the previous MaxSpeed, and the checks below use it.
            // The three checks run in order and a later match overrides an earlier one. For
            // example, 50 kB/s can first pick 2 threads (if MaxRate > 102400) and then 1. 500 kB/s
            // gets 2 threads only when MaxRate > 102400; otherwise the thread count stays as it
            // was.
            if (DownloadLimitCheck.IsChecked == true) // limited speed
            {
                // Multiplying by the long 1024L keeps a large MaxSpeed from overflowing int. In
                // effect the test is MaxSpeed >= 1000.
                if (MeltaTix.Properties.Settings.Default.MaxSpeed * 1024L >= 1024 * 1000) // 1000 kB or more
                {
                    DownloadsManager.Instance.ChangeThreads(4);
                }

                if (MeltaTix.Properties.Settings.Default.MaxSpeed * 1024L < 1024 * 1000 && MeltaTix.Properties.Settings.Default.MaxRate > 100 * 1024)
                {
                    DownloadsManager.Instance.ChangeThreads(2);
                }

                if (MeltaTix.Properties.Settings.Default.MaxSpeed * 1024L <= 100 * 1024) // up to 100 kB per second 
                {
                    DownloadsManager.Instance.ChangeThreads(1);
                }

                MeltaTix.Properties.Settings.Default.DownloadLimit = true;
                // Unless the user paused by hand, the main window's pause and resume handlers run
                // back to back with null arguments. A manual pause is left in place.
                if (!AppWindow.manualPause)
                {
                    AppWindow.instance.PauseBtn_Click(null, null);
                    AppWindow.instance.ResumeBtn_Click(null, null);
                }
            }
            else // turning off speed limit
            {
                MeltaTix.Properties.Settings.Default.DownloadLimit = false;
                // With the limit off, the thread count goes back to the slider value, rounded the
                // same way as in OkBtn_Click.
                DownloadsManager.Instance.ChangeThreads(Convert.ToInt32(ThreadsSlider.Value));
                
                if (!AppWindow.manualPause)
                {
                    AppWindow.instance.PauseBtn_Click(null, null);
                    AppWindow.instance.ResumeBtn_Click(null, null);
                }
            }
        }

        private void DownloadLimitTimeCheck_Click(object sender, RoutedEventArgs e)
        {
            // Checking or unchecking the time-limit box forces the speed-limit box on and reruns
            // its handler, so MaxSpeed and the thread count are applied again.
            DownloadLimitCheck.IsChecked = true;
            DownloadLimitCheck_Click(sender, e);
        }

        private void SendLogBtn_Click(object sender, RoutedEventArgs e)
        {
            // Opens ErrorWindow as a modal dialog centered on this window. closeAfterSend is
            // false, so the dialog does not close itself after sending.
            ErrorWindow ew = new ErrorWindow(true);
            ew.winText.Text = "You can send us your log file to help improve the BRADEMEX Downloader's stability and performance.";
            ew.ShowInTaskbar = false;
            ew.closeAfterSend = false;
            ew.Icon = this.Icon;
            ew.Owner = this;
            ew.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ew.ShowDialog();
        }
    }
}
