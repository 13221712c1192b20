/*
 * Turns a patient portal refill request into a saved Rx refill message. CreateRxRefillMessage
 * parses the medication and person Guids from the DTO and loads the medication and its SIG. It
 * then gets assigned users and groups from the routing service and resolves a pharmacy through
 * GetPharmacyFromDto. If the Rx message service returns a pending message for the same person,
 * pharmacy and provider, that message is reused; otherwise a new one is created. An item for the
 * medication is added once, the context is saved and the message Uid is returned. Bad ids or
 * missing records come back as failure results.
 */
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using static cyviRix.Prm.BusinessObject.MessageRxRefillData;
using Neo.Core;
using Neo.Extensions;
using AppService.Core.Models.PatientPortal;
using AppService.Frameworks.Validation;
using System;
using System.Linq;

namespace FrameworkBO.Server.InteliChart.Infrastructure
{
    public class InteliChartRxService : IInteliChartRxService
    {
        private readonly IPatientPortalMessageRoutingService _patientPortalMessageRoutingService;
        private readonly IAppServerDbContext _appServerDbContext;
        private readonly IRxMessageService _rxMessageService;

        public InteliChartRxService(IPatientPortalMessageRoutingService patientPortalMessageRoutingService,
            IAppServerDbContext appServerDbContext,
            IRxMessageService rxMessageService)
        {
            _patientPortalMessageRoutingService = patientPortalMessageRoutingService;
            _appServerDbContext = appServerDbContext;
            _rxMessageService = rxMessageService;
        }

        /// <summary>
        /// Every failure returns before any message is created, so a failed call adds no message to
        /// the context.
        /// </summary>
        public CommandResult<Guid> CreateRxRefillMessage(MedRefillDto dto)
        {
            // One context serves the lookups, the routing and duplicate queries and the final
            // save. It is disposed when the method returns.
            using (var objectContext = _appServerDbContext.GetDefaultObjectContext("InteliChartMedicationService"))
            {
                // Parse Uids
                if (!Guid.TryParse(dto.VendorMedicationId, out var relPatientMedicationUid))
                {
                    // An id that doesn't parse gives the same message as a medication that isn't
                    // found.
                    return CommandResult.Failure<Guid>("RelPatientMedication not found");
                }
                var medication = objectContext.GetObject<RelPatientMedication>(relPatientMedicationUid);
                if (medication == null)
                {
                    return CommandResult.Failure<Guid>("RelPatientMedication not found");
                }

                // The person Guid becomes the creator and the message person, and it keys both the
                // routing and the duplicate lookup.
                if (!Guid.TryParse(dto.VendorPersonId, out var headerGuid))
                {
                    return CommandResult.Failure<Guid>("Patient not found");
                }

                // Grab associated provider
                if (medication.MedicationSIG == null)
                {
                    return CommandResult.Failure<Guid>("MedicationSIG not found");
                }
                // The SIG's provider drives the routing, the duplicate lookup and the new item, so
                // all three agree.
                var providerUid = medication.MedicationSIG.ProviderUid;

                var routingData = _patientPortalMessageRoutingService
                    .GetPatientPortalMessageRoutingUsersAndGroups(objectContext, headerGuid, SystemGuid.PatientRxRefillRequestSubMessageType, providerUid);

                // Gather pharmacy data
                var pharmacyUid = GetPharmacyFromDto(objectContext, dto, medication);

                // Check for duplicate requests
                var message = _rxMessageService.GetPendingRxRefillMessage(objectContext, headerGuid, pharmacyUid, providerUid);

                // Create new message if no duplicate
                if (message == null)
                {
                    // Only a new message gets CreatedByUid; a reused message keeps its creator.
                    message = objectContext.CreateObject<Message_Rx_Refill_Request>();
                    message.CreatedByUid = headerGuid;
                }

                // Build message
                message.MessageSubTypeUid = SystemGuid.PatientPortalRxRefillMessageSubType;
                // The person and header are rewritten on a reused message too. Assignments are
                // added again from the current routing.
                message.PersonUid = headerGuid;

                // The header is the patient's name line followed by StopReason on a second line. A
                // null StopReason leaves that line empty.
                message.Header = $"Premium Patient Portal Rx Refill Request from {medication.Patient.Person.Name}\n{dto.StopReason}";
                (routingData.UsersAndGroups).ForEach(x => message.AddAssignedToUserOrGroup(x.UserId, x.IsUser));

                // Allows at most one item per medication Uid. A reused message may hold items for
                // other medications, so repeating the same request adds nothing.
                if (!message.MessageDataXML.RxRefillItems.Any(x => x.RelPatientMedicationUid == relPatientMedicationUid))
                {
                    // ManualMedicationRequested takes RefillInstructions and falls back to
                    // BrandName only when it is null; an empty string is kept.
                    var pmi = new RxRefillItem
                    {
                        RefillRequestSource = RequestSource.PatientPortal,
                        IsInitialized = false,
                        ManualMedicationRequested = dto.RefillInstructions ?? dto.BrandName,
                        ServiceSiteUid = medication.Patient.ServiceSiteUid,
                        SupervisingProviderUid = medication.Patient.SupervisingProviderUid,
                        RelPatientMedicationUid = relPatientMedicationUid,
                        ProviderUid = providerUid,
                        PharmacyUid = pharmacyUid
                    };
                    message.MessageDataXML.RxRefillItems.Add(pmi);
                }
                // Flagged as changed whether or not an item was added above.
                message.MessageDataXML.SetChanged(true);

                objectContext.SaveChanges();
                // Returns the Uid of either the new or the reused message.
                return CommandResult.Success(message.MessageUid);
            }
        }

        /// <summary>
        /// Picks the SIG's pharmacy when it is set and non-empty. Otherwise it takes the patient's
        /// pharmacy with the lowest DisplayOrder, and failing that Guid.Empty, which then flows
        /// into the duplicate lookup and the new item.
        /// </summary>
        private static Guid GetPharmacyFromDto(ObjectContext objectContext, MedRefillDto dto, RelPatientMedication rpm)
        {
            // I really dunno why we do so much nonsense logic to get Pharmacy
            if (rpm.MedicationSIG?.PharmacyUid is { } && rpm.MedicationSIG.PharmacyUid != Guid.Empty)
            {
                return rpm.MedicationSIG.PharmacyUid;
            }

            // Logic to find patient pharmacy.

            // For now, we'll just find first one available
            var spec = new FetchSpecification<PatientPharmacy>
            {
                Qualifier = Qualifier.Format("PatientUid = {0}", rpm.PatientUid),
                SortOrderings = new[] { new PropertyComparer("DisplayOrder", SortDirection.Ascending) }
            };

            // Loads every pharmacy row for the patient, sorted ascending by DisplayOrder.
            var patientPharmacies = objectContext.GetObjects(spec);

            // Example: pharmacies at DisplayOrder 2 and 1 yield the one at 1; a patient with none
            // yields Guid.Empty.
            return patientPharmacies.Count > 0
                ? patientPharmacies.First().PharmacyUid
                : Guid.Empty;
        }
    }
}
