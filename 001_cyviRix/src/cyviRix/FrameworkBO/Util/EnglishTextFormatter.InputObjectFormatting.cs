/*
 * Turns medication, observation order, address and contact business objects into English text
 * fragments or named elements for the output this partial class builds. The medication and order
 * formatters put together strings from optional fields, skipping null, DB-null or empty values.
 * They join the pieces with the CommaSeparatedList and SemicolonSeparatedList helpers. The address
 * formatter appends lines to a list the caller supplies, and the phone and email formatters emit
 * elements through FormatElement and the shared writer, with element names made from a type prefix
 * plus a phone type cleaned by MakeValidXMLName. The remaining helpers render byte arrays as
 * decimal lists and normalize content-type strings.
 */
using System;
using System.Collections;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Xml.Serialization;
using Neo.Core;
using Neo.Framework;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.CustomAttributes;
using cyviRix.Framework.Extensions;
using cyviRix.Framework.Service;

namespace cyviRix.FrameworkBO.Util
{
    public partial class EnglishTextFormatter : SecuredSyncTask
    {
        #region formatting input objects

        /// <summary>
        /// Returns an empty string when the medication has no details and no text, and the raw
        /// FullTextSIG or Name when it has no details. Otherwise it builds one comma-joined clause
        /// per SIG detail, joins the clauses with semicolons and can follow them with the linked
        /// diagnoses. isDeleted is applied to each clause separately through
        /// FormatWithDeleteAlways, not once to the whole result.
        /// </summary>
        private string FormatMedication(MedicationSIG medSIG, bool isDeleted, bool needAssociation, String notes)
        {
            StringBuilder df = new StringBuilder("");
            // nameFields holds the phrases of the detail being formatted and is emptied after each
            // one; nameFieldList collects one finished clause per detail.
            ArrayList nameFields = new ArrayList();
            ArrayList nameFieldList = new ArrayList();

            //there can be one or many medSIG details; detail is just having a name name & dosage
            IEntityObjectList<SIGDetail> sigColl = medSIG.SIGDetailMedicationSIG.GetSortedList("DisplayOrder", SortDirection.Ascending);
            //simplest case is no medSIGs or SIGs
            if (sigColl.Count == 0)
            {
                // FullTextSIG wins over Name when both are set, and neither early return gets the
                // trailing ".  " terminator that the end of the method adds.
                if (IsNotEmptyString(medSIG.FullTextSIG))
                {
                    df.Append(medSIG.FullTextSIG);
                    return FormatWithDeleteAlways(df.ToString(), isDeleted);
                }
                else if (IsNotEmptyString(medSIG.Name))
                {
                    df.Append(medSIG.Name);
                    return FormatWithDeleteAlways(df.ToString(), isDeleted);
                }
                return "";
            }

            //if we have one or more SIG then we have to be loop through them.
            //taking each medSIG's name, route, dosage then mixing
            //all the details (physician's sigs) in, in list order.

            foreach (SIGDetail sigDetail in sigColl)
            {
                // The name is read through each detail's MedicationSIG, so it opens every clause.
                nameFields.Add(sigDetail.MedicationSIG.Name);

                // When quantity and unit are both empty the concatenation is a lone space, which
                // Trim reduces to an empty string, so no dosage phrase is added.
                String dosageString = sigDetail.DosageQuantity + " " + sigDetail.DosageUnit;
                dosageString=dosageString.Trim();
                if (IsNotEmptyString(dosageString))
                {
                    nameFields.Add(dosageString);
                }
                
                // Route is added whenever the SIG has a non-empty route.
                if (IsNotEmptyString(sigDetail.MedicationSIG.Route))
                {
                    nameFields.Add(sigDetail.MedicationSIG.Route.Trim());
                }

                if (IsNotEmptyString(sigDetail.Frequency))
                {
                    nameFields.Add(sigDetail.Frequency.Trim());
                }

                if (!sigDetail.IsDBNullValue("Duration"))
                {
                    // A duration of 1 reads "1 day" and 2 or more reads "N days", so 7 gives "7
                    // days"; zero and negative durations add nothing.
                    if (sigDetail.Duration == 1)
                    {
                        nameFields.Add(sigDetail.Duration.ToString() + " day");
                    }
                    else if (sigDetail.Duration > 0)
                    {
                        nameFields.Add(sigDetail.Duration.ToString() + " days");
                    }
                }

                // The DB-null check runs first, so RefillQuantity is read only when the column
                // holds a value; 1 gives "1 refill", 3 gives "3 refills" and 0 adds nothing.
                if (!sigDetail.MedicationSIG.IsDBNullValue("RefillQuantity") && sigDetail.MedicationSIG.RefillQuantity > 0)
                {
                    if (sigDetail.MedicationSIG.RefillQuantity > 1)
                    {
                        nameFields.Add(sigDetail.MedicationSIG.RefillQuantity.ToString() + " refills");
                    }
                    else
                    {
                        nameFields.Add(sigDetail.MedicationSIG.RefillQuantity.ToString() + " refill");
                    }
                }

                // Quantity is a string and is appended as it stands after "for a total of".
                if (IsNotEmptyString(sigDetail.Quantity))
                {
                    nameFields.Add("for a total of " + sigDetail.Quantity);
                }

                if (!sigDetail.IsDBNullValue("ItemStartDate"))
                {
                    // Start and stop dates use the class's dateFormatMdy pattern.
                    nameFields.Add("start on " + sigDetail.ItemStartDate.ToString(dateFormatMdy));
                }

                if (!sigDetail.IsDBNullValue("ItemStopDate"))
                {
                    nameFields.Add("end on " + sigDetail.ItemStopDate.ToString(dateFormatMdy));
                }

                if (IsNotEmptyString(sigDetail.SIGComment))
                {
                    nameFields.Add(sigDetail.SIGComment);
                }

                // DiscontinueReason is read only when DiscontinueReasonUid is not the empty Guid.
                if (sigDetail.MedicationSIG.DiscontinueReasonUid != Guid.Empty)
                {
                    nameFields.Add("discontinued because:  " + sigDetail.MedicationSIG.DiscontinueReason.Name);
                }

                if (sigDetail.MedicationSIG.IsMaintenanceDrug)
                {
                    nameFields.Add("maintenance drug");
                }               

                if (sigDetail.MedicationSIG.IsAdministered)
                {
                    nameFields.Add("administered");
                }

                // The same notes text is added to every detail's clause, so with three details it
                // appears three times.
                if (notes != null && notes.Length > 0)
                {
                    nameFields.Add(notes);
                }
                
                //make a comma separated string for the sigs and deleted
                nameFieldList.Add(FormatWithDeleteAlways(CommaSeparatedList(nameFields), isDeleted));
                // Clearing lets the list be reused for the next detail; without it each clause
                // would also carry the phrases of all earlier details.
                nameFields.Clear();
            }
            //now semicolon separate the lists
            StringBuilder outString = new StringBuilder(SemicolonSeparatedList(nameFieldList));

            //now add associations to the string
            if (needAssociation && medSIG.RelMedicationDiagnosisMedicationSIG != null && medSIG.RelMedicationDiagnosisMedicationSIG.Count > 0)
            {
                // Each linked diagnosis contributes "Code9 CodeDescription", and the comma-joined
                // list sits inside the ".  Prescription associated to ... .  " sentence, which
                // also goes through FormatWithDeleteAlways.
                ArrayList codeList = new ArrayList();

                for (int i = 0; i < medSIG.RelMedicationDiagnosisMedicationSIG.Count; i++)
                {
                    IDiagnosis dg = medSIG.RelMedicationDiagnosisMedicationSIG[i].Diagnosis;
                    codeList.Add(dg.Code9 + " " + dg.CodeDescription);
                }

                outString.Append(FormatWithDeleteAlways(".  Prescription associated to " + CommaSeparatedList(codeList) + ".  ", isDeleted));
            }


            // The terminator is appended whenever anything was produced, including after the
            // association sentence.
            if (outString.Length > 0)
            {
                //sentance terminator
                outString.Append(".  ");
            }
            return outString.ToString();
        }

        /// <summary>
        /// Renders one observation order as a single line in this order: procedure code and
        /// description, lab, ordering provider, observation name, abnormal flag, quoted notes, the
        /// dates that are set, the approver, then each result value. procedure may be null, while
        /// order and its ObservationValueObservationOrder collection are used without null checks.
        /// </summary>
        private string FormatOrder(ObservationOrder order, ListProcedure procedure)
        {
            StringBuilder outString = new StringBuilder("");

            if (procedure != null)
            {
                if (procedure.Code != null)
                {
                    outString.Append(procedure.Code);
                }
                // When Code is null but a description exists, the text starts with " - " followed
                // by the description.
                if (procedure.ShortDescription != null && procedure.ShortDescription.Length > 0)
                {
                    outString.Append(" - " + procedure.ShortDescription);

                }
            }

            // The null checks run left to right, so a missing Laboratory or Name skips the phrase
            // instead of throwing.
            if (order.Laboratory != null && order.Laboratory.Name != null && order.Laboratory.Name.Length > 0)
            {
                outString.Append(" performed by " + order.Laboratory.Name);
            }

            if (order.OrderProvider != null && order.OrderProvider.Person != null && order.OrderProvider.Person.FullName != null)
            {
                outString.Append(" for " + order.OrderProvider.Person.FullName);
            }

            if (order.Observation != null && !order.Observation.IsDBNullValue("Name"))
            {
                outString.Append(" formatted using " + order.Observation.Name);
            }

            // Critical prints "Critical" and Abnormal prints "Abnormal"; any value without a case prints "result
            // is " with no word after it.
            if (order.AbnormalFlag != ObservationOrder.AbnormalFlagEnum.Undefined)
            {
                // Each flag word is followed by a comma, e.g. ", result is
                // <bold>Critical</bold>,"; the <bold> markers are literal text in the output.
                outString.Append(", result is ");
                switch (order.AbnormalFlag)
                {
                    case ObservationOrder.AbnormalFlagEnum.Critical:
                        outString.Append("<bold>Critical</bold>,");
                        break;
                    case ObservationOrder.AbnormalFlagEnum.Alert:
                        outString.Append("<bold>Alert</bold>,");
                        break;
                    case ObservationOrder.AbnormalFlagEnum.Abnormal:
                        outString.Append("<bold>Abnormal</bold>,");
                        break;
                    case ObservationOrder.AbnormalFlagEnum.Normal:
                        outString.Append("Normal,");
                        break;
                }
            }

            if (order.Notes != null)
            {
                // Notes are quoted even when empty, which gives a pair of empty quotes.
                outString.Append(" \"" + order.Notes + "\"");
            }

            // These dates are printed only when set; ToShortDateString uses the current culture,
            // unlike the fixed dateFormatMdy used for medications.
            if (!order.IsDBNullValue("OrderDateTime"))
            {
                outString.Append(" ordered on " + order.OrderDateTime.ToShortDateString());
            }

            if (!order.IsDBNullValue("ExtractDateTime"))
            {
                outString.Append(" collected on " + order.ExtractDateTime.ToShortDateString());
            }

            if (!order.IsDBNullValue("PerformDateTime"))
            {
                outString.Append(" performed on " + order.PerformDateTime.ToShortDateString());
            }

            if (!order.IsDBNullValue("ReceiveDateTime"))
            {
                outString.Append(" received on " + order.ReceiveDateTime.ToShortDateString());
            }

            if (!order.IsDBNullValue("ResultDateTime"))
            {
                outString.Append(" results on " + order.ResultDateTime.ToShortDateString());
            }

            // The approval date is printed only when an approver with a full name exists; an
            // ApproveDate on its own is ignored.
            if (order.ApproveProvider != null && order.ApproveProvider.Person != null && order.ApproveProvider.Person.FullName != null)
            {
                outString.Append(" approved by " + order.ApproveProvider.Person.FullName);
                if (!order.IsDBNullValue("ApproveDate"))
                {
                    outString.Append(" on " + order.ApproveDate.ToShortDateString());
                }
            }

            // valueString is one buffer reused for every value; setting Length to 0 at the top of
            // the loop empties it.
            ArrayList valueStrings = new ArrayList();
            StringBuilder valueString = new StringBuilder();

            RelObservationItemLaboratoryFactory laboratoryFactory = new RelObservationItemLaboratoryFactory(order.Context);

            // Each value becomes "Name = value units normal minimum = x normal maximum = y FLAG
            // (notes)" with missing parts left out; e.g. Name "Glucose", value "110", units
            // "mg/dL" and flag "h" give "Glucose = 110 mg/dL H".
            foreach (ObservationValue value in order.ObservationValueObservationOrder)
            {
                valueString.Length = 0;
                if (!value.IsDBNullValue("Name"))
                {
                    valueString.Append(value.Name.Trim());
                }
                if (!value.IsDBNullValue("ObservationValue") && value.ObservationValue.Length > 0)
                {
                    valueString.Append(" = " + value.ObservationValue.Trim());
                }
                if (!value.IsDBNullValue("MeasurementUnits") && value.MeasurementUnits.Length > 0)
                {
                    valueString.Append(" " + value.MeasurementUnits.Trim());
                }
                if (!value.IsDBNullValue("StringMin") && value.StringMin.Length > 0)
                {
                    valueString.Append(" normal minimum = " + value.StringMin);
                }
                if (!value.IsDBNullValue("StringMax") && value.StringMax.Length > 0)
                {
                    valueString.Append(" normal maximum = " + value.StringMax);
                }
                // Unlike the other fields there is no length check here, so a flag code that is an
                // empty string still appends a lone space.
                if (!value.IsDBNullValue("AbnormalFlagCode"))
                {
                    valueString.Append(" " + value.AbnormalFlagCode.ToUpper().Trim());
                }
                if (!value.IsDBNullValue("Notes") && value.Notes.Length > 0)
                {
                    valueString.Append(" (" + value.Notes.Trim() + ")");
                }

                // Values with nothing to print are dropped, so they leave no empty entry in the
                // comma list.
                if (valueString.Length > 0)
                {
                    valueStrings.Add(valueString.ToString());
                }
            }

            if (valueStrings.Count > 0)
            {
                outString.Append(" details: " + CommaSeparatedList(valueStrings));
            }

            return outString.ToString();
        }

        /// <summary>
        /// Appends up to three entries to the caller's list: Address1, Address2 and one combined
        /// city/state/zip line. Blank parts are skipped, the list is not cleared first, and
        /// outString builds only the combined line.
        /// </summary>
        private void FormatFullAddressArray(Address address, ArrayList array)
        {
            StringBuilder outString = new StringBuilder("");
            if (address.Address1 != null && address.Address1.Length > 0)
            {
                array.Add(address.Address1);
            }
            if (address.Address2 != null && address.Address2.Length > 0)
            {
                array.Add(address.Address2);
            }
            if (address.City != null && address.City.Length > 0)
            {
                outString.Append(address.City);
            }
            if (address.State != null && address.State.Length > 0)
            {
                if (outString.Length > 0)
                {
                    outString.Append(", " + address.State);
                }
                else
                {
                    outString.Append(address.State);
                }
            }
            // Zip is set off by three spaces, not a comma: City "Springfield", State "IL" and Zip
            // "62701" give "Springfield, IL   62701", and Zip alone gives "62701".
            if (address.Zip != null && address.Zip.Length > 0)
            {
                if (outString.Length > 0)
                {
                    outString.Append("   " + address.Zip);
                }
                else
                {
                    outString.Append(address.Zip);
                }
            }
            if (outString.Length > 0)
            {
                array.Add(outString.ToString());
            }
        }

        /// <summary>
        /// Calls FormatElement once per phone, naming it typeName plus the cleaned phone type plus
        /// "Phone". For "Patient" or "Provider" it then writes a "Phones" group through writer that
        /// repeats each phone via FormatMessagePhone, and last it handles the two emails; the calls
        /// happen in that order.
        /// </summary>
        private void FormatPhoneAndEmail(string typeName, Person person)
        {
            if (person.Phone1 != null)
            {
                // Two phones with the same PhoneType produce two elements with the same name.
                FormatElement(typeName + MakeValidXMLName(person.Phone1.PhoneType) + "Phone", person.Phone1.PhoneNumber);
            }
            if (person.Phone2 != null)
            {
                FormatElement(typeName + MakeValidXMLName(person.Phone2.PhoneType) + "Phone", person.Phone2.PhoneNumber);
            }
            if (person.Phone3 != null)
            {
                FormatElement(typeName + MakeValidXMLName(person.Phone3.PhoneType) + "Phone", person.Phone3.PhoneNumber);
            }
            if (person.Phone4 != null)
            {
                FormatElement(typeName + MakeValidXMLName(person.Phone4.PhoneType) + "Phone", person.Phone4.PhoneNumber);
            }

            // String.Equals compares ordinally and case-sensitively, so "patient" does not get the
            // Phones group.
            if (typeName.Equals("Patient") || typeName.Equals("Provider"))
            {
                // Start and end are written in the same block, so the group is closed even when
                // all four phones are null and it is left empty.
                writer.WriteStartElement("Phones");
                if (person.Phone1 != null)
                {
                    FormatMessagePhone(person.Phone1);
                }
                if (person.Phone2 != null)
                {
                    FormatMessagePhone(person.Phone2);
                }
                if (person.Phone3 != null)
                {
                    FormatMessagePhone(person.Phone3);
                }
                if (person.Phone4 != null)
                {
                    FormatMessagePhone(person.Phone4);
                }
                writer.WriteEndElement();
            }

            if (person.Email1 != null)
            {
                FormatElement(typeName + "PrimaryEmail", person.Email1);
            }
            if (person.Email2 != null)
            {
                FormatElement(typeName + "SecondaryEmail", person.Email2);
            }
        }

        /// <summary>
        /// Produces the same per-phone and email elements as FormatPhoneAndEmail, but never writes
        /// a Phones group.
        /// </summary>
        private void FormatCorporationPhoneAndEmail(string typeName, Corporation corporation)
        {
            if (corporation.Phone1 != null)
            {
                FormatElement(typeName + MakeValidXMLName(corporation.Phone1.PhoneType) + "Phone", corporation.Phone1.PhoneNumber);
            }
            if (corporation.Phone2 != null)
            {
                FormatElement(typeName + MakeValidXMLName(corporation.Phone2.PhoneType) + "Phone", corporation.Phone2.PhoneNumber);
            }
            if (corporation.Phone3 != null)
            {
                FormatElement(typeName + MakeValidXMLName(corporation.Phone3.PhoneType) + "Phone", corporation.Phone3.PhoneNumber);
            }
            if (corporation.Phone4 != null)
            {
                FormatElement(typeName + MakeValidXMLName(corporation.Phone4.PhoneType) + "Phone", corporation.Phone4.PhoneNumber);
            }

            if (corporation.Email1 != null)
            {
                FormatElement(typeName + "PrimaryEmail", corporation.Email1);
            }
            if (corporation.Email2 != null)
            {
                FormatElement(typeName + "SecondaryEmail", corporation.Email2);
            }
        }

        /// <summary>
        /// Covers the plan's Phone through Phone4; plans get no email elements here.
        /// </summary>
        private void FormatInsurancePlanPhone(String typeName, InsurancePlan plan)
        {
            if (plan.Phone != null)
            {
                FormatElement(typeName + MakeValidXMLName(plan.Phone.PhoneType) + "Phone", plan.Phone.PhoneNumber);
            }
            if (plan.Phone2 != null)
            {
                FormatElement(typeName + MakeValidXMLName(plan.Phone2.PhoneType) + "Phone", plan.Phone2.PhoneNumber);
            }
            if (plan.Phone3 != null)
            {
                FormatElement(typeName + MakeValidXMLName(plan.Phone3.PhoneType) + "Phone", plan.Phone3.PhoneNumber);
            }
            if (plan.Phone4 != null)
            {
                FormatElement(typeName + MakeValidXMLName(plan.Phone4.PhoneType) + "Phone", plan.Phone4.PhoneNumber);
            }
        }

        /// <summary>
        /// Replaces every character that is not a Unicode letter or digit with '_', one for one so
        /// the length does not change, then passes the result to Capitalize; e.g. "Cell/Mobile"
        /// becomes "Cell_Mobile" before Capitalize runs.
        /// </summary>
        private String MakeValidXMLName(String name)
        {
            StringBuilder builder = new StringBuilder(name);

            for (int i = 0; i < builder.Length; i++)
            {
                if (!Char.IsLetterOrDigit(builder[i]))
                {
                    builder[i] = '_';
                }
            }

            return Capitalize(builder.ToString());
        }

        /// <summary>
        /// Spaces are removed before cleaning, so "Work Fax" goes in as "WorkFax" instead of
        /// becoming "Work_Fax".
        /// </summary>
        private String MakeValidXMLNameRemoveSpaces(String name)
        {
            return MakeValidXMLName(name.Replace(" ", ""));
        }

        /// <summary>
        /// Writes each byte as a decimal number followed by a comma, so a non-empty result ends
        /// with a comma: {1, 255} gives "1,255," and an empty array gives "".
        /// </summary>
        private String ByteArrayToIntsString(byte[] input)
        {
            StringBuilder builder = new StringBuilder();

            for (int i = 0; i < input.Length; i++)
            {
                builder.Append(input[i].ToString() + ",");
            }

            return builder.ToString();
        }

        /// <summary>
        /// Uppercases with the current culture and strips every period, so ".pdf" gives "PDF".
        /// </summary>
        private String TranslateContentType(String rawContentType)
        {
            string contentType = rawContentType.ToUpper();
            return contentType.Replace(".", "");
        }

        #endregion
    }
}
