/*
 * Writes one attachment group as XML. The group is found by uid, then the group-level elements are
 * emitted: uid, name, last-modified date, type and description. Next comes an AttachmentContent
 * element with one attribute-only Attachment element per attachment, followed by a technical
 * description gathered from those attachments. All element writing goes through
 * _attachmentFormatter, so it must be built with the current Prefix and writer before
 * FormatElements runs. Navigate is separate from loading: it turns a patient or visit uid into
 * attachment group uids. Stricken groups and attachments are left out unless
 * TemplateParameters.includeStrickenAttachments is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Neo.Core;
using cyviRix.FrameworkBO.FormattingTemplates.DataFormatters.ContentSourceFormatters;
using Neo.Framework;
using cyviRix.FrameworkBO.Util.ChartAccess;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Util.DataFormatters
{
    public class AttachmentContentSource
        : ContentSourceBase
    {
        /// <summary>
        /// Rebuilt on every Load call, so it always writes to the writer and Prefix that were
        /// current when that Load ran.
        /// </summary>
        protected AttachmentFormatter _attachmentFormatter ;
        protected ContentSourceRootTypes RootObjectType = ContentSourceRootTypes.Attachment;

        public AttachmentContentSource() : base() { }

        /// <summary>
        /// Writes into the caller's writer with no wrapping element. Nothing is written when
        /// TemplateParameters is null or no group is found. The formatter is built before the
        /// lookup, so it exists even when the lookup fails.
        /// </summary>
        public override void Load(XmlTextWriter inWriter, string prefix, ObjectContext context,
            string fieldsRequestedDocument, Guid attachmentGroupUid, string data, string fieldParameters)

        {
            if (TemplateParameters == null)
            {
                return;
            }

            writer = inWriter;
            Prefix = prefix;

            _attachmentFormatter = new AttachmentFormatter(new FrameworkBO.Util.DataFormatters.ContentSourceFormatters.FormatterDtos.FormatterInfoDto
            {
                prefix = Prefix,
                writer = writer
            });

            // The first context seen is kept, and later context arguments are ignored while
            // objectContext is set.
            if (objectContext == null) objectContext = context;
            RelAttachmentGroup relAttachmentGroup = LoadData(objectContext, attachmentGroupUid, fieldsRequestedDocument);
            if (relAttachmentGroup == null)
            {
                return;
            }

            FormatElements(relAttachmentGroup);
        }


        /// <summary>
        /// Produces standalone output wrapped in an Attachment element. InitializeOutput has to run
        /// before the formatter is built, because the formatter takes the writer reference at
        /// construction. Building it first would hand it the writer from before initialization.
        /// </summary>
        public override void Load(ObjectContext context,
            string fieldsRequestedDocument, Guid attachmentGroupUid, string data, string fieldParameters)

        {
            if (TemplateParameters == null)
            {
                return;
            }

            if (objectContext == null) objectContext = context;
            RelAttachmentGroup relAttachmentGroup = LoadData(objectContext, attachmentGroupUid, fieldsRequestedDocument);
            if (relAttachmentGroup == null)
            {
                return;
            }

            InitializeOutput();
            _attachmentFormatter = new AttachmentFormatter(new FrameworkBO.Util.DataFormatters.ContentSourceFormatters.FormatterDtos.FormatterInfoDto
            {
                prefix = Prefix,
                writer = writer
            });
            writer.WriteStartElement("Attachment");
            FormatElements(relAttachmentGroup);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns the accumulated text only when a writer exists. If the second Load returned
        /// before InitializeOutput and no writer was set earlier, the result is an empty string.
        /// </summary>
        public override string Save()
        {
            if (writer != null)
            {
                return TerminateOutput();
            }
            return string.Empty;
        }

        /// <summary>
        /// Only "Patient" and "Visit" produce results, and any other fromRootObject returns an
        /// empty list. The Patient branch ignores querySpecification and adds one uid per relation
        /// row whose group exists, so two relations to the same group add that uid twice.
        /// </summary>
        public override List<Guid> Navigate(ObjectContext context, string fromRootObject, Guid fromUid, string querySpecification, RestrictedPatient restrictedPatientInfo)
        {
            List<Guid> requestedAttachmentGroups = new List<Guid>();
            if (objectContext == null) objectContext = context;
            switch (fromRootObject)
            {
                case "Patient":
                    RelAttachmentGroupFactory relAttachmentFactory = new RelAttachmentGroupFactory(this.objectContext);
                    // Every relation row for the person is considered, whatever visit it belongs
                    // to.
                    var relAttachmentGroups = relAttachmentFactory.Find("PersonUid = {0}", fromUid);

                    var attachmentFactory = new AttachmentGroupFactory(this.objectContext);
                    foreach (var relAttachmentGroup in relAttachmentGroups)
                    {
                        AttachmentGroup attachment = attachmentFactory.FindObject(relAttachmentGroup.AttachmentGroupUid);

                        if (attachment != null)
                        {
                            requestedAttachmentGroups.Add(attachment.AttachmentGroupUid);
                        }
                    }
                    break;
                case "Visit":
                    RelAttachmentGroupFactory relAttachmentFactoryForVisit = new RelAttachmentGroupFactory(this.objectContext);
                    var relAttachmentGroupsForVisit = relAttachmentFactoryForVisit.Find("VisitUid = {0}", fromUid);

                    var attachmentFactoryForVisit = new AttachmentGroupFactory(this.objectContext);
                    // If the visit has no relation rows, the result is an empty list without any
                    // group queries.
                    if (relAttachmentGroupsForVisit == null || !relAttachmentGroupsForVisit.Any())
                    {
                        return requestedAttachmentGroups;
                    }

                    foreach (var relAttachmentGroup in relAttachmentGroupsForVisit)
                    {
                        // The caller's filter is ANDed onto the uid match. For example, "StrikeOut
                        // = 0" gives "AttachmentGroupUid = {0} AND StrikeOut = 0", so groups
                        // failing the filter are dropped.
                        string queryVisit = "AttachmentGroupUid = {0}";
                        if (querySpecification.Length > 0)
                        {
                            queryVisit = queryVisit + " AND " + querySpecification;
                        }
                        var attachments = attachmentFactoryForVisit.Find(queryVisit, relAttachmentGroup.AttachmentGroupUid);
                        // A group is added only when exactly one row matches, so zero matches or
                        // several matches contribute nothing.
                        if (attachments != null && attachments.Count == 1)
                        {
                            requestedAttachmentGroups.AddRange(attachments.ToList().Select(x => x.AttachmentGroupUid));
                        }
                    }
                    break;
            }
            return requestedAttachmentGroups;
        }

        /// <summary>
        /// When UseContextObjects is set, the first relation for the group uid is read through the
        /// factory and no named queries are run. Otherwise the named graph query runs first. If it
        /// finds nothing, a second named query treats the same guid as an attachment uid and takes
        /// the first row. The result is null when neither query finds anything.
        /// </summary>
        private RelAttachmentGroup LoadData(ObjectContext context, Guid attachmentGroupUid, string fields)
        {
            if (objectContext == null) objectContext = context;
            if (UseContextObjects)
            {
                RelAttachmentGroup returnValue2 = new RelAttachmentGroupFactory(objectContext).FindFirst("AttachmentGroupUid={0}", attachmentGroupUid);
                return returnValue2;
            }

            RelAttachmentGroup relAttachment =
                objectContext.FetchObjectGraph<RelAttachmentGroup>("LoadAttachmentFromAttachmentGroupUid",
                    "@guid", attachmentGroupUid);

            if (relAttachment == null)
            {
                RelAttachmentGroupFactory relAttachmentFactory = new RelAttachmentGroupFactory(this.objectContext);
                var relAttachments = relAttachmentFactory.FetchEntityList("LoadAttachmentFromAttachmentUid", "@guid", attachmentGroupUid);
                relAttachment = relAttachments.FirstOrDefault();
            }
            return relAttachment;
        }

        /// <summary>
        /// The technical description is written last because FormatAttachments builds it while it
        /// writes the AttachmentContent element.
        /// </summary>
        protected void FormatElements(RelAttachmentGroup relAttachmentGroup)
        {
            // Check if attachment IsStricken and whether TemplateParameters.includeStrickenAttachments is enabled
            if (!TemplateParameters.includeStrickenAttachments && relAttachmentGroup.AttachmentGroup.StrikeOut)
            {
                return;
            }

            _attachmentFormatter.FormatElement(FieldNames.AttachmentGroupUid.ToString(), relAttachmentGroup.AttachmentGroupUid.ToString());
            // The group's type name and group name are both passed in, and the formatter decides
            // how to combine them; the type name may be null.
            _attachmentFormatter.FormatGroupName(FieldNames.AttachmentGroupName.ToString(), relAttachmentGroup.AttachmentGroup.AttachmentType?.Name, relAttachmentGroup.AttachmentGroup.Name);
            _attachmentFormatter.FormatDateNode(FieldNames.AttachmentGroupLastModifiedDate.ToString(), relAttachmentGroup.AttachmentGroup.LastModifiedDate);

            // Worked out once for the group-level element. FormatAttachments calls
            // GetAttachmentType again for each attachment.
            string attachmentType = GetAttachmentType(relAttachmentGroup);

            _attachmentFormatter.FormatElement(FieldNames.AttachmentType.ToString(), attachmentType);
            _attachmentFormatter.FormatElementIfNotNullOrEmpty(FieldNames.AttachmentDescription.ToString(), GetAttachmentGroupDescription(attachmentType, relAttachmentGroup));

            string attachmentTechnicalDescription;
            FormatAttachments(relAttachmentGroup, out attachmentTechnicalDescription);
            _attachmentFormatter.FormatElementIfNotNullOrEmpty(FieldNames.AttachmentTechnicalDescription.ToString(), attachmentTechnicalDescription.ToString());
        }

        /// <summary>
        /// Children are written in ascending DisplayOrder. The AttachmentContent element with
        /// BinaryFile="True" is written even when there are no attachments or all of them are
        /// stricken, leaving it empty.
        /// </summary>
        private void FormatAttachments(RelAttachmentGroup relAttachmentGroup, out string attachmentTechnicalDescription)
        {
            StringBuilder attachmentTechnicalDescriptionBuilder = new StringBuilder();

            writer.WriteStartElement(FieldNames.AttachmentContent.ToString());
            writer.WriteAttributeString("BinaryFile", "True");
            foreach (Attachment attachment in relAttachmentGroup.AttachmentGroup.AttachmentAttachmentGroup.GetSortedList("DisplayOrder", SortDirection.Ascending))
            {
                FormatAttachment(attachment, GetAttachmentType(relAttachmentGroup), attachmentTechnicalDescriptionBuilder);
            }
            writer.WriteEndElement();

            attachmentTechnicalDescription = attachmentTechnicalDescriptionBuilder.ToString();
        }

        /// <summary>
        /// Each attachment becomes an Attachment element with empty text, and all of its data goes
        /// in attributes. A stricken attachment that is skipped adds nothing to the shared
        /// technical description.
        /// </summary>
        private void FormatAttachment(Attachment attachment, string attachmentGroupTypeName, StringBuilder attachmentTechnicalDescription)
        {
            // Check if attachment IsStricken and whether TemplateParameters.includeStrickenAttachments is enabled
            if (!TemplateParameters.includeStrickenAttachments && attachment.StrikeOut)
            {
                return;
            }

            List<KeyValuePair<string, string>> attributes = GetAttachmentAttributes(attachment, attachmentGroupTypeName, attachmentTechnicalDescription);
            _attachmentFormatter.FormatElementWithAttributes("Attachment", string.Empty, attributes, false);
        }

        /// <summary>
        /// Attributes are added in a fixed order. Text values that may be null, such as FilePath or
        /// StrikeOutNotes, are still added, and the formatter decides what to write for them. A
        /// non-empty technical description goes both on the element and into the shared builder.
        /// </summary>
        private List<KeyValuePair<string, string>> GetAttachmentAttributes(Attachment attachment, string attachmentGroupTypeName, StringBuilder attachmentTechnicalDescription)
        {
            List<KeyValuePair<string, string>> result = new List<KeyValuePair<string, string>>();
            
            result.Add(CreateAttributePair("AttachmentUid", attachment.AttachmentUid.ToString()));
            result.Add(CreateAttributePair("FileExtension", attachment.FileExtension));
            result.Add(CreateAttributePair("FileName", attachment.FileName));
            result.Add(CreateAttributePair("FilePath", attachment.FilePath));
            result.Add(CreateAttributePair("FormattingTemplateUid", attachment.FormattingTemplateUid.ToString()));
            result.Add(CreateAttributePair("GraphicNoteUid", attachment.GraphicNoteUid.ToString()));
            result.Add(CreateAttributePair("ContentType", attachment.AttachmentContentType));
            // The size is emitted under two names, AttachmentContentSize and ContentSize, and only
            // when a value is present and positive. A size of 0 emits neither attribute.
            if (attachment.AttachmentContentSizeNull.HasValue && attachment.AttachmentContentSize > 0)
            {
                result.Add(CreateAttributePair("AttachmentContentSize", attachment.AttachmentContentSize.ToString()));
            }
            if (attachment.AttachmentContentSizeNull.HasValue && attachment.AttachmentContentSize > 0)
            {
                result.Add(CreateAttributePair("ContentSize", attachment.AttachmentContentSize.ToString()));
            }
            // DisplayOrder is written only when it has a value, so attachments without one have no
            // DisplayOrder attribute.
            if (attachment.DisplayOrderNull.HasValue)
            {
                result.Add(CreateAttributePair("DisplayOrder", attachment.DisplayOrder.ToString()));
            }
            // StrikeOut and StrikeOutNotes appear only for stricken attachments, which reach this
            // point only when includeStrickenAttachments is set.
            if (attachment.StrikeOut)
            {
                result.Add(CreateAttributePair("StrikeOut", attachment.StrikeOut.ToString()));
                result.Add(CreateAttributePair("StrikeOutNotes", attachment.StrikeOutNotes));
            }
            result.Add(CreateAttributePair("Description", GetDescriptionForAttachment(attachment)));
            result.Add(CreateAttributePair("AttachmentDescription", GetAttachmentDescription(attachment, attachmentGroupTypeName)));

            string technicalDescription = GetAttachmentTechnicalDescription(attachment);
            if (!string.IsNullOrEmpty(technicalDescription))
            {
                result.Add(CreateAttributePair("TechnicalDescription", technicalDescription));
                // Each description is followed by a line break. For descriptions "A" then "B", the
                // builder ends up as "A", newline, "B", newline.
                attachmentTechnicalDescription.Append(technicalDescription).AppendLine(); 
            }
            result.Add(CreateAttributePair("ApprovalStatus", GetApprovalStatus(attachment)));

            return result;
        }

        private KeyValuePair<string, string> CreateAttributePair(string name, string value)
        {
            return new KeyValuePair<string, string>(name, value);
        }

        private string GetDescriptionForAttachment(Attachment attachment)
        {
            return _attachmentFormatter.FormatDescriptionForAttachment(attachment.FileNameWithExtension, attachment.StrikeOutNotes);
        }

        private string GetAttachmentDescription(Attachment attachment, string attachmentGroupTypeName)
        {
            // The notes passed in are the group's notes, not anything stored on the attachment.
            return _attachmentFormatter.FormatAttachmentDescription(attachmentGroupTypeName, attachment.AttachmentType?.Name, attachment.AttachmentGroup.Notes);
        }

        private string GetAttachmentTechnicalDescription(Attachment attachment)
        {
            // The nullable display order is passed through, so the formatter can tell a missing
            // order from a set one.
            return _attachmentFormatter.FormatAttachmentTechnicalDescription(attachment.DisplayOrderNull, attachment.FilePath, attachment.FileNameWithExtension, attachment.AttachmentContentSize);
        }

        private string GetAttachmentGroupDescription(string attachmentGroupType, RelAttachmentGroup relAttachmentGroup)
        {
            return _attachmentFormatter.FormatAttachmentGroupDescription(attachmentGroupType, relAttachmentGroup.AttachmentGroup.Name, relAttachmentGroup.AttachmentGroup.Notes);
        }

        /// <summary>
        /// The group's own type name is used first. If it is missing or empty, the type of the
        /// first attachment with a non-empty type uid is used. Nullable ordering puts attachments
        /// without a display order ahead of ordered ones. For example, with orders null and 1, the
        /// null-order attachment's type wins. The result is null when no attachment has a type.
        /// </summary>
        private string GetAttachmentType(RelAttachmentGroup relAttachmentGroup)
        {
            string attachmentType = relAttachmentGroup.AttachmentGroup.AttachmentType?.Name;
            if (string.IsNullOrEmpty(attachmentType))
            {
                attachmentType = relAttachmentGroup.AttachmentGroup.AttachmentAttachmentGroup
                    .Where(a => a.AttachmentTypeUid != Guid.Empty)
                    .OrderBy(a => a.DisplayOrderNull)
                    .Select(a => a.AttachmentType.Name)
                    .FirstOrDefault();
            }
            return attachmentType;
        }

        /// <summary>
        /// The approved flag is true only when an approval record exists and Approved is true. With
        /// no approval record, the uid comparison is null, which is not equal to Guid.Empty, so the
        /// name and the date both come out null. With a record whose approver uid is Guid.Empty,
        /// the name is an empty string.
        /// </summary>
        private string GetApprovalStatus(Attachment attachment)
        {
            return _attachmentFormatter.FormatApprovalStatus(
                attachment.AttachmentApprovalAttachment != null && attachment.Approved,
                attachment.AttachmentApprovalAttachment?.ApprovedByUserPRMUid == Guid.Empty
                    ? string.Empty
                    : attachment.AttachmentApprovalAttachment?.ApprovedByUserPRM.Person.FullNameFormal,
                attachment.AttachmentApprovalAttachment?.ApprovedDate);
        }

        /// <summary>
        /// Uppercases the content type and removes every dot, so ".pdf" becomes "PDF".
        /// </summary>
        private string TranslateContentType(string rawContentType)
        {
            string upper = rawContentType.ToUpper();
            return (upper.Replace(".", ""));
        }

        #region FieldNames enumeration
        /// <summary>
        /// Members are turned into XML element names with ToString, so renaming a member changes
        /// the element name in the output.
        /// </summary>
        public enum FieldNames
        {
            AttachmentGroupUid,
            AttachmentGroupName,
            AttachmentGroupLastModifiedDate,
            AttachmentType,
            AttachmentUid,
            AttachmentText,
            AttachmentThumbnail,
            AttachmentContent,
            AttachmentDescription,
            AttachmentTechnicalDescription,
            AttachmentApprovalStatus,
        }

        #endregion
    }
}
