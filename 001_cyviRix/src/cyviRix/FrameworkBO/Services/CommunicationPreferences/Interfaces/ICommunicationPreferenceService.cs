/*
 * Returns one person's communication preferences with respect to a given integration partner.
 */
using System;
using cyviRix.FrameworkBO.Services.CommunicationPreferences.Models;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.CommunicationPreferences.Interfaces {
	public interface ICommunicationPreferenceService {
		CommunicationPreferenceDto Read(Guid personUid, Guid integrationPartnerUid);     
	}
}
