/*
 * Exposes the STA scheduler singleton. Each read returns the current instance, which may be a
 * newly created one after garbage collection.
 */
using System.Threading.Tasks;

namespace CloudStorageService.DesktopExtension
{
    internal class ThreadExternal : IThreadExternal
    {
        public TaskScheduler STATaskScheduler
        {
            get { return CloudStorageService.DesktopExtension.STATaskScheduler.Instance; }
        }
    }
}
