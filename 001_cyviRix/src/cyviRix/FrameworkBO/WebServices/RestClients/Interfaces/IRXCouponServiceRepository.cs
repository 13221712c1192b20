/*
 * Coupon request contract: SetUrlAndEnvironment takes a base URL and an environment, two requests
 * return an OfferDTO, three transaction requests return bool, and GetPDFByteArray returns bytes
 * for an offer PDF URL.
 */
using FrameworkBO.WebServices.RestClients.RXCouponSvc.DTO;
using System;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Interfaces
{
    public interface IRXCouponServiceRepository
    {
        void SetUrlAndEnvironment(string baseurl, string environment);

        OfferDTO NorsaviaRequest(RequestDTO request);

        OfferDTO NorsaviaDocereeRequest(RequestDTO request);

        bool OptimizeRxTransactionRequest(RequestDTO transRequest);

        bool LDMTransactionRequest(RequestDTO transRequest);

        bool DocereeTransactionRequest(RequestDTO transRequest);

        Byte[] GetPDFByteArray(string offerPDFURL);
    }
}
