/*
 * Validates incoming change-request items and runs batch refill operations for SCRIPT prescription
 * messages. SetChangeRxWarnings rebuilds an item's warning list and CanAccept flag from checks on
 * the patient, the matched medication history, pharmacy, provider, supervisor, authorization
 * codes, FDB status, later conflicting prescriptions, patient demographics, financial center and
 * message age. The two public batch methods open a child object context and reload the refill
 * message in it. They process every refill item in order, then save and copy the message data back
 * to the parent message only when the child context has changes. The two private mappers turn
 * provider and pharmacy entities into DTOs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using AppService.Core.Repositories.Medication;
using cyviRix.FrameworkBO.CommonMappers;
using cyviRix.Prm.BusinessObject;
using static cyviRix.Prm.BusinessObject.MessageChangeRxData;
using static cyviRix.Prm.BusinessObject.MessageRxRefillData;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script;
using Neo.Core;
using Neo.Framework;
using AppService.Core.Models.Common;
using AppService.Core.BusinessObjects.Extensions;
using cyviRix.Framework.NeoWrapper;
using DateTime = System.DateTime;

namespace cyviRix.FrameworkBO.Services.NCPDP
{
    /// <summary>
    /// Business logic for working with SCRIPT prescribing functionality
    /// </summary>
    public partial class PrescribeClientService : IPrescribeClientService
    {
        /// <summary>
        /// Warnings are replaced and CanAccept is set true first, so each call recomputes the
        /// item's state from scratch. Blocking checks call ResetChangeRx, add a warning and set
        /// CanAccept false. Advisory checks only add a warning and leave CanAccept alone: inactive
        /// provider, later discontinue, obsolete drug, drug-class conflict, inactive patient,
        /// demographic mismatch, financial center and message age.
        /// </summary>
        private void SetChangeRxWarnings(ObjectContext objectContext, ChangeRxItem changeRxItem, Guid patientUid, DateTime messageCreatedDateTime)
        {
            changeRxItem.Warnings = new List<string>();
            changeRxItem.CanAccept = true;
            // With no patient the method returns at once, so "Patient not selected." is the only
            // warning and none of the later checks run.
            if (patientUid == Guid.Empty)
            {
                ResetChangeRx(changeRxItem);
                changeRxItem.Warnings.Add("Patient not selected.");
                changeRxItem.CanAccept = false;
                return;
            }
            // There is no return here, so checks continue. prescribedMedication then stays null,
            // and the check below adds the same warning text a second time.
            if (changeRxItem.RelPatientMedicationUid == Guid.Empty)
            {
                ResetChangeRx(changeRxItem);
                changeRxItem.Warnings.Add("Unable to match change request with medication history for the patient.");
                changeRxItem.CanAccept = false;
            }
            RelPatientMedication prescribedMedication = (changeRxItem.RelPatientMedicationUid == Guid.Empty) ? null : new RelPatientMedicationFactory(objectContext).FindObject(changeRxItem.RelPatientMedicationUid);
            // The matched medication must belong to this patient and come from a prescribed visit
            // medication. Its SIG must not be a sample, and it must have exactly one SIG detail
            // that is not a user-defined drug. Short-circuit order matters: each Uid test runs
            // before its navigation property is read, and Count != 1 is tested before index 0 is
            // used.
            if ((prescribedMedication == null) ||
                (prescribedMedication.PatientUid != patientUid) ||
                (prescribedMedication.RelVisitMedicationUid == Guid.Empty) ||
                (!prescribedMedication.RelVisitMedication.Prescribed) ||
                (prescribedMedication.MedicationSIGUid == Guid.Empty) ||
                (prescribedMedication.MedicationSIG.IsSampleGiven) ||
                (prescribedMedication.MedicationSIG.SIGDetailMedicationSIG.Count != 1) ||
                (prescribedMedication.MedicationSIG.SIGDetailMedicationSIG[0].IsUserDefinedDrug))
            {
                ResetChangeRx(changeRxItem);
                changeRxItem.Warnings.Add("Unable to match change request with medication history for the patient.");
                changeRxItem.CanAccept = false;
            }
            if (prescribedMedication != null)
            {
                // This reads MedicationSIG even when the check above failed, but only when
                // MedicationSIGUid is set.
                if (prescribedMedication.MedicationSIGUid != Guid.Empty && prescribedMedication.MedicationSIG.FDB_MEDID <= 0)
                {
                    ResetChangeRx(changeRxItem);
                    changeRxItem.Warnings.Add("Unable to match request to an FDB medication.");
                    changeRxItem.CanAccept = false;
                }
            }
            // All three pharmacy identifiers must be set; any one empty blocks acceptance.
            if (changeRxItem.PharmacyUid == Guid.Empty || changeRxItem.MasterPharmacyUid == Guid.Empty || changeRxItem.PharmacyClearinghouseUid == Guid.Empty)
            {
                ResetChangeRx(changeRxItem);
                changeRxItem.Warnings.Add("Pharmacy not available.");
                changeRxItem.CanAccept = false;
            }
            if (changeRxItem.ProviderUid == Guid.Empty)
            {
                ResetChangeRx(changeRxItem);
                changeRxItem.Warnings.Add("Provider not available.");
                changeRxItem.CanAccept = false;
            }
            else
            {
                Provider provider = new ProviderFactory(objectContext).FindObject(changeRxItem.ProviderUid);
                // An inactive or missing provider, an inactive person, or a missing or inactive
                // user link only adds an advisory warning. It neither resets nor blocks the item,
                // and it adds nothing once the item is already set to Deny.
                if (provider == null || provider.Inactive ||
                    provider.Person.Inactive || provider.Person.UserPRMPerson == null || provider.Person.UserPRMPerson.Inactive)
                {
                    if (!(changeRxItem.AcceptChangeRequest == (int)MessageChangeRxData.AcceptChangeRequest.Deny))
                    {
                        changeRxItem.Warnings.Add("Provider is inactive.");
                    }
                }
            }

            // The supervising provider is optional and is checked only when set, and only for
            // existence.
            if (changeRxItem.SupervisingProviderUid != Guid.Empty)
            {
                Provider supervisingProvider = new ProviderFactory(objectContext).FindObject(changeRxItem.SupervisingProviderUid);
                if (supervisingProvider == null)
                {
                    ResetChangeRx(changeRxItem);
                    changeRxItem.Warnings.Add("Supervisor not available.");
                    changeRxItem.CanAccept = false;
                }
            }
            // The request type is matched by exact, case-sensitive string comparison.
            if (changeRxItem.PharmacyRequestType == "Prescriber Authorization")
            {
                if (changeRxItem.RxAuthorizations == null || changeRxItem.RxAuthorizations.Count <= 0)
                {
                    ResetChangeRx(changeRxItem);
                    changeRxItem.Warnings.Add("Prescriber Authorization message must have at least one message request sub code.");
                    changeRxItem.CanAccept = false;
                }
                else
                {
                    foreach (var prescriberAuthorizationCode in changeRxItem.RxAuthorizations)
                    {
                        if (prescriberAuthorizationCode.Errors.Count > 0)
                        {
                            foreach (string error in prescriberAuthorizationCode.Errors)
                            {
                                changeRxItem.Warnings.Add(error);
                            }
                        }
                    }
                    // This counts the whole warning list, so an earlier advisory warning such as
                    // "Provider is inactive." also makes CanAccept false at this point.
                    if (changeRxItem.Warnings.Count > 0)
                    {
                        changeRxItem.CanAccept = false;
                    }
                }
            }
            if (prescribedMedication != null)
            {
                RxMessage<RxChangeRequest> rxMessageFromChangeRxRequest = changeRxItem.RxMessageFromChangeRxRequest;
                // The dispensed medication's NDC is preferred; the prescribed medication is used
                // when the dispensed one is absent or yields null. ndc may still be null when
                // passed on.
                string ndc = rxMessageFromChangeRxRequest?.Body?.MedicationDispensed?.GetNDC() ?? rxMessageFromChangeRxRequest?.Body?.MedicationPrescribed?.GetNDC();
                String messageDetail = string.Empty;
                IEntityObjectList<ViewFindNDC> viewFindNDCs = _prescribeService.GetViewFindNDC(objectContext, ndc);
                // CheckForLaterDiscontinue reports through the ref string; any non-empty text
                // becomes a warning.
                _prescribeService.CheckForLaterDiscontinue(prescribedMedication.RelPatientMedicationUid, prescribedMedication, viewFindNDCs, ref messageDetail);
                if (!string.IsNullOrEmpty(messageDetail))
                {
                    changeRxItem.Warnings.Add(messageDetail);
                }
                FDB_Dispensable fdbDispensableMedication = new FDB_DispensableFactory(objectContext).FindFirst("medid = {0}", new object[] { prescribedMedication.MedicationSIG.FDB_MEDID });
                if (fdbDispensableMedication != null)
                {
                    // A drug counts as obsolete when its status code is anything other than "0" or
                    // when any obsolete date is present.
                    if (fdbDispensableMedication.statuscode != "0" || !string.IsNullOrEmpty(fdbDispensableMedication.obsoletedate))
                    {
                        changeRxItem.Warnings.Add("Requested medication being changed is obsolete.");
                    }
                }
                // A non-empty Guid names the patient medication found in conflict with this NDC.
                // The warning appends that medication's full SIG text in parentheses only when it
                // has a SIG with non-empty text.
                Guid automapConflictMedication = _prescribeService.AutomapMedicationNDCConflict(prescribedMedication, ndc);
                if (automapConflictMedication != Guid.Empty)
                {
                    RelPatientMedication automapMedication = new RelPatientMedicationFactory(objectContext).FindObject(automapConflictMedication);
                    if (automapMedication != null)
                    {
                        changeRxItem.Warnings.Add($"A prescription within the same drug class was prescribed after the date of the requested medication " +
                                                  $"being refilled.  {((automapMedication.MedicationSIGUid != Guid.Empty) && (!string.IsNullOrEmpty(automapMedication.MedicationSIG.FullTextSIG)) ? $"({automapMedication.MedicationSIG.FullTextSIG})" : "")}");
                    }
                }
            }
            else
            {
                RxMessage<RxChangeRequest> rxMessageFromChangeRxRequest = changeRxItem.RxMessageFromChangeRxRequest;
                // Without a matched medication, the FDB med id is resolved from the message
                // itself, dispensed first, then prescribed. Only positive ids are looked up below.
                int? medId = rxMessageFromChangeRxRequest?.Body?.MedicationDispensed?.GetMedId(objectContext) ??
                             rxMessageFromChangeRxRequest?.Body?.MedicationPrescribed?.GetMedId(objectContext);
                if (medId != null && medId.Value > 0)
                {
                    FDB_Dispensable fdbDispensableMedication = new FDB_DispensableFactory(objectContext).FindFirst("medid = {0}", new object[] { medId.Value });
                    if (fdbDispensableMedication != null)
                    {
                        if (fdbDispensableMedication.statuscode != "0" || !string.IsNullOrEmpty(fdbDispensableMedication.obsoletedate))
                        {
                            changeRxItem.Warnings.Add("Requested medication being changed is obsolete.");
                        }
                    }
                }
            }
            // Demographic checks run only when the patient record is found; each mismatched field
            // is collected into one combined warning.
            Patient patient = patientUid != Guid.Empty ? new PatientFactory(objectContext).FindObject(patientUid) : null;
            if (patient != null)
            {
                if (patient.Inactive)
                {
                    changeRxItem.Warnings.Add("Patient is inactive");
                }
                List<string> patienIdentificationMismatchList = new List<string>();
                // Names are compared upper-cased, so "Ann" matches "ANN". A null on both sides
                // compares equal, while a null on only one side counts as a mismatch.
                if (patient.Person.FirstName?.ToUpper() != changeRxItem.RxMessageFromChangeRxRequest?.Body?.Patient?.Person?.Name?.FirstName?.ToUpper())
                {
                    patienIdentificationMismatchList.Add("FirstName");
                }
                if (patient.Person.LastName?.ToUpper() != changeRxItem.RxMessageFromChangeRxRequest?.Body?.Patient?.Person?.Name?.LastName?.ToUpper())
                {
                    patienIdentificationMismatchList.Add("LastName");
                }
                if ((patient.Person.Birthdate != changeRxItem.RxMessageFromChangeRxRequest?.Body?.Patient?.DateOfBirth))
                {
                    patienIdentificationMismatchList.Add("DOB");
                }
                // Gender is compared only when both the stored ANSI code and the message code are
                // non-empty. A stored "M" requires message "M", a stored "F" requires "F", and any
                // other stored code requires "U". Only the stored code is upper-cased; the message
                // code is compared as sent.
                if (!string.IsNullOrEmpty(patient.Person?.Gender?.SurescriptsANSICode))
                {
                    if (!string.IsNullOrEmpty(changeRxItem.RxMessageFromChangeRxRequest?.Body?.Patient?.GenderCode))
                    {
                        switch (patient.Person?.Gender?.SurescriptsANSICode?.ToUpper())
                        {
                            case "M":
                                if (changeRxItem.RxMessageFromChangeRxRequest?.Body?.Patient?.GenderCode != "M")
                                {
                                    patienIdentificationMismatchList.Add("Gender");
                                }
                                break;
                            case "F":
                                if (changeRxItem.RxMessageFromChangeRxRequest?.Body?.Patient?.GenderCode != "F")
                                {
                                    patienIdentificationMismatchList.Add("Gender");
                                }
                                break;
                            default:
                                if (changeRxItem.RxMessageFromChangeRxRequest?.Body?.Patient?.GenderCode != "U")
                                {
                                    patienIdentificationMismatchList.Add("Gender");
                                }
                                break;
                        }
                    }
                }
                // Dashes are removed from the stored SSN before comparing, so "111-22-3333"
                // matches "111223333". Every SSN identification that differs adds "SSN", so the
                // field can appear more than once in the list.
                if (!string.IsNullOrEmpty(patient.Person.SocialSecurityNumber))
                {
                    if (changeRxItem.RxMessageFromChangeRxRequest?.Body?.Patient?.Person?.Identifications != null)
                    {
                        foreach (RxIdentification rxIdentification in changeRxItem.RxMessageFromChangeRxRequest?.Body?.Patient?.Person?.Identifications)
                        {
                            if (rxIdentification.Type == RxIdentification.RxIdentificationType.SocialSecurityNumber &&
                                patient.Person.SocialSecurityNumber.Replace("-", "") != rxIdentification.Identifier)
                            {
                                patienIdentificationMismatchList.Add("SSN");
                            }
                        }
                    }
                }
                // For example, mismatches in first name and birth date produce "Patient info
                // mismatch: FirstName, DOB.".
                if (patienIdentificationMismatchList.Count > 0)
                {
                    changeRxItem.Warnings.Add($"Patient info mismatch: {string.Join(", ", patienIdentificationMismatchList)}.");
                }
            }
            
            // Financial center results are appended as they come and do not change CanAccept.
            changeRxItem.Warnings.AddRange(_prescribeService.ValidateFinancialCenter(objectContext, changeRxItem.ServiceSiteUid, changeRxItem.ProviderUid));
            
            int refillResponseHoursStale = _prescribeService.GetRefillResponseHoursStale(objectContext);
            // With a stale limit of 72 hours, a message created more than 72 hours before local
            // now gets the warning. A limit of 0 warns on any message created before now.
            if (DateTime.Now.AddHours(refillResponseHoursStale * -1) > messageCreatedDateTime)
            {
                changeRxItem.Warnings.Add($"Elapsed time for change request exceeds best practices of responding within {refillResponseHoursStale} hours.");
            }
            
        }

        /// <summary>
        /// The visit returned by each per-item call is passed into the next call, so items of one
        /// message can share a single visit. The result is the visit reloaded in the parent
        /// message's context, or null when no item produced one.
        /// </summary>
        public Visit CreateRxRefillMedications(Message_Rx_Refill_Request msg, Guid patientUid, Guid currentUserGuid, 
            cyviRix.Framework.Context.PRMServerContext serverContext, string customerNumber, AppService.Core.Repositories.Medication.ConsentParameters consentParameters)
        {
            Guid visitUid = Guid.Empty;
            msg.MessageDataXML.SetChanged(true);
            using (ObjectContext childContext = ObjectContextFactory.CreateChildContext(msg.Context, "SendChangeRx-RxRefillRequest"))
            {
                Visit visit = null;
                // The message is reloaded in the child context, so the per-item work edits that
                // copy and the parent sees nothing until the copy-back below.
                Message_Rx_Refill_Request msgChildContext = new MessageFactory(childContext).FindObject(msg.MessageUid).Cast<Message_Rx_Refill_Request>();
                for (int rxRefillItemIndex = 0; rxRefillItemIndex < msgChildContext.MessageDataXML.RxRefillItems.Count; rxRefillItemIndex++)
                {
                    RxRefillItem rxRefillItem = msgChildContext.MessageDataXML.RxRefillItems[rxRefillItemIndex];
                    visit = CreateRxRefillMedications(msgChildContext, rxRefillItem, visit, patientUid, currentUserGuid, serverContext, customerNumber, consentParameters);
                }
                if (visit != null)
                {
                    visitUid = visit.VisitUid;
                }
                // Saving and copying back happen only when something changed; otherwise the child
                // context is discarded with no effect on the parent message.
                if (childContext.HasChanges)
                {
                    childContext.SaveChanges();
                    msgChildContext.MessageDataXML.CopyToParentContext(msgChildContext, msg);
                }
            }
            // The visit is looked up again in msg.Context because the child context has been
            // disposed by this point.
            return visitUid != Guid.Empty ? new VisitFactory(msg.Context).FindObject(visitUid) : null;
        }

        private ProviderDto MapProviderToProviderDto(Provider source)
        {
            // Mapping is delegated entirely to the shared provider mapper.
            return CommonMappers.ProviderMapper.MapProviderToProviderDto(source);
        }

        /// <summary>
        /// Returns null when no ListPharmacy exists for the Guid. Nested MasterPharmacy and
        /// PharmacyClearinghouse DTOs are built only when those related entities exist. IsMailOrder
        /// falls back to false without a master pharmacy, and SelectedPharmacy is always false
        /// here.
        /// </summary>
        private PharmacyDto MapListPharmacyToPharmacyDto(Guid pharmacyUid, ObjectContext childContext)
        {
            PharmacyDto target = null;
            ListPharmacy source = new ListPharmacyFactory(childContext).FindObject(pharmacyUid);
            if (source != null)
            {
                target = new PharmacyDto
                {
                    Id = source.PharmacyUid,
                    PharmacyId = source.PharmacyUid,
                    Name = source.Name,
                    SelectedPharmacy = false,
                    Inactive = source.Inactive,
                    IsMailOrder = source.MasterPharmacy?.MailOrderEnabled ?? false
                };
                if (source.MasterPharmacy != null)
                {
                    target.MasterPharmacy = new MasterPharmacyDto
                    {
                        Id = source.MasterPharmacy.MasterPharmacyUid,
                        CrossStreet = source.MasterPharmacy.CrossStreet,
                        Name = source.MasterPharmacy.Name,
                        MailOrderEnabled = source.MasterPharmacy.MailOrderEnabled,
                        IsFaxOnly = source.MasterPharmacy.IsFaxOnly,
                        PharmacyClearinghouseUid = source.MasterPharmacy.PharmacyClearinghouseUid,
                        IsEpcsPharmacy = source.MasterPharmacy.GetIsEpcsEnabled(),
                        PharmacyClearinghouseInactivateFaxOnly = source.MasterPharmacy.PharmacyClearinghouse?.InactivateFaxOnly ?? false,
                        PharmacyClearinghouseInactive = source.MasterPharmacy.PharmacyClearinghouse?.Inactive ?? false,
                        ServiceLevelCode = source.MasterPharmacy.ServiceLevelCodeNull,
                        Inactive = source.MasterPharmacy.Inactive, 
                        ConfiguredForEPrescribing = source.MasterPharmacy.ConfiguredForEPrescribing(),
                        NPI = source.MasterPharmacy.NPI,
                        Email = source.MasterPharmacy.Email,
                        IsMailOrder = source.MasterPharmacy.MailOrderEnabled,
                        SigDirectionsMaxLength = source.MasterPharmacy.SigDirectionsMaxLength()
                    };
                    if (source.MasterPharmacy.PharmacyClearinghouse != null)
                    {
                        target.MasterPharmacy.PharmacyClearinghouse = new PharmacyClearinghouseDto
                        {
                            Id = source.MasterPharmacy.PharmacyClearinghouse.PharmacyClearinghouseUid,
                            Name = source.MasterPharmacy.PharmacyClearinghouse.Name,
                            AssemblyQualifiedName = source.MasterPharmacy.PharmacyClearinghouse.AssemblyQualifiedName,
                            ExternalId = source.MasterPharmacy.PharmacyClearinghouse.ExternalID, 
                            Inactive = source.MasterPharmacy.PharmacyClearinghouse.Inactive,
                            TestMode = source.MasterPharmacy.PharmacyClearinghouse.TestMode
                        };
                    }
                }
            }
            return target;
        }

        public void SendRxRefill(Message_Rx_Refill_Request msg, Guid patientUid, Guid currentUserGuid)
        {
            msg.MessageDataXML.SetChanged(true);
            using (ObjectContext childContext = ObjectContextFactory.CreateChildContext(msg.Context, "SendRxRefill"))
            {
                Message_Rx_Refill_Request msgChildContext = new MessageFactory(childContext).FindObject(msg.MessageUid).Cast<Message_Rx_Refill_Request>();
                for (int rxRefillIndex = 0; rxRefillIndex < msgChildContext.MessageDataXML.RxRefillItems.Count; rxRefillIndex++)
                {
                    RxRefillItem rxRefillItem = msgChildContext.MessageDataXML.RxRefillItems[rxRefillIndex];
                    // Each item is sent with its index in the list and with false for the per-item
                    // method's flag, all within the same child context.
                    SendRxRefill(msgChildContext, rxRefillItem, rxRefillIndex, false, patientUid, currentUserGuid);
                }

                // The completion setting of the first refill item decides for the whole batch, so
                // this needs at least one refill item.
                if (msgChildContext.MessageDataXML.RxRefillItems[0].SendCompletionToUserGuid != Guid.Empty)
                {
                    CreateSendCompletionMessage(msgChildContext, currentUserGuid);
                    // The message data is marked changed after the completion message is created,
                    // so the saved copy includes it.
                    msgChildContext.MessageDataXML.SetChanged(true);
                }
                
                if (childContext.HasChanges)
                {
                    // Changes from every item and from the completion message are saved together,
                    // then the message data is copied back onto the caller's message.
                    childContext.SaveChanges();
                    msgChildContext.MessageDataXML.CopyToParentContext(msgChildContext, msg);
                }
            }
        }
    }
}
