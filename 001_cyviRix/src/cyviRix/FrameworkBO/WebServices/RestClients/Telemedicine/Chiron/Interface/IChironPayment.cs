/*
 * Fetches a page of payments, optionally for one appointment; page defaults to 1.
 */
using cyviRix.FrameworkBO.WebServices.RestClients.Telemedicine.Chiron.DTO;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Telemedicine.Chiron.Interface
{
    public interface IChironPayment
    {
        ChironResponse<ChironPaymentDto_In> GetPayments(string appointment_Id = null,int page = 1);
    }
}
