/*
 * Writes parts of a visit's XML output through the shared writer. General comments are sorted,
 * packed five values per comment into a queue, and passed to ProcessCommentQueue while the shared
 * useEncoding flag is switched on. Result tracking writes one element per observation order: first
 * its attributes, then its attachment groups and an ObservationValues block built from name/value
 * pairs. Associated-order info formats the same order list twice under two names, and
 * observation-order info wraps two formatters in one prefixed element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;

using Neo;
using Neo.Core;
using Neo.Framework;

using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Util.DataFormatters
{
    /// <summary>
    /// Visit content source formatter.
    /// </summary>
    public partial class VisitContentSource : ContentSourceBase
    {
        /// <summary>
        /// Obtain the General comment for the last iteration of the visit.
        /// Some will display the whole comment.
        /// </summary>
        void FormatGeneralComment()
        {
            // Stays null when the visit has no comment list, in which case nothing is written at
            // all.
            IEntityObjectList<VisitComment> visitComments = null;
            if ((visit.VisitCommentVisit != null))
            {
                Queue comments = new Queue();
                // The filter is passed null as its parameter; blank comments can still come back,
                // so the loop below checks each text again before queuing it.
                visitComments = visit.VisitCommentVisit.Find("GeneralComment != {0}", null);
                if ((visitComments != null) && (visitComments.Count > 0))
                {
                    visitComments.Sort(VisitComment.FieldNames.DisplayOrder, SortDirection.Ascending);

                    // Previous comments seen by user and new comments are the full text
                    foreach (VisitComment visitComment in visitComments)
                    {
                        if (IsNotEmptyString(visitComment.GeneralComment))
                        {
                            // Each kept comment adds exactly five items in a fixed order (text,
                            // uid string, modifier uid, modified date, flag), so the queue's
                            // consumer must read them back in groups of five.
                            comments.Enqueue(visitComment.GeneralComment);
                            comments.Enqueue(visitComment.VisitCommentUid.ToString());
                            comments.Enqueue(visitComment.LastModifiedByUid);
                            comments.Enqueue(visitComment.LastModifiedDate);
                            // Flag is true when the comment's DisplayOrder equals 0 if the first
                            // sorted comment has order 0, and equals 1 otherwise; for orders 0, 0,
                            // 2 this gives true, true, false.
                            comments.Enqueue(visitComment.DisplayOrder == (visitComments[0].DisplayOrder == 0 ? 0 : 1));
                        }
                    }
                    // Encoding is switched on only around this call and switched back off after
                    // it, so other formatting done by this class is not encoded.
                    useEncoding = true;
                    ProcessCommentQueue(
                        FieldNames.GeneralComment.ToString(),
                        comments
                        );
                    useEncoding = false;
                }
            }
        }
        void GetResultTrackingInfo(IEntityObjectList<ObservationOrder> orders)
        {
            // When results are not needed, the method returns before writing anything, so no
            // ResultTracking elements appear.
            if (!NeedsResults(null))
                return;

            // One list is reused for every observation value and cleared at the start of each,
            // holding alternating label and value entries.
            List<string> tempOutValues = new List<string>();
            foreach (var order in orders)
            {
                // One element per order, closed at the end of the loop body; attributes must be
                // written before any child content, which is why the attachment groups and
                // observation values are written last.
                writer.WriteStartElement(Prefix + FieldNames.ResultTracking.ToString());
                writer.WriteAttributeString("OrderUid", order.ObservationOrderUid.ToString());

                if ((order.Observation != null) &&
                    (order.Observation.Name != null) &&
                    (order.Observation.Name.Length > 0))
                    writer.WriteAttributeString("Description", order.Observation.Name);

                // Remark is the order provider's name, then ": " and at most the first 200
                // characters of the notes; a 350-character note is cut to 200, and with neither
                // part present an empty Remark is still written.
                StringBuilder sb1 = new StringBuilder();

                if (order.OrderProvider != null && order.OrderProvider.Person != null)
                {
                    sb1.Append(order.OrderProvider.Person.FullName);
                }
                if (order.Notes != null && order.Notes.Length > 0)
                {
                    if (sb1.Length > 0)
                        sb1.Append(": ");
                    // Clamps the substring length so Substring never runs past the end of shorter
                    // notes.
                    int len = order.Notes.Length > 200 ? 200 : order.Notes.Length;
                    sb1.Append(order.Notes.Substring(0, len));
                }
                writer.WriteAttributeString("Remark", sb1.ToString());


                // LinkDate ends up as the latest of the order date and every linked attachment
                // group's last-modified date; an order date earlier than an attachment's
                // modification yields the attachment's date.
                DateTime linkDate = DateTime.MinValue;
                if (order.OrderDateTime != null)
                {
                    writer.WriteAttributeString("OrderDateTime", order.OrderDateTime.ToShortDateString());
                    linkDate = (DateTime)order.OrderDateTime;
                }
                if ((order.RelAttachmentGroupObservationOrder != null) &&
                    (order.RelAttachmentGroupObservationOrder.Count > 0))
                {
                    for (int i4 = 0; i4 < order.RelAttachmentGroupObservationOrder.Count; i4++)
                    {
                        if (linkDate.CompareTo(order.RelAttachmentGroupObservationOrder[i4].LastModifiedDate) < 0)
                            linkDate = order.RelAttachmentGroupObservationOrder[i4].LastModifiedDate;
                    }
                }
                // If no date raised linkDate above MinValue, the attribute is set to a fixed text
                // instead of a date.
                if (linkDate.CompareTo(DateTime.MinValue) > 0)
                    writer.WriteAttributeString("LinkDate", linkDate.ToShortDateString());
                else
                    writer.WriteAttributeString("LinkDate", "No Order Date");

                // Code
                if (order.VisitProcedure != null &&
                    order.VisitProcedure.Procedure != null &&
                    order.VisitProcedure.Procedure.ShortDescription != null)
                {
                    // With a code the value reads "(code) description"; without one it is the
                    // description alone.
                    if (order.VisitProcedure.Procedure.Code != null)
                        writer.WriteAttributeString("Procedure",
                            "(" + order.VisitProcedure.Procedure.Code + ") " +
                            order.VisitProcedure.Procedure.ShortDescription);
                    else
                        writer.WriteAttributeString("Procedure",
                            order.VisitProcedure.Procedure.ShortDescription);
                }

                if ((order.Laboratory != null) &&
                    (order.Laboratory.Name != null))
                    writer.WriteAttributeString("Laboratory", order.Laboratory.Name);

                // Unlike Description above, Template is written even when the name is empty.
                if ((order.Observation != null) &&
                    (order.Observation.Name != null))
                    writer.WriteAttributeString("Template", order.Observation.Name);

                if ((order.AttachmentType != null) &&
                    (order.AttachmentType.Name != null))
                    writer.WriteAttributeString("AttachmentType", order.AttachmentType.Name);

                if ((order.OrderProvider != null) &&
                    (order.OrderProvider.Person != null) &&
                    (order.OrderProvider.Person.FullName != null))
                    writer.WriteAttributeString("OrderProvider", order.OrderProvider.Person.FullName);

                if ((order.ApproveProvider != null) &&
                    (order.ApproveProvider.Person != null) &&
                    (order.ApproveProvider.Person.FullName != null))
                    writer.WriteAttributeString("ApproveProvider", order.ApproveProvider.Person.FullName);

                // ApproveDate is written only when the stored field is not a database null.
                if (!order.IsDBNullValue(ObservationOrder.FieldNames.ApproveDate))
                    writer.WriteAttributeString("ApproveDate", order.ApproveDate.ToShortDateString());

                if (order.Notes != null)
                    writer.WriteAttributeString("Notes", order.Notes);

                if (null != order.AbnormalFlagCode)
                {
                    // Matching is case-insensitive through ToUpper; an unknown non-blank code is
                    // written as stored, keeping its original case, and a blank code becomes "Not
                    // Evaluated".
                    switch (order.AbnormalFlagCode.ToUpper())
                    {
                        case "AL":
                            writer.WriteAttributeString("Results", "Alert");
                            break;
                        case "C":
                            writer.WriteAttributeString("Results", "Critical");
                            break;
                        case "AB":
                            writer.WriteAttributeString("Results", "Abnormal");
                            break;
                        case "N":
                            writer.WriteAttributeString("Results", "Normal");
                            break;
                        default:
                            if (order.AbnormalFlagCode != null && order.AbnormalFlagCode.Trim().Length > 0)
                                writer.WriteAttributeString("Results", order.AbnormalFlagCode);
                            else
                                writer.WriteAttributeString("Results", "Not Evaluated");
                            break;
                    }
                }

                // The four result dates below are each written on their own, so any subset can
                // appear on an order.
                if (order.ResultDateTime != null)
                    writer.WriteAttributeString("ResultDateTime", order.ResultDateTime.ToShortDateString());

                if (order.ExtractDateTime != null)
                    writer.WriteAttributeString("CollectedDateTime", order.ExtractDateTime.ToShortDateString());

                if (order.ReceiveDateTime != null)
                    writer.WriteAttributeString("ReceivedDateTime", order.ReceiveDateTime.ToShortDateString());

                if (order.PerformDateTime != null)
                    writer.WriteAttributeString("PerformedDateTime", order.PerformDateTime.ToShortDateString());

                if ((order.RelAttachmentGroupObservationOrder != null) &&
                    (order.RelAttachmentGroupObservationOrder.Count > 0))
                {
                    // Attachment groups are written as children in the order of the relation list,
                    // inside the current order's element.
                    for (int i3 = 0; i3 < order.RelAttachmentGroupObservationOrder.Count; i3++)
                        FormatAttachmentGroup(order.RelAttachmentGroupObservationOrder[i3].AttachmentGroup);
                }

                // The ObservationValues element is opened only when the order has values, and its
                // values are taken in ascending DisplayOrder.
                if (order.ObservationValueObservationOrder.Count > 0)
                {
                    writer.WriteStartElement(FieldNames.ObservationValues.ToString());
                    IEntityObjectList<ObservationValue> observationValues =
                        order.ObservationValueObservationOrder.GetSortedList(
                            ObservationValue.FieldNames.DisplayOrder, SortDirection.Ascending);
                    foreach (ObservationValue observationValue in observationValues)
                    {
                        tempOutValues.Clear();

                        // Each field is added only when it is neither a database null nor empty;
                        // the value of _fieldName is used as the label for the Name entry.
                        if ((!observationValue.IsDBNullValue(_fieldName)) && (observationValue.Name.Length > 0))
                        {
                            tempOutValues.Add(_fieldName);
                            tempOutValues.Add(observationValue.Name);
                        }
                        if ((!observationValue.IsDBNullValue(ObservationValue.FieldNames.MeasurementUnits)) && (observationValue.MeasurementUnits.Length > 0))
                        {
                            tempOutValues.Add(ObservationValue.FieldNames.MeasurementUnits.ToString());
                            tempOutValues.Add(observationValue.MeasurementUnits);
                        }
                        if ((!observationValue.IsDBNullValue(ObservationValue.FieldNames.StringMin)) && (observationValue.StringMin.Length > 0))
                        {
                            // Minimum and maximum strings are emitted under the labels LowerLimit
                            // and UpperLimit rather than their field names.
                            tempOutValues.Add("LowerLimit");
                            tempOutValues.Add(observationValue.StringMin);
                        }
                        if ((!observationValue.IsDBNullValue(ObservationValue.FieldNames.StringMax)) && (observationValue.StringMax.Length > 0))
                        {
                            tempOutValues.Add("UpperLimit");
                            tempOutValues.Add(observationValue.StringMax);
                        }
                        if ((!observationValue.IsDBNullValue(ObservationValue.FieldNames.ObservationValue)) && (observationValue.ObservationValue.Length > 0))
                        {
                            tempOutValues.Add("Value");
                            tempOutValues.Add(observationValue.ObservationValue);
                        }
                        if ((!observationValue.IsDBNullValue(ObservationValue.FieldNames.AbnormalFlagCode)) && (observationValue.AbnormalFlagCode.Length > 0))
                        {
                            tempOutValues.Add(ObservationValue.FieldNames.AbnormalFlagCode.ToString());

                            // Explicitly do a ToUpper() for good measure since this is important
                            tempOutValues.Add(observationValue.AbnormalFlagCode.ToUpper());
                        }
                        if ((!observationValue.IsDBNullValue(ObservationValue.FieldNames.Notes)) && (observationValue.Notes.Length > 0))
                        {
                            tempOutValues.Add(ObservationValue.FieldNames.Notes.ToString());
                            tempOutValues.Add(observationValue.Notes);
                        }

                        // A value with no filled fields produces no ObservationValue element at
                        // all.
                        if (tempOutValues.Count > 0)
                        {
                            FormatElement(FieldNames.ObservationValue.ToString(), "", tempOutValues);
                        }
                    }
                    // Closes ObservationValues; the outer ResultTracking element is closed just
                    // after.
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Obtain the associated order info (all orders with sub-orders)
        /// for the visit.
        /// These will only display the most basic information.
        /// </summary>
        void GetAssociatedOrderInfo(IEntityObjectList<ObservationOrder> orders)
        {
            // The same order list is formatted twice, under two element names, differing only in
            // the boolean flag passed.
            FormatAssociatedOrderInfo(
                orders,
                FieldNames.ResultsAssociatedThisVisit.ToString(),
                false  // No longer display these. This prevents it from going back into the mix.
                );

            // This second pass passes true, producing the FullComments variant of the
            // associated-order output.
            FormatAssociatedOrderInfo(
                orders,
                FieldNames.ResultsAssociatedThisVisitFullComments.ToString(),
                true
                );
        }

        /// <summary>
        /// Obtain the observation order information for the visit.
        /// These results will contain basic information 
        /// as well as observations and linked attachments.
        /// </summary>
        void GetObservationOrderInfo(IEntityObjectList<ObservationOrder> orders)
        {
            // Both formatters write inside this one prefixed element, so their call order decides
            // the order of its children.
            writer.WriteStartElement(Prefix + FieldNames.ObservationValues.ToString());
            FormatObservationValues(orders);
            FormatObservationValuesTable(orders);
            writer.WriteEndElement();
        }
    }
}
