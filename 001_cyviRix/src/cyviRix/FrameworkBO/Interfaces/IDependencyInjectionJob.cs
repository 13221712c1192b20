/*
 * Declares a job entry point that receives an IJobHost when it is started.
 */
using ApplicationServer.Interfaces.Jobs;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IDependencyInjectionJob
    {
        void Start(IJobHost jobHost);
    }
}
