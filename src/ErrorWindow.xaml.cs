using System.Diagnostics;
using System.IO;
using System.Windows;
using MeltaTix.Utilities;

namespace MeltaTix
{
    /// <summary>
    /// Sends a comment, with the log file when asked, through OAuthRequests.SendDebugFile.
    /// </summary>
    public partial class ErrorWindow : Window
    {
        /// <summary>
        /// Whether a successful send closes the window.
        /// </summary>
        public bool closeAfterSend;

        private readonly bool sendLog;

        public ErrorWindow(bool sendLog)
        {
            InitializeComponent();
            this.sendLog = sendLog;
        }

        private void SendBtn_Click(object sender, RoutedEventArgs e)
        {
            string report = string.Empty;
            if (sendLog && File.Exists(GeneralMethods.LogFile))
            {
                // The trace listener keeps the log open for writing.
                using (var reader = new StreamReader(new FileStream(GeneralMethods.LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    report = reader.ReadToEnd();
                }
            }

            string result = OAuthRequests.Instance.SendDebugFile(CommentBox.Text, report);
            Trace.WriteLine($"{GeneralMethods.GenerateTimeStamp()} Sending the log: {result}");
            if (result == "success")
            {
                ResultText.Text = "Sent. Thank you.";
                if (closeAfterSend)
                    Close();
            }
            else
            {
                ResultText.Text = "Sending failed.";
            }
        }
    }
}
