/*
 * Renders a visit's vitals, attachments and upcoming appointments into the report XML that this
 * partial class builds. InitializeVitalsDefaults fills the standaloneVitals map from observation
 * item uid to printed name, and ExtractVitals relies on that map to turn an observation order into
 * "Name: value" lines, which SortVitalsBasedOnUIOrder can then reorder by a fixed list of names.
 * GetVisitAttachmentInfo and GetAppointmentInfo write through the shared writer and FormatElement,
 * each only when its Needs check allows it. GetAppointmentInfo also runs nested appointment and
 * provider content sources on that same writer. FormatNextAppointmentsList reads its settings from
 * the requestedFields XML, queries future appointments once per distinct setting and passes each
 * result to _visitFormatter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;
using FrameworkBO.Util.DataFormatters.ContentSourceFormatters;
using FrameworkBO.Util.Observation;

namespace FrameworkBO.Util.DataFormatters
{
    public partial class VisitContentSource : ContentSourceBase
    {
        /// <summary>
        /// Builds one line per observation whose ObservationItemUid has an entry in
        /// standaloneVitals and skips the rest, so InitializeVitalsDefaults must have run first. It
        /// returns an empty list, never null, when the order is null or has no values.
        /// </summary>
        private List<string> ExtractVitals(ObservationOrder observationOrder, string prefixToRemove, string postfixToAdd)
        {
            var results = new List<string>();
            // A null order leaves observationValues null, so the block below is skipped and the
            // empty list is returned.
            var observationValues = (observationOrder == null ? null : observationOrder.ObservationValueObservationOrder.RelatedEntityObjects);
            if (observationValues != null && observationValues.Count > 0)
            {
                // I could have pre-populated these before the loop, but, this way, if we decide to start using
                // this method to render vitals outside of Vist Notes, then we'll find that "null" is a much easier
                // thing to handle gracefully.
                if (prefixToRemove == null)
                {
                    // An empty prefix is harmless: StartsWith("") is true and Substring(0) returns
                    // the name unchanged.
                    prefixToRemove = "";
                }
                if (postfixToAdd == null)
                {
                    postfixToAdd = "";
                }

                foreach (var observation in observationValues)
                {
                    // Both forms are formatted for every observation, but only one is used below.
                    // The two calls differ only in their second argument, and
                    // rpnOptions.VitalsAsMetrics picks which result goes out.
                    var value = ObservationFormatter.FormatValue(observation, false, true, true);
                    var metricValue = ObservationFormatter.FormatValue(observation, true, true, true);
                    String vitalName = null;
                    if (standaloneVitals.TryGetValue(observation.ObservationItemUid, out vitalName))
                    {
                        // remove any extraneous items from the start of the name, if present.
                        // i.e. change "Primary Vitals Weight" to just "Weight", or
                        //      "Primary Vitals Height" to just "Height"
                        if (vitalName.StartsWith(prefixToRemove, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // The match ignores case, and the cut is by the prefix's length, so
                            // the name keeps its own casing after the prefix.
                            vitalName = vitalName.Substring(prefixToRemove.Length);
                        }

                        // replace any requested default keywords with our desired nicer names
                        if (vitalName.StartsWith(DEFAULT_VITAL_NAME_FOR_HEART_RATE, StringComparison.InvariantCultureIgnoreCase))
                        {
                            vitalName = DESIRED_VITAL_NAME_FOR_HEART_RATE + vitalName.Substring(DEFAULT_VITAL_NAME_FOR_HEART_RATE.Length);
                        }
                        else if (vitalName.StartsWith(DEFAULT_VITAL_NAME_FOR_BLOOD_PRESSURE2, StringComparison.InvariantCultureIgnoreCase))
                        {
                            vitalName = DESIRED_VITAL_NAME_FOR_BLOOD_PRESSURE2 + vitalName.Substring(DEFAULT_VITAL_NAME_FOR_BLOOD_PRESSURE2.Length);
                        }
                        else if (vitalName.StartsWith(DEFAULT_VITAL_NAME_FOR_BLOOD_PRESSURE, StringComparison.InvariantCultureIgnoreCase))
                        {
                            vitalName = DESIRED_VITAL_NAME_FOR_BLOOD_PRESSURE + vitalName.Substring(DEFAULT_VITAL_NAME_FOR_BLOOD_PRESSURE.Length);
                        }
                        else if (vitalName.StartsWith(DEFAULT_VITAL_NAME_FOR_RESPIRATION_RATE, StringComparison.InvariantCultureIgnoreCase))
                        {
                            vitalName = DESIRED_VITAL_NAME_FOR_RESPIRATION_RATE + vitalName.Substring(DEFAULT_VITAL_NAME_FOR_RESPIRATION_RATE.Length);
                        }
                        else if (vitalName.StartsWith(DEFAULT_VITAL_NAME_FOR_WAIST_MEASURE, StringComparison.InvariantCultureIgnoreCase))
                        {
                            vitalName = DESIRED_VITAL_NAME_FOR_WAIST_MEASURE + vitalName.Substring(DEFAULT_VITAL_NAME_FOR_WAIST_MEASURE.Length);
                        }
                        else if (vitalName.StartsWith(DEFAULT_VITAL_NAME_FOR_HEAD_CIR, StringComparison.InvariantCultureIgnoreCase))
                        {
                            vitalName = DESIRED_VITAL_NAME_FOR_HEAD_CIR + vitalName.Substring(DEFAULT_VITAL_NAME_FOR_HEAD_CIR.Length);
                        }

                        // With no options object, the non-metric value is used.
                        if (rpnOptions != null && rpnOptions.VitalsAsMetrics)
                        {
                            // For example, vitalName "Weight", metricValue "70 kg" and
                            // postfixToAdd ";" give "Weight: 70 kg;".
                            results.Add(vitalName + ": " + metricValue + postfixToAdd);
                        }
                        else
                        {
                            results.Add(vitalName + ": " + value + postfixToAdd);
                        }
                    }
                }
            }
            return results;
        }



        /// <summary>
        /// Orders lines by the text before their first colon, and returns null or an empty list
        /// unchanged. Each entry must contain a colon, as ExtractVitals lines do. A name missing
        /// from the list gets index -1 and sorts ahead of all listed names. OrderBy is stable, so
        /// ties keep their incoming order. For example, "Temperature: 98.6" and "Weight: 150" sort
        /// to Weight (0) first, then Temperature (3).
        /// </summary>
        static List<string> SortVitalsBasedOnUIOrder(List<string> vitals)
        {
            if (vitals == null || vitals.Count == 0)
                return vitals;

            // Matching is exact and case-sensitive on the whole name. A name that kept a suffix
            // after a replaced keyword in ExtractVitals does not match an entry here and falls to
            // -1.
            List<string> UI_VitalsOrder = new List<string>
            {
                "Weight",
                "Height",
                "BMI",
                "Temperature",
                DESIRED_VITAL_NAME_FOR_RESPIRATION_RATE,
                DESIRED_VITAL_NAME_FOR_HEART_RATE,
                DESIRED_VITAL_NAME_FOR_BLOOD_PRESSURE,
                DESIRED_VITAL_NAME_FOR_BLOOD_PRESSURE2,
                DESIRED_VITAL_NAME_FOR_HEAD_CIR,
                "SpO2",
                DESIRED_VITAL_NAME_FOR_WAIST_MEASURE
            };

            return vitals.OrderBy(d => UI_VitalsOrder.IndexOf(d.Substring(0, d.IndexOf(":")))).ToList();
        }

        // Enforce the order these vitals get sorted in
        void InitializeVitalsDefaults()
        {
            // Temperature and MetricTemp share offset 4, so either one lands in the same sort
            // position.
            offsets.Add(SystemGuid.Vital_MetricWeight, 1);
            offsets.Add(SystemGuid.Vital_MetricHeight, 2);
            offsets.Add(SystemGuid.Vital_BMI, 3);
            offsets.Add(SystemGuid.Vital_Temperature, 4);
            offsets.Add(SystemGuid.Vital_MetricTemp, 4);
            offsets.Add(SystemGuid.Vital_RR, 5);
            offsets.Add(SystemGuid.Vital_Heart_Rate_1, 6);
            offsets.Add(SystemGuid.Vital_MetricBloodPressure1, 7);

            // These names are FieldNames member names, and ExtractVitals prints them as each
            // vital's label. Only uids added here or from the custom definitions below produce
            // vitals output.
            standaloneVitals.Add(SystemGuid.Vital_MetricWeight, FieldNames.VitalsWeight.ToString());
            standaloneVitals.Add(SystemGuid.Vital_MetricHeight, FieldNames.VitalsHeight.ToString());
            standaloneVitals.Add(SystemGuid.Vital_HeadCircumference, FieldNames.VitalsHeadCircumference.ToString());
            standaloneVitals.Add(SystemGuid.Vital_BMI, FieldNames.VitalsBMI.ToString());
            standaloneVitals.Add(SystemGuid.Vital_MetricTemp, FieldNames.VitalsTemperature.ToString());
            standaloneVitals.Add(SystemGuid.Vital_RR, FieldNames.VitalsRespirationRate.ToString());
            standaloneVitals.Add(SystemGuid.Vital_SpO2, FieldNames.VitalsSpO2.ToString());
            standaloneVitals.Add(SystemGuid.Vital_HR_Value_Sitting, FieldNames.VitalsSittingHeartRate.ToString());
            standaloneVitals.Add(SystemGuid.Vital_HR_Value_Standing, FieldNames.VitalsStandingHeartRate.ToString());
            standaloneVitals.Add(SystemGuid.Vital_HR_Value_Supine, FieldNames.VitalsSupineHeartRate.ToString());
            standaloneVitals.Add(SystemGuid.Vital_MetricBloodPressure1, FieldNames.VitalsBloodPressure.ToString());
            standaloneVitals.Add(SystemGuid.Vital_MetricBloodPressure2, FieldNames.VitalsBloodPressure2.ToString());
            standaloneVitals.Add(SystemGuid.Vital_MetricBloodPressure3, FieldNames.VitalsBloodPressure3.ToString());
            standaloneVitals.Add(SystemGuid.Vital_MetricBloodPressure4, FieldNames.VitalsBloodPressure4.ToString());

            // The named query takes no parameters, and its result stays in the customDefinitions
            // field.
            customDefinitions = new RelObservationCustomUserFactory(objectContext).FetchEntityList("LoadVisitCSCustomVitalsDefinitions", (object[])null);
            if (customDefinitions != null && customDefinitions.Count > 0)
            {
                foreach (RelObservationCustomUser rel in customDefinitions)
                {
                    // A built-in uid is never overridden by a custom definition. When several
                    // definitions share a uid, the first one fetched wins.
                    if (!standaloneVitals.ContainsKey(rel.ObservationItemUid))
                    {
                        // The label goes through MakeValidXMLNameRemoveSpaces before use. A null
                        // or empty label becomes "untitled".
                        if (rel.LabelText != null && rel.LabelText.Length > 0)
                            standaloneVitals.Add(rel.ObservationItemUid, MakeValidXMLNameRemoveSpaces(rel.LabelText));
                        else
                            standaloneVitals.Add(rel.ObservationItemUid, "untitled");
                    }
                }
            }
        }

        /// <summary>
        /// Writes two outputs: a VisitAttachments element holding each group as written by
        /// FormatAttachmentGroup, then a flat newline-separated summary under
        /// AttachmentsToVisitList. Nothing is written when the visit has no attachment groups or
        /// NeedsAttachments returns false.
        /// </summary>
        private void GetVisitAttachmentInfo()
        {
            if (visit.RelAttachmentGroupVisit == null || visit.RelAttachmentGroupVisit.Count == 0)
                return;           
            if(!NeedsAttachments())
                return;            
            // FormatAttachmentGroup writes inside this element, so the matching WriteEndElement
            // must follow the loop.
            writer.WriteStartElement(Prefix + FieldNames.VisitAttachments.ToString());
            for (int i = 0; i < visit.RelAttachmentGroupVisit.Count; i++)
            {
                FormatAttachmentGroup(visit.RelAttachmentGroupVisit[i].AttachmentGroup);

            }
            writer.WriteEndElement();
            
            var buf = new StringBuilder();
            var attachments = new ArrayList();

            foreach (RelAttachmentGroup rag in visit.RelAttachmentGroupVisit)
            {
                AttachmentGroup attachment = rag.AttachmentGroup;
                // The buffer is reused, so it is cleared for each group.
                buf.Length = 0;
                if (attachment.Name != null && attachment.Name.Length > 0)
                {
                    buf.Append("Name:  " + attachment.Name);
                }
                if (attachment.AttachmentType != null && attachment.AttachmentType.Name != null && attachment.AttachmentType.Name.Length > 0)
                {
                    if (buf.Length > 0)
                        buf.Append(", ");
                    buf.Append("Type:  " + attachment.AttachmentType.Name);
                }
                // The DB-null check runs before LastModifiedDate is read, so a group without a
                // date simply leaves that part out.
                if (!attachment.IsDBNullValue("LastModifiedDate"))
                {
                    // The "Modified on" label is added only after a name or type. A group with
                    // neither gets just the bare date, while one with a name gives "Name:  X,
                    // Modified on:  date".
                    if (buf.Length > 0)
                        buf.Append(", Modified on:  ");
                    buf.Append(attachment.LastModifiedDate.ToString(dateFormatNumbersTime));
                }
                // A group with no name, type or date adds no line.
                if (buf.Length > 0)
                    attachments.Add(buf.ToString());
            }
            if (attachments.Count > 0)
            {
                FormatElement(FieldNames.AttachmentsToVisitList.ToString(), NewLineSeparatedList(attachments));
            }
        }
		
        /// <summary>
        /// Nested System Call, Instantiates Appointment and Provider to render data within Visit
        /// </summary>
        private void GetAppointmentInfo()
        {
            // Walks the appointments field in its given order and keeps only appointments with a
            // status whose ShowOnSchedule is true. The first future one also gets full nested
            // output, and at most five future ones are listed.
            if (!NeedsNextAppointment())             
                return;
            var possibleAppointments = new ArrayList();
            bool first = true;
            if (appointments != null && appointments.Count > 0)
            {
                var buf = new StringBuilder();

                foreach (Appointment appt in appointments)
                {
                    buf.Length = 0;

                    // The status uid is checked first so that AppointmentStatus is only read when
                    // a status is set.
                    if (appt.AppointmentStatusUid != Guid.Empty && appt.AppointmentStatus.ShowOnSchedule)
                    {
                        // Handle Nested Call section
                        // But only handle 1 of these per entire report
                        if (appt.StartDateTime > DateTime.Now && first)
                        {
                            var apptCS = new AppointmentContentSource();
                            apptCS.UseContextObjects = this.UseContextObjects;
                            apptCS.NestedCall = true;
                            apptCS.RPNOptions = this.rpnOptions; // copy from the parent, so everyone works from a common consistant set of Options
                            // The nested source writes onto this same writer under the "Next"
                            // prefix, sharing the object context, requested fields and parameters.
                            apptCS.Load(writer, "Next", objectContext, requestedFields, appt.AppointmentUid, null, fieldParameters);
                            if (appt.ProviderUid != Guid.Empty)
                            {
                                var providerCS = new ProviderContentSource();
                                providerCS.UseContextObjects = this.UseContextObjects;
                                providerCS.RPNOptions = this.rpnOptions; // copy from the parent, so everyone works from a common consistant set of Options
                                providerCS.NestedCall = true;
                                // The provider's fields are written under the "NextAppointment"
                                // prefix, right after the nested appointment output.
                                providerCS.Load(writer, "NextAppointment", objectContext, requestedFields, appt.ProviderUid, null, fieldParameters);
                            }

                            first = false;
                        }

                        // Past appointments pass the status filter but leave the buffer empty, so
                        // the check below skips them.
                        if (appt.StartDateTime > DateTime.Now)
                        {
                            buf.Append(appt.StartDateTime.ToString(dateFormatNumbersTime));
                            if (appt.ServiceSiteUid != Guid.Empty && appt.ServiceSite != null && appt.ServiceSite.Name != null)
                            {
                                buf.Append(" At: ");
                                buf.Append(appt.ServiceSite.Name);
                            }
                            if (appt.ProviderUid != Guid.Empty && appt.Provider != null && appt.Provider.Person != null && appt.Provider.Person.FullNameFormal != null)
                            {
                                buf.Append(" With: ");
                                buf.Append(appt.Provider.Person.FullNameFormal);
                            }
                        }
                        if (buf.Length > 0)
                        {
                            possibleAppointments.Add(buf.ToString());
                            // The break stops scanning once five lines are collected.
                            if (possibleAppointments.Count == 5)
                                break;
                        }
                    }
                }
                if (possibleAppointments.Count > 0)
                {
                    FormatElement(VisitContentSource.FieldNames.NextAppointmentsList.ToString(), NewLineSeparatedList(possibleAppointments));
                }
            }
        }

        /// <summary>
        /// Returns silently unless requestedFields is non-empty, is valid XML, and asks for the
        /// all-appointments list.
        /// </summary>
        private void FormatNextAppointmentsList(string fieldName)
        {
            if (string.IsNullOrEmpty(this.requestedFields))
                return;
            if (!XmlUtilities.IsValidXmlString(this.requestedFields)) 
                return; // invalid formatting provided in the xml
            if (!NeedsNextAppointmentAll(this.requestedFields))
                return;

            var contextUids = new List<Guid>();
            // Only the direct children of the root element are treated as field requests.
            XElement doc = XElement.Parse(this.requestedFields);
            var fields = doc.Elements().ToList();

            // Grab all the parameters for reference
            List<KeyValuePair<VisitFormatter.NextAppointmentSelectionType, int>> results = new List<KeyValuePair<VisitFormatter.NextAppointmentSelectionType, int>>();
            // A field counts only when four things hold: its name attribute equals Prefix plus
            // fieldName, it has a non-empty dynamicId, it has a non-empty type, and its number
            // parses as an int. Distinct compares the KeyValuePair structs by value, so two fields
            // with the same type and number lead to a single query.
            results = fields.Where((XElement field) =>
            {
                if (field.Attribute(_fieldName)?.Value == Prefix+fieldName)
                {
                    if (!string.IsNullOrEmpty(field.Attribute(dynamicId)?.Value))
                    {
                        if (!string.IsNullOrEmpty(field.Attribute(VisitFormatter.NextAppointmentsTypeValue)?.Value))
                        {
                            if (int.TryParse(field.Attribute(VisitFormatter.NextAppointmentsNumberValue)?.Value, out int val))
                                return true;
                        }
                    }
                }
                return false;
            })
            .Select((XElement field) =>
            {
                string type = field.Attribute(VisitFormatter.NextAppointmentsTypeValue)?.Value;
                // Enum.Parse throws on text that is not an enum member name. A numeric string
                // parses to that enum value and falls to the default case below.
                VisitFormatter.NextAppointmentSelectionType appointmentSelectionType = (VisitFormatter.NextAppointmentSelectionType)Enum.Parse(typeof(VisitFormatter.NextAppointmentSelectionType), type);
                // This parse always succeeds here, because the filter above already required it.
                int.TryParse(field.Attribute(VisitFormatter.NextAppointmentsNumberValue)?.Value, out int val);
                return new KeyValuePair<VisitFormatter.NextAppointmentSelectionType, int>(appointmentSelectionType, val);
            })
            .Distinct().ToList();

            // Ran across duplicates, might as well be careful with permutations
            results.ForEach((KeyValuePair<VisitFormatter.NextAppointmentSelectionType, int> pair) =>
            {
                int appLimit = VisitFormatter.MaxAppointmentRows;
                DateTime endDateLimit = DateTime.MaxValue;
                VisitFormatter.NextAppointmentSelectionType type = pair.Key;
                int val = pair.Value;

                // Amount caps the row count at val with no end date. Days keeps the standard row
                // cap but ends at the visit date plus val days, so 14 means two weeks after the
                // visit. Any other type is treated as Amount with the standard cap.
                switch (type)
                {
                    case VisitFormatter.NextAppointmentSelectionType.Amount:
                        appLimit = val;
                        endDateLimit = DateTime.MaxValue;
                        break;
                    case VisitFormatter.NextAppointmentSelectionType.Days:
                        appLimit = VisitFormatter.MaxAppointmentRows;
                        endDateLimit = (DateTime)this.visit.VisitDate.AddDays(val);
                        break;
                    default:
                        type = VisitFormatter.NextAppointmentSelectionType.Amount;
                        // val is reset as well, so the formatter receives the same count that the
                        // query used.
                        appLimit = val = VisitFormatter.MaxAppointmentRows;
                        endDateLimit = DateTime.MaxValue;
                        break;
                }
                // The parameters are name and value pairs. The query starts at the visit date and
                // excludes canceled appointments.
                var param = new object[] {
                    "@PatientUid", this.visit.PatientUid,
                    "@StartDateTime", this.visit.VisitDate,
                    "@RowsToReturns", appLimit,
                    "@EndDateTime", endDateLimit,
                    "@IncludeCanceled", false
                };

                Neo.Core.IEntityObjectList<Appointment> appointment = this.objectContext.FetchEntityList("LoadPatientFutureAppointments", param) as Neo.Core.IEntityObjectList<Appointment>;
                var convertedAppointment = appointment.Cast<Appointment>().ToList();

                // Each distinct setting triggers its own query and its own call here, all under
                // the NextAppointmentsListAll field name.
                this._visitFormatter.FormatNextAppointmentsListAll(VisitContentSource.FieldNames.NextAppointmentsListAll.ToString(), type, val, convertedAppointment);

                // This return only ends the current ForEach step; the remaining settings are still
                // processed.
                return;
            });
        }

    }
}
