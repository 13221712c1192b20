/*
 * Exposes a read-only string InstanceId for a service instance.
 */
namespace cyviRix.FrameworkBO.Util.ServiceUtils
{
    public interface IServiceInstanceWithInstanceId
    {
        string InstanceId { get; }
    }

}
