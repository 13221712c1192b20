/*
 * Forces SavlanleRialHistory payloads to be resent by deleting their IcTransacted rows. One uid
 * goes to the default delete, and otherwise all of one patient's rows are removed.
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
    public class ForceSavlanleRialHistoryResend : IForcePayloadResendAction
    {
        public string InstanceId => "SavlanleRialHistory";

        public int ForceResend(ObjectContext objectContext, IcTransactedIdentifierParameters tip)
        {
            // Only one identifier is supported, so other counts return 0.
            if (tip.Parameters.Count != 1)
                return 0;

            // A non-empty ForeignObjectUid selects a single record, handled by the default action.
            if (tip.Parameters[0].ForeignObjectUid != Guid.Empty)
                return new ForceSaveResendDefault().ForceResend(objectContext, tip);

            // Link rows are matched to PatientProblemDiagnosisHistory records and from there to
            // the patient, limited to this API name.
            var sql = @"
                DELETE IcTransacted FROM icTransacted it WITH(NOLOCK)
                    JOIN icRelTransacted irt WITH(NOLOCK)
                        ON irt.IcTransactedUid = it.IcTransactedUid
	                JOIN PatientProblemDiagnosisHistory ppdh WITH(NOLOCK)
                        ON ppdh.PatientProblemDiagnosisHistoryUid = irt.ForeignObjectUid
                    JOIN Patient p WITH(NOLOCK)
                        ON p.personUid = ppdh.PatientUid
                WHERE it.InteliChartApiName='SavlanleRialHistory' AND p.PersonUid = @personUid";

            // The patient is identified by DeleteByObjectUid.
            var parameters = new List<IDataParameter>
            {
                new DbDataParameter("@personUid", tip.Parameters[0].DeleteByObjectUid)
            };

            var result = objectContext.ExecuteNonQuery(sql, parameters, -1);
            return result;
        }
    }
}
