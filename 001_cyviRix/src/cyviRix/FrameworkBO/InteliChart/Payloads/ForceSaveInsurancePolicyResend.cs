/*
 * Forces insurance policy payloads to be resent by deleting their IcTransacted rows. One uid is
 * delegated to the default delete, and otherwise all such rows reachable from a patient's
 * insurance plans are removed.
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
    public class ForceSaveInsurancePolicyResend : IForcePayloadResendAction
    {
        public string InstanceId => "SaveInsurancePolicy";

        public int ForceResend(ObjectContext objectContext, IcTransactedIdentifierParameters tip)
        {
            // Any identifier count other than one returns 0 without running a delete.
            if (tip.Parameters.Count != 1)
                return 0;

            // When a specific linked object is given, only its transacted row is deleted through
            // the default action.
            if (tip.Parameters[0].ForeignObjectUid !=Guid.Empty)
                return new ForceSaveResendDefault().ForceResend(objectContext, tip);

            // Link rows are matched on PersonInsurancePlanUid, reached through the patient's
            // accounts, account periods and account insurance. A plan shared by several periods
            // joins once per period.
            var sql = @"
                DELETE IcTransacted FROM Patient p WITH(NOLOCK)
                    JOIN Account a WITH(NOLOCK)
                        ON p.PersonUid = a.PersonUid
                    JOIN AccountPeriod ap WITH(NOLOCK)
                        ON a.AccountUid = ap.AccountUid
                    JOIN AccountInsurance ai WITH(NOLOCK)
                        ON ap.AccountPeriodUid = ai.AccountPeriodUid
                    JOIN IcRelTransacted irt WITH(NOLOCK)
                        ON ai.PersonInsurancePlanUid = irt.ForeignObjectUid
                    JOIN IcTransacted it WITH(NOLOCK)
                        ON irt.IcTransactedUid = it.IcTransactedUid
                WHERE it.InteliChartApiName='SaveInsurancePolicy'
                    AND p.PersonUid = @personUid";

            // In the patient-wide case the person is taken from DeleteByObjectUid, not
            // ForeignObjectUid.
            var parameters = new List<IDataParameter>
            {
                new DbDataParameter("@personUid", tip.Parameters[0].DeleteByObjectUid)
            };

            var result = objectContext.ExecuteNonQuery(sql, parameters, -1);
            return result;
        }
    }
}
