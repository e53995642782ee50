namespace MeltaTix
{
    /// <summary>
    /// Base of the messages that the download worker takes from its queue.
    /// </summary>
    class WorkerTask
    {
        public enum Type
        {
            CheckAvailableDownload,
            CheckFileAfterDownloading,
            DownloadInfoEnded
        }

        public readonly Type type;

        public WorkerTask(Type type)
        {
            this.type = type;
        }
    }
}
