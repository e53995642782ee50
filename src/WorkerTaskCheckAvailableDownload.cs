/*
 * Worker task with no payload, tagged CheckAvailableDownload through the base constructor.
 */
namespace MeltaTix
{
    class WorkerTaskCheckAvailableDownload : WorkerTask
    {
        public WorkerTaskCheckAvailableDownload() : base(Type.CheckAvailableDownload)
        {
        }
    }
}
