/*
 * Wraps ConsentGeneral rows with a separately set NumRecords.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetConsentGeneralQueryResponseType
    {
        public ConsentGeneralResponseType[] ConsentGeneral { get; set; }
        public int NumRecords { get; set; }
    }
}
