/*
 * Forces family history payloads to be resent by deleting their IcTransacted rows. A specific
 * object uid goes to the default delete, and otherwise every such row for one patient is removed.
 */
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using Neo.Core;
using Neo.Database;
using System;
using System.Collections.Generic;
using System.Data;

namespace cyviRix.FrameworkBO.InteliChart.Payloads
{
    public class ForceSaveFamilyHistoryResend : IForcePayloadResendAction
    {
        public string InstanceId => "SaveFamilyHistory";

        public int ForceResend(ObjectContext objectContext, IcTransactedIdentifierParameters tip)
        {
            // Only a single identifier is handled, and any other count deletes nothing and returns
            // 0.
            if (tip.Parameters.Count != 1)
                return 0;

            // A non-empty uid targets one record, which the default action matches by table name,
            // uid and API name.
            if (tip.Parameters[0].ForeignObjectUid != Guid.Empty)
                return new ForceSaveResendDefault().ForceResend(objectContext, tip);

            // The path runs from the transacted row through its link row, the disease, the family
            // history and the patient, so the delete covers all of that patient's diseases.
            var sql = @"
                DELETE IcTransacted FROM icTransacted it
    	            JOIN icRelTransacted irt WITH(NOLOCK)
                        ON irt.IcTransactedUid = it.IcTransactedUid
    	            JOIN PatientFamilyHistoryDisease hd WITH(NOLOCK)
                        ON hd.PatientFamilyHistoryDiseaseUid = irt.ForeignObjectUid
                    JOIN PatientFamilyHistory fh WITH(NOLOCK)
                        ON fh.PatientFamilyHistoryUid = hd.PatientFamilyHistoryUid
                    JOIN Patient p  WITH(NOLOCK)
                        ON p.personUid = fh.PatientUid
                WHERE it.InteliChartApiName='SaveFamilyHistory' AND p.PersonUid = @personUid";

            var parameters = new List<IDataParameter>
            {
                new DbDataParameter("@personUid", tip.Parameters[0].DeleteByObjectUid)
            };

            // Returns the number of rows affected.
            var result = objectContext.ExecuteNonQuery(sql, parameters, -1);
            return result;
        }
    }
}
