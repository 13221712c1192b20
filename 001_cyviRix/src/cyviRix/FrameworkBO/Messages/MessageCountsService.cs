/*
 * Builds per-filter message counts, broken down by urgency, for one user. GetMessageCounts first
 * picks the active urgencies in display order. For each requested filter id it then gets an XML
 * count document from a MessageFilter made by the injected factory, reads the access outcome and
 * the per-urgency counts from it, and pairs each urgency with its count and colour. The same
 * urgency list fills UrgencyLabels and each filter's UrgencyDetails in the same order, so the two
 * line up by index.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.XPath;
using AppService.Core.Models.Messages;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.DesktopFilters;
using cyviRix.FrameworkBO.Interfaces.Messages;
using cyviRix.FrameworkBO.Util;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Messages
{
    public class MessageCountsService : IMessageCountsService
    {
        private IMessageFilterFactory _messageFilterFactory;

        public MessageCountsService(IMessageFilterFactory messageFilterFactory) 
        {
            _messageFilterFactory = messageFilterFactory;
        }

        /// <summary>
        /// Returns a DTO with no labels and no details set when no active urgency exists.
        /// urgencyLimit caps how many urgencies are reported: with the default of 5 and 7 active
        /// urgencies, only the 5 lowest DisplayOrder values are used.
        /// </summary>
        public CommandResult<MessageCountsDto> GetMessageCounts(ObjectContext objContext
            , Guid userId
            , List<Guid> messageFilterIds
            , int urgencyLimit = 5)
        {
            var msgCounts = new MessageCountsDto();
            IEntityObjectList<ListMessageUrgency> urgencyObjs = new ListMessageUrgencyFactory(objContext)
                .Find("Inactive=0");
            // Sorting must come before Take so the limit keeps the first urgencies by display
            // order rather than by load order.
            urgencyObjs.Sort(nameof(ListMessageUrgency.DisplayOrder), SortDirection.Ascending);
            List<ListMessageUrgency> urgencies = urgencyObjs.Take(urgencyLimit).ToList();
            if (!urgencies.Any())
            {
                return msgCounts;
            }

            foreach (ListMessageUrgency urgency in urgencies)
            {
                msgCounts.UrgencyLabels.Add(urgency.Name);
            }
            
            // Details are built only after labels so both use the same trimmed, ordered urgency
            // list.
            msgCounts.MessageCountDetails = this.GetMessageCountDetails(objContext, userId, messageFilterIds, urgencies);
            return msgCounts;
        }

        private List<MessageCountDetailDto> GetMessageCountDetails(ObjectContext objContext
            , Guid userId
            , List<Guid> msgFilterIds
            , List<ListMessageUrgency> urgencies)
        {
            var countDetails = new List<MessageCountDetailDto>();
            // Output order follows msgFilterIds. An id with no matching ListFilter is skipped
            // without error, so the result can be shorter than the input.
            foreach (Guid filterId in msgFilterIds)
            {
                var msgFilter = new ListFilterFactory(objContext).FindObject(filterId);
                if (msgFilter == null)
                {
                    continue;
                }

                MessageCountDetailDto details = this.BuildMessageCountDetail(objContext, msgFilter, urgencies, userId);
                if (details != null)
                {
                    countDetails.Add(details);
                }

            }

            return countDetails;
        }

        private XDocument GetMessageCountValues(Guid userId, Guid filterId)
        {
            using (MessageFilter messageFilter = this._messageFilterFactory.Create())
            {
                // Asks for one filter at a time. The urgency limit passed here is fixed at 5 and
                // does not follow the caller's urgencyLimit.
                var messageStatus = messageFilter.GetMessageViewCounts(new[] { filterId }, userId, urgencyLimit: 5);
                // The returned text must be well-formed XML, otherwise XDocument.Parse throws and
                // the whole count request fails.
                var xDoc = XDocument.Parse(messageStatus);
                return xDoc;
            }
        }

        /// <summary>
        /// Reverses XML name escaping of the form _xHHHH_, where HHHH is four uppercase hex digits.
        /// For example, "Very_x0020_High" becomes "Very High". Lowercase hex is not matched and
        /// stays as written.
        /// </summary>
        private string DecodeXmlUnicodeString(string str)
        {
            var reg = new Regex(@"_x([0-9A-F]{4})_");
            string result = reg.Replace(str, s =>
            {
                // The regex already guarantees four hex digits, so parsing succeeds. A value in
                // the surrogate range D800–DFFF makes ConvertFromUtf32 throw.
                if (int.TryParse(s.Groups[1].Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int val))
                {
                    return char.ConvertFromUtf32(val);
                }

                return s.Value;
            });
            return result;
        }

        private Dictionary<string, int?> ExtractMessageCountsFromXml(XDocument xDoc)
        {
            var values = new Dictionary<string, int?>();
            // Only the first /root/filter/row element is read. With a null document or no such
            // row, the result is an empty dictionary.
            var elm = xDoc?.XPathSelectElement("/root/filter/row");
            IEnumerable<XAttribute> attr = elm?.Attributes();
            if (attr != null)
            {
                foreach (XAttribute attribute in attr)
                {
                    var attrName = this.DecodeXmlUnicodeString(attribute.Name.ToString());
                    // Each attribute becomes one entry keyed by its decoded name; a non-numeric
                    // value is stored as null. Two attributes that decode to the same name make
                    // Add throw ArgumentException.
                    values.Add(attrName, int.TryParse(attribute.Value, out int value) ? value : (int?)null);
                }
            }

            return values;
        }

        // (bool, string) -> (hasAccess, errmsg)
        private (bool, string) DetermineMessagePermission(XDocument xDoc)
        {
            var exceptionAttr = "exception";
            // An Exception element under the filter means no access, and its exception attribute
            // text becomes the message. Without that element access is granted and the message is
            // null.
            XElement exception = xDoc.XPathSelectElement("/root/filter/Exception");
            if (exception != null)
            {
                return (false, exception.Attribute(exceptionAttr).Value);
            }

            return (true, null);
        }

        private MessageCountDetailDto BuildMessageCountDetail(ObjectContext objContext
            , ListFilter filter
            , List<ListMessageUrgency> urgencies
            , Guid userId )
        {
            var details = new MessageCountDetailDto();
            
            // Calls the message filter once per ListFilter, so the cost grows with the number of
            // requested filters.
            XDocument doc = this.GetMessageCountValues(userId, filter.FilterUid);
            details.MessageFilterName = filter.Name;
            details.MessageFilterId = filter.FilterUid;
            // Always set to zero here; only the per-urgency counts come from the XML.
            details.UnreadMessageCount = 0;
            (details.HasAccessPermission, details.AccessPermissionMessage) = this.DetermineMessagePermission(doc);
            Dictionary<string, int?> counts = this.ExtractMessageCountsFromXml(doc);
            foreach (ListMessageUrgency urgency in urgencies)
            {
                // A count is matched by urgency Name against the decoded attribute names. An
                // urgency with no matching attribute, or with a non-numeric value, gets a null
                // count rather than zero.
                var urgencyDetail = new MessageUrgencyDetailDto
                {
                    UrgencyColorCode = ConvertIntColorToHexColor(urgency.Color),
                    UrgencyCount = counts.TryGetValue(urgency.Name, out int? urgencyCount) ? urgencyCount : null,
                    UrgencyName = urgency.Name,
                    UrgencyId = urgency.MessageUrgencyUid
                };
                details.UrgencyDetails.Add(urgencyDetail);
            }

            return details;
        }
        
        /// <summary>
        /// Treats the int as packed ARGB and drops alpha. For example, -65536 (0xFFFF0000) gives
        /// R=FF, G=00, B=00, so the result is "#FF0000".
        /// </summary>
        private string ConvertIntColorToHexColor(int color)
        {
            Color clr = Color.FromArgb(color);
            return $"#{clr.R:X2}{clr.G:X2}{clr.B:X2}";
        }

        /// <summary>
        /// Holds an optional message type and subtype pair, both starting as null until set.
        /// </summary>
        internal class CriteriaFields
        {
            public CriteriaFields()
            {
                this.MessageTypeUid = null;
                this.MessageSubTypeUid = null;
            }
            public Guid? MessageTypeUid { get; set; }

            public Guid? MessageSubTypeUid { get; set; }
        }

        public enum MessageCountsStoredProcParams
        {
            MessageTypeUids_Param,
            MessageSubTypeUids_Param,
            MessageUrgencyUids_Param,
            PatientUids_Param,
            UserUids_Param,
            Incomplete_Param,
            Complete_Param,
            All_Param,
            CreatedDate_Param,
            UnreadMessages_Param,
            Strikeout_Param,
            DateToBeCompleted_Param,
            MaxRows_Param
        }
    }
}
