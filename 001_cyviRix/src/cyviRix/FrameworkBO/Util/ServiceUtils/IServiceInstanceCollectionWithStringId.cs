/*
 * Covariant in T: Find returns the instance for a string id.
 */
using cyviRix.Framework.Interfaces;

using System.Collections.Concurrent;

namespace cyviRix.FrameworkBO.Util.ServiceUtils
{
	public interface IServiceInstanceCollectionWithStringId<out T>
	{
		T Find(string instanceId);
	}
}
