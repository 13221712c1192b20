/*
 * Builds practice-level save messages for patients from the inherited out-of-date query. Each
 * message carries the practice id, the last modifying user and date, and primary and emergency
 * contacts read through IContactHelper. CreatePayloads passes the
 * Patient_PracticeSettings_OutOfDate_DTO list to the inherited MapAndAddPayloads. MapAndAddPayload
 * maps one record inside its own ObjectContext; after adding the save context to srd, it writes a
 * separate "SentEmergencyContact" identifier through ManageTransactedEmergencyContacts.
 * CreateAndAddPayloadFailure adds a rejected context with no payload.
 */
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SavePracticePerson
        : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads
    {
        /// <summary>
        /// Reads contact definitions for a person; the emergency-contact overload also reports how
        /// many were found, and that count drives the phone cleanup and the transacted bookkeeping
        /// below.
        /// </summary>
        private readonly IContactHelper _contactHelper;
        private readonly IVendorPracticeIdService _vendorPracticeIdService;

        public SavePracticePerson(IAppServerDbContext dbContextProvider,
            IPayloadBaseService payloadBaseService,
            IInteliChartLogger logger,
            IVendorPracticeIdService vendorPracticeIdService,
            IContactHelper contactHelper,
            IInteliChartIcMessageLogger inteliChartIcMessageLogger)
            : base(dbContextProvider, payloadBaseService, logger, inteliChartIcMessageLogger)
        {
            _vendorPracticeIdService = vendorPracticeIdService;
            _contactHelper = contactHelper;
        }

        /// <summary>
        /// Adds a locally rejected context with a null payload, keyed by the same message name,
        /// "Patient" kind and person uid as a successful save.
        /// </summary>
        public override void CreateAndAddPayloadFailure<T>(
            IcProcessorDto icProcessorDto,
            IcDeleteProcessorDto icDeleteProcessorDto,
            InteliChartSendResultDetails srd,
            T viewObject)
        {
            Patient_PracticeSettings_OutOfDate_DTO patient = viewObject as Patient_PracticeSettings_OutOfDate_DTO;

            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = patient.PersonUid, // Save exception
                DiagnosticMessage = "Exception creating save DTO",
                Payload = null,
            };

            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "Patient", patient.PersonUid);
            payloadContext.SetLocalRejected("Exception creating save DTO");
            srd.PayloadContexts.Add(payloadContext);
        }

        public override void MapAndAddPayload<T>(
            IcProcessorDto icProcessorDto,
            IcDeleteProcessorDto icDeleteProcessorDto,
            InteliChartSendResultDetails srd,
            T viewObject)
        {
            var patient = viewObject as Patient_PracticeSettings_OutOfDate_DTO;
            using (var objectContext = _dbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation()))
            {
                // The modify user and modify date look only at the person and patient timestamps,
                // not at contact changes.
                var payload = new SavePracticePersonDto
                {
                    VendorPersonId = patient.PersonUid.ToString(),
                    VendorPracticeId = _vendorPracticeIdService.VendorPracticeId(),
                    VendorModifyUserId = GetLastModifiedByGuidViaMostRecentDate(
                        patient.PersonLastModifiedDate, patient.PersonLastModifiedByUid,
                        patient.PatientLastModifiedDate, patient.PatientLastModifiedByUid),
                    VendorModifyDate = DateHelper.MostRecentToStandardFormat(
                        patient.PatientLastModifiedDate,
                        patient.PersonLastModifiedDate),
                    PrimaryContact = _contactHelper.GetContact(objectContext, patient.PersonUid, ContactDefinitionType.PrimaryContact),
                    EmergencyContact = _contactHelper.GetContact(objectContext, patient.PersonUid, ContactDefinitionType.EmergencyContact, out int emergencyContactCount),
                };

                // With at least one emergency contact, the phone is unwrapped from its XML; with
                // none, whatever GetContact returned is replaced by an empty ContactDefinitionDto.
                if (emergencyContactCount > 0)
                {
                    RemoveXmlFromEmergencyContactPhone(payload);
                }
                else
                {
                    payload.EmergencyContact = new ContactDefinitionDto();
                }

                var payloadContext = new PayloadContext(icProcessorDto)
                {
                    MessageObjectId = patient.PersonUid,
                    DiagnosticMessage = CreateDiagnosticMessage(patient),
                    Payload = payload,
                };

                payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "Patient", patient.PersonUid);
                srd.PayloadContexts.Add(payloadContext);

                // Runs for every mapped record, whether or not it has emergency contacts, using
                // the count from the GetContact call above.
                ManageTransactedEmergencyContacts(icProcessorDto, patient.PersonUid, emergencyContactCount);
            }
        }

        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            (var patients, InteliChartSendResultDetails srd) = GetOutOfDateList<Patient_PracticeSettings_OutOfDate_DTO>(icProcessorDto);

            if (patients == null || 0 == patients.Count)
            {
                return srd;
            }

            MapAndAddPayloads(icProcessorDto, null, srd, patients);
            return srd;
        }

        /// <summary>
        /// Writes the emergency-contact state under the "SentEmergencyContact" identifier and
        /// stamps its review date with the current UTC time. A positive count marks the entry
        /// locally rejected with the count as its only text, e.g. "2". A count of zero marks it
        /// successful and sets DeleteIcTransacted. This context goes only to UpdateReviewDate and
        /// is not added to srd.
        /// </summary>
        private void ManageTransactedEmergencyContacts(IcProcessorDto icProcessorDto,
            Guid patientIUid,
            int contactCount)
        {
            var payloadContext = new PayloadContext(icProcessorDto);

            if (contactCount > 0)
            {
                payloadContext.SetLocalRejected($"{contactCount}");
            }
            else
            {
                payloadContext.SendResult = SendResponseResultType.Success;
                payloadContext.DeleteIcTransacted = true;
            }

            payloadContext.AddTransactedIdentifier("SentEmergencyContact", "Patient", patientIUid);
            UpdateReviewDate(payloadContext, DateTime.UtcNow);
        }

        private static string CreateDiagnosticMessage(Patient_PracticeSettings_OutOfDate_DTO patient)
        {
            return $"PatientID({patient.ExternalID}) Name({patient.LastName}, {patient.FirstName})";
        }

        /// <summary>
        /// Returns, as a string, the uid paired with the later date. If one uid is missing it
        /// returns the other, and if both are missing it returns SystemGuid.InteliChartMissingUser.
        /// Ties go to the second pair: person and patient both modified at 10:00 return the patient
        /// uid, while a person change at 10:05 returns the person uid.
        /// </summary>
        private static string GetLastModifiedByGuidViaMostRecentDate(DateTime modifiedByDateTime1, Guid? modifiedByUid1,
            DateTime modifiedByDateTime2, Guid? modifiedByUid2)
        {
            if (modifiedByUid1 == null && modifiedByUid2 == null)
            {
                return SystemGuid.InteliChartMissingUser.ToString();
            }

            if (modifiedByUid1 == null)
            {
                return modifiedByUid2.ToString();
            }

            if (modifiedByUid2 == null)
            {
                return modifiedByUid1.ToString();
            }

            return (modifiedByDateTime1 > modifiedByDateTime2 ? modifiedByUid1 : modifiedByUid2).ToString();
        }

        /// <summary>
        /// Replaces the phone with the text between the first &lt;PhoneNumber&gt; and
        /// &lt;/PhoneNumber&gt;, e.g.
        /// "&lt;Phone&gt;&lt;PhoneNumber&gt;123&lt;/PhoneNumber&gt;&lt;/Phone&gt;" becomes "123".
        /// </summary>
        private static void RemoveXmlFromEmergencyContactPhone(SavePracticePersonDto dto)
        {
            if (string.IsNullOrEmpty(dto.EmergencyContact?.Phone))
            {
                return;
            }

            var xml = dto.EmergencyContact.Phone;
            var xmlTagOpen = xml.IndexOf("<PhoneNumber>");
            var xmlTagClose = xml.IndexOf("</PhoneNumber>");

            // Leaves the value unchanged when the opening tag is absent, when the closing tag is
            // missing (index -1) or comes first, or when the tags enclose nothing, meaning the
            // close index equals the open index plus the 13-character opening tag.
            if (xmlTagOpen < 0 || xmlTagClose < xmlTagOpen || xmlTagOpen + "<PhoneNumber>".Length == xmlTagClose)
            {
                return;
            }

            dto.EmergencyContact.Phone = xml.Substring(xmlTagOpen + "<PhoneNumber>".Length, xmlTagClose - (xmlTagOpen + "<PhoneNumber>".Length));
        }
    }
}
