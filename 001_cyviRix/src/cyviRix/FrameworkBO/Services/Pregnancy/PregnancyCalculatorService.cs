using cyviRix.FrameworkBO.Services.Pregnancy.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Services.Pregnancy
{
    public class PregnancyCalculatorService : IPregnancyCalculatorService
    {
        /// <summary>
        /// Instance of the PregnancyUtils class that has all the functions
        /// needed to calculate
        /// </summary>
        private PregnancyUtils pregUtils;

        /// <summary>
        /// Constructor
        /// </summary>
        public PregnancyCalculatorService()
        {
            pregUtils = new PregnancyUtils();
        }

        /// <summary>
        /// GetGestationalAge
        /// Calculates the GA that is required to be shown in the QuickView.
        /// </summary>
        public string GetGestationalAge(ObjectContext objContext, Guid patientId)
        {
            return pregUtils.GetGA(objContext, patientId);
        }

        /// <summary>
        /// GetLatestPregnancyCase
        /// Finds the latest pregnancy case for this patient
        /// </summary>
        public PatientCase GetLatestPregnancyCase(ObjectContext objContext, Guid patientId)
        {
            return pregUtils.GetLatestPregnancyCase(objContext, patientId);
        }

        /// <summary>
        /// HasActivePregnancyCase
        /// </summary>
        public bool HasActivePregnancyCase(ObjectContext objContext, Guid patientId)
        {
            var latestPregProb = pregUtils.GetLatestPregnancyCase(objContext, patientId);

            return latestPregProb != null;
        }

        /// <summary>
        /// GetPregnancyHxItemsCounts
        /// Returns the counts of each pregnancy Hx for the quick view.
        /// </summary>
        public string GetPregnancyHxItemsCounts(ObjectContext objContext, Guid patientId)
        {
            return pregUtils.GetPregnancyHxItemsCounts(objContext, patientId);
        }

        /// <summary>
        /// Return the pregnancy EDD Date if exists
        /// </summary>
        public string GetPregnancyEDDDate(ObjectContext objContext, Guid patientId)
        {
            return pregUtils.GetPregnancyEDDDate(objContext, patientId);
        }

        public string GetPregnancyDataQuickView(ObjectContext objContext, Guid patientId)
        {
            // Joins the three parts with " - " in the order age, due date, history counts.
            return GetGestationalAge(objContext, patientId) + " - " + GetPregnancyEDDDate(objContext, patientId) + " - "  + GetPregnancyHxItemsCounts(objContext, patientId);
        }
    }
}
