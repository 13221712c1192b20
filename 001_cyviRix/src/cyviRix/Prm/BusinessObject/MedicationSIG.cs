using System;
using System.Globalization;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MedicationSIG : MedicationSIGBase
    {
        /// <summary>The first detail of the SIG by display order, null when it has none.</summary>
        public SIGDetail FirstSIGDetail { get { if (Row == null) return null; var details = AllSIGDetailGetSortedList("DisplayOrder"); return details.Count == 0 ? null : details[0]; } }

        /// <summary>The SIG's details sorted by <paramref name="propertyName"/>.</summary>
        public IEntityObjectList<SIGDetail> AllSIGDetailGetSortedList(string propertyName, SortDirection direction = SortDirection.Ascending)
        {
            return SIGDetailMedicationSIG.GetSortedList(propertyName, direction);
        }

        /// <summary>The earliest start and the latest stop of the SIG's details (the arguments stay as they are when no detail has one).</summary>
        public void GetOverallStartStopDates(ref DateTime startDate, ref DateTime stopDate)
        {
            foreach (SIGDetail detail in SIGDetailMedicationSIG)
            {
                if (detail.ItemStartDate.HasValue && (startDate == DateTime.MinValue || detail.ItemStartDate.Value < startDate))
                    startDate = detail.ItemStartDate.Value;
                if (!detail.IsDBNullValue("ItemStopDate") && detail.ItemStopDate > stopDate)
                    stopDate = detail.ItemStopDate;
            }
        }

        /// <summary>
        /// The status of the medication on <paramref name="asOfDate"/>: Refill or Discontinued once discontinued by then
        /// (Refill when the reason is a refill), Pending before its overall start, past its overall stop Inactive
        /// (MaintenPastStopDate for a maintenance drug), otherwise Active.
        /// </summary>
        public MedicationStatus GetMedicationStatus(DateTime asOfDate)
        {
            if (DiscontinueReasonUid != Guid.Empty && (IsDBNullValue("DiscontinueRecordDate") || DiscontinueRecordDate.Date <= asOfDate.Date))
                return DiscontinueReasonUid == SystemGuid.DiscontinueReason_Refilled ? MedicationStatus.Refill : MedicationStatus.Discontinued;
            DateTime start = IsDBNullValue("OverallStartDate") ? DateTime.MinValue : (DateTime)OverallStartDate, stop = IsDBNullValue("OverallStopDate") ? DateTime.MinValue : OverallStopDate;
            if (start == DateTime.MinValue || stop == DateTime.MinValue)
                GetOverallStartStopDates(ref start, ref stop);
            if (start != DateTime.MinValue && start.Date > asOfDate.Date)
                return MedicationStatus.Pending;
            if (stop != DateTime.MinValue && stop.Date < asOfDate.Date)
                return IsMaintenanceDrug ? MedicationStatus.MaintenPastStopDate : MedicationStatus.Inactive;
            return MedicationStatus.Active;
        }

        public ListMedicationRoute GetRoute() { return string.IsNullOrEmpty(Route) ? null : new ListMedicationRouteFactory(Context).FindFirst("Name = {0}", Route); }
        public void SetRoute(ListMedicationRoute route) { Route = route == null ? null : route.Name; }

        /// <summary>
        /// What is left of the prescribed quantity today: the quantity times the share of the overall start..stop span
        /// still to come (all of it before the start, none after the stop or when the quantity is not a number).
        /// </summary>
        /// <summary>The drug's id as drug lists give it: the drug database's medication id as a Guid.</summary>
        public Guid GetDrugId()
        {
            return new Guid(FDB_MEDID, 0, 0, new byte[8]);
        }

        public double GetRemainingQuantity()
        {
            double quantity;
            if (!double.TryParse(DetailQuantity, NumberStyles.Float, CultureInfo.InvariantCulture, out quantity))
                return 0;
            double days = (OverallStopDate - (DateTime)OverallStartDate).TotalDays;
            if (days <= 0 || DateTime.Today <= OverallStartDate)
                return quantity;
            double left = (OverallStopDate - DateTime.Today).TotalDays / days;
            return left <= 0 ? 0 : Math.Round(quantity * left, 2);
        }

        /// <summary>Takes the drug screening result of <paramref name="source"/> and the reason its screening was overridden.</summary>
        public void CloneDrugScreeningResult(MedicationSIG source)
        {
            DrugScreeningResult = source.DrugScreeningResult;
            ReasonForOverrideScreening = source.ReasonForOverrideScreening;
        }

        /// <summary>Sets IsHazardousDrug on the patient's SIGs in the context (the drug data is in SQL Server).</summary>
        public static void PreloadHazardousDrug(Patient patient)
        {
            patient.Context.FetchEntityList("LoadPatientHazardousDrug", "@p_PatientUid", patient.PatientUid);
        }

        /// <summary>NCPDP DEA schedule codes (NCI Thesaurus) of schedules I to V.</summary>
        private static readonly string[] DeaScheduleCodes = { "C48672", "C48675", "C48676", "C48677", "C48679" };
        private static readonly string[] ScheduleNumerals = { "I", "II", "III", "IV", "V" };

        /// <summary>
        /// The schedule number (1-5) of a DEA schedule given as its NCPDP code (C48675), its term (Schedule II) or its
        /// number or numeral (2, CII, C-II); 0 when it names no schedule.
        /// </summary>
        public static int Code2ScheduleNumber(string code)
        {
            if (string.IsNullOrWhiteSpace(code))
                return 0;
            string value = code.Trim().ToUpperInvariant();
            int index = Array.IndexOf(DeaScheduleCodes, value);
            if (index >= 0)
                return index + 1;
            if (value.StartsWith("SCHEDULE "))
                value = value.Substring(9).Trim();
            else if (value.StartsWith("C-") || (value.StartsWith("C") && value.Length > 1 && "IV12345".IndexOf(value[1]) >= 0))
                value = value.Substring(value[1] == '-' ? 2 : 1);
            int number;
            if (int.TryParse(value, out number))
                return number >= 1 && number <= 5 ? number : 0;
            return Array.IndexOf(ScheduleNumerals, value) + 1;
        }

        /// <summary>The NCPDP DEA schedule code of a controlled schedule tag (2, CII, C48675, ...); empty when the tag names no schedule.</summary>
        public static string ScheduleTag2Code(string scheduleTag)
        {
            int number = Code2ScheduleNumber(scheduleTag);
            return number == 0 ? string.Empty : DeaScheduleCodes[number - 1];
        }

        /// <summary>
        /// The SIG quantity unit of measure for a dose form: the unit whose name or prescription text is the dose form
        /// (Guid.Empty when none is). <paramref name="errorLevel"/> is 0 when a unit was found, 1 otherwise, and
        /// <paramref name="unitOfMeasureUid"/> gets the unit found. The drug's own dose-form data (by MedId) is in SQL Server.
        /// </summary>
        public static Guid FindSIGQuantityUnitOfMeasure(ObjectContext context, string doseForm, int medId, ref int errorLevel, ref Guid unitOfMeasureUid)
        {
            ListSIGQuantityUnitOfMeasure unit = string.IsNullOrEmpty(doseForm) ? null
                : new ListSIGQuantityUnitOfMeasureFactory(context).FindFirst("Name = {0} or PrescriptionText = {0}", doseForm);
            errorLevel = unit == null ? 1 : 0;
            unitOfMeasureUid = unit == null ? Guid.Empty : unit.SIGQuantityUnitOfMeasureUid;
            return unitOfMeasureUid;
        }

        /// <summary>After the SIGs were loaded into the context: later finds of MedicationSIG are answered from it.</summary>
        public static void SetMedicationSIGCache(ObjectContext objectContext)
        {
            objectContext.MarkAsLoaded(typeof(MedicationSIG));
        }
    }

    public class MedicationSIGFactory : ObjectFactory<MedicationSIG>
    {
        public MedicationSIGFactory(ObjectContext context) : base(context) { }
    }

    /// <summary>The entity map of MedicationSIG (its columns and key).</summary>
    public class MedicationSIGMap : EntityMap
    {
        public MedicationSIGMap() : base(typeof(MedicationSIG)) { }
    }
}
