/*
 * ConsumeSMSReply takes a parsed SMSReplyResponse and returns a bool, and CreateSMSReplyHistory
 * yields a Guid or null.
 */
using System;
using cyviRix.FrameworkBO.Util.SMSServices;

namespace cyviRix.FrameworkBO.Util.SMSRepository
{
	public interface ISMSReplyHistoryRepository
	{
		bool ConsumeSMSReply(SMSReplyResponse smsReplyResponse);
		Guid? CreateSMSReplyHistory();
	}
}
