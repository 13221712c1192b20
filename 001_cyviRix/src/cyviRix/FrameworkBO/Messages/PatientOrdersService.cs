/*
 * Reports whether a patient has outstanding orders. An empty patient uid gives false without
 * running any query.
 */
using System;
using Neo.Core;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Messages
{
    public class PatientOrdersService : IPatientOrdersService
    {
        public bool HasOutstandingOrders(ObjectContext objectContext, Guid patientId)
        {
            if (patientId == Guid.Empty)
            {
                return false;
            }

            // Only rows with ForeignKeyIndex up to 2 count, and rows with index 1 count only when
            // OrderDate is today or earlier.
            var viewOutstandingOrdersForPatient = new ViewOutstandingOrdersFactory(objectContext)
                .Find("PatientUid = {0} and ForeignKeyIndex <= 2 and (ForeignKeyIndex !=1 or OrderDate <= {1})",
                    patientId, NeoDate.Today);

            return viewOutstandingOrdersForPatient.Count > 0;
        }
    }
}
