/*
 * Declares covariant lookup of T by a Guid instance id, with a separate FindDefault.
 */
using System;

namespace cyviRix.FrameworkBO.Interfaces.Util.ServiceUtils
{
    public interface IInstanceTypeAsGuidIdFactory<out T>
    {
        T Find(Guid instanceId);

        T FirstOrDefault(Guid instanceId);

        T FindDefault();
    }
}
