/*
 * Offers four ForceResend overloads: by api name with one or two sets of table name and Guids, by
 * IcTransactedIdentifierParameters, or by SaveChartUpdateActionDetails. Every Guid parameter is
 * nullable.
 */
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using System;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public interface IForceResendOfSavePayload
    {
        void ForceResend(string apiName, string tableName, Guid? foreignObjectUid, Guid? deleteByObjectUid = null);

        /// <summary>
        /// Unlike the single-table overload, this one has no defaults, so all seven arguments are
        /// required, null included where meant.
        /// </summary>
        void ForceResend(string apiName, string tableName1, Guid? foreignObjectUid1, Guid? deleteByObjectUid1,
            string tableName2, Guid? foreignObjectUid2, Guid? deleteByObjectUid2);

        void ForceResend(IcTransactedIdentifierParameters tip);
        void ForceResend(SaveChartUpdateActionDetails saveChartUpdateActionDetails);
    }
}
