/*
 * Worker task tagged DownloadInfoEnded that carries the DownloadInfo passed to its constructor in
 * a public field.
 */
namespace MeltaTix
{
    class WorkerTaskDownloadInfoEnded : WorkerTask
    {
        public DownloadInfo downloadInfo;
        public WorkerTaskDownloadInfoEnded(DownloadInfo info) : base(Type.DownloadInfoEnded)
        {
            this.downloadInfo = info;
        }
    }
}
