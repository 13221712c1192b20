/*
 * Renders a visit's observation orders and their result values into the XML output held in writer,
 * in three shapes: a labeled text summary per order with aligned result lines, a shorter summary
 * of values, and a Table/Row/Column layout. Each formatter walks the orders in enumeration order,
 * and each order's values sorted ascending by DisplayOrder. It builds a field list per entry that
 * the shared NewLineSeparatedList, SemicolonSeparatedList and TabSeparatedList helpers join. The
 * two text formatters accumulate a flat FormattedText string and a FormattedList string, and write
 * both only after every order is processed. A value's label comes from its own _fieldName field,
 * falling back to its linked ObservationItem's name when that field is null.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using Neo.Core;
using Neo.Framework;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Util.DataFormatters
{
	public partial class VisitContentSource : ContentSourceBase
	{
		/// <summary>
		/// Reuses arrayList first for one order's fields and then for each value's fields, so it is
		/// cleared before each use. arrayList2 collects the line-oriented pieces and stringBuilder
		/// the flat text, and both span all orders. The element opened here stays open until the
		/// end, so the two formatted fields are written inside it.
		/// </summary>
		private void FormatAssociatedOrderInfo(IEntityObjectList<ObservationOrder> orders, string elementName, bool fullComments)
		{
			ArrayList arrayList = new ArrayList();
			ArrayList arrayList2 = new ArrayList();
			StringBuilder stringBuilder = new StringBuilder();
			writer.WriteStartElement(Prefix + elementName);
			foreach (ObservationOrder order in orders)
			{
				arrayList.Clear();
				if (order.Observation != null && order.Observation.Name != null && order.Observation.Name.Length > 0)
				{
					arrayList.Add("Description: " + order.Observation.Name);
				}
				if (order.VisitProcedure != null && order.VisitProcedure.Procedure != null && order.VisitProcedure.Procedure.ShortDescription != null)
				{
					if (order.VisitProcedure.Procedure.Code != null)
					{
						arrayList.Add("Procedure: (" + order.VisitProcedure.Procedure.Code + ") " + order.VisitProcedure.Procedure.ShortDescription);
					}
					else
					{
						arrayList.Add("Procedure: " + order.VisitProcedure.Procedure.ShortDescription);
					}
				}
				if (order.AttachmentType != null && order.AttachmentType.Name != null)
				{
					arrayList.Add("Attachment Type: " + order.AttachmentType.Name);
				}
				// The flag is written by its enum member name, and only when a code is present and
				// the flag is not None.
				if (order.AbnormalFlagCode != null && order.AbnormalFlag != ObservationOrder.AbnormalFlagEnum.None)
				{
					arrayList.Add(order.AbnormalFlag.ToString());
				}
				StringBuilder stringBuilder2 = new StringBuilder();
				if (order.OrderProvider != null && order.OrderProvider.Person != null)
				{
					stringBuilder2.Append(order.OrderProvider.Person.FullName);
				}
				// The Remark line is always added, even as "Remark: " with nothing after it when
				// there is neither a provider nor notes. Provider name and notes are joined by ":
				// " only when both are present.
				if (order.Notes != null && order.Notes.Length > 0)
				{
					if (fullComments)
					{
						if (stringBuilder2.Length > 0)
						{
							stringBuilder2.Append(": ");
						}
						stringBuilder2.Append(order.Notes);
					}
					else
					{
						if (stringBuilder2.Length > 0)
						{
							stringBuilder2.Append(": ");
						}
						// Without fullComments, notes are cut to 200 characters: 350-character
						// notes keep characters 0 to 199, and a 120-character note is kept whole.
						int num = ((order.Notes.Length <= 200) ? order.Notes.Length : 200);
						stringBuilder2.Append(order.Notes.Substring(0, num));
					}
				}
				arrayList.Add("Remark: " + stringBuilder2.ToString());
				// The text from FormatDPNOrUDPNAsText ends with order.Notes when they are set, so
				// the same notes can appear both in the remark and here.
				if (order.ResultingDpnGroupUid != Guid.Empty || order.ResultingUserDefinedProcedureNoteText != null || order.ResultingUserDefinedProcedureNoteXml != null)
				{
					arrayList.Add(FormatDPNOrUDPNAsText(order));
				}
				if (order.OrderDateTime.HasValue)
				{
					arrayList.Add("OrderDate: " + ((DateTime)order.OrderDateTime).ToShortDateString());
				}
				if (order.Laboratory != null && order.Laboratory.Name != null)
				{
					arrayList.Add("Laboratory: " + order.Laboratory.Name);
				}
				if (order.OrderProvider != null && order.OrderProvider.Person != null && order.OrderProvider.Person.FullName != null)
				{
					arrayList.Add("Ordering Provider: " + order.OrderProvider.Person.FullName);
				}
				if (order.ResultDateTime.HasValue)
				{
					arrayList.Add("Resulted Date: " + ((DateTime)order.ResultDateTime).ToShortDateString());
				}
				// Each order's header fields go into FormattedList as one newline-joined entry and
				// into FormattedText as a semicolon-joined run, both before any of its values.
				arrayList2.Add(NewLineSeparatedList(arrayList));
				stringBuilder.Append(SemicolonSeparatedList(arrayList));
				if (order.ObservationValueObservationOrder.Count > 0)
				{
					IEntityObjectList<ObservationValue> sortedList = order.ObservationValueObservationOrder.GetSortedList("DisplayOrder", SortDirection.Ascending);
					// The first pass finds the longest label among the values (num2) so the second
					// pass can pad shorter labels into a column. Values with no usable label are
					// skipped here and do not affect the width.
					int num2 = 0;
					foreach (ObservationValue item in sortedList)
					{
						string text = "";
						if (item.IsDBNullValue(_fieldName))
						{
							if (item.ObservationItemUid == Guid.Empty || item.ObservationItem == null || item.ObservationItem.IsDBNullValue(_fieldName))
							{
								continue;
							}
							text = item.ObservationItem.Name;
						}
						else
						{
							text = item.Name;
						}
						int length = text.Length;
						if (length > 0 && num2 < length)
						{
							num2 = length;
						}
					}
					// If no value has a nonempty label, num2 stays zero and all of the order's
					// values are left out, including the trailing newlineInXml separator.
					if (num2 != 0)
					{
						string text2 = new string(' ', num2);
						foreach (ObservationValue item2 in sortedList)
						{
							arrayList.Clear();
							if (!item2.IsDBNullValue(_fieldName) && item2.Name.Length > 0)
							{
								int length2 = item2.Name.Length;
								string text3 = "<underline>" + item2.Name + "</underline>";
								// Padding is num2 - length + 1 spaces, counted on the label text
								// without the underline tags. With num2 = 10, a 7-character label
								// gets 4 spaces, while a label of exactly 10 characters gets none.
								if (length2 < num2)
								{
									arrayList.Add(text3 + text2.Substring(0, num2 - (length2 - 1)));
								}
								else
								{
									arrayList.Add(text3);
								}
							}
							else if (item2.ObservationItemUid != Guid.Empty && item2.ObservationItem != null && !item2.ObservationItem.IsDBNullValue(_fieldName) && !string.IsNullOrEmpty(item2.ObservationItem.Name))
							{
								int length3 = item2.ObservationItem.Name.Length;
								string text4 = "<underline>" + item2.ObservationItem.Name + "</underline>";
								if (length3 < num2)
								{
									arrayList.Add(text4 + text2.Substring(0, num2 - (length3 - 1)));
								}
								else
								{
									arrayList.Add(text4);
								}
							}
							else
							{
								// A value with no label still gets a line, starting with a blank
								// column num2 spaces wide.
								arrayList.Add(text2);
							}
							if (!item2.IsDBNullValue("ObservationValue") && item2.ObservationValue.Length > 0)
							{
								arrayList.Add(item2.ObservationValue);
							}
							if (!item2.IsDBNullValue("StringMin") && item2.StringMin.Length > 0)
							{
								arrayList.Add("Normal (min): " + item2.StringMin);
							}
							if (!item2.IsDBNullValue("StringMax") && item2.StringMax.Length > 0)
							{
								arrayList.Add("Normal (max): " + item2.StringMax);
							}
							if (!item2.IsDBNullValue("MeasurementUnits") && item2.MeasurementUnits.Length > 0)
							{
								arrayList.Add("Units: " + item2.MeasurementUnits);
							}
							if (!item2.IsDBNullValue("AbnormalFlagCode"))
							{
								// Codes that are only whitespace are ignored; others are trimmed
								// and upper-cased, so " h " becomes "H".
								if ((item2.AbnormalFlagCode?.Trim() ?? string.Empty).Length > 0)
								{
									arrayList.Add("Abnormal? " + item2.AbnormalFlagCode.Trim().ToUpper());
								}
							}
							if (!item2.IsDBNullValue("Notes") && item2.Notes.Length > 0)
							{
								arrayList.Add("Notes: " + item2.Notes);
							}
							// Every branch above adds a label column, so each value yields a line
							// here.
							if (arrayList.Count > 0)
							{
								stringBuilder.Append(TabSeparatedList(arrayList));
								arrayList2.Add(TabSeparatedList(arrayList));
							}
						}
						// newlineInXml separates one order's value lines from the next order's
						// block in FormattedList only; FormattedText gets no such separator.
						arrayList2.Add(newlineInXml);
					}
				}
			}
			FormatElement(FieldNames.FormattedText.ToString(), stringBuilder.ToString());
			FormatElement(FieldNames.FormattedList.ToString(), NewLineSeparatedList(arrayList2));
			writer.WriteEndElement();
		}

		/// <summary>
		/// Follows the same order-then-values walk as FormatAssociatedOrderInfo, but keeps only
		/// description, order date and ordering provider per order, pads no labels, and opens no
		/// enclosing element of its own.
		/// </summary>
		private void FormatObservationValues(IEntityObjectList<ObservationOrder> orders)
		{
			ArrayList arrayList = new ArrayList();
			ArrayList arrayList2 = new ArrayList();
			StringBuilder stringBuilder = new StringBuilder();
			foreach (ObservationOrder order in orders)
			{
				arrayList.Clear();
				if (order.Observation != null && order.Observation.Name != null && order.Observation.Name.Length > 0)
				{
					arrayList.Add("Description: " + order.Observation.Name);
				}
				if (order.OrderDateTime.HasValue)
				{
					arrayList.Add("OrderDate: " + ((DateTime)order.OrderDateTime).ToShortDateString());
				}
				if (order.OrderProvider != null && order.OrderProvider.Person != null && order.OrderProvider.Person.FullName != null)
				{
					arrayList.Add("Ordering Provider: " + order.OrderProvider.Person.FullName);
				}
				arrayList2.Add(NewLineSeparatedList(arrayList));
				stringBuilder.Append(SemicolonSeparatedList(arrayList));
				if (order.ObservationValueObservationOrder.Count > 0)
				{
					IEntityObjectList<ObservationValue> sortedList = order.ObservationValueObservationOrder.GetSortedList("DisplayOrder", SortDirection.Ascending);
					foreach (ObservationValue item in sortedList)
					{
						arrayList.Clear();
						if (!item.IsDBNullValue(_fieldName) && item.Name.Length > 0)
						{
							arrayList.Add("<underline>" + item.Name + "</underline>");
						}
						else if (item.ObservationItemUid != Guid.Empty && item.ObservationItem != null && !item.ObservationItem.IsDBNullValue(_fieldName) && !string.IsNullOrEmpty(item.ObservationItem.Name))
						{
							arrayList.Add("<underline>" + item.ObservationItem.Name + "</underline>");
						}
						else
						{
							// Values without any usable label are dropped here rather than shown
							// as blank lines.
							continue;
						}
						if (!item.IsDBNullValue("ObservationValue") && item.ObservationValue.Length > 0)
						{
							arrayList.Add(item.ObservationValue);
						}
						if (!item.IsDBNullValue("StringMin") && item.StringMin.Length > 0)
						{
							arrayList.Add("Normal (min): " + item.StringMin);
						}
						if (!item.IsDBNullValue("StringMax") && item.StringMax.Length > 0)
						{
							arrayList.Add("Normal (max): " + item.StringMax);
						}
						if (!item.IsDBNullValue("MeasurementUnits") && item.MeasurementUnits.Length > 0)
						{
							arrayList.Add("Units: " + item.MeasurementUnits);
						}
						if (!item.IsDBNullValue("AbnormalFlagCode"))
						{
							if ((item.AbnormalFlagCode?.Trim() ?? string.Empty).Length > 0)
							{
								arrayList.Add("Abnormal: " + item.AbnormalFlagCode.Trim().ToUpper());
							}
						}
						if (!item.IsDBNullValue("Notes") && item.Notes.Length > 0)
						{
							arrayList.Add("Notes: " + item.Notes);
						}
						if (arrayList.Count > 0)
						{
							stringBuilder.Append(TabSeparatedList(arrayList));
							arrayList2.Add(TabSeparatedList(arrayList));
						}
					}
					// Added for every order that has values, even when all of them were dropped.
					arrayList2.Add(newlineInXml);
				}
			}
			FormatElement(FieldNames.FormattedText.ToString(), stringBuilder.ToString());
			FormatElement(FieldNames.FormattedList.ToString(), NewLineSeparatedList(arrayList2));
		}

		/// <summary>
		/// Writes one Table element per order that has values; orders with a null or empty value
		/// list produce nothing.
		/// </summary>
		private void FormatObservationValuesTable(IEntityObjectList<ObservationOrder> orders)
		{
			ArrayList arrayList = new ArrayList();
			List<string> list = new List<string>();
			foreach (ObservationOrder order in orders)
			{
				if (order.ObservationValueObservationOrder == null || order.ObservationValueObservationOrder.Count == 0)
				{
					continue;
				}
				writer.WriteStartElement("Table");
				writer.WriteAttributeString("UseHeaderWidths", "False");
				// list is rebuilt for each header, holding the header text after _fieldName,
				// followed by a fixed Width entry.
				if (order.Observation?.Name?.Length > 0)
				{
					list.Clear();
					list.Add(_fieldName);
					list.Add(order.Observation.Name);
					list.Add("Width");
					list.Add("2614");
					FormatElementNoPrefix(FieldNames.Header.ToString(), "", list);
				}
				// Date and provider form one header: "<date> by <name>", "By <name>" when there is
				// no date, or just the date. If both are missing, no second header is written.
				string text = (order.OrderDateTime.HasValue ? order.OrderDateTime.ToShortDateString() : "");
				if (order.OrderProvider?.Person?.FullName?.Length > 0)
				{
					text += ((text.Length <= 0) ? "By " : " by ");
					text += order.OrderProvider.Person.FullName;
				}
				if (text.Length > 0)
				{
					list.Clear();
					list.Add(_fieldName);
					list.Add(text);
					list.Add("Width");
					list.Add("2614");
					FormatElementNoPrefix(FieldNames.Header.ToString(), "", list);
				}
				IEntityObjectList<ObservationValue> sortedList = order.ObservationValueObservationOrder.GetSortedList("DisplayOrder", SortDirection.Ascending);
				foreach (ObservationValue item in sortedList)
				{
					arrayList.Clear();
					string text2 = null;
					if (!item.IsDBNullValue(_fieldName) && item.Name.Length > 0)
					{
						text2 = item.Name;
					}
					else if (item.ObservationItemUid != Guid.Empty && item.ObservationItem != null && !item.ObservationItem.IsDBNullValue(_fieldName) && !string.IsNullOrEmpty(item.ObservationItem.Name))
					{
						text2 = item.ObservationItem.Name;
					}
					// A value whose label is still null or empty after the fallback gets no Row.
					if (!(text2?.Length > 0))
					{
						continue;
					}
					writer.WriteStartElement("Row");
					FormatElementNoPrefix("Column", text2);
					if (!item.IsDBNullValue("ObservationValue") && item.ObservationValue.Length > 0)
					{
						arrayList.Add(item.ObservationValue);
					}
					if (!item.IsDBNullValue("StringMin") && item.StringMin.Length > 0)
					{
						arrayList.Add("Normal (min): " + item.StringMin);
					}
					if (!item.IsDBNullValue("StringMax") && item.StringMax.Length > 0)
					{
						arrayList.Add("Normal (max): " + item.StringMax);
					}
					if (!item.IsDBNullValue("MeasurementUnits") && item.MeasurementUnits.Length > 0)
					{
						arrayList.Add("Units: " + item.MeasurementUnits);
					}
					if (!item.IsDBNullValue("AbnormalFlagCode"))
					{
						if ((item.AbnormalFlagCode?.Trim() ?? string.Empty).Length > 0)
						{
							arrayList.Add("Abnormal: " + item.AbnormalFlagCode.Trim().ToUpper());
						}
					}
					if (!item.IsDBNullValue("Notes") && item.Notes.Length > 0)
					{
						arrayList.Add("Notes: " + item.Notes);
					}
					// The second column holds the tab-joined details and is omitted when there are
					// none, leaving a one-column row.
					if (arrayList.Count > 0)
					{
						FormatElementNoPrefix("Column", TabSeparatedList(arrayList));
					}
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Picks one note source in priority order: resulting DPN XML rendered through
		/// DpnTextFormatter, else user-defined note text passed through ExtractRtfString, else
		/// user-defined note XML as it stands. The caller tests ResultingDpnGroupUid, not
		/// ResultingDpnXml, so when only the group id is set the result may hold just the notes or
		/// be empty.
		/// </summary>
		private string FormatDPNOrUDPNAsText(ObservationOrder order)
		{
			StringBuilder stringBuilder = new StringBuilder();
			if (!order.IsDBNullValue("ResultingDpnXml"))
			{
				stringBuilder.Append(DpnTextFormatter.GetDynamicProcedureNote(order.ResultingDpnXml, false, false, true));
			}
			else if (!order.IsDBNullValue("ResultingUserDefinedProcedureNoteText"))
			{
				stringBuilder.Append(ExtractRtfString(order.ResultingUserDefinedProcedureNoteText));
			}
			else if (!order.IsDBNullValue("ResultingUserDefinedProcedureNoteXml"))
			{
				stringBuilder.Append(order.ResultingUserDefinedProcedureNoteXml);
			}
			// Notes follow two newline tags; if no note source matched, the result begins with
			// those tags.
			if (!order.IsDBNullValue("Notes"))
			{
				stringBuilder.Append("<newline/><newline/>" + order.Notes);
			}
			return stringBuilder.ToString();
		}
	}
}
