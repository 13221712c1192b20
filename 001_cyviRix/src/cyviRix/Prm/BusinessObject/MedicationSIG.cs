using System;
using System.Globalization;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MedicationSIG : MedicationSIGBase
    {
        public ListMedicationRoute GetRoute() { return string.IsNullOrEmpty(Route) ? null : new ListMedicationRouteFactory(Context).FindFirst("Name = {0}", Route); }
        public void SetRoute(ListMedicationRoute route) { Route = route == null ? null : route.Name; }

        /// <summary>
        /// What is left of the prescribed quantity today: the quantity times the share of the overall start..stop span
        /// still to come (all of it before the start, none after the stop or when the quantity is not a number).
        /// </summary>
        public double GetRemainingQuantity()
        {
            double quantity;
            if (!double.TryParse(DetailQuantity, NumberStyles.Float, CultureInfo.InvariantCulture, out quantity))
                return 0;
            double days = (OverallStopDate - OverallStartDate).TotalDays;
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
}
