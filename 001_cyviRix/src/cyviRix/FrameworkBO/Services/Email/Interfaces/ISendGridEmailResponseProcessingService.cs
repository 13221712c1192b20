/*
 * Parses provider webhook payloads, either as a whole packet or as a single response with a note
 * and modifier.
 */
using System;
using cyviRix.FrameworkBO.Services.Email.Models;

namespace cyviRix.FrameworkBO.Services.Email.Interfaces {
	public interface ISendGridEmailResponseProcessingService {
		void ProcessResponsePacket(String sendGridWebHookResponsePacket);
		ISendGridWebHookResponse ProcessSingleResponse(String sendGridWebHookResponseString, string note, Guid modifiedByUid);
	}
}
