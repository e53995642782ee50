namespace MeltaTix
{
    /// <summary>
    /// One file to download: a game's installer or extra, and how far it has come.
    /// </summary>
    class DownloadInfo
    {
        public enum State
        {
            Waiting,
            Downloading,
            Downloaded,
            Verified,
            Failed
        }

        public string Title { get; set; }
        public string Number { get; set; }
        public string Name { get; set; }
        public bool Extra { get; set; }
        public long Size { get; set; }
        public long Done { get; set; }
        public State Status { get; set; }

        /// <summary>
        /// Where the file is saved, once its download has started.
        /// </summary>
        public string Path { get; set; }
    }
}
