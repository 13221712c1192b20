using AppService.Core.Models.Dosing;
using AppService.Core.Models.Medication;
using cyviRix.FrameworkBO.Util.RxFDB;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// Contract for dose range checks, dosing display text and patient dosing details.
    /// </summary>
    public interface IRxDosingService
    {
        /// <summary>
        /// Create Dosing Display string
        /// </summary>
        /// <param name="drc"></param>
        /// <param name="frequencyPerDay"></param>
        /// <param name="mg"></param>
        /// <returns></returns>
        string CalculateDosingInformation(NDD_DoseRangeChecking drc, decimal frequencyPerDay, decimal mg);

        /// <summary>
        /// Adds the max min message.
        /// </summary>
        /// <param name="drc">The drc.</param>
        /// <param name="includeErrorMsg">if set to <c>true</c> [include error MSG].</param>
        string CreateMaxMinInformation(NDD_DoseRangeChecking drc, bool includeErrorMsg);
        /// <summary>
        /// Builds the max and min text from a weight-based dose range rather than from a dose range
        /// check.
        /// </summary>
        string CreateMaxMinInformation(WeightBasedDoseRange wbdr);

        /// <summary>
        /// Gets the maximum min warning MSG.
        /// </summary>
        /// <param name="amount">The amount.</param>
        /// <param name="frequencyPerDay">The frequency per day.</param>
        /// <param name="durationOfTherapyInDays">The duration of therapy in days.</param>
        /// <param name="drc">The drc.</param>
        /// <returns></returns>
        string GetMaxMinWarningMsg(decimal amount, decimal frequencyPerDay, decimal durationOfTherapyInDays, NDD_DoseRangeChecking drc);

        /// <summary>
        /// Gets dosing details starting from a visit.
        /// </summary>
        PatientDosingDetailsDto GetPatientDosingDetailsForVisit(ObjectContext context, Guid visitId);

        /// <summary>
        /// Gets dosing details starting from a patient only.
        /// </summary>
        PatientDosingDetailsDto GetPatientDosingDetails(ObjectContext context,  Guid patientId);
        /// <summary>
        /// Accepts either a patient id or a visit id. Both are nullable.
        /// </summary>
        PatientDosingDetailsDto GetComprehensiveDosingDetails(ObjectContext context, Guid? patientId, Guid? visitId);

        /// <summary>
        /// Looks ranges up by GCN sequence number. Failures are reported through errorMessage.
        /// </summary>
        List<WeightBasedDoseRange> GetWeightBasedDoseRanges(ObjectContext context, int gcnSeqNo, out string errorMessage);
    }
}
