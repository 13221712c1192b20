/*
 * Builds the command that sends notifications to patients from a batch staging request.
 */
using cyviRix.Framework.Util;
using FrameworkBO.Server.BatchProcessing.Models;

namespace cyviRix.FrameworkBO.Services.BatchProcessing.Interfaces {
	public interface IPatientMarketingCommandFactory {     
		ICommandWithActionResult CreateSendNotificationsToPatientCommand(BatchProcessStagingRequest batchProcessStagingRequest);     
	}
}
