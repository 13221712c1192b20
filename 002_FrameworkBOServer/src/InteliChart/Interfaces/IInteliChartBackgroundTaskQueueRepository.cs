/*
 * Reads the IcBackgroundTaskQueue entries through a given ObjectContext.
 */
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System.Collections.Generic;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
	public interface IInteliChartBackgroundTaskQueueRepository
	{
		IEnumerable<IcBackgroundTaskQueue> GetBackgroundTaskQueue(ObjectContext objectContext);
	}
}
