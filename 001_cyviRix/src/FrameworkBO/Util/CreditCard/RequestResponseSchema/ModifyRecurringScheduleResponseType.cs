using System;

namespace FrameworkBO.Util.CreditCard
{
    public class ModifyRecurringScheduleResponseType
    {
    }
}
