/*
 * Send-side twin of the reply history repository. ConsumeSMSHistory takes an SMSSendResponse and
 * an optional callback definition that defaults to null.
 */
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.Util.Notifications.Twilio;
using System;

namespace cyviRix.FrameworkBO.Util.SMSRepository
{
	public interface ISMSSendHistoryRepository
	{
		bool ConsumeSMSHistory(SMSSendResponse smsSendResponse, NotificationEventCallbackDefinition onm = null);
		Guid? CreateSMSHistory();
	}
}
