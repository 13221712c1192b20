/*
 * Declares order linking for a document context, and a query by patient Guid and accession number
 * that returns a list of orders; both take an optional visit date that defaults to null.
 */
using System;
using System.Collections.Generic;
using FrameworkBO.Server.AiDocumentLinking.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Server.AiDocumentLinking.Interfaces
{
	public interface IAidlOrderLinkingService
	{
		void LinkMatchingOrders(ObjectContext objectContext, AidlDocumentContext documentContext, DateTime? visitDate = null);

		IList<AIdlObservationOrderDto> GetSortedListOfOrders(Guid patientId, string accessionNumber,
			DateTime? visitDate = null);
	}
}
