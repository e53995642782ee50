/*
 * The main window sends each user action to OAuthRequests or DownloadsManager and turns the JSON
 * reply's "status" into a line of text. ReadReply makes every reply a dictionary, so each handler
 * only switches on "status". The constructor binds the list to DownloadsManager's own Downloads
 * list, which download threads change in place, and a one-second timer redraws it. Sign-in stores
 * the time pair that later signed requests read; Pause and Resume set manualPause and pass the
 * call on to DownloadsManager.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Threading;
using MeltaTix.Utilities;
using OAuth;

namespace MeltaTix
{
    /// <summary>
    /// The main window: sign-in, the signed-in user, a game title to download, and the downloads
    /// with Pause, Resume and Settings.
    /// </summary>
    public partial class AppWindow : Window
    {
        /// <summary>
        /// Set by the constructor, so it holds the last AppWindow created.
        /// </summary>
        public static AppWindow instance;

        /// <summary>
        /// The settings' consumer pair, encrypted for the current user.
        /// </summary>
        public static readonly byte[] consumerKey = EncryptionMethods.EncryptStringToBytes(Properties.Settings.Default.ConsumerKey);
        public static readonly byte[] consumerSecret = EncryptionMethods.EncryptStringToBytes(Properties.Settings.Default.ConsumerSecret);

        /// <summary>
        /// The timestamp taken at sign-in and when it was taken, for OAuthRequests.GetCurrentTimestamp.
        /// </summary>
        public static long timeStamp;
        public static DateTime timeReceivedtimeStamp;

        /// <summary>
        /// The version check's URL, to which the running version is appended.
        /// </summary>
        public static string ApiStable = Properties.Settings.Default.ApiStable;

        /// <summary>
        /// True while the user has paused the downloads.
        /// </summary>
        public static bool manualPause;

        /// <summary>
        /// Downloads is a plain List and raises no change events, so Done and Status, changed on
        /// download threads, only show when the items are refreshed. The DispatcherTimer ticks on
        /// the UI thread.
        /// </summary>
        private readonly DispatcherTimer refreshTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };

        public AppWindow()
        {
            InitializeComponent();
            instance = this;
            DownloadsList.ItemsSource = DownloadsManager.Instance.Downloads;
            refreshTimer.Tick += (sender, e) => DownloadsList.Items.Refresh();
            refreshTimer.Start();
            // The user-details request is made synchronously, so the window's construction waits
            // for the reply.
            ShowUser();
        }

        /// <summary>
        /// Reads the status and the other values of a JSON reply; an empty or broken reply has none.
        /// </summary>
        private static Dictionary<string, object> ReadReply(string reply)
        {
            try
            {
                // A null result becomes an empty dictionary, so callers can always use TryGetValue
                // and never need a null check.
                return new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(reply) ?? new Dictionary<string, object>();
            }
            catch (ArgumentException)
            {
                // Invalid JSON makes JavaScriptSerializer throw ArgumentException; other exception
                // types still reach the caller.
                return new Dictionary<string, object>();
            }
        }

        /// <summary>
        /// Shows who is signed in; the Registry status means nobody is.
        /// </summary>
        private void ShowUser()
        {
            Dictionary<string, object> reply = ReadReply(OAuthRequests.Instance.GetUserDetails());
            reply.TryGetValue("status", out object status);
            // A missing or non-string status gives null here and falls to the default message.
            switch (status as string)
            {
                case "OK":
                    UserText.Text = "Signed in as " + reply["email"];
                    break;
                case "Registry":
                    UserText.Text = "Not signed in.";
                    break;
                default:
                    UserText.Text = "Could not connect to the service.";
                    break;
            }
        }

        private void SignInBtn_Click(object sender, RoutedEventArgs e)
        {
            ReadReply(OAuthRequests.Instance.GetOauthAuthorization(EmailBox.Text, PasswordBox.Password)).TryGetValue("status", out object status);
            switch (status as string)
            {
                case "OK":
                    // The timestamp is taken locally, in Unix seconds, after the OK arrives. It is
                    // paired with the local time below, so that a later timestamp can be derived
                    // from the time elapsed since.
                    timeStamp = Convert.ToInt64(new OAuthBase().GenerateTimeStamp());
                    timeReceivedtimeStamp = DateTime.Now;
                    StatusText.Text = "Signed in.";
                    ShowUser();
                    break;
                case "Credentials":
                    StatusText.Text = "Wrong email or password.";
                    break;
                default:
                    StatusText.Text = "Could not connect to the service.";
                    break;
            }
        }

        private void DownloadBtn_Click(object sender, RoutedEventArgs e)
        {
            string title = TitleBox.Text.Trim();
            string status;
            try
            {
                // Both the request and AddGame's parsing sit inside the try, so any exception from
                // either shows the connection message. A status other than the three named ones,
                // such as "ProtocolError" from ConnectionManager, gets the same message.
                status = DownloadsManager.Instance.AddGame(title, OAuthRequests.Instance.GetGameDetails(title));
            }
            catch (Exception ex)
            {
                ExceptionMethods.ErrorReport(ex);
                status = "Connection";
            }

            switch (status)
            {
                case "OK":
                    StatusText.Text = "Added the files of " + title + ".";
                    break;
                case "NotFound":
                    StatusText.Text = "No game is called " + title + ".";
                    break;
                case "Registry":
                    StatusText.Text = "Sign in first.";
                    break;
                default:
                    StatusText.Text = "Could not connect to the service.";
                    break;
            }

            // Redraws at once, so the new files show without waiting for the next timer tick.
            DownloadsList.Items.Refresh();
        }

        public void PauseBtn_Click(object sender, RoutedEventArgs e)
        {
            // The flag is set before the downloads are paused, and Resume clears it first too, so
            // other code that reads it sees the user's choice as soon as the call begins.
            manualPause = true;
            DownloadsManager.Instance.Pause();
        }

        public void ResumeBtn_Click(object sender, RoutedEventArgs e)
        {
            manualPause = false;
            DownloadsManager.Instance.Resume();
        }

        private void SettingsBtn_Click(object sender, RoutedEventArgs e)
        {
            new Settings { Owner = this }.ShowDialog();
        }

        /// <summary>
        /// Downloads the installer at url, starts it and closes the program.
        /// </summary>
        public void Update(string url)
        {
            try
            {
                // The file takes the last segment of the URL's path as its name, in the temp
                // folder; a file already there with that name is overwritten.
                string path = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(url).LocalPath));
                using (var client = new WebClient())
                {
                    client.DownloadFile(url, path);
                }

                Trace.WriteLine($"{GeneralMethods.GenerateTimeStamp()} Starting the update {path}");
                Process.Start(path);
                // Reached only after Process.Start returns; if the download or the start throws,
                // the program stays open and shows the failure instead.
                Application.Current.Shutdown();
            }
            catch (Exception e)
            {
                ExceptionMethods.ErrorReport(e);
                StatusText.Text = "The update could not be downloaded.";
            }
        }
    }
}
