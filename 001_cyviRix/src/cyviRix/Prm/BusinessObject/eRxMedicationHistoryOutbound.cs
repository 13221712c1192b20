/*
 * Holds one medication history request for a patient and provider: order number and time, an
 * optional date range, the source and the response text. The two column constants give the names
 * eMedHxSource and SendResponse for code that refers to those columns by string.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class eRxMedicationHistoryOutbound : EntityObject
    {
        public string eMedHxSource { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string eMedHxSourceColumn = "eMedHxSource";
        public DateTime OrderDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string OrderNumber { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// RequestDateFrom and RequestDateTo are nullable, so either end of the range may be open.
        /// </summary>
        public DateTime? RequestDateFrom { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public DateTime? RequestDateTo { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public string SendResponse { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string SendResponseColumn = "SendResponse";
    }
}
