/*
 * Declares covariant lookup of an instance of T by a string id.
 */
namespace cyviRix.FrameworkBO.Interfaces.Util.ServiceUtils
{
    public interface IServiceInstanceCollectionWithStringId<out T>
    {
        T Find(string instanceId);
    }
}
