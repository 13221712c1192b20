/*
 * Requests an offer for a visit medication from a REST service, keeps the offered PDF as a visit
 * education form and confirms the transaction. GetRxDocuments drives this on a worker thread: it
 * loads the partner row, takes test or production URLs from attributes of its outbound XML root,
 * exports the medication to XML, adds an insurance eligibility flag, and sends the data as Base64
 * JSON through RXCouponServiceRepository. If the offer carries a PDF URL, it downloads the PDF,
 * adds the form through AddORXEduForms, copies the offer's BIN, group and PCN onto the
 * medication's FormularyXML and sends the confirmation through SendOptimizeRxConfirmation.
 */
using FrameworkBO.WebServices.RestClients.RXCouponSvc;
using FrameworkBO.WebServices.RestClients.RXCouponSvc.DTO;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO;
using cyviRix.FrameworkBO.WebServices.RestClients.RXCouponSvc.DTO;
using cyviRix.Prm.BusinessObject;
using log4net;
using Neo.Core;
using Neo.Framework;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Xml;
using System.Xml.Linq;
using System.Linq;

namespace FrameworkBO.WebServices
{
    public class RXCouponService
    {
        private RXCouponServiceRepository RXCouponRepository;
        protected static string format = "pdf";
        protected ILog appServerLogger;

        public RXCouponService(string _baseurl, string environment)
        {
            RXCouponRepository = new RXCouponServiceRepository(_baseurl, environment);
        }

        public OfferDTO CreateNorsaviaRequest(RequestDTO request)
        {
            return RXCouponRepository.NorsaviaRequest(request);
        }

        /// <summary>
        /// GetRxDocuments treats a null result as no PDF.
        /// </summary>
        public byte[] GetPDF(string url)
        {
            return RXCouponRepository.GetPDFByteArray(url);
        }

        /// <summary>
        /// Runs the flow in Task.Run, so objContext and rvm are used on a worker thread. Returns
        /// false when no partner row exists, its outbound XML is null or the JSON is empty; true
        /// when no PDF is offered or no form is added; otherwise the confirmation result.
        /// </summary>
        public static async Task<bool> GetRxDocuments(PRMServerContext context, ObjectContext objContext, RelVisitMedication rvm, string loginName)
        {
            bool result = await Task.Run(() =>
                       {
                           // Looks up the fixed partner Guid among rows not marked inactive; null
                           // makes the task return false.
                           ListIntegrationPartner l = new ListIntegrationPartnerFactory(objContext).
                            FindUnique("IntegrationPartnerUid={0} AND Inactive != {1}", SystemGuid.ListIntegrationPartnerRxCouponUid, "1");
                           if (l != null)
                           {
                               if (l.AdditionalOutboundXML != null)
                               {
                                   XmlDocument xAdditionalOutboundXML = new XmlDocument();
                                   xAdditionalOutboundXML.LoadXml(l.AdditionalOutboundXML);

                                   string baseUrl = "";
                                   string env = "";
                                   string portalBaseUrl = "";

                                   // TestMode picks both the attribute names and the env label; a
                                   // missing attribute leaves the URL null.
                                   if (l.TestMode)
                                   {
                                       baseUrl = GetMessageOptionValue(xAdditionalOutboundXML, "norsaviaTestBaseUrl");
                                       env = "TEST";
                                       portalBaseUrl = GetMessageOptionValue(xAdditionalOutboundXML, "portalTestBaseUrl");
                                   }
                                   else
                                   {
                                       baseUrl = GetMessageOptionValue(xAdditionalOutboundXML, "norsaviaProdBaseUrl");
                                       env = "PROD";
                                       portalBaseUrl = GetMessageOptionValue(xAdditionalOutboundXML, "portalProdBaseUrl");
                                   }

                                   RXCouponService rxCouponService = new RXCouponService(baseUrl, env);

                                   RequestDTO reqApiRXCoupon = new RequestDTO();
                                   // The offer starts blank so that when no request is sent (null
                                   // SIG, or neither RXNORM code nor NDC) the PDF check below
                                   // finds nothing and the task returns true.
                                   OfferDTO offer = new OfferDTO();

                                   if (rvm.MedicationSIG != null)
                                   {
                                       if (rvm.MedicationSIG.RXNORMCode != null || rvm.MedicationSIG.NDC != null)
                                       {

                                           InterfaceExport export = new InterfaceExport();
                                           XmlDocument data = export.Export("RXCouponService", rvm);

                                           bool inscov = false;
                                           // Coverage is true only when the account links an
                                           // eligibility record whose coverage XML has a coverage
                                           // element with HasCoverage set.
                                           if (rvm.Visit.Account.PatienteRxEligibilityUid != Guid.Empty)
                                           {
                                                   PatienteRxEligibility e = rvm.Visit.Account.PatienteRxEligibility;

                                                   System.Xml.XmlDocument xCoverage = cyviRix.Framework.Xml.XmlUtil.SafeLoadXml(e.CoverageXML, null, null);

                                                   System.Xml.XmlNode coveragexml = xCoverage.SelectSingleNode("//coverage");
                                                   if (coveragexml != null)
                                                   {
                                                       eRxRXBenefitsCoverage coverage = new eRxRXBenefitsCoverage((XmlElement)coveragexml);
                                                       inscov = coverage.HasCoverage;
                                                   }

                                           }

                                           XmlElement element = data.CreateElement("insuranceEligibility");
                                           // Written as text 1 or 0 and appended to the document's
                                           // first child node, so a missing record and no coverage
                                           // both send 0.
                                           if (inscov == false) { element.InnerText = "0"; }else{ element.InnerText = "1"; }
                                           data.ChildNodes[0].AppendChild(element);

                                           // The whole document becomes JSON, then Base64 text in
                                           // DataExport.
                                           var dataJson = Newtonsoft.Json.JsonConvert.SerializeXmlNode(data);

                                           if (dataJson != "")
                                           {
                                               string base64Encoded = Util.Base64Tools.Base64Encode(dataJson);
                                               reqApiRXCoupon.DataExport = base64Encoded;
                                               offer = rxCouponService.CreateNorsaviaRequest(reqApiRXCoupon);
                                           }
                                           else
                                           {
                                               return false;
                                           }
                                       }
                                   }

                                   // Without a PDF URL in the offer's nested details the task
                                   // returns true.
                                   if (offer.optimizeRX != null && !string.IsNullOrEmpty(offer.optimizeRX.PDFURL))
                                   {
                                       byte[] pdfs = rxCouponService.GetPDF(offer.optimizeRX.PDFURL);
                                       if (pdfs != null && offer.optimizeRX.TransactionID != null)
                                       {
                                           // The file name is the text after the last slash, e.g.
                                           // .../abc.pdf gives abc.pdf, joined to the portal base
                                           // URL; with no slash the whole URL is kept.
                                           string filename = offer.optimizeRX.PDFURL.Substring(offer.optimizeRX.PDFURL.LastIndexOf("/") + 1);
                                           string newUrl = portalBaseUrl + filename;
                                           // Formulary fields and confirmation run only for a
                                           // newly added form; a duplicate falls through to true.
                                           if (AddORXEduForms(rvm, pdfs, offer.optimizeRX.TransactionID, newUrl, loginName))
                                           {
                                               rvm.FormularyXML.ORxBin = offer.optimizeRX.BinNumber;
                                               rvm.FormularyXML.ORxGroup = offer.optimizeRX.GroupNumber;
                                               rvm.FormularyXML.ORxPCN = offer.optimizeRX.PCN;
                                               bool barch = rxCouponService.SendOptimizeRxConfirmation(offer.optimizeRX.TransactionID, "esend");
                                               return barch;
                                           }
                                       }
                                   }
                                   return true;
                               }
                               return false;
                           }
                           return false;
                       });
            return result;
        }

        /// <summary>
        /// Wraps the mode and transaction id as JSON, Base64-encoded in DataExport the same way as
        /// the offer request, and returns the repository's result.
        /// </summary>
        public bool SendOptimizeRxConfirmation(string transID, string method)
        {
            TransactionDTO tran = new TransactionDTO();
            tran.mode = method;
            tran.transactionID = transID;
            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            string jsonObj = jsSerializer.Serialize(tran);
            string base64Encoded = Util.Base64Tools.Base64Encode(jsonObj);
            var reqApiRXCoupon = new RequestDTO();
            reqApiRXCoupon.DataExport = base64Encoded;
            return RXCouponRepository.TransactionRequest(reqApiRXCoupon);
        }

        /// <summary>
        /// Adds the PDF as a visit education form unless the visit already has one with the same
        /// name, built from the drug name when a SIG exists plus the transaction id. Returns true
        /// only when a form is created; no save call is made here.
        /// </summary>
        public static bool AddORXEduForms(RelVisitMedication rvm, byte[] pdf, string transID, string pdfUrl, string loginName)
        {
            string name = "";

            if (rvm.MedicationSIG != null)
            {
                name = rvm.MedicationSIG.DrugName + "- OptimizeRX Coupon " + transID;
            }
            else
            {
                name = "OptimizeRX Coupon " + transID;
            }

            FetchSpecification fsx = new FetchSpecification(typeof(VisitEduForm));
            fsx.Qualifier = Neo.Core.Qualifier.Format("VisitUid = {0} AND Name={1}",
                            rvm.VisitUid,
                            name);

            if (rvm.Context.GetObjects(fsx, false, GetObjectsRules.IncludeLevel1, -1).Count > 0)
            {
                return false;
            }

            // The form is created through the visit with the login name and the medication's last
            // modifier id.
            VisitEduForm vef = rvm.Visit.VisitItemCreate<VisitEduForm>(loginName, rvm.LastModifiedByUid);
            if (rvm.MedicationSIG != null)
            {
                vef.MedicationSIGUid = rvm.MedicationSIGUid;
            }

            vef.Data = pdf;
            vef.DataContentType = "pdf";
            vef.Name = name;
            vef.Notes = pdfUrl;
            return true;
        }

        /// <summary>
        /// Converts an XML string to JSON through GetXmlValues and JavaScriptSerializer.
        /// </summary>
        private static string XmlToJson(string xmlString)
        {
            XElement xml = XElement.Parse(xmlString);
            var jsonSerializer = new JavaScriptSerializer();
            return jsonSerializer.Serialize(GetXmlValues(xml));
        }

        /// <summary>
        /// Maps an element to a one-entry dictionary keyed by its local name, holding its
        /// attributes plus a value key: a list of child dictionaries, leaf text, or nothing for a
        /// self-closing element. E.g. element a with attribute x=1 and text t gives {a: {x: 1,
        /// value: t}}. An attribute named value makes Add throw.
        /// </summary>
        private static Dictionary<string, object> GetXmlValues(XElement xml)
        {
            var valuesDictionary = xml.Attributes().ToDictionary(d => d.Name.LocalName, d => (object)d.Value);

            if (xml.HasElements)
            {
                valuesDictionary.Add("value", xml.Elements().Select(e => GetXmlValues(e)));
            }
            else if (!xml.IsEmpty)
            {
                valuesDictionary.Add("value", xml.Value);
            }

            return new Dictionary<string, object>
                {
                    {xml.Name.LocalName, valuesDictionary}
                };
        }

        /// <summary>
        /// Reads the named attribute from the document's root element, or from the node itself if
        /// it is not a document; returns null when the attribute is absent. Child elements are
        /// never searched.
        /// </summary>
        private static string GetMessageOptionValue(XmlNode xMapping, string optionName)
        {
            XmlNode xNode = xMapping;
            if (xNode.NodeType == XmlNodeType.Document)
            {
                xNode = ((XmlDocument)xNode).DocumentElement;
            }

            if (xNode.Attributes != null && xNode.Attributes[optionName] != null)
            {
                return xNode.Attributes[optionName].Value;
            }

            return null;
        }
    }
}
