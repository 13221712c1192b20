using cyviRix.FrameworkBO.Services.Partner.Statements.Models;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.Partner.Statements.Interfaces
{
	/// <summary>
	/// The most basic version of creating a statement xml file
	/// </summary>
	public interface IPartnerStatementCreateStatementXmlFile
	{
		/// <summary>
		/// Builds the statement XML for the given responsible parties and one integration partner,
		/// returning the request that tracks the work.
		/// </summary>
		PartnerStatementCreationRequest CreateStatementXmlFile(IEnumerable<string> responsiblePartyExternalIds, Guid integrationPartnerUid);
	}
}
