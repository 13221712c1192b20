/*
 * Produces visit content for form fields through the base formatter's element and table helpers.
 * For appointments, it keeps those that start after the current local time and turns each into one
 * line: date, then optional site, then optional provider. It joins these lines and writes them to
 * the field, tagged with a dynamic id. For medications, it builds one three-cell row per SIG
 * detail under fixed-width headers, with a single message row when nothing is found.
 */
using FrameworkBO.Util.DataFormatters.ContentSourceFormatters.FormatterDtos;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Text;

namespace FrameworkBO.Util.DataFormatters.ContentSourceFormatters
{
    public class VisitFormatter : ContentSourceFormatterBase
    {
        public enum NextAppointmentSelectionType { Amount, Days }
        public static readonly string NextAppointmentsTypeValue = "NextAppointmentsTypeValue";
        public static readonly string NextAppointmentsNumberValue = "NextAppointmentsNumberValue";
        public static readonly int MaxAppointmentRows = 50;

        public VisitFormatter(FormatterInfoDto formatterInfoDto) : base(formatterInfoDto)
        {
        }

        /// <summary>
        /// Joins the enum member name and the amount with an underscore, so Days and 30 give
        /// "Days_30"; renaming a member changes every id built from it.
        /// </summary>
        public static string CreateNextAppointmentDynamicId(NextAppointmentSelectionType type, int amount)
        {
            return $"{type}_{amount}";
        }

        public void FormatNextAppointmentsListAll(string fieldName, NextAppointmentSelectionType type, int amount,
            List<Appointment> appointmentList)
        {
            var attributes = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(DynamicId, CreateNextAppointmentDynamicId(type, amount))
            };

            string moreAppointmentsText = FormatAppointmentList(appointmentList);

            FormatElementWithAttributes(fieldName, moreAppointmentsText, attributes, true);
        }

        protected string FormatAppointmentList(List<Appointment> appointmentList)
        {
            var appointmentsList = new List<string>();

            foreach (var app in appointmentList)
            {
                // The list must not be null and is neither sorted nor capped here, so output keeps
                // the caller's order. Appointments at or before DateTime.Now are dropped.
                if (app.StartDateTime > DateTime.Now)
                {
                    DateTime startDateTime = app.StartDateTime;

                    var serviceSiteName = string.Empty;
                    var providerFullNameFormal = string.Empty;
                    // Site and provider names are used only when the id is set and the loaded name
                    // is non-null. Otherwise they stay empty, which FormatNextAppointment treats
                    // as absent.
                    if (app.ServiceSiteUid != Guid.Empty && app.ServiceSite?.Name != null)
                    {
                        serviceSiteName = app.ServiceSite.Name;
                    }
                    if (app.ProviderUid != Guid.Empty && app.Provider?.Person?.FullNameFormal != null)
                    {
                        providerFullNameFormal = app.Provider.Person.FullNameFormal;
                    }

                    appointmentsList.Add(FormatNextAppointment(startDateTime, serviceSiteName, providerFullNameFormal));
                }
            }

            string moreAppointmentsText = string.Empty;
            // With no future appointments, the field gets an empty string rather than any message.
            if (appointmentsList.Count > 0)
            {
                moreAppointmentsText = NewLineSeparatedList(appointmentsList);
            }

            return moreAppointmentsText;
        }

        protected string FormatNextAppointment(DateTime startDateTime, string serviceSiteName, string providerFullNameFormal)
        {
            StringBuilder appointment = new StringBuilder();

            // Produces, for example, "<date and time> At: North With: <provider>"; each suffix
            // appears only when its name is non-empty.
            appointment.Append(startDateTime.ToString(dateFormatNumbersTime));

            if (!string.IsNullOrEmpty(serviceSiteName))
            {
                appointment.Append(" At: ");
                appointment.Append(serviceSiteName);
            }
            if (!string.IsNullOrEmpty(providerFullNameFormal))
            {
                appointment.Append(" With: ");
                appointment.Append(providerFullNameFormal);
            }

            return appointment.ToString();
        }


        public void FormatMedicationSummaryTable(string elementName, List<MedicationSIG> medications, bool discontinued, string noMedicationsMsg = "")
        {
            // An empty element name ends the call with no output, whereas a null list still
            // produces a table with headers.
            if (string.IsNullOrEmpty(elementName)) { return; }

            //no medications. Use an empty list so we still create a table
            if (medications == null) { medications = new List<MedicationSIG>(); }
            if(noMedicationsMsg == null) { noMedicationsMsg = ""; }

            var rows = new List<List<string>>();

            foreach (MedicationSIG medication in medications)
            {

                // Details within a medication follow DisplayOrder ascending, and medications keep
                // their input order.
                IEntityObjectList<SIGDetail> sigList = medication.AllSIGDetailGetSortedList("DisplayOrder", SortDirection.Ascending);

                foreach (SIGDetail sig in sigList)
                {

                    // The discontinued flag selects the stop date instead of the start date and
                    // also picks the matching column header.
                    NeoDate medicationDate = discontinued ? sig.ItemStopDate : sig.ItemStartDate;

                    string medicationName = sig.MedicationSIG.Name;
                    string directionEPrescribe = sig.DirectionEPrescribe;
                    string medicationDateStr = medicationDate.ToString(dateFormatNumbers);

                    rows.Add(new List<string>{medicationName, directionEPrescribe, medicationDateStr});
                }
            }

            string dateHeader = discontinued ? "Stop Date" : "Start Date";

            // Widths are passed as strings to the base helper, in the same order as each row's
            // cells.
            List<List<KeyValuePair<string,string>>> columns = new List<List<KeyValuePair<string, string>>>
            {
                CreateNameWidthTableHeaders("Medication", "2800"),
                CreateNameWidthTableHeaders("Instruction", "6600"),
                CreateNameWidthTableHeaders($"{dateHeader}", "1200")
            };

            //no medications
            if (rows.Count == 0) { rows.Add(new List<string> { noMedicationsMsg }); }

            // When no rows were built, the table holds one row with a single cell of
            // noMedicationsMsg, which is empty by default.
            FormatTable(elementName, columns, rows, true, true);
        }
    }
}
