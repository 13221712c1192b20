/*
 * Turns out-of-date patient instructions into outgoing SaveAssessment payloads, grouping them by
 * encounter and checking them against the stored visit comments for that visit. For each encounter
 * it loads the visit comments that have a plan comment, newest first, and acts only when the
 * newest one has an out-of-date entry. Depending on whether that entry's instruction text is
 * blank, whether it repeats the previous comment and whether earlier saves were transmitted, it
 * builds a mix of save, locally rejected and delete payloads. All payload contexts are appended to
 * the result returned by the base class's GetOutOfDateList.
 */
using SqlHelper = cyviRix.FrameworkBO.Util.InteliChart.SqlHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Frameworks.Core.Extensions;
using cyviRix.Framework;
using cyviRix.Framework.RTF;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using Neo.Core;
using Prm = cyviRix.Prm.BusinessObject;
using FrameworkBO.Server.InteliChart.Extensions;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    /// <summary>
    /// Payload builder for the SaveAssessment message; the public entry point is CreatePayloads,
    /// and every other member is a static helper apart from the practice id lookup.
    /// </summary>
    public class SaveAssessment : PayloadsBase, IInteliChartPayloads
    {
        /// <summary>
        /// Used as the reason text for every reject payload built here, whatever caused the
        /// rejection.
        /// </summary>
        public const string REJECT_REASON_BLANK = "Rejected due to blank Plan Note";
        /// <summary>
        /// Supplies the vendor practice id, read once per CreatePayloads call and stamped on every
        /// save and reject payload.
        /// </summary>
        private readonly IVendorPracticeIdService _vendorPracticeIdService;

        public SaveAssessment(IAppServerDbContext dbContextProvider, IPayloadBaseService payloadBaseService, IInteliChartLogger logger, IVendorPracticeIdService vendorPracticeIdService) :
            base(dbContextProvider, payloadBaseService, logger)
        {
            _vendorPracticeIdService = vendorPracticeIdService;
        }

        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            var (vcOutOfDateList, ood) = GetOutOfDateList<Visit_Patient_Instruction_OutOfDate_DTO>(icProcessorDto);
            // A null or empty list returns the base result unchanged, so the practice id is never
            // looked up when there is no work.
            if (vcOutOfDateList == null || vcOutOfDateList.Count == 0)
                return ood;

            string practiceId = _vendorPracticeIdService.VendorPracticeId();
            var payloads = CreateVisitCommentPayloads(practiceId, icProcessorDto, vcOutOfDateList);
            ood.PayloadContexts.AddRange(payloads);

            return ood;
        }

        /// <summary>
        /// Each distinct encounter is handled in its own object context and try block, so a failure
        /// on one visit is logged and the loop moves on to the next. A visit with no plan comments,
        /// or whose newest comment has no out-of-date entry, produces no payloads at all, not even
        /// rejects.
        /// </summary>
        private IList<PayloadContext> CreateVisitCommentPayloads(string practiceId, IcProcessorDto icProcessorDto, List<Visit_Patient_Instruction_OutOfDate_DTO> vcOutOfDateList)
        {
            if (vcOutOfDateList.Count == 0)
                return new List<PayloadContext>();

            var savePayloadContexts = new List<PayloadContext>();

            // Distinct ensures several out-of-date entries for one encounter are handled together
            // in a single pass.
            foreach (var visitId in vcOutOfDateList.Select(vod => vod.VendorEncounterId).Distinct())
            {
                const string traceLocationEntryMethod = "CreateVisitCommentPayloads";
                // The using block disposes the context on every exit, including the continue
                // statements inside the try.
                using (var objectContext = _dbContextProvider.GetDefaultObjectContext(
                    TraceLocationService.TraceLocation(traceLocationEntryMethod)))
                {
                    // Held outside the try so the catch can log the specific entry once it has
                    // been chosen.
                    Visit_Patient_Instruction_OutOfDate_DTO patientInstruction = null;
                    try
                    {
                        var outOfDateList = vcOutOfDateList.Where(vod => vod.VendorEncounterId == visitId).ToList();
                        // Comments with an empty PlanComment have already been removed, so index 0
                        // is the newest comment that has a plan note.
                        var vcList = GetVisitComments(objectContext, visitId, nameof(Prm.VisitCommentBase.LastModifiedDate), SortDirection.Descending);
                        if (vcList == null || vcList.Count == 0)
                            continue;
                        // Only the entry matching the newest stored comment drives the decision;
                        // older entries for the visit are saved or rejected only through the
                        // helpers below.
                        var mostRecentOutOfDateVC = outOfDateList
                            .Find(pot => pot.VendorAssessmentId == vcList[0].VisitCommentUid);
                        if (mostRecentOutOfDateVC == null)
                            continue;
                        patientInstruction = mostRecentOutOfDateVC;

                        // Lists this visit's comments that were already transmitted as
                        // SaveAssessment and not yet deleted.
                        var transactedVisitCommentDtos = FindTransactedVisitComments(objectContext, visitId.ToString());

                        // The text comes from the out-of-date entry's PatientInstruction, not from
                        // the stored PlanComment.
                        var mostRecentPatientInstructionText = Rtf2Text(mostRecentOutOfDateVC.PatientInstruction);
                        if (string.IsNullOrEmpty(mostRecentPatientInstructionText))
                        {
                            savePayloadContexts.AddRange(CreatePayloadsForMostRecentEmptyPatientInstruction(practiceId, icProcessorDto, vcList, transactedVisitCommentDtos, outOfDateList));
                            continue;
                        }

                        savePayloadContexts.AddRange(CreatePayloadsForMostRecentPatientInstruction(practiceId,
                            icProcessorDto, vcList, transactedVisitCommentDtos, outOfDateList, mostRecentOutOfDateVC,
                            mostRecentPatientInstructionText));
                    }
                    catch (Exception e)
                    {
                        // Before an entry is chosen, the message falls back to the visit id.
                        var failedPatientInstructionDM = patientInstruction != null
                            ? CreateDiagnosticMessage(patientInstruction)
                            : $"CreateVisitCommentPayloads(): visitUid {visitId}";
                        _logger.Instance().Error(failedPatientInstructionDM, e);
                    }
                }
            }

            return savePayloadContexts;
        }

        /// <summary>
        /// Handles a blank newest instruction: every out-of-date entry for the visit is rejected,
        /// and if a transmitted comment is still in vcList, a delete is also queued for the newest
        /// such comment, ahead of the rejects.
        /// </summary>
        private static IList<PayloadContext> CreatePayloadsForMostRecentEmptyPatientInstruction(string practiceId, IcProcessorDto icProcessorDto,
            IEntityObjectList<Prm.VisitComment> vcList, List<Inactive_OutOfDate_DTO> transactedVisitCommentDtos,
            List<Visit_Patient_Instruction_OutOfDate_DTO> vcOutOfDateList)
        {
            // Covers both a null and an empty transaction list.
            if (!(transactedVisitCommentDtos?.Count > 0))
                return BuildRejectPayloads(practiceId, icProcessorDto, vcOutOfDateList, REJECT_REASON_BLANK);

            var deletePayloadContexts = new List<PayloadContext>();
            // Only transacted comments that survived the PlanComment filter in GetVisitComments
            // can be picked for deletion.
            var transactedVCs = vcList.Where(vc => transactedVisitCommentDtos.Any(tr => tr.EntityId == vc.VisitCommentUid)).ToList();
            if (transactedVCs.Any())
            {
                // At most one delete is built per visit: the newest transacted comment by
                // LastModifiedDate.
                var sortedTransactedVCs = transactedVCs.OrderByDescending(vc => vc.LastModifiedDate).ToList();
                var oodDto = transactedVisitCommentDtos.Find(tr => tr.EntityId == sortedTransactedVCs[0].VisitCommentUid);
                if (oodDto != null)
                {
                    var deletePayloadContext = BuildDeletePayloadContext(oodDto, icProcessorDto.MessageName);
                    deletePayloadContexts.Add(deletePayloadContext);
                }
            }
            deletePayloadContexts.AddRange(BuildRejectPayloads(practiceId, icProcessorDto, vcOutOfDateList, REJECT_REASON_BLANK));
            return deletePayloadContexts;
        }

        /// <summary>
        /// Handles a non-blank newest instruction. When the second-newest comment has the same plan
        /// text, the entry is retargeted to that older comment. Otherwise, or after retargeting
        /// while a transaction exists, the newest transacted comment (if any) is deleted first and
        /// the entry is saved, with the visit's other entries rejected.
        /// </summary>
        private static IList<PayloadContext> CreatePayloadsForMostRecentPatientInstruction(string practiceId, IcProcessorDto icProcessorDto,
            IEntityObjectList<Prm.VisitComment> vcList, List<Inactive_OutOfDate_DTO> transactedVisitCommentDtos,
            List<Visit_Patient_Instruction_OutOfDate_DTO> vcOutOfDateList,
            Visit_Patient_Instruction_OutOfDate_DTO mostRecentOutOfDateVC,
            string mostRecentPatientInstruction)
        {
            var deletePayloadContexts = new List<PayloadContext>();
            // False when the list is null or empty, because the lifted comparison of null with 0
            // yields false.
            var thereIsATransaction = transactedVisitCommentDtos?.Count > 0;

            // Example: comments C2 (newest) and C1, where C1's plan text equals the new
            // instruction text; the entry that pointed at C2 is sent under C1's id and C1's modify
            // date.
            if (vcList.Count > 1 && 
                vcList[0].VisitUid == mostRecentOutOfDateVC.VendorEncounterId &&
                Rtf2Text(vcList[1].PlanComment) == mostRecentPatientInstruction)
            {
                // If the matching older comment was already transmitted, nothing is sent for this
                // visit.
                if (thereIsATransaction && transactedVisitCommentDtos.Any(tr => tr.EntityId == vcList[1].VisitCommentUid))
                    return new List<PayloadContext>();

                // This mutates the shared entry, which is also an element of vcOutOfDateList, so
                // any later filter by VendorAssessmentId sees the new id.
                mostRecentOutOfDateVC.VendorAssessmentId = vcList[1].VisitCommentUid;
                mostRecentOutOfDateVC.VendorModifyDate = vcList[1].LastModifiedDate;
                // With no transaction, only the save is sent; the visit's other entries get no
                // reject payloads.
                if (!thereIsATransaction)
                    return new List<PayloadContext>{BuildSavePayloadContext(practiceId, icProcessorDto, mostRecentOutOfDateVC)};

                // Clearing the list means AcceptOneAndRejectRest below produces only the save and
                // no rejects.
                vcOutOfDateList.Clear();
            }

            // Example without a transaction: entries for C3, C2 and C1 with C3 newest gives a save
            // for C3 and rejects for C2 and C1.
            if (!thereIsATransaction)
                return AcceptOneAndRejectRest(practiceId, icProcessorDto, mostRecentOutOfDateVC, vcOutOfDateList);

            // Same selection as in the blank case: the delete of the newest transacted comment is
            // placed before the save and rejects.
            var transactedVCs = vcList.Where(vc => transactedVisitCommentDtos.Any(tr => tr.EntityId == vc.VisitCommentUid)).ToList();
            if (transactedVCs.Any())
            {
                var sortedTransactedVCs = transactedVCs.OrderByDescending(vc => vc.LastModifiedDate).ToList();
                var oodDto = transactedVisitCommentDtos.Find(tr => tr.EntityId == sortedTransactedVCs[0].VisitCommentUid);
                if (oodDto != null)
                {
                    var deletePayloadContext = BuildDeletePayloadContext(oodDto, icProcessorDto.MessageName);
                    deletePayloadContexts.Add(deletePayloadContext);
                }
            }
            deletePayloadContexts.AddRange(AcceptOneAndRejectRest(practiceId, icProcessorDto, mostRecentOutOfDateVC, vcOutOfDateList));
            return deletePayloadContexts;
        }

        /// <summary>
        /// Builds one save for the accepted entry, then a reject for each entry whose
        /// VendorAssessmentId differs; for entries A, B and C with B accepted, the result is save
        /// B, reject A, reject C. An entry sharing the accepted id gets no payload.
        /// </summary>
        private static IList<PayloadContext> AcceptOneAndRejectRest(string practiceId, IcProcessorDto icProcessorDto, Visit_Patient_Instruction_OutOfDate_DTO acceptOutOfDateVC,
            List<Visit_Patient_Instruction_OutOfDate_DTO> vcOutOfDateList)
        {
            var payloadContexts = new List<PayloadContext> {BuildSavePayloadContext(practiceId, icProcessorDto, acceptOutOfDateVC)};
            // The save can still be rejected locally inside BuildSavePayloadContext if its
            // description is blank.
            var rejectPayloadContexts = BuildRejectPayloads(practiceId, icProcessorDto, 
                vcOutOfDateList.Where(vod => vod.VendorAssessmentId != acceptOutOfDateVC.VendorAssessmentId).ToList(), REJECT_REASON_BLANK);
            payloadContexts.AddRange(rejectPayloadContexts);
            return payloadContexts;
        }

        /// <summary>
        /// Builds one rejected context per entry, in list order; an empty list yields an empty
        /// result.
        /// </summary>
        private static IList<PayloadContext> BuildRejectPayloads(string practiceId, IcProcessorDto icProcessorDto, List<Visit_Patient_Instruction_OutOfDate_DTO> vcOutOfDateList,
            string rejectReason = REJECT_REASON_BLANK)
        {
            var rejectPayloadContexts = new List<PayloadContext>();
            foreach (var patientInstruction in vcOutOfDateList)
            {
                var rejectPayloadContext = BuildRejectPayloadContext(practiceId, icProcessorDto, patientInstruction, rejectReason);
                rejectPayloadContexts.Add(rejectPayloadContext);
            }
            return rejectPayloadContexts;
        }

        /// <summary>
        /// Loads all comments for the visit, drops those with a null or empty PlanComment, and
        /// sorts the rest by the named property. A null or empty result from Find is returned as
        /// is.
        /// </summary>
        private static IEntityObjectList<Prm.VisitComment> GetVisitComments(ObjectContext objectContext, Guid visitId, string sortPropName, SortDirection sortDir)
        {
            var vcList = new Prm.VisitCommentFactory(objectContext).Find("VisitUid = {0}", visitId);
            if (vcList?.Count > 0)
            {
                // ToList materialises the matches before any Remove call, so the list is not
                // changed while it is being enumerated.
                vcList.Where(vc => string.IsNullOrEmpty(vc.PlanComment)).ToList().ForEach(vc =>
                {
                    vcList.Remove(vc);
                });

                vcList.Sort(sortPropName, sortDir);
            }
            return vcList;
        }

        private static string GetPatientInstruction(Visit_Patient_Instruction_OutOfDate_DTO patientInstruction) => Rtf2Text(patientInstruction.PatientInstruction);

        /// <summary>
        /// Null or empty input is returned unchanged; otherwise the RTF is converted to plain text
        /// and trimmed, which can leave an empty string for whitespace-only content.
        /// </summary>
        private static string Rtf2Text(string rtfText)
        {
            if (!string.IsNullOrEmpty(rtfText))
                return RTF.Rtf2Text(rtfText)?.Trim();
            return rtfText;
        }

        /// <summary>
        /// A save whose converted description is null, empty or whitespace is marked as locally
        /// rejected rather than dropped, so it is still returned to the caller.
        /// </summary>
        private static PayloadContext BuildSavePayloadContext(string practiceId, IcProcessorDto icProcessorDto, Visit_Patient_Instruction_OutOfDate_DTO patientInstruction)
        {
            var payloadContext = BuildPayloadContext(practiceId, icProcessorDto, patientInstruction);

            var saveAssessmentDto = payloadContext.Payload as SaveAssessmentDto;
            if (string.IsNullOrWhiteSpace(saveAssessmentDto?.Description))
                payloadContext.SetLocalRejected($"{payloadContext.MessageName}: Rejected due to blank Plan Note.");

            return payloadContext;
        }

        /// <summary>
        /// Builds the full payload first so the rejected context still carries the ids and
        /// diagnostic text; the message becomes the message name, a colon, the reason and a
        /// trailing period.
        /// </summary>
        private static PayloadContext BuildRejectPayloadContext(string practiceId, IcProcessorDto icProcessorDto, Visit_Patient_Instruction_OutOfDate_DTO patientInstruction, string rejectReason)
        {
            var payloadContext = BuildPayloadContext(practiceId, icProcessorDto, patientInstruction);

            payloadContext.SetLocalRejected($"{payloadContext.MessageName}: {rejectReason}.");

            return payloadContext;
        }

        /// <summary>
        /// Copies the entry's ids into the SaveAssessment DTO as strings, takes the description
        /// from the RTF-converted instruction and formats the modify date with
        /// DateHelper.StandardFormat.
        /// </summary>
        private static PayloadContext BuildPayloadContext(string practiceId, IcProcessorDto icProcessorDto, Visit_Patient_Instruction_OutOfDate_DTO patientInstruction)
        {
            var saveAssessmentDto = new SaveAssessmentDto
            {
                Description = GetPatientInstruction(patientInstruction),
                VendorPersonId = patientInstruction.PersonUid.ToString(),
                VendorPracticeId = practiceId,
                VendorProviderId = patientInstruction.ProviderUid.ToString(),
                VendorEncounterId = patientInstruction.VendorEncounterId.ToString(),
                VendorModifyDate = DateHelper.StandardFormat(patientInstruction.VendorModifyDate),
                VendorAssessmentId = patientInstruction.VendorAssessmentId.ToString()
            };
            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = patientInstruction.VendorAssessmentId,
                DiagnosticMessage = CreateDiagnosticMessage(patientInstruction),
                Payload = saveAssessmentDto
            };
            // Registers the visit comment id against the message name and the VisitComment table.
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "VisitComment", patientInstruction.VendorAssessmentId);
            return payloadContext;
        }

        /// <summary>
        /// Builds a DeleteClinicalData request for one transmitted comment. It uses its own
        /// processor settings that point at the delete endpoint, while keeping the original message
        /// name.
        /// </summary>
        private static PayloadContext BuildDeletePayloadContext(Inactive_OutOfDate_DTO oodDto, string messageName)
        {
            var icProcessorDto = new IcProcessorDto
            {
                WebApiDirectory = "api/BootstrapClinicalData/DeleteClinicalData",
                MessageCategory = "BootstrapReferenceData",
                MessageName = messageName
            };

            // The parent entity is the visit the comment belongs to, as selected by the SQL in
            // FindTransactedVisitComments.
            var deleteCD = new DeleteClinicalDataDto
            {
                VendorEntityId = oodDto.EntityId.ToString(),
                VendorParentEntityId = oodDto.VendorParentEntityId.ToString(),
                VendorModifyUserId = oodDto.VendorModifyUserId.ToString(),
                EntityType = DeletableRegistryEntityEnum.Assessment
            };
            // MarkIcTransactedDeleteSent is set only on delete contexts built here.
            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = oodDto.EntityId,
                DiagnosticMessage = CreateDeleteDiagnosticMessage(oodDto),
                Payload = deleteCD,
                MarkIcTransactedDeleteSent = true
            };
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "VisitComment", oodDto.EntityId);
            return payloadContext;
        }

        /// <summary>
        /// The nested interpolation produces the patient text followed by ",
        /// VisitCommentUid(&lt;id&gt;), Table(VisitComment)".
        /// </summary>
        private static string CreateDiagnosticMessage(Visit_Patient_Instruction_OutOfDate_DTO patientInstruction)
        {
            return $"{patientInstruction.PatientDM()}, VisitCommentUid{$"({patientInstruction.VendorAssessmentId}), Table(VisitComment)"}";
        }

        private static string CreateDeleteDiagnosticMessage(Inactive_OutOfDate_DTO oodDto)
        {
            return $"DeleteClinicalData (DeleteType:{DeletableRegistryEntityEnum.Assessment} " +
                   $"OriginalMessageName: SaveAssessment Table: VisitComment Id:{oodDto.EntityId})";
        }

        /// <summary>
        /// Returns comments for the visit whose SaveAssessment transaction is marked transmitted
        /// and whose delete has not been sent. The column aliases map onto the properties of
        /// Inactive_OutOfDate_DTO.
        /// </summary>
        private static List<Inactive_OutOfDate_DTO> FindTransactedVisitComments(ObjectContext objectContext, string visitUid)
        {
            // A visit id that does not parse as a Guid yields an empty list without running a
            // query.
            if (!Guid.TryParse(visitUid, out var visitGuid))
                return new List<Inactive_OutOfDate_DTO>();

            // The parsed Guid, not the incoming string, is placed in the SQL text. NOLOCK hints
            // read the tables without taking shared locks.
            var sql = $@"SELECT
                                VC.VisitCommentUid   [EntityId],
                                VC.visituid          [VendorParentEntityId],
                                VC.LastModifiedByUid [VendorModifyUserId]
                              FROM VisitComment VC  WITH(NOLOCK)
                                JOIN IcRelTransacted IRT  WITH(NOLOCK) ON IRT.ForeignObjectUid = VC.VisitCommentUid
                                JOIN IcTransacted    IT  WITH(NOLOCK)  ON IT.IcTransactedUid   = IRT.IcTransactedUid
                              WHERE IT.Transmitted = 1 AND DeleteSent = 0 AND InteliChartApiName = 'SaveAssessment' AND VC.VisitUid = '{visitGuid}'";

            var transactions = SqlHelper.SelectSingleResultSet<Inactive_OutOfDate_DTO>(sql, SqlHelper.GetNames(objectContext));
            return transactions;
        }
    }
}
