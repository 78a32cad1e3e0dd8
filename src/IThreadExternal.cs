/*
 * Supplies the scheduler for work that needs an STA thread.
 */
using System.Threading.Tasks;

namespace CloudStorageService
{
    public interface IThreadExternal
    {
        TaskScheduler STATaskScheduler { get; }
    }
}
