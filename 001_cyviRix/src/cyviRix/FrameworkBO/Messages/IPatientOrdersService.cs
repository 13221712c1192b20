/*
 * Declares a yes or no check for outstanding orders, looked up by patient id.
 */
using System;
using Neo.Core;

namespace cyviRix.FrameworkBO.Messages
{
    public interface IPatientOrdersService
    {
        bool HasOutstandingOrders(ObjectContext objectContext, Guid patientId);
    }
}
