/*
 * Links a document's attachment group to observation orders that carry the accession numbers
 * extracted from the document. For each accession number it queries the patient's matching orders
 * within a visit-date window through Dapper and ranks them by result status. It then links only
 * the top-ranked order by creating a RelAttachmentGroup in the caller's ObjectContext. This class
 * creates the link objects but does not save them.
 */
using Dapper;
using FrameworkBO.Server.AiDocumentLinking.Interfaces;
using FrameworkBO.Server.AiDocumentLinking.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace FrameworkBO.Server.AiDocumentLinking.Services
{
    public class AidlOrderLinkingService : IAidlOrderLinkingService
    {
        /// <summary>
        /// Matches orders that have result status 1 through 7, are not deleted or cancelled, and
        /// whose visit date falls between StartDate and EndDate inclusive. Reads use NOLOCK.
        /// </summary>
        private const string SELECT_ORDERS_BY_ACCESSION_NUMBER_SQL = @"SELECT
                oo.ObservationOrderUid as ObservationOrderId,
                oo.PatientUid as PatientId,
                oo.ResultStatusID,
                oo.CyvirixAccessionNumber as AccessionNumber,
                v.VisitUid as VisitId,
                v.VisitDate
            FROM
                ObservationOrder oo WITH(NOLOCK)
            INNER JOIN Visit v WITH(NOLOCK)
                ON v.VisitUid = oo.VisitUid
            WHERE oo.PatientUid = @PatientId
                AND CyvirixAccessionNumber = @AccessionNumber
                AND oo.ResultStatusID >= 1 AND oo.ResultStatusID <= 7
                AND oo.IsDelete = 0
                AND oo.Cancel = 0
                AND v.VisitDate >= @StartDate AND v.VisitDate <= @EndDate";

        private readonly IAppServerDbContext _dbContextProvider;
        private readonly IAiDocumentLinkingLogger _logger;

        public AidlOrderLinkingService(IAppServerDbContext dbContextProvider, IAiDocumentLinkingLogger logger)
        {
            _dbContextProvider = dbContextProvider;
            _logger = logger;
        }
        public void LinkMatchingOrders(ObjectContext objectContext, AidlDocumentContext documentContext, DateTime? visitDate)
        {
            // Without attachment group metadata there is nothing to link orders to, so the method
            // returns before querying.
            if (documentContext.MessageAAMetaData == null || documentContext.MessageAAMetaData.AttachmentGroupUid == Guid.Empty)
            {
                return;
            }

            // A null Summary makes this list null, which is handled by the check below.
            var accessionNumbers = documentContext.Summary?.AccessionNumbers.ToList();
            if (accessionNumbers == null || accessionNumbers.Count == 0)
            {
                return;
            }

            // Each accession number is handled on its own. A number that matches no order is
            // skipped without logging.
            foreach (string accessionNumber in accessionNumbers)
            {
                var orders = GetSortedListOfOrders(documentContext.MessageAAMetaData.PatientUid, accessionNumber, visitDate);
                if (orders.Count == 0)
                {
                    continue;
                }

                // Only the first order after sorting is linked for each accession number.
                LinkOrder(objectContext, orders.First(), documentContext, accessionNumber);
            }
        }

        public IList<AIdlObservationOrderDto> GetSortedListOfOrders(Guid patientId, string accessionNumber, DateTime? visitDate)
        {
            var orders = GetObservationOrdersForPatientByAccessionNumber(patientId, accessionNumber, visitDate);
            if (orders.Count == 0)
            {
                return new List<AIdlObservationOrderDto>();
            }

            return SortOrders(orders);
        }

        private IList<AIdlObservationOrderDto> GetObservationOrdersForPatientByAccessionNumber(Guid patientId, string accessionNumber, DateTime? visitDate)
        {
            // A null visit date falls back to today at midnight.
            var visitDateValue = visitDate ?? DateTime.Today;

            using (var connection = new SqlConnection(_dbContextProvider.DBContext.ConnectString))
            {
                // The window runs from 30 days before the visit date to 2 days after it. For a
                // visit on day D, orders whose visit date is between D-30 and D+2 match.
                var startDate = visitDateValue.Subtract(TimeSpan.FromDays(30));
                var endDate = visitDateValue.Add(TimeSpan.FromDays(2));
                var parameters = new { PatientId = patientId, AccessionNumber = accessionNumber, StartDate = startDate, EndDate = endDate };
                return connection.Query<AIdlObservationOrderDto>(SELECT_ORDERS_BY_ACCESSION_NUMBER_SQL, parameters).ToList();
            }
        }

        /// <summary>
        /// Statuses 1 to 6 sort first, in descending order, and status 7 sorts after them. For
        /// example, statuses 7, 2 and 5 become 5, 2, 7: 5 and 2 are both in 1 to 6 and go high to
        /// low, and 7 falls after both.
        /// </summary>
        private IList<AIdlObservationOrderDto> SortOrders(IList<AIdlObservationOrderDto> orders)
        {
            List<AIdlObservationOrderDto> list = orders.Where(o => o.ResultStatusID >= 1 && o.ResultStatusID <= 7).ToList();
            list.RemoveAll(o => o.ResultStatusID < 1 || o.ResultStatusID > 7);
            list.Sort((a, b) =>
            {
                bool flag1 = a.ResultStatusID >= 1 && a.ResultStatusID <= 6;
                bool flag2 = b.ResultStatusID >= 1 && b.ResultStatusID <= 6;
                if (flag1 && flag2)
                    return b.ResultStatusID.CompareTo(a.ResultStatusID);
                if (flag1)
                    return -1;
                // This is reached when a is status 7. It returns 1 if b is in 1 to 6, otherwise it
                // compares ascending, which orders two status-7 orders as equal.
                return flag2 ? 1 : a.ResultStatusID.CompareTo(b.ResultStatusID);
            });
            return list;
        }
        private void LinkOrder(ObjectContext objectContext, AIdlObservationOrderDto ooDto, AidlDocumentContext documentContext, string accessionNumber)
        {
            var r = CreateRelAttachmentGroup(objectContext, ooDto.ObservationOrderId, documentContext.MessageAAMetaData.AttachmentGroupUid, documentContext.MessageAAMetaData.PatientUid);
            if (r == null) 
                return;

            // The log line carries the document's log identifier so a link can be traced back to
            // its source message.
            _logger.Instance().Info($"Link Observation Order {ooDto.ObservationOrderId}" +
                " to AttachmentGroup:" +
                $" {documentContext.MessageAAMetaData.AttachmentGroupUid} for Patient {documentContext.MessageAAMetaData.PatientUid} AccessionNumber {accessionNumber} {documentContext.GetLogIdentifier()}");
        }

        private RelAttachmentGroup CreateRelAttachmentGroup(ObjectContext objectContext, Guid observationOrderUid, Guid attachmentGroupUid, Guid personUid)
        {
            // Each link gets a fresh uid. PersonUid is left unset when the metadata carries an
            // empty patient uid.
            var relAttachmentGroup = objectContext.CreateObject<RelAttachmentGroup>(Guid.NewGuid());
            relAttachmentGroup.AttachmentGroupUid = attachmentGroupUid;
            relAttachmentGroup.ObservationOrderUid = observationOrderUid;
            if (personUid != Guid.Empty)
            {
                relAttachmentGroup.PersonUid = personUid;
            }

            return relAttachmentGroup;
        }
    }
}
