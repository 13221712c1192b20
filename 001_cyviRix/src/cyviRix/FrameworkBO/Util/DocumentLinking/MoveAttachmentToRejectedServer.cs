/*
 * Rejects an attachment by giving it an UnlinkedDocument record in the Rejected folder, and
 * returns a reason string when the request is refused. It refuses if the attachment is missing,
 * approved, struck out, or already has an unlinked document. For a grouped attachment, every
 * linked observation order must be at result status 7; the orders are then reset and the
 * visit-procedure and disclosure-audit links are cleared. After that, each attachment in the group
 * is rejected and an emptied group is deleted along with its link rows. The link clearing has to
 * run before PlaceAttachmentInRejectedFolder, because that method blanks each attachment's group
 * uid.
 */
using System;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Core.Util;

namespace cyviRix.FrameworkBO.Util.DocumentLinking
{
    public class MoveAttachmentToRejectedServer
    {

        /// <summary>
        /// reason starts empty so callers can read an empty string as success. Every refusal sets
        /// reason and returns before any object in objectContext is modified.
        /// </summary>
        public static void MoveAttachmentToRejected(ObjectContext objectContext, Guid userUid, Guid attachmentUid, out string reason)
        {
            reason = "";
            var attachmentFactory = new Prm.BusinessObject.AttachmentFactory(objectContext);
            var attachment = attachmentFactory.FindObject(attachmentUid);
            if (attachment == null)
            {
                reason = "Attachment does not exists.";
                return;
            }

            // The message is built in pieces. For example, an approved and struck-out attachment
            // with FileName a.pdf yields: The file "a.pdf" could not be rejected.  It has been
            // "Approved" and "Struck Out".
            if (attachment.Approved || attachment.StrikeOut)
            {
                string approvedAndDeleteString;
                if (!attachment.IsDBNullValue("FileName"))
                {
                    approvedAndDeleteString = "The file \"" + attachment.FileName + "\"";
                }
                else
                {
                    approvedAndDeleteString = "The selected file";
                }
                approvedAndDeleteString += " could not be rejected.  It has been ";

                if (attachment.Approved == true && attachment.StrikeOut == true)
                {
                    approvedAndDeleteString += "\"Approved\" and \"Struck Out\".";
                }
                else if (attachment.Approved == true)
                {
                    approvedAndDeleteString += "\"Approved\"; however it may be \"Struck Out\".";
                }
                else if (attachment.StrikeOut == true)
                {
                    approvedAndDeleteString += "\"Struck Out\".";
                }

                reason = approvedAndDeleteString;
                return;
            }

            var unlinkedDocumentFactory = new Prm.BusinessObject.UnlinkedDocumentFactory(objectContext);
            // Any UnlinkedDocument that references this attachment counts as already rejected; its
            // folder type is not inspected.
            var unlinkedDocument = unlinkedDocumentFactory.FindFirst("AttachmentUid = {0}", new object[] { attachmentUid });
            if (unlinkedDocument != null)
            {
                if (attachment.IsDBNullValue("FileName") == false)
                {
                    reason = "The file \"" + attachment.FileName + "\" has already been moved to the \"Rejected\" folder.";
                    return;
                }
                reason = "Selected file has already been moved to the \"Rejected\" folder.";
                return;
            }

            //No attachment group -- just unlinked then
            if (attachment.AttachmentGroupUid == Guid.Empty || attachment.AttachmentGroup.AttachmentAttachmentGroup.Count <= 0)
            {
                // With no group, or a group with no attachments, only this one attachment is
                // detached and rejected.
                UpdatePersonPhotoOrDriverLicenseIfNecessary(attachmentUid, objectContext);
                PlaceAttachmentInRejectedFolder(attachment, objectContext, userUid);
                return;
            }

            // bRet stays true only while every linked order seen so far is at status 7.
            var bRet = true;
            using (new ObjectContextUnloadType(objectContext, typeof(Prm.BusinessObject.RelAttachmentGroup), typeof(Prm.BusinessObject.ObservationOrder)))
            {
                var qualifier = new DynamicQualifier();
                qualifier.AppendCondition("AttachmentGroupUid", attachment.AttachmentGroupUid);
                var fetchSpec = new FetchSpecification<Prm.BusinessObject.RelAttachmentGroup>(objectContext);
                fetchSpec.Qualifier = qualifier.Qualifer;
                fetchSpec.Spans = new string[] { "ObservationOrder" };

                var rlAttachmentGroups = fetchSpec.GetObjects(false);
                // This is a validation pass only, so no order is changed unless all of them pass.
                // Links without an ObservationOrder are skipped. The first order at any status
                // other than 7 stops the loop.
                foreach (var rlAttachment in rlAttachmentGroups)
                {
                    if (rlAttachment.ObservationOrder != null)
                    {
                        if (rlAttachment.ObservationOrder.ResultStatusID != 7) //7 - Result
                        {
                            bRet = false;
                            break;
                        }
                    }
                }

                if (bRet == false)
                {
                    reason = "Cannot reject attachment.  At least one associated service order has been approved or is not resulted.";
                    return;
                }

                // The second pass reopens each linked order: status becomes 2 and the approver and
                // approve date are cleared.
                foreach (var rlAttachment in rlAttachmentGroups)
                {
                    if (rlAttachment.ObservationOrder != null)
                    {
                        rlAttachment.ObservationOrder.ResultStatusID = (short)2;
                        rlAttachment.ObservationOrder.ApproveProviderUid = Guid.Empty;
                        rlAttachment.ObservationOrder.SetProperty("ApproveDate", null);

                        // When neither the link nor the order carries a visit, observation,
                        // provider, laboratory, lab source or visit procedure reference, the order
                        // is set to -1 instead of 2.
                        if (rlAttachment.VisitUid == Guid.Empty
                            && rlAttachment.ObservationOrder.ObservationUid == Guid.Empty
                            && rlAttachment.ObservationOrder.OrderProviderUid == Guid.Empty
                            && rlAttachment.ObservationOrder.PerformProviderUid == Guid.Empty
                            && rlAttachment.ObservationOrder.LaboratoryUid == Guid.Empty
                            && rlAttachment.ObservationOrder.LabSourceUid == Guid.Empty
                            && rlAttachment.ObservationOrder.VisitUid == Guid.Empty
                            && rlAttachment.ObservationOrder.VisitProcedureUid == Guid.Empty)
                        {
                            rlAttachment.ObservationOrder.ResultStatusID = (short)-1;       // reset partial result to "none"
                        }
                    }
                }
            }

            // The group object is held here because PlaceAttachmentInRejectedFolder blanks each
            // attachment's AttachmentGroupUid, and the later Find and delete still need the group.
            var attachmentGroup = attachment.AttachmentGroup;
            // These find the links by the attachment's group uid, which the loop below clears.
            UpdateVisitProcedureOrderAction(attachment);
            UpdateRecordDisclosureAudit(attachment);

            // This Find also returns the requested attachment, so it gets its rejected record in
            // this loop together with the other members of the group.
            var attachments = attachmentFactory.Find("AttachmentGroupUid = {0}", new object[] { attachmentGroup.AttachmentGroupUid });
            if (attachments != null)
            {
                foreach (var attach in attachments)
                {
                    if (attach != null)
                    {
                        PlaceAttachmentInRejectedFolder(attach, objectContext, userUid);
                    }
                }
            }
            // Only the requested attachmentUid is cleared from a person; photo or license
            // references to other group members are left as they are.
            UpdatePersonPhotoOrDriverLicenseIfNecessary(attachmentUid, objectContext);

            // Once no attachment remains in the group's collection, the link rows are deleted
            // first and then the group itself.
            if (attachmentGroup.AttachmentAttachmentGroup.Count == 0)
            {
                using (new ObjectContextUnloadType(objectContext, typeof(Prm.BusinessObject.RelAttachmentGroup)))
                {
                    var qualifier = new DynamicQualifier();
                    qualifier.AppendCondition("AttachmentGroupUid", attachmentGroup.AttachmentGroupUid);
                    var fetchSpec = new FetchSpecification<Prm.BusinessObject.RelAttachmentGroup>(objectContext);
                    fetchSpec.Qualifier = qualifier.Qualifer;
                    // Only RelAttachmentGroup objects already loaded in the context are collected
                    // here.
                    var rlAttachmentGroups = objectContext.GetLocalObjects(fetchSpec);
                    // Indexing from the end keeps the remaining indexes valid if Delete removes
                    // items from the list.
                    for (var j = rlAttachmentGroups.Count; j > 0; j--)
                    {
                        var rlAttachmentGroup = rlAttachmentGroups[j - 1];
                        if (rlAttachmentGroup != null)
                        {
                            rlAttachmentGroup.Delete();
                        }
                    }
                }
                attachmentGroup.Delete();
            }
        }
        /// <summary>
        /// Detaches every visit procedure order action from the link rows of the attachment's group
        /// by blanking RelAttachmentGroupUid. The attachment's AttachmentGroupUid must still be set
        /// when this is called, since it is the search key.
        /// </summary>
        public static void UpdateVisitProcedureOrderAction(Prm.BusinessObject.Attachment attachment)
        {
            var rlAttachments = new Prm.BusinessObject.RelAttachmentGroupFactory(attachment.Context).Find("AttachmentGroupUid = {0}", attachment.AttachmentGroupUid);
            foreach (var rlAttachment in rlAttachments)
            {
                if (rlAttachment.VisitProcedureOrderActionRelAttachmentGroup.Count > 0)
                {
                    // Reverse indexing keeps earlier positions valid if clearing the uid drops an
                    // entry from the collection.
                    for (var j = rlAttachment.VisitProcedureOrderActionRelAttachmentGroup.Count; j > 0; j--)
                    {
                        rlAttachment.VisitProcedureOrderActionRelAttachmentGroup[j - 1].RelAttachmentGroupUid = Guid.Empty;
                    }
                }
            }
        }


        /// <summary>
        /// Blanks AttachmentGroupUid on every disclosure audit row of the attachment's group. The
        /// do-while repeats FindFirst until it returns null. It can only end if FindFirst stops
        /// returning a row once its uid is cleared in the context.
        /// </summary>
        public static void UpdateRecordDisclosureAudit(Prm.BusinessObject.Attachment attachment)
        {

            //record_disclosure_audit - attachment_group_uid


            var rdfactory = new Prm.BusinessObject.RecordDisclosureAuditFactory(attachment.Context);
            var rlAttachments = new Prm.BusinessObject.RelAttachmentGroupFactory(attachment.Context).Find("AttachmentGroupUid = {0}", attachment.AttachmentGroupUid);

            // Every link row carries the same group uid. For example, with three links the first
            // iteration clears all matching audits and the other two find none.
            foreach (var rlAttachment in rlAttachments)
            {
                Prm.BusinessObject.RecordDisclosureAudit rd;
                do
                {
                    rd = rdfactory.FindFirst("AttachmentGroupUid = {0}", rlAttachment.AttachmentGroupUid);
                    if (rd != null)
                    {
                        rd.AttachmentGroupUid = Guid.Empty;
                    }
                } while (rd != null);
            }
        }

        /// <summary>
        /// Only the first matching person is updated. If both that person's photo and driver
        /// license point at the attachment, only the photo is cleared.
        /// </summary>
        private static void UpdatePersonPhotoOrDriverLicenseIfNecessary(Guid attachmentId, ObjectContext objectContext)
        {
            var personFac = new Prm.BusinessObject.PersonFactory(objectContext);
            var person = personFac.FindFirst("PhotoAttachmentUid = {0} or DriverLicenseAttachmentUid = {0}", attachmentId);
            if (person != null)
            {
                if (person.PhotoAttachmentUid == attachmentId)
                {
                    person.PhotoAttachmentUid = Guid.Empty;
                }
                else if (person.DriverLicenseAttachmentUid == attachmentId)
                {
                    person.DriverLicenseAttachmentUid = Guid.Empty;
                }
            }
        }


        /// <summary>
        /// Detaches the attachment from its group and creates an UnlinkedDocument in the Rejected
        /// folder type, recording userUid as the rejecter with no message. No check for an existing
        /// unlinked document is made here.
        /// </summary>
        private static void PlaceAttachmentInRejectedFolder(Prm.BusinessObject.Attachment attachment, ObjectContext objectContext, Guid userUid)
        {
            var unlinkedDocumentFactory = new Prm.BusinessObject.UnlinkedDocumentFactory(objectContext);

            var unlinkedDocument = unlinkedDocumentFactory.CreateObject();
            attachment.AttachmentGroupUid = Guid.Empty;
            unlinkedDocument.AttachmentUid = attachment.AttachmentUid;
            unlinkedDocument.DocumentLinkingFolderTypeUid = Prm.BusinessObject.SystemGuid.DocumentLinkingRejectedFolder;
            unlinkedDocument.RejectedByUid = userUid;
            unlinkedDocument.MessageUid = Guid.Empty;
        }
    }
}
