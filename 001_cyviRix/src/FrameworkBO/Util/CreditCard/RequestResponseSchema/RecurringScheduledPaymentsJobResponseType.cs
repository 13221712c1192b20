/*
 * Job result reduced to a single flag telling whether errors occurred.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class RecurringScheduledPaymentsJobResponseType
    {
        public bool HasErrors { get; set; }
    }
}
