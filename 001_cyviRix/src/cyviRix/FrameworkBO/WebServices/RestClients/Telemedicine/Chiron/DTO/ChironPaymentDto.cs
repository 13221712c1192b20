/*
 * Payment shapes from Chiron; every value, amount included, is a string.
 */
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Telemedicine.Chiron.DTO
{
    public class ChironPaymentDto
    {
        public string uuid;
        public string transaction_at;
        public string status;
        public string service_fee_amount;
        /// <summary>
        /// The payment job reads this from the first payment and divides it by 100.
        /// </summary>
        public string amount;
    }

    public class ChironPaymentDto_In
    {
        public List<ChironPaymentDto> payments;
        public ChironPageLink links;
    }
}
