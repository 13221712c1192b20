/*
 * Turns a JSON response from the coupon service into an OfferDTO. It deserializes a RootObject and
 * walks its RXCoupon entries. For an entry named OptimizeRX, LDM or Doceree whose status is "pass"
 * and whose offer is "true", it base64-decodes the payload and deserializes it into the matching
 * offer type on the DTO. Entries with other service names are ignored.
 */
using FrameworkBO.WebServices.RestClients.RXCouponSvc.DTO;
using cyviRix.FrameworkBO.WebServices.RestClients.RXCouponSvc.DTO;
using System;

namespace FrameworkBO.WebServices.RestClients.RXCouponSvc 
{
    internal static class RXCouponServiceMappers
    {        
        public static OfferDTO ParseOfferResponse(string responseText)
        {
            OfferDTO promoDTO = new OfferDTO();
            // A null or empty response gives an OfferDTO with no offers set.
            if(!(String.IsNullOrEmpty(responseText)))            
            {                
                RootObject root = Newtonsoft.Json.JsonConvert.DeserializeObject<RootObject>(responseText);
               
                // If two entries name the same service and both pass, the later one overwrites the
                // earlier.
                foreach (var item in root.RXCoupon)
                {                    
                    if (item.service == "OptimizeRX")
                    {
                        // Both checks are exact, case-sensitive string matches, so "True" or
                        // "PASS" do not count as an offer.
                        if (item.status == "pass" && item.offer == "true")
                        {
                            promoDTO.optimizeRX = ProcessORXResponse(item.payload);
                        }
                    }                    
                    else if (item.service == "LDM")
                    {
                        if (item.status == "pass" && item.offer == "true")
                        {
                            promoDTO.ldm = ProcessLDMResponse(item.payload);
                        }
                    }

                    else if (item.service == "Doceree")
                    {
                        if (item.status == "pass" && item.offer == "true")
                        {
                            promoDTO.doceree = ProcessDocereeResponse(item.payload);
                        }
                    }
                }
            }            
            return promoDTO;
        }
        private static OptimizeRXOffer ProcessORXResponse(string payload)
        {
            // If decoding yields null, the method returns null, so a passing entry can still leave
            // its offer field null.
            var requestJSON = FrameworkBO.Util.Base64Tools.Base64Decode(payload);
            if (requestJSON != null)
            {
                var newDrOrx = Newtonsoft.Json.JsonConvert.DeserializeObject<OptimizeRXOffer>(requestJSON);
                return newDrOrx;
            }

            return null;
        }

        private static LDMOffer ProcessLDMResponse(string payload)
        {
            var requestJSON = FrameworkBO.Util.Base64Tools.Base64Decode(payload);
            if(requestJSON != null)
            {
                var newLDM = Newtonsoft.Json.JsonConvert.DeserializeObject<LDMOffer>(requestJSON);
                return newLDM;
            }
            return null;
        }

        private static DocereeOffer ProcessDocereeResponse(string payload)
        {
            var requestJSON = FrameworkBO.Util.Base64Tools.Base64Decode(payload);
            if(requestJSON != null)
            {
                var newDoceree = Newtonsoft.Json.JsonConvert.DeserializeObject<DocereeOffer>(requestJSON);
                return newDoceree;
            }
            return null;            
        } 
    }
}
