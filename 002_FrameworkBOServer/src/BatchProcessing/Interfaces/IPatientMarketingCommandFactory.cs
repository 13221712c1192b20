/*
 * Declares creating an ICommandWithActionResult from a BatchProcessStagingRequest.
 */
using FrameworkBO.Server.BatchProcessing.Models;
using cyviRix.Framework.Util;

namespace FrameworkBO.Server.BatchProcessing.Interfaces
{
	public interface IPatientMarketingCommandFactory
	{
		ICommandWithActionResult CreateSendNotificationsToPatientCommand(BatchProcessStagingRequest batchProcessStagingRequest);
	}
}
