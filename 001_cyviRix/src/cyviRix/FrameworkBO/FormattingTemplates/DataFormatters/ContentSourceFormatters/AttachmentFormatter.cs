/*
 * Turns attachment field values into display text for content-source templates. The string
 * builders hold no state: each takes raw values, skips empty parts and returns the composed text.
 * The wrapper overloads pass fixed flags to the element writers inherited from
 * ContentSourceFormatterBase. FormatGroupName is the only builder that writes its result, which it
 * does through one of those wrappers rather than returning it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FrameworkBO.Util.DataFormatters.ContentSourceFormatters;
using FrameworkBO.Util.DataFormatters.ContentSourceFormatters.FormatterDtos;
using Neo.Core;

namespace cyviRix.FrameworkBO.FormattingTemplates.DataFormatters.ContentSourceFormatters
{
    /// <summary>
    /// Declares no fields of its own, so each method depends only on its arguments and on what the
    /// base builds from the FormatterInfoDto, such as dateFormatNumbersTime.
    /// </summary>
    public class AttachmentFormatter : ContentSourceFormatterBase
    {
        public AttachmentFormatter(FormatterInfoDto formatterInfoDto) : base(formatterInfoDto) { }


        /// <summary>
        /// Fixes the inherited overload's two extra arguments to false and true, so template
        /// callers only supply the name and value; what those flags control is decided in the base
        /// class.
        /// </summary>
        public void FormatElementIfNotNullOrEmpty(string fieldName, string elementValue)
        {
            FormatElementIfNotNullOrEmpty(fieldName, elementValue, false, true);
        }
        /// <summary>
        /// Same pattern with three fixed arguments (false, true, true); FormatGroupName relies on
        /// this overload to write its composed value.
        /// </summary>
        public void FormatElement(string fieldName, string elementValue)
        {
            FormatElement(fieldName, elementValue, false, true, true);
        }

        /// <summary>
        /// Forwards unchanged to the base, so attribute order and prefix handling are exactly the
        /// base's behaviour.
        /// </summary>
        public void FormatElementWithAttributes(string elementName, string elementValue, List<KeyValuePair<string, string>> attributes,
                                        bool includePrefix)
        {
            base.FormatElementWithAttributes(elementName, elementValue, attributes, includePrefix);
        }

        /*
         * CommonCommand Format(e->"Attachment->GroupName")
         * CommonCommand Format(e->"Attachment->GroupName" value->"@AttachmentGroupTypes.AttachmentGroupTypeName=AttachmentGroup.AttachmentGroupTypeUid - @AttachmentGroupTypes.AttachmentGroupName=AttachmentGroup.AttachmentGroupNameCUID")
         */
        public void FormatGroupName(string fieldName, string attachmentTypeName, string attachmentGroupName)
        {
            // Example: type "Lab" and group "Results" give "Lab - Results", and a null or empty
            // type gives just "Results". A type with a null group name gives "Lab - ", because
            // concatenating null adds nothing.
            string groupName = (string.IsNullOrEmpty(attachmentTypeName) ? "" : attachmentTypeName + " - ") + attachmentGroupName;
            FormatElement(fieldName, groupName);
        }

        /*
         * CommonCommand Format(e->"Attachment->FormatDescriptionForAttachment")			
         * */
        public string FormatDescriptionForAttachment(string fileNameWithExtension, string strikeOutNotes)
        {
            StringBuilder sb = new StringBuilder();

            // The file name is concatenated as given, so a null name leaves the text starting at
            // the colon.
            sb.Append(fileNameWithExtension + ":   This attachment struck from this patient's record. ");
            sb.Append("  This attachment struck from this patient's record. ");
            // Notes are added only when non-null, and an empty string adds nothing, so both cases
            // end the text after the fixed sentences.
            if (strikeOutNotes != null)
            {
                sb.Append(strikeOutNotes);
            }

            return sb.ToString();
        }


        /*
         * CommonCommand Format(e->"Attachment->AttachmentDescription")
        */
        public string FormatAttachmentDescription(string attachmentGroupTypeName, string attachmentTypeName, string attachmentGroupNotes)
        {
            StringBuilder result = new StringBuilder();
            // Each part is added only when non-empty, and the separators are attached in front of
            // the later parts. Example: "Scan", "X-Ray", null gives "Scan of Type X-Ray", while a
            // missing group type name leaves the text starting with " of Type ".
            if (!string.IsNullOrEmpty(attachmentGroupTypeName))
            {
                result.Append(attachmentGroupTypeName);
            }
            if (!string.IsNullOrEmpty(attachmentTypeName))
            {
                result.Append(" of Type ").Append(attachmentTypeName);
            }
            if (!string.IsNullOrEmpty(attachmentGroupNotes))
            {
                result.Append(" Notes: ").Append(attachmentGroupNotes);
            }

            return result.ToString();
        }

        /*
        * CommonCommand Format(e->"Attachment->AttachmentTechnicalDescription")
        */
        public string FormatAttachmentTechnicalDescription(int? displayOrder, string filePath, string fileNameWithExtension, int? attachmentContentSize)
        {
            StringBuilder result = new StringBuilder();
            // Example: order 2, path "C:\docs", file "a.pdf" and size 512 give "Attachment Order
            // 2: Original file: C:\docs/a.pdf Size: 512". When a path is present it always takes
            // precedence, and the file name is appended after it with a forward slash.
            if (displayOrder != null)
            {
                result.AppendFormat("Attachment Order {0}:", displayOrder);
            }
            if (!string.IsNullOrEmpty(filePath))
            {
                result.Append(" Original file: ").Append(filePath).Append("/").Append(fileNameWithExtension);
            }
            else if (!string.IsNullOrEmpty(fileNameWithExtension))
            {
                result.Append(" Original file: ").Append(fileNameWithExtension);
            }
            // A size of zero or less is left out, just as null is.
            if (attachmentContentSize != null && attachmentContentSize > 0)
            {
                result.Append(" Size: ").Append(attachmentContentSize);
            }
            return result.ToString();
        }

        /*
         * CommonCommand Format(e->"Attachment->AttachmentGroupDescription")
       */
        public string FormatAttachmentGroupDescription(string attachmentGroupType, string attachmentGroupName, string attachmentGroupNotes)
        {
            StringBuilder result = new StringBuilder();
            if (!string.IsNullOrEmpty(attachmentGroupType))
            {
                result.Append(attachmentGroupType);
            }
            if (!string.IsNullOrEmpty(attachmentGroupName))
            {
                // A space is inserted only when something already precedes, so the result never
                // starts with a space. Example: null type with name "Photos" gives "of Type
                // Photos".
                if (result.Length > 0)
                {
                    result.Append(" ");
                }
                result.Append("of Type ").Append(attachmentGroupName);
            }
            if (!string.IsNullOrEmpty(attachmentGroupNotes))
            {
                if (result.Length > 0)
                {
                    result.Append(" ");
                }
                result.Append("Notes: ").Append(attachmentGroupNotes);
            }

            return result.ToString();
        }

        /*
         * CommonCommand Format(e->"Attachment->ApprovalStatus")
         */
        public string FormatApprovalStatus(bool attachmentApproved, string approvedByFullNameFormal, NeoDate? approvedDate)
        {
            // An unapproved attachment always returns this fixed sentence, whatever approver or
            // date is passed.
            if (!attachmentApproved)
            {
                return "Attachment is not approved.";
            }
            StringBuilder result = new StringBuilder();
            if (!string.IsNullOrEmpty(approvedByFullNameFormal))
            {
                result.Append("Approved by: ").Append(approvedByFullNameFormal);
            }
            // The date uses the base's dateFormatNumbersTime pattern. An approved attachment with
            // neither a name nor a date yields an empty string.
            if (approvedDate != null && approvedDate.HasValue)
            {
                if (result.Length > 0)
                {
                    result.Append(" ");
                }
                result.Append("Approved on: " + approvedDate.Value.ToString(dateFormatNumbersTime));
            }

            return result.ToString();
        }


    }

}
