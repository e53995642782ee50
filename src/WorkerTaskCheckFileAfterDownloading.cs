/*
 * Worker task tagged CheckFileAfterDownloading that carries the DownloadInfo it was constructed
 * with in a public field.
 */
namespace MeltaTix
{
    class WorkerTaskCheckFileAfterDownloading : WorkerTask
    {
        public DownloadInfo downloadInfo;
        public WorkerTaskCheckFileAfterDownloading(DownloadInfo info) : base(Type.CheckFileAfterDownloading)
        {
            this.downloadInfo = info;
        }
    }
}
