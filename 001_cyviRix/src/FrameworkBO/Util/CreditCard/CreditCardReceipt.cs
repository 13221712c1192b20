/*
 * Adds no members of its own and only forwards the request context to CreditCardBase.
 */
using cyviRix.Framework.Interfaces;

namespace FrameworkBO.Util.CreditCard
{
    internal class CreditCardReceipt : CreditCardBase
    {
        public CreditCardReceipt()
        {
        }

        public CreditCardReceipt(string className, string methodName, string requestMessage, IDBContext idbContext) :
            base(className, methodName, requestMessage, idbContext)
        {
        }
    }
}
