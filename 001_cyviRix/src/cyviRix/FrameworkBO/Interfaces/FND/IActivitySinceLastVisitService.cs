/*
 * Activity-since-last-visit queries for one patient: visits, medications, lab orders, events,
 * messages and documents from a given date, plus reading and writing a summary and additional
 * information. The reads take a DateTime cutoff while SetSummary takes a NeoDate, and only the two
 * additional-information methods wrap results in a CommandResult.
 */
using AppService.Core.Models.FND.ActivitySinceLastVisit;
using AppService.Frameworks.Validation;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.FND
{
    public interface IActivitySinceLastVisitService
    {
        IEnumerable<AslvVisitDto> GetVisits(ObjectContext context, Guid patientId, ActivitySinceLastVisitConfigDto configDto);
        IEnumerable<PrescriptionDto> GetMedicationsSince(ObjectContext objectContext, Guid patientId, DateTime sinceDate);
        IEnumerable<AslvLabDto> GetLabOrdersSince(ObjectContext objectContext, Guid patientId, DateTime sinceDate);
        IEnumerable<AslvEvent> GetEventsSince(ObjectContext objectContext, Guid patientId, DateTime sinceDate);
        /// <summary>
        /// Besides the date cutoff, takes a sequence of message type Guids.
        /// </summary>
        IEnumerable<AslvMessageDto> GetMessagesSince(ObjectContext objectContext, Guid patientId, DateTime sinceDate, IEnumerable<Guid> messageTypes);
        /// <summary>
        /// Takes the visit date and the config DTO rather than a since date.
        /// </summary>
        IEnumerable<PatientDocumentDto> GetPatientDocumentsSinceLastVisit(ObjectContext objectContext, Guid patientId, DateTime visitDate, ActivitySinceLastVisitConfigDto configDto);
        IEnumerable<PatientDocumentDto> GetDocumentSince(ObjectContext objectContext, Guid patientId, DateTime visitDate, Guid documentId);
        ActivitySinceLastVisitSummaryDto GetSummary(ObjectContext objectContext, Guid patientId, DateTime visitDate);
        /// <summary>
        /// Takes the summary DTO to store along with an as-of NeoDate and returns a summary DTO.
        /// </summary>
        ActivitySinceLastVisitSummaryDto SetSummary(ObjectContext objectContext, Guid patientId, NeoDate asOfDate, ActivitySinceLastVisitSummaryDto aslvSummary);
        CommandResult<ActivitySinceLastVisitSummaryDto> GetAdditionalInformation(ObjectContext objectContext, Guid patientId);
        CommandResult<ActivitySinceLastVisitSummaryDto> SetAdditionalInformation(ObjectContext objectContext, Guid patientId, ActivitySinceLastVisitSummaryDto aslvSummary);
    }
}
