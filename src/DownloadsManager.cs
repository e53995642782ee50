using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Hashing;
using System.Linq;
using System.Net;
using System.Threading;
using System.Web.Script.Serialization;
using MeltaTix.Utilities;

namespace MeltaTix
{
    /// <summary>
    /// Singleton that owns the downloads and the worker, one thread that takes WorkerTask messages
    /// from a queue one at a time. Each download runs on a thread of its own.
    /// </summary>
    class DownloadsManager
    {
        public static DownloadsManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// All the files handed over, in the order they came. Locked while read or changed.
        /// </summary>
        public readonly List<DownloadInfo> Downloads = new List<DownloadInfo>();

        private readonly BlockingCollection<WorkerTask> tasks = new BlockingCollection<WorkerTask>();

        /// <summary>
        /// Open while downloads may run; closed by Pause.
        /// </summary>
        private readonly ManualResetEvent running = new ManualResetEvent(true);

        private int threads = Properties.Settings.Default.Threads;

        private readonly object _locker = new object();

        /// <summary>
        /// When the bytes let through so far under the speed limit have had their time.
        /// </summary>
        private DateTime limitClock = DateTime.MinValue;

        private DownloadsManager()
        {
            new Thread(Work) { IsBackground = true, Name = "Worker" }.Start();
        }

        /// <summary>
        /// The downloads as JSON, sent with every request.
        /// </summary>
        public string DownloadsToJson()
        {
            lock (Downloads)
            {
                return new JavaScriptSerializer().Serialize(Downloads);
            }
        }

        /// <summary>
        /// Sets how many files download at once and starts waiting ones if there is room now.
        /// </summary>
        public void ChangeThreads(int count)
        {
            Trace.WriteLine($"{GeneralMethods.GenerateTimeStamp()} Downloading {count} files at once.");
            threads = count;
            tasks.Add(new WorkerTaskCheckAvailableDownload());
        }

        /// <summary>
        /// Hands over one DownloadInfo for each file of the game details' reply and returns the
        /// reply's status.
        /// </summary>
        public string AddGame(string gameTitle, string details)
        {
            var game = new JavaScriptSerializer().Deserialize<GameDetails>(details);
            if (game.status == "OK")
            {
                lock (Downloads)
                {
                    foreach (DownloadInfo file in game.files)
                    {
                        file.Title = gameTitle;
                        Downloads.Add(file);
                    }
                }

                tasks.Add(new WorkerTaskCheckAvailableDownload());
            }

            return game.status;
        }

        /// <summary>
        /// Stops the running downloads where they are.
        /// </summary>
        public void Pause()
        {
            Trace.WriteLine($"{GeneralMethods.GenerateTimeStamp()} Downloads paused.");
            running.Reset();
        }

        /// <summary>
        /// Lets the paused downloads run again and starts waiting ones.
        /// </summary>
        public void Resume()
        {
            Trace.WriteLine($"{GeneralMethods.GenerateTimeStamp()} Downloads resumed.");
            running.Set();
            tasks.Add(new WorkerTaskCheckAvailableDownload());
        }

        /// <summary>
        /// Whether the speed limit is in force at the given time: DownloadLimit, and when
        /// DlTimeLimitEnabled only from DlTimeLimitFrom up to DlTimeLimitTo. A window such as
        /// 22:00 to 06:00 passes midnight. A time that doesn't read keeps the limit on all day.
        /// </summary>
        internal static bool SpeedLimitActive(DateTime now)
        {
            var settings = Properties.Settings.Default;
            if (!settings.DownloadLimit)
                return false;
            if (!settings.DlTimeLimitEnabled)
                return true;

            if (!TimeSpan.TryParse(settings.DlTimeLimitFrom, out TimeSpan from) || !TimeSpan.TryParse(settings.DlTimeLimitTo, out TimeSpan to))
                return true;
            TimeSpan time = now.TimeOfDay;
            return from <= to ? time >= from && time < to : time >= from || time < to;
        }

        /// <summary>
        /// Whether the file's CRC-32 is the one in the CRC reply, e.g. {"status":"OK","crc":"CBF43926"}.
        /// </summary>
        internal static bool CrcMatches(string path, string reply)
        {
            var details = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(reply);
            var crc = new Crc32();
            using (FileStream stream = File.OpenRead(path))
            {
                crc.Append(stream);
            }

            return details?.TryGetValue("crc", out object expected) == true
                && string.Equals(crc.GetCurrentHashAsUInt32().ToString("X8"), expected as string, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The worker: takes the messages from the queue one at a time.
        /// </summary>
        private void Work()
        {
            foreach (WorkerTask task in tasks.GetConsumingEnumerable())
            {
                try
                {
                    switch (task.type)
                    {
                        case WorkerTask.Type.CheckAvailableDownload:
                            StartWaitingDownloads();
                            break;
                        case WorkerTask.Type.DownloadInfoEnded:
                            DownloadInfo ended = ((WorkerTaskDownloadInfoEnded)task).downloadInfo;
                            if (ended.Status == DownloadInfo.State.Downloaded)
                                tasks.Add(new WorkerTaskCheckFileAfterDownloading(ended));
                            tasks.Add(new WorkerTaskCheckAvailableDownload());
                            break;
                        case WorkerTask.Type.CheckFileAfterDownloading:
                            CheckFile(((WorkerTaskCheckFileAfterDownloading)task).downloadInfo);
                            break;
                    }
                }
                catch (Exception e)
                {
                    ExceptionMethods.ErrorReport(e);
                }
            }
        }

        /// <summary>
        /// Starts waiting downloads while fewer than the thread count run.
        /// </summary>
        private void StartWaitingDownloads()
        {
            lock (Downloads)
            {
                foreach (DownloadInfo info in Downloads.Where(d => d.Status == DownloadInfo.State.Waiting))
                {
                    if (Downloads.Count(d => d.Status == DownloadInfo.State.Downloading) >= threads)
                        break;

                    info.Status = DownloadInfo.State.Downloading;
                    new Thread(() => Download(info)) { IsBackground = true, Name = info.Name }.Start();
                }
            }
        }

        /// <summary>
        /// Gets the file's link and saves the file into OutDir, in a folder named after the game,
        /// then queues DownloadInfoEnded.
        /// </summary>
        private void Download(DownloadInfo info)
        {
            try
            {
                Trace.WriteLine($"{GeneralMethods.GenerateTimeStamp()} Downloading {info.Title} file {info.Number}.");
                string reply = info.Extra
                    ? OAuthRequests.Instance.GetExtraDetails(info.Title, info.Number)
                    : OAuthRequests.Instance.GetInstallerDetails(info.Title, info.Number);
                var link = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(reply);
                if ((string)link["status"] != "OK")
                    throw new WebException("No link for " + info.Name + ": " + reply);

                info.Path = Path.Combine(Properties.Settings.Default.OutDir, info.Title, info.Name);
                Directory.CreateDirectory(Path.GetDirectoryName(info.Path));
                info.Done = 0;

                using (WebResponse response = WebRequest.Create((string)link["url"]).GetResponse())
                using (Stream input = response.GetResponseStream())
                using (FileStream output = File.Create(info.Path))
                {
                    var buffer = new byte[16384];
                    var measured = Stopwatch.StartNew();
                    long measuredBytes = 0;
                    int read;
                    while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        running.WaitOne();
                        output.Write(buffer, 0, read);
                        info.Done += read;
                        Throttle(read);

                        measuredBytes += read;
                        if (measured.Elapsed.TotalSeconds >= 1)
                        {
                            int rate = (int)(measuredBytes / measured.Elapsed.TotalSeconds);
                            if (rate > Properties.Settings.Default.MaxRate)
                                Properties.Settings.Default.MaxRate = rate;
                            measuredBytes = 0;
                            measured.Restart();
                        }
                    }
                }

                info.Status = DownloadInfo.State.Downloaded;
            }
            catch (Exception e)
            {
                ExceptionMethods.ErrorReport(e);
                info.Status = DownloadInfo.State.Failed;
            }

            tasks.Add(new WorkerTaskDownloadInfoEnded(info));
        }

        /// <summary>
        /// While the speed limit is in force, holds the calling download back so that all the
        /// running downloads together keep to MaxSpeed kB/s.
        /// </summary>
        private void Throttle(int bytes)
        {
            if (!SpeedLimitActive(DateTime.Now))
                return;

            TimeSpan wait;
            lock (_locker)
            {
                DateTime now = DateTime.UtcNow;
                if (limitClock < now)
                    limitClock = now;
                limitClock += TimeSpan.FromSeconds(bytes / (Math.Max(1, Properties.Settings.Default.MaxSpeed) * 1024.0));
                wait = limitClock - now;
            }

            Thread.Sleep(wait);
        }

        /// <summary>
        /// Checks the downloaded file's CRC-32 against the service's. A match marks it verified
        /// and starts an installer when AutomaticInstallerLaunch is set; a mismatch marks it failed.
        /// </summary>
        private void CheckFile(DownloadInfo info)
        {
            if (CrcMatches(info.Path, OAuthRequests.Instance.GetCrcDetails(info.Title, info.Number)))
            {
                info.Status = DownloadInfo.State.Verified;
                Trace.WriteLine($"{GeneralMethods.GenerateTimeStamp()} {info.Path} verified.");
                if (Properties.Settings.Default.AutomaticInstallerLaunch && !info.Extra)
                    Process.Start(info.Path);
            }
            else
            {
                info.Status = DownloadInfo.State.Failed;
                Trace.WriteLine($"{GeneralMethods.GenerateTimeStamp()} {info.Path} failed its CRC check.");
            }
        }

        /// <summary>
        /// The game details' reply, as JavaScriptSerializer reads it.
        /// </summary>
        private class GameDetails
        {
            public string status;
            public List<DownloadInfo> files;
        }

        #region Singleton
        private static DownloadsManager instance = new DownloadsManager();
        #endregion
    }
}
