/*
 * Builds Registry plan-of-treatment payload contexts from out-of-date records of two tables: visit
 * plan diagnoses and visit comments. CreatePayloads first turns each plan diagnosis row into a
 * save payload and appends the text of the newest out-of-date comment from the same encounter.
 * Out-of-date comments on visits that got an unrejected plan payload are rejected as duplicates.
 * The remaining comments are grouped by visit, reloaded from the database, and checked against
 * comments already transmitted, which yields a mix of delete, save and reject payloads. Every save
 * or reject context passes through BuildPayloadContext, which converts the description and records
 * a transacted identifier under the row's table name.
 */
using SqlHelper = cyviRix.FrameworkBO.Util.InteliChart.SqlHelper;
namespace FrameworkBO.Server.InteliChart.Payloads
{

    using AppService.Frameworks.Core.Extensions;
    using FrameworkBO.Server.InteliChart.Extensions;
    using FrameworkBO.Server.InteliChart.Infrastructure;
    using FrameworkBO.Server.InteliChart.Interfaces;
    using FrameworkBO.Server.InteliChart.Models;
    using FrameworkBO.Util;
    using cyviRix.Framework;
    using cyviRix.Framework.RTF;
    using cyviRix.Framework.Util;
    using cyviRix.FrameworkBO.Interfaces;
    using cyviRix.FrameworkBO.ServerLogging.Interfaces;
    using cyviRix.FrameworkBO.Util.ServiceUtils;
    using cyviRix.Prm.BusinessObject;
    using Neo.Core;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Class to create Plans of Treatment payloads for the Registry API.
    /// </summary>
    public class SavePlanOfTreatment : PayloadsBase, IInteliChartPayloads, IServiceInstanceWithInstanceId
    {
        /// <summary>
        /// Read once per CreatePayloads call; the resulting practice id is stamped on every save
        /// and reject payload built from that call.
        /// </summary>
        private readonly IVendorPracticeIdService _vendorPracticeIdService;

        /// <summary>
        /// The _dbContextProvider and _logger members used below are not declared in this class and
        /// are reached through the base class that receives these dependencies.
        /// </summary>
        public SavePlanOfTreatment(IAppServerDbContext dbContextProvider,
            IPayloadBaseService payloadBaseService, IInteliChartLogger logger,
            IVendorPracticeIdService vendorPracticeIdService)
            : base(dbContextProvider, payloadBaseService, logger)
        {
            this._vendorPracticeIdService = vendorPracticeIdService;
        }

        // Constants
        public const string REJECT_REASON_BLANK = "Rejected due to blank description";
        /// <summary>
        /// Used for out-of-date visit comments whose visit already received a plan payload carrying
        /// that comment's text; REJECT_REASON_BLANK is the default reason in BuildRejectPayloads
        /// and the reason BuildSavePayloadContext uses for empty descriptions.
        /// </summary>
        public const string REJECT_REASON_DUPLICATION = "Rejected due to duplication";

        /// <summary>
        /// Creates the PayloadContexts needed for the <see cref="IcRetryAgent"/> to process this type of data.
        /// Only one time populates the message. Payloads are not actually sent to the Registry API without the IcRetryAgent.
        /// </summary>
        /// <param name="icProcessorDto"></param>
        /// <returns>An <see cref="InteliChartSendResultDetails"/> containing PayloadContexts and DiagnosticResults.</returns>
        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {

            (List<PlanOfTreatment_OutOfDate_DTO> savePlanOfTreatmentOutOfDateList, InteliChartSendResultDetails resultDetails) = GetOutOfDateList<PlanOfTreatment_OutOfDate_DTO>(icProcessorDto);

            // With nothing out of date, the result from GetOutOfDateList is returned as is, and
            // the practice id lookup is skipped.
            if ((savePlanOfTreatmentOutOfDateList == null) || (savePlanOfTreatmentOutOfDateList.Count == 0))
            {
                return resultDetails;
            }

            // Fetched once here and passed to every builder below, so all payloads from one call
            // share the same practice id.
            var vendorPracticeId = _vendorPracticeIdService.VendorPracticeId();

            // VisitComments
            var oodVisitComments = savePlanOfTreatmentOutOfDateList
                .Where(pot => pot.TableName == nameof(VisitComment))
                .ToList();

            // VisitPlans
            foreach (var planOfTreatment in savePlanOfTreatmentOutOfDateList.Where(pot => pot.TableName == "VisitPlanDiagnosis"))
            {
                // Each plan row has its own try, so a row whose ids are not GUIDs or whose modify
                // date does not parse is logged, and the loop moves on to the next row.
                try
                {
                    var payloadContext = BuildSavePayloadContext(vendorPracticeId, icProcessorDto, planOfTreatment);

                    // The context is added even when it is locally rejected, so the reject still
                    // travels with the results; rejected contexts are later left out of
                    // processedVisitIds.
                    resultDetails.PayloadContexts.Add(payloadContext);

                    // A rejected plan, for example one whose description came out blank, gets no
                    // comment text appended.
                    if (payloadContext.IsLocalReject)
                    {
                        continue;
                    }

                    // Matching is by encounter id parsed as a GUID, so two spellings of the same
                    // id in different letter case still match.
                    var mostRecentVisitComment = GetMostRecentVisitComment(oodVisitComments, planOfTreatment.VendorEncounterId);

                    // Add VisitComment description to Plan - May be a future unwanted change
                    var vc = Rtf2Text(mostRecentVisitComment?.Description);

                    // Rtf2Text passes null through, so a visit with no out-of-date comment, or one
                    // whose comment text is blank, leaves the plan description untouched.
                    if (string.IsNullOrEmpty(vc))
                    {
                        continue;
                    }

                    // BuildPayloadContext always stores a SavePlanOfTreatmentDto as the payload,
                    // so this cast yields the plan built just above.
                    var planDto = payloadContext.Payload as SavePlanOfTreatmentDto;
                    // Strips any trailing run of <br/> tags before joining. For example,
                    // "Rest<br/><br/>" with comment text "Take fluids" becomes "Rest<br/>Take
                    // fluids", with one separator instead of three.
                    var description = Regex.Replace(planDto.Description, @"(?:<br/>)+$", string.Empty);

                    planDto.Description = $"{description}<br/>{vc}";
                }
                catch (Exception e)
                {
                    // The context may already be in PayloadContexts when the failure happens after
                    // the Add, so a logged row can still have a payload in the results.
                    _logger.Instance().Error(CreateDiagnosticMessage(planOfTreatment), e);
                }
            }

            // Create payloads for VisitComment OutOfDate DTOs.
            //
            //                                                      v- Use this to know what visits to process
            // PopulateOutOfDate_VisitCommentsForPlansOfTreatment - Finds VisitComments that are "orphaned" because they don't have a linked VisitPlanDiagnosis
            // PopulateOutOfDate_PlansOfTreatment                 - Finds VisitPlanDiagnoses that do have a locally linked an VisitComment

            // So, there are cases where one Visit has multiple VisitComments & a VisitPlanDiagnosis. They'll be standalone VisitComments
            // But PopulateOutOfDate_PlansOfTreatment won't pick it up because it doesn't have a locally linked permanenet id for an 'inactive ic transacted'

            var processedVisitIds = resultDetails.PayloadContexts
                .Where(p => !p.IsLocalReject)
                .Select(s => (s.Payload as SavePlanOfTreatmentDto).VendorEncounterId)
                .ToList();  // Visits that were already processed

            // Out-of-date comments on visits listed in processedVisitIds are rejected with the
            // duplication reason, because their text was already folded into a plan payload. The
            // list holds plan encounter ids and is compared against each comment's VisitUid.
            resultDetails.PayloadContexts.AddRange(
                BuildRejectPayloadsForDuplicateVisitCommentData(vendorPracticeId, icProcessorDto, savePlanOfTreatmentOutOfDateList, processedVisitIds)
                );

            // Drops those same comments, so CreateVisitCommentPayloads sees only visits where no
            // unrejected plan payload was built. The check uses the same GUID comparison as the
            // duplicate rejects, which keeps the two sets disjoint.
            oodVisitComments = oodVisitComments.Where(pot => !processedVisitIds.Exists(pvi => new Guid(pvi) == new Guid(pot.VisitUid))).ToList();

            // These comment payloads come after the plan payloads and duplicate rejects in the
            // returned list.
            resultDetails.PayloadContexts.AddRange(
                CreateVisitCommentPayloads(vendorPracticeId, icProcessorDto, oodVisitComments)
                );

            return resultDetails; // Returns a list of PayloadContexts.
        }

        #region Utilities

        /// <summary>
        /// Filters the comment rows to one encounter by GUID, sorts them by parsed VendorModifyDate
        /// newest first, and returns the first, or null when none match. OrderByDescending is
        /// stable, so with equal dates the row that comes earlier in the list wins.
        /// </summary>
        private static PlanOfTreatment_OutOfDate_DTO GetMostRecentVisitComment(
            List<PlanOfTreatment_OutOfDate_DTO> oodVisitComments,
            string vendorEncounterId)
        {
            var vc = oodVisitComments
                .Where(vod => new Guid(vod.VendorEncounterId) == new Guid(vendorEncounterId))
                .ToList();

            if ( vc.Count > 0 )
            {
                return vc
                    .OrderByDescending(vc => DateTime.Parse(vc.VendorModifyDate))
                    .ToList()[0];
            }

            return null;
        }

        /// <summary>
        /// Builds any additional payloads(Rejection reason for Duplication) needed for handling the duplicate visit comment out of dates.(DE21005)
        /// </summary>
        /// <param name="practiceId"></param>
        /// <param name="icProcessorDto"></param>
        /// <param name="savePlanOfTreatmentOutOfDateList"></param>
        /// <param name="processedVisitIds"></param>
        /// <returns></returns>
        private static IList<PayloadContext> BuildRejectPayloadsForDuplicateVisitCommentData(
            string practiceId,
            IcProcessorDto icProcessorDto,
            List<PlanOfTreatment_OutOfDate_DTO> savePlanOfTreatmentOutOfDateList,
            List<string> processedVisitIds)
        {
            // Without processed visits, no comment can be a duplicate, so this returns an empty
            // list and nothing else is examined.
            if (savePlanOfTreatmentOutOfDateList.Count == 0 || processedVisitIds.Count == 0)
            {
                return new List<PayloadContext>();
            }

            // Comment rows whose VisitUid matches a processed visit, compared as GUIDs, become
            // duplicates; each one gets its own reject payload.
            var vcOODs = savePlanOfTreatmentOutOfDateList.Where(pot => pot.TableName == nameof(VisitComment)).ToList();
            var savePlanOfTreatmentVisitCommentodDuplicationData = vcOODs
                .Where(pot => processedVisitIds.Exists(pvi => new Guid(pvi) == new Guid(pot.VisitUid))).ToList();

            if ( savePlanOfTreatmentVisitCommentodDuplicationData.Count > 0 )
            {
                return BuildRejectPayloads(practiceId, icProcessorDto, savePlanOfTreatmentVisitCommentodDuplicationData, SavePlanOfTreatment.REJECT_REASON_DUPLICATION);
            }
            return new List<PayloadContext>();
        }


        /// <summary>
        /// Creates the delete, accept and reject payloads for the out of date Visit Comments, one visit at a time.
        /// </summary>
        /// <param name="practiceId"></param>
        /// <param name="icProcessorDto"></param>
        /// <param name="vcOutOfDateList"></param>
        /// <returns></returns>
        private IList<PayloadContext> CreateVisitCommentPayloads(
            string practiceId, IcProcessorDto icProcessorDto, List<PlanOfTreatment_OutOfDate_DTO> vcOutOfDateList)
        {
            // An empty list returns at once, so no database context is opened.
            if (vcOutOfDateList.Count == 0)
            {
                return new List<PayloadContext>();
            }

            var payloadContexts = new List<PayloadContext>();

            // Distinct is applied to parsed GUIDs, so each visit is handled once even when it has
            // several out-of-date comments or its ids differ only in letter case.
            var distinctVisitIds = vcOutOfDateList.Select(vod => new Guid(vod.VendorEncounterId)).Distinct();

            foreach (var visitId in distinctVisitIds)
            {
                // One object context per visit; the continue statements inside the using still
                // dispose it before the next visit.
                using (var objectContext = _dbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation()))
                {
                    // Declared outside the try so the catch can name the record being handled;
                    // while it is still null, the log message falls back to the visit id.
                    PlanOfTreatment_OutOfDate_DTO concurrentOODVC = null;

                    try
                    {
                        var vcsForCurVisit = vcOutOfDateList.Where(vod => new Guid(vod.VendorEncounterId) == visitId).ToList();

                        // The database comments of this visit, minus those with an empty
                        // PlanComment, sorted by LastModifiedDate newest first; index 0 is the
                        // latest saved comment.
                        var vcList = GetVisitComments(objectContext, visitId, "LastModifiedDate", SortDirection.Descending);

                        if (vcList == null || vcList.Count == 0)
                        {
                            continue;
                        }
                        
                        // For comment rows, VendorTreatmentPlanId holds the comment uid. The visit
                        // goes ahead only when its newest database comment is itself out of date;
                        // otherwise no payload is made for this visit.
                        var mostRecentOutOfDateVC = vcsForCurVisit.Find(pot => new Guid(pot.VendorTreatmentPlanId) == vcList[0].VisitCommentUid);

                        if (mostRecentOutOfDateVC == null)
                        {
                            continue; //shouldn't happen
                        }
                        
                        concurrentOODVC = mostRecentOutOfDateVC;

                        // Comments of this visit already transmitted under SavePlanOfTreatment
                        // with no delete sent yet; these decide whether a delete payload is
                        // needed.
                        var transactedVisitCommentDtos = FindTransactedVisitComments(objectContext, visitId.ToString());

                        // The newest out-of-date comment's RTF is reduced to plain text, and that
                        // text chooses between the two branches below.
                        var textDescription = Rtf2Text(mostRecentOutOfDateVC.Description);

                        // *** No text description*** 
                        // Choose any unprocessed(no longer Out of Date) VCs to delete
                        // Choose one out of date VC to reject
                        if(String.IsNullOrEmpty(textDescription))
                        {
                            payloadContexts.AddRange(
                                CreatePayloadsForMostRecentEmptyDescription(practiceId, icProcessorDto, vcList, transactedVisitCommentDtos, vcsForCurVisit));

                            continue;
                        }

                        // *** Text description ***
                        payloadContexts.AddRange(
                            CreatePayloadsForMostRecentDescription(practiceId, icProcessorDto, vcList, transactedVisitCommentDtos, vcsForCurVisit, mostRecentOutOfDateVC, textDescription));
                    }
                    catch (Exception e)
                    {
                        var diag = concurrentOODVC != null ? CreateDiagnosticMessage(concurrentOODVC) : $"CreateVisitCommentPayloads(): visitUid {visitId}";

                        _logger.Instance().Error(diag, e);
                    }
                }
            }

            return payloadContexts;
        }


        // Visit comment building Utility functions
        #region Build Visit Comment Utilities

        private static IList<PayloadContext> CreatePayloadsForMostRecentEmptyDescription(
            string practiceId, IcProcessorDto icProcessorDto, 
            IEntityObjectList<VisitComment> vcList, 
            List<Inactive_OutOfDate_DTO> transactedVisitCommentDtos, 
            List<PlanOfTreatment_OutOfDate_DTO> vcOutOfDateList)
        {
            // *** No text description*** 
            //     Choose any unprocessed(no longer Out of Date) VCs to delete
            //     Choose one out of date VC to reject
            if (!(transactedVisitCommentDtos?.Count > 0))
            {
                // No transacted VCs. Send no deletes and reject all description-less VCs.
                return BuildRejectPayloads(practiceId, icProcessorDto, vcOutOfDateList);
            }

            // Without transacted comments, every out-of-date comment is rejected with the blank
            // reason. When some exist, one delete is sent for the newest transacted comment still
            // in vcList, and then all out-of-date comments are rejected.
            var payloads = new List<PayloadContext>();

            var transactedVcs = vcList
                .Where(vc => transactedVisitCommentDtos.Any(tr => tr.EntityId == vc.VisitCommentUid))
                .ToList();

            // Transacted comments whose PlanComment is empty were removed by GetVisitComments, so
            // this list can be empty even when transactedVisitCommentDtos is not; in that case no
            // delete is sent.
            if (transactedVcs.Any())
            {
                var sortedTransactedVCs = transactedVcs.OrderByDescending(vc => vc.LastModifiedDate).ToList();

                // At most one delete per visit: only the newest transacted comment is deleted,
                // even when several are transacted.
                var oodDto = transactedVisitCommentDtos.Find(tr => tr.EntityId == sortedTransactedVCs[0].VisitCommentUid);

                if (oodDto != null)
                {
                    // The delete reuses the original message name, so it is tracked under the same
                    // API name as the saves.
                    var deletePayload = BuildDeletePayloadContext(oodDto, icProcessorDto.MessageName);

                    payloads.Add(deletePayload);
                }
            }

            payloads.AddRange(BuildRejectPayloads(practiceId, icProcessorDto, vcOutOfDateList));

            return payloads;
        }


        /// <summary>
        /// Chooses what to save when the newest out-of-date comment has text. A special case
        /// applies when the second-newest database comment has identical text: it accepts that
        /// older comment instead. Otherwise the newest is accepted, the other out-of-date rows are
        /// rejected, and the newest transacted comment is deleted first when one exists.
        /// </summary>
        private static IList<PayloadContext> CreatePayloadsForMostRecentDescription(
            string practiceId, IcProcessorDto icProcessorDto,
            IEntityObjectList<VisitComment> vcList, 
            List<Inactive_OutOfDate_DTO> transactedVisitCommentDtos, 
            List<PlanOfTreatment_OutOfDate_DTO> vcOutOfDateList, 
            PlanOfTreatment_OutOfDate_DTO mostRecentOutOfDateVC, 
            string mostRecentDescription)
        {
            var payloads = new List<PayloadContext>();

            // The null-conditional makes a null list count as having no transacted comments.
            var hasTransactedVcs = transactedVisitCommentDtos?.Count > 0;

            // *** Text description ***
            //     If none of complete ordered vcList are transacted, accept 1st VC in list, reject 2nd VC in list, reject remaining vcOODs
            //     Choose any unprocessed(no longer Out of Date) VCs to delete, since we're going to accept something else
            //     Choose one out of date VC to reject
            if (vcList.Count > 1 
                && vcList[0].VisitUid == new Guid(mostRecentOutOfDateVC.VendorEncounterId)
                && Rtf2Text(vcList[1].PlanComment) == mostRecentDescription)
            {
                // Don't change status of currently transacted VCs.
                if (hasTransactedVcs && transactedVisitCommentDtos.Any(tr => tr.EntityId == vcList[1].VisitCommentUid))
                {
                    // When the identical older comment is already transacted, the Registry already
                    // holds this text, so nothing is sent for the visit at all, not even rejects.
                    return new List<PayloadContext>();
                }

                // Re-points the accepted record to the older duplicate. For example, with comments
                // A (newest) and B both reading "Ice twice daily", the save carries B's uid and
                // B's modify date. Because this record is also in vcOutOfDateList, the change is
                // seen there as well.
                mostRecentOutOfDateVC.VendorTreatmentPlanId = vcList[1].VisitCommentUid.ToString();
                mostRecentOutOfDateVC.VendorModifyDate = DateHelper.StandardFormatNoMillis(vcList[1].LastModifiedDate);

                // Nothing needs to be deleted if we're accepting the 2nd result in this case
                if(!hasTransactedVcs)
                {
                    // With nothing transacted, only this save is sent, and the other out-of-date
                    // rows of the visit get no payload.
                    payloads.Add(BuildSavePayloadContext(practiceId, icProcessorDto, mostRecentOutOfDateVC));

                    return payloads;
                }

                // Empties the caller's list for this visit, so the AcceptOneAndRejectRest call
                // below produces a delete and a save but no rejects.
                vcOutOfDateList.Clear();
            }
            
            // No transacted VCs - Accept one and reject rest
            if(!hasTransactedVcs)
            {
                // Without transacted comments there is nothing to delete, so the result is one
                // save plus rejects.
                payloads.AddRange(AcceptOneAndRejectRest(practiceId, icProcessorDto, mostRecentOutOfDateVC, vcOutOfDateList));
                return payloads;
            }

            // Same delete choice as the empty-description path: only the newest transacted comment
            // still present in vcList is deleted.
            var transactedVcs = vcList
                .Where(vc => transactedVisitCommentDtos.Any(tr => tr.EntityId == vc.VisitCommentUid))
                .ToList();

            if (transactedVcs.Any())
            {
                var sortedTransactedVCs = transactedVcs.OrderByDescending(vc => vc.LastModifiedDate).ToList();

                var oodDto = transactedVisitCommentDtos.Find(tr => tr.EntityId == sortedTransactedVCs[0].VisitCommentUid);

                if (oodDto != null)
                {
                    var deletePayload = BuildDeletePayloadContext(oodDto, icProcessorDto.MessageName);

                    payloads.Add(deletePayload);
                }
            }

            // Accept the most recent, and reject the rest
            payloads.AddRange(AcceptOneAndRejectRest(practiceId, icProcessorDto, mostRecentOutOfDateVC, vcOutOfDateList));
            // The delete, when there is one, comes before the save and rejects in the returned
            // list.
            return payloads;
        }

        /// <summary>
        /// Puts the save first and then rejects, with the blank reason, every row whose
        /// VendorTreatmentPlanId differs from the accepted one by GUID. The save can itself be
        /// locally rejected by BuildSavePayloadContext when its description is blank.
        /// </summary>
        private static IList<PayloadContext> AcceptOneAndRejectRest(
            string practiceId,
            IcProcessorDto icProcessorDto,
            PlanOfTreatment_OutOfDate_DTO acceptOutOfDateVC,
            List<PlanOfTreatment_OutOfDate_DTO> vcOutOfDateList)
        {
            var payloads = new List<PayloadContext>
            {
                // Accept the most recent one
                BuildSavePayloadContext(practiceId, icProcessorDto, acceptOutOfDateVC)
            };

            // Reject the rest
            var filteredOutRejectPayloadContexts = BuildRejectPayloads(
                practiceId, icProcessorDto, vcOutOfDateList.Where(
                    vod => new Guid(vod.VendorTreatmentPlanId) != new Guid(acceptOutOfDateVC.VendorTreatmentPlanId)).ToList());

            payloads.AddRange(filteredOutRejectPayloadContexts);

            return payloads;
        }

        /// <summary>
        /// Build reject payloads for OutOfDate VCs.
        /// </summary>
        /// <param name="practiceId"></param>
        /// <param name="icProcessorDto"></param>
        /// <param name="vcOutOfDateList"></param>
        /// <param name="rejectReason"></param>
        /// <returns></returns>
        private static IList<PayloadContext> BuildRejectPayloads(string practiceId, IcProcessorDto icProcessorDto, List<PlanOfTreatment_OutOfDate_DTO> vcOutOfDateList, string rejectReason=REJECT_REASON_BLANK)
        {
            // One reject per input row, in input order; an empty list yields an empty result.
            var payloadContexts = new List<PayloadContext>();

            foreach (var vcsOod in vcOutOfDateList)
            {
                payloadContexts.Add(BuildRejectPayloadContext(practiceId, icProcessorDto, vcsOod, rejectReason));
            }
            return payloadContexts;
        }

        /// <summary>
        /// A null result from Find is returned unchanged; callers check for null and empty.
        /// </summary>
        private static IEntityObjectList<VisitComment> GetVisitComments(ObjectContext objectContext, Guid visitId, string sortPropName, SortDirection sortDir)
        {
            var vcList = new VisitCommentFactory(objectContext).Find("VisitUid = {0}", visitId);

            // Process any VisitCommentsNotes
            if (vcList?.Count > 0)
            {
                // Exclude Visit comments that don't have description
                vcList
                    .Where(vc => String.IsNullOrEmpty(vc.PlanComment))
                    .ToList()
                    .ForEach(vc =>
                    {
                        // The filtered rows were copied with ToList first, so removing them does
                        // not change the collection while it is being enumerated.
                        vcList.Remove(vc);
                    });

                // The sort is by the property name given, so callers choose the order;
                // CreateVisitCommentPayloads relies on newest first.
                vcList.Sort(sortPropName, sortDir);
            }

            return vcList;
        }

        #endregion Build Visit Comment Utilities


        // Any common utils
        #region Common Payload Utilities

        private static string GetTextDescription(PlanOfTreatment_OutOfDate_DTO planOfTreatment)
        {
            // Any table other than the two handled here, or an empty description, yields an empty
            // string, which BuildSavePayloadContext then treats as blank.
            if (String.IsNullOrEmpty(planOfTreatment.Description) ||
                (planOfTreatment.TableName is not (nameof(VisitComment) or "VisitPlanDiagnosis")))
            {
                return "";
            }

            if (planOfTreatment.TableName == nameof(VisitComment))
            {
                // Visit comment descriptions are RTF and come back as trimmed plain text.
                return Rtf2Text(planOfTreatment.Description);
            }

            // Plan diagnosis descriptions are procedure notes; nodes of these three types are
            // removed before the text is kept.
            var typesToRemove = new List<Guid>
                    {
                        SystemGuid.DpnNodeTypePlanInternalNotesUid,
                        SystemGuid.DpnNodeTypePlanPatientInstructionsUid,
                        SystemGuid.DpnNodeTypePlanPlanNotesUid
                    };

            // The formatter may return null, which the ?. passes through. Its newline markers
            // become <br/>, the same separator CreatePayloads uses when appending comment text.
            return DpnTextFormatter.GetDynamicProcedureNotesNotInUnwantedList(
                planOfTreatment.Description,
                removeComments: false,
                removeSmartTag: false,
                removeCrLf: false,
                typesToRemove)?.Replace("<newline/>", "<br/>");
        }

        /// <summary>
        /// Null and empty input come back unchanged; other input is converted and trimmed, so RTF
        /// holding only whitespace ends up as an empty string.
        /// </summary>
        private static string Rtf2Text(string rtfText)
        {
            return !string.IsNullOrEmpty(rtfText) ? RTF.Rtf2Text(rtfText)?.Trim() : rtfText;
        }


        #region Payload Context builders

        /// <summary>
        /// A null, empty or whitespace description marks the save as locally rejected with the
        /// blank reason; for example, a description of "   " is rejected.
        /// </summary>
        private static PayloadContext BuildSavePayloadContext(string practiceId, IcProcessorDto icProcessorDto, PlanOfTreatment_OutOfDate_DTO planOfTreatment)
        {
            var payloadContext = BuildPayloadContext(practiceId, icProcessorDto, planOfTreatment);

            if (string.IsNullOrWhiteSpace((payloadContext.Payload as SavePlanOfTreatmentDto)?.Description))
            {
                payloadContext.SetLocalRejected($"{payloadContext.MessageName}: {REJECT_REASON_BLANK}.");
            }

            return payloadContext;
        }

        /// <summary>
        /// Builds the full payload and then always marks it locally rejected, so rejects carry the
        /// same ids as saves.
        /// </summary>
        private static PayloadContext BuildRejectPayloadContext(string practiceId, IcProcessorDto icProcessorDto, PlanOfTreatment_OutOfDate_DTO planOfTreatment, string rejectReason)
        {
            var payloadContext = BuildPayloadContext(practiceId, icProcessorDto, planOfTreatment);

            payloadContext.SetLocalRejected($"{payloadContext.MessageName}: {rejectReason}.");

            return payloadContext;
        }

        /// <summary>
        /// VendorTreatmentPlanId must parse as a GUID; new Guid throws FormatException otherwise,
        /// and the callers' try blocks log that failure.
        /// </summary>
        private static PayloadContext BuildPayloadContext(string practiceId, IcProcessorDto icProcessorDto, PlanOfTreatment_OutOfDate_DTO planOfTreatment)
        {
            var planDto = new SavePlanOfTreatmentDto
            {
                Description =           GetTextDescription(planOfTreatment),
                PerformDate =           DateHelper.StandardDateFormat(planOfTreatment.PerformDate),
                VendorTreatmentPlanId = planOfTreatment.VendorTreatmentPlanId,
                VendorEntityId =        planOfTreatment.VendorEntityId,
                VendorPersonId =        planOfTreatment.VendorPersonId,
                VendorPracticeId =      practiceId,
                VendorProviderId =      planOfTreatment.VendorProviderId,
                VendorEncounterId =     planOfTreatment.VendorEncounterId,
                VendorModifyDate =      planOfTreatment.VendorModifyDate
            };

            // The plan or comment uid identifies the message, so a save and a reject of the same
            // row share one MessageObjectId.
            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = new Guid(planOfTreatment.VendorTreatmentPlanId),
                DiagnosticMessage = CreateDiagnosticMessage(planOfTreatment),
                Payload = planDto
            };

            // The identifier is recorded under the row's own table name, so comment and plan
            // diagnosis rows are kept apart.
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, planOfTreatment.TableName, new Guid(planOfTreatment.VendorTreatmentPlanId));

            return payloadContext;
        }

        /// <summary>
        /// Deletes go to their own endpoint and category, but keep the caller's message name.
        /// </summary>
        private static PayloadContext BuildDeletePayloadContext(Inactive_OutOfDate_DTO oodDto, string messageName)
        {
            var processorDto = new IcProcessorDto
            {
                WebApiDirectory = "api/BootstrapClinicalData/DeleteClinicalData",
                MessageCategory = "BootstrapReferenceData",
                MessageName = messageName
            };

            var dto = new DeleteClinicalDataDto
            {
                VendorEntityId = oodDto.EntityId.ToString(),
                VendorParentEntityId = oodDto.VendorParentEntityId.ToString(),
                VendorModifyUserId = oodDto.VendorModifyUserId.ToString(),
                EntityType = DeletableRegistryEntityEnum.TreatmentPlan,
            };

            // MessageObjectId here is the comment uid taken from the transacted query, not from an
            // out-of-date row.
            var payloadContext = new PayloadContext(processorDto)
            {
                MessageObjectId = oodDto.EntityId,
                DiagnosticMessage = CreateDeleteDiagnosticMessage(oodDto),
                Payload = dto,
                MarkIcTransactedDeleteSent = true
            };

            // Deletes are always recorded under the VisitComment table, because only transacted
            // comments are ever deleted here.
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, nameof(VisitComment), oodDto.EntityId);

            return payloadContext;
        }

        #endregion Payload Context builders
        #region Diagnostic Message
        
        /// <summary>
        /// The id label follows the table name, so any table other than VisitComment is labelled as
        /// a plan diagnosis.
        /// </summary>
        private static string CreateDiagnosticMessage(PlanOfTreatment_OutOfDate_DTO planOfTreatment)
        {
            var id = planOfTreatment.TableName == nameof(VisitComment) ? "VisitComentUid" : "VisitPlanDiagnosisUid";

            return $"{planOfTreatment.PatientDM()}, {id}({planOfTreatment.VendorTreatmentPlanId}), Table({planOfTreatment.TableName})";
        }

        private static string CreateDeleteDiagnosticMessage(Inactive_OutOfDate_DTO oodDto)
        {
            // Builds a log message that names the delete type, the original message name, the
            // source table and the deleted comment id.
            var deleteType   = $"{DeletableRegistryEntityEnum.TreatmentPlan}";
            var ip3Id        = $"Id:{oodDto.EntityId}";
            var originalMsg  = $"OriginalMessageName: {nameof(SavePlanOfTreatment)}";
            var originalTable= $"Table: {"VisitComment"}";

            return $@"DeleteClinicalData (DeleteType:{deleteType} {originalMsg} {originalTable} {ip3Id})";
        }

        #endregion Diagnostic Message
        #region DB queries

        /// <summary>
        /// This function returns any SavePlanOfTreatment VisitComment entries that have either been removed, or are out of date.
        /// </summary>
        /// <returns>The Vendor<EntityName>Ids that have had their data updated or removed.</returns>
        private static List<Inactive_OutOfDate_DTO> FindTransactedVisitComments(ObjectContext objectContext, string visitUid)
        {
            // An unparsable visit id returns an empty list, which callers treat as having no
            // transacted comments.
            if (!Guid.TryParse(visitUid, out var visitGuid))
            {
                return new List<Inactive_OutOfDate_DTO>();
            }

            // Selects this visit's comments linked to transaction rows that were transmitted under
            // SavePlanOfTreatment and have no delete sent yet; the column aliases match the DTO
            // property names.
            var queryTransactions = $@"SELECT
                                VC.VisitCommentUid   [EntityId],
                                VC.visituid          [VendorParentEntityId],
                                VC.LastModifiedByUid [VendorModifyUserId]
                              FROM VisitComment VC WITH(NOLOCK)
                                JOIN IcRelTransacted IRT WITH(NOLOCK) ON IRT.ForeignObjectUid = VC.VisitCommentUid
                                JOIN IcTransacted    IT  WITH(NOLOCK) ON IT.IcTransactedUid   = IRT.IcTransactedUid
                              WHERE IT.Transmitted = 1 AND DeleteSent = 0 AND InteliChartApiName = 'SavePlanOfTreatment' AND VC.VisitUid = '{visitGuid}'";

            // Runs the query against the object context's database names and maps the single
            // result set onto the DTOs.
            return SqlHelper.SelectSingleResultSet<Inactive_OutOfDate_DTO>(queryTransactions, SqlHelper.GetNames(objectContext));
        }

        #endregion DB queries
        #endregion Common Payload Utilities
        #endregion Utilities
    }
}
