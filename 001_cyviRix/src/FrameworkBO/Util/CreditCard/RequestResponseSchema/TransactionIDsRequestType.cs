/*
 * Request wrapper carrying a single integer ID.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class TransactionIDsRequestType
    {
        public int ID { get; set; }
    }
}
