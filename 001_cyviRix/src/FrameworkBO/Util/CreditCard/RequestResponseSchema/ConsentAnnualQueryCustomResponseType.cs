/*
 * Holds NumRecords and a Results array of ConsentAnnualQueryCustomResultResponseType rows.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class ConsentAnnualQueryCustomResponseType
    {
        public int NumRecords { get; set; }
        public ConsentAnnualQueryCustomResultResponseType[] Results { get; set; }
    }
}
