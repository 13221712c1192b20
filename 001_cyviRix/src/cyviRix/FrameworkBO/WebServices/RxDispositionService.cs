using AppService.Core.Models.RXDisposition;
using AppService.Core.Models.Surescripts;
using cyviRix.FrameworkBO.WebServices.RestClients.ConnectiveRxRTPS;
using cyviRix.Prm.BusinessObject;
using System;
using System.Threading.Tasks;
using System.Xml;

namespace cyviRix.FrameworkBO.WebServices
{
    public class RxDispositionService
    {
        
        ConnectiveRxRTPSRepository connectiveRxRTPSRepository;

        public RxDispositionService(string _norsaviaurl, string _baseurl, string environment)
        {
            connectiveRxRTPSRepository = new ConnectiveRxRTPSRepository(_baseurl,_norsaviaurl, environment);
        }

        /// <summary>
        /// Builds the header, disposition code and NDC on a worker thread and returns the reply
        /// from the Norsavia call; the returned Error status is only the starting value and is
        /// replaced by the repository result.
        /// </summary>
        public static Task<RxDispositionResponseDto> SendRxDisposition(ListIntegrationPartner integrationPartner, string TransactionId, RxDispositionStatus rxDispositionStatus)
        {
            var responseDto = new RxDispositionResponseDto { Status = StatusEnum.Error };
            // Resolved before Task.Run, so a bad or missing AdditionalOutboundXML throws here on
            // the caller's thread rather than inside the task.
            RxDispositionService crx = GetCRXService(integrationPartner);
            return Task.Run(() =>
            {
                var header = CreateHeader(TransactionId);

                var disposition = getDisposition(rxDispositionStatus);
                // Complete and Deleted send an empty NDC; every other status sends null, so the
                // two cases serialize differently.
                var prescribedNDC = (rxDispositionStatus == RxDispositionStatus.Complete || rxDispositionStatus == RxDispositionStatus.Deleted) ? string.Empty : null;

                RxDispositionRequest requestDTO = new RxDispositionRequest
                {
                    header = header,
                    disposition = disposition,
                    prescribedNDC = prescribedNDC
                };


                responseDto = crx.CreateNorsaviaRequest(requestDTO);

                return responseDto;
            });
        }

        /// <summary>
        /// TestMode picks the "norsaviaTestBaseUrl"/"testBaseUrl" attributes and "Test"; otherwise
        /// "norsaviaProdBaseUrl"/"baseUrl" and "Prod". A missing attribute leaves that URL null.
        /// </summary>
        public static RxDispositionService GetCRXService(ListIntegrationPartner lis)
        {
            var additionalOutboundXML = new XmlDocument();

            // LoadXml throws if AdditionalOutboundXML is null, empty or not well-formed XML.
            additionalOutboundXML.LoadXml(lis.AdditionalOutboundXML);
            string _baseurl = "";
            string _norsaviaurl = "";
            string environment = "";
            if (lis.TestMode)
            {
                environment = "Test";
                _norsaviaurl = RxDispositionService.GetMessageOptionValue(additionalOutboundXML, "norsaviaTestBaseUrl");
                _baseurl = RxDispositionService.GetMessageOptionValue(additionalOutboundXML, "testBaseUrl");
            }
            else
            {
                environment = "Prod";
                _norsaviaurl = RxDispositionService.GetMessageOptionValue(additionalOutboundXML, "norsaviaProdBaseUrl");
                _baseurl = RxDispositionService.GetMessageOptionValue(additionalOutboundXML, "baseUrl");
            }
            return new RxDispositionService(_norsaviaurl, _baseurl, environment);
        }

        /// <summary>
        /// Maps Deleted to D, Error to P, InProcess to A and Complete to C; any other status yields
        /// an empty string.
        /// </summary>
        public static string getDisposition(RxDispositionStatus rxDispositionStatus)
        {
            if (rxDispositionStatus == RxDispositionStatus.Deleted)
                return "D";
            else if (rxDispositionStatus == RxDispositionStatus.Error)
                return "P";
            else if (rxDispositionStatus == RxDispositionStatus.InProcess)
                return "A";
            else if (rxDispositionStatus == RxDispositionStatus.Complete)
                return "C";
            return string.Empty;
        }

        /// <summary>
        /// Reads an attribute from the document's root element (or from the node itself when it is
        /// not a document); returns null when the attribute is absent.
        /// </summary>
        public static String GetMessageOptionValue(XmlNode xMapping, string optionName)
        {

            var xNode = xMapping;

            if (xNode.NodeType == XmlNodeType.Document)
            {

                // The root element is read, so an XML declaration or comment ahead of it is skipped.
                xNode = ((XmlDocument)xNode).DocumentElement;

            }

            if (xNode.Attributes != null && xNode.Attributes[optionName] != null)
            {

                return xNode.Attributes[optionName].Value;

            }

            return null;

        }



        public RxDispositionResponseDto CreateNorsaviaRequest(RxDispositionRequest requestDTO)
        {
            return connectiveRxRTPSRepository.GetRxDispositionResponse(requestDTO);
        }


        private static RxDispositionHeaderDTO CreateHeader(string TransactionId)
        {
            var msgHeader = new RxDispositionHeaderDTO();
            // UTC time is formatted with a literal trailing "Z" marking it as UTC.
            msgHeader.sentTime = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
            // Each message gets its own transaction id; the caller's id goes in relatesToTxId so
            // the reply can be tied to the original prescription.
            msgHeader.txId = Guid.NewGuid().ToString();
            msgHeader.relatesToTxId = TransactionId;
            return msgHeader;
        }




    }
}
