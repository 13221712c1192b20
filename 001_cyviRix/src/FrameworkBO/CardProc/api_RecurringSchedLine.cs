using System;

namespace FrameworkBO.CardProc
{
    [System.Runtime.Serialization.DataContract(Name = "api_RecurringSchedLine", Namespace = "http://schemas.datacontract.org/2004/07/EP.Enterprise.API")]
    public class api_RecurringSchedLine
    {
    }
}
