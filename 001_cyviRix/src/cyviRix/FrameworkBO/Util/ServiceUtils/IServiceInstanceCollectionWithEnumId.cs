/*
 * Finds a T by a T2 id; covariant in T, contravariant in T2.
 */
namespace cyviRix.FrameworkBO.Util.ServiceUtils
{
    public interface IServiceInstanceCollectionWithEnumId<out T, in T2>
    {
        T Find(T2 instanceId);
    }
}
