/*
 * Fetches prescription coupon offers for one visit medication from a remote coupon service, stores
 * each offer as a VisitEduForm on the visit, and sends confirmation calls back.
 * GetRxDocumentsAsync runs GetRxDocuments on a pool thread. That method holds a static lock and
 * reads the active integration partner's XML to point the repository at a test or production URL.
 * It then exports the medication to XML, posts it through both repository offer methods, and turns
 * OptimizeRX PDFs, Doceree HTML and LDM programs into forms. The portal base URL set during setup
 * is read later when OptimizeRX form notes are built, so setup must run first in every fetch. Bin,
 * group and PCN come back in a private ResultDto and are written onto the medication's
 * FormularyXML only when a formulary offer was stored and the response is available.
 */
using AppService.Core.Models.RxCoupon;
using FrameworkBO.WebServices.RestClients.RXCouponSvc;
using FrameworkBO.WebServices.RestClients.RXCouponSvc.DTO;
using cyviRix.FrameworkBO.Services.RxCoupon.Interfaces;
using cyviRix.FrameworkBO.WebServices.RestClients.Interfaces;
using cyviRix.FrameworkBO.WebServices.RestClients.RXCouponSvc.DTO;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Framework;
using System;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Linq;

namespace cyviRix.FrameworkBO.Services.RxCoupon
{
    public class RxCouponService : IRxCouponService
    {
        /// <summary>
        /// Static, so every instance shares it. GetRxDocuments holds it for the whole fetch, which
        /// serializes coupon lookups across all service instances. That includes calls on the same
        /// instance, whose URL fields are rewritten by each setup.
        /// </summary>
        private static object _lock = new object();
        private readonly IRXCouponServiceRepository rXCouponServiceRepository;

        /// <summary>
        /// Set by SetupRxCouponServiceRepository from the partner XML and prefixed to the PDF file
        /// name stored in OptimizeRX form notes. It is null when the matching attribute is absent,
        /// and then the notes hold only the file name.
        /// </summary>
        private string portalBaseUrl;

        /// <summary>
        /// Rewritten on each setup and passed to the repository; both stay empty until the first
        /// successful setup.
        /// </summary>
        private string baseUrl = "";
        private string environment = "";

        /// <summary>
        /// The default constructor builds the concrete REST repository; the other constructor
        /// accepts any implementation of the repository interface.
        /// </summary>
        public RxCouponService()
        {
            rXCouponServiceRepository = new RXCouponServiceRepository();
        }

        public RxCouponService(IRXCouponServiceRepository rXCouponServiceRepository)
        {
            this.rXCouponServiceRepository = rXCouponServiceRepository;
        }

        /// <summary>
        /// Runs the fetch for an already loaded medication. Bin, group and PCN are copied onto its
        /// FormularyXML only when the response is available and a formulary offer was stored;
        /// otherwise the response is returned and the medication is left untouched.
        /// </summary>
        public async Task<RxCouponDownloadResponseDto> GetRxDocumentsAsync(ObjectContext objectContext, RelVisitMedication rvm, string loginName)
        {
            // Task.Run moves the synchronous, lock-holding fetch off the caller's thread.
            var result = await Task.Run(() => GetRxDocuments(objectContext, rvm, loginName));
            if (!result.RxCouponDownloadResponse.IsAvailable)
            {
                return result.RxCouponDownloadResponse;
            }
            if (!result.IsFormularyXmlDataPresent)
            {
                return result.RxCouponDownloadResponse;
            }
            rvm.FormularyXML.ORxBin = result.BinNumber;
            rvm.FormularyXML.ORxGroup = result.GroupNumber;
            rvm.FormularyXML.ORxPCN = result.Pcn;
            return result.RxCouponDownloadResponse;
        }

        /// <summary>
        /// Same flow as the overload above, but it loads the medication by uid first and returns an
        /// empty response when no row matches.
        /// </summary>
        public async Task<RxCouponDownloadResponseDto> GetRxDocumentsAsync(ObjectContext objectContext, Guid relVisitMedicationUid, string loginName)
        {
            RelVisitMedicationFactory getrxdrugFactory = new RelVisitMedicationFactory(objectContext);
            RelVisitMedication rvm = getrxdrugFactory.FindObject(relVisitMedicationUid);
            if (rvm == null)
            {
                return new RxCouponDownloadResponseDto();
            }
            var result = await Task.Run(() => GetRxDocuments(objectContext, rvm, loginName));
            if (!result.RxCouponDownloadResponse.IsAvailable)
            {
                return result.RxCouponDownloadResponse;
            }
            if (!result.IsFormularyXmlDataPresent)
            {
                return result.RxCouponDownloadResponse;
            }
            // The medication is reloaded from its table after the fetch, so the three formulary
            // values land on the freshly read instance rather than the one used while forms were
            // created. A row that no longer exists yields an empty response.
            rvm = objectContext.ReloadObjectFromTable("RelVisitMedication", relVisitMedicationUid) as RelVisitMedication;
            if (rvm == null)
            {
                return new RxCouponDownloadResponseDto();
            }
            rvm.FormularyXML.ORxBin = result.BinNumber;
            rvm.FormularyXML.ORxGroup = result.GroupNumber;
            rvm.FormularyXML.ORxPCN = result.Pcn;
            return result.RxCouponDownloadResponse;
        }

        #region optimizeRX       
        /// <summary>
        /// Sends the OptimizeRX transaction id and mode as JSON, Base64-encoded into DataExport,
        /// and returns the repository's success flag. GetRxDocuments calls it with mode "esend"
        /// after a PDF form is stored, and its result becomes IsAvailable.
        /// </summary>
        public bool SendOptimizeRxConfirmation(string transId, string method)
        {
            var transObj = new OptimizeRxTransactionDTO() { mode= method,transactionID = transId };
            var javaScriptSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            var optimizerxSerializeObj = javaScriptSerializer.Serialize(transObj);
            var base64trasnsObj = global::FrameworkBO.Util.Base64Tools.Base64Encode(optimizerxSerializeObj);
            var request = new RequestDTO()
            {
                DataExport = base64trasnsObj
            };            
            var result = this.rXCouponServiceRepository.OptimizeRxTransactionRequest(request);
            return result;
        }
        #endregion

        #region connective rx       
        /// <summary>
        /// Same packaging as the OptimizeRX confirmation, with the program id added; the
        /// repository's flag is returned directly.
        /// </summary>
        public bool SendLdmConfirmation(string transId, string type, string programId)
        {
            var transObj = new LdmTransactionDTO() { mode = type, transactionID = transId, programID = programId };
            var javaScriptSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            var ldmSerializeObj = javaScriptSerializer.Serialize(transObj);
            var base64trasnsObj = global::FrameworkBO.Util.Base64Tools.Base64Encode(ldmSerializeObj);
            var request = new RequestDTO()
            {
                DataExport = base64trasnsObj
            };
            return this.rXCouponServiceRepository.LDMTransactionRequest(request);
        }
        #endregion

        #region Doceree Confirmation

        /// <summary>
        /// Converts the whole XML document to JSON with Json.NET, Base64-encodes it and posts it.
        /// GetOfferViaNorsavia calls this with the export document after swapping in the
        /// distribution URL.
        /// </summary>
        public bool SendDocereeConfirmation(XmlDocument xml)
        {
            var jsonText = Newtonsoft.Json.JsonConvert.SerializeXmlNode(xml);
            var base64trasnsObj = global::FrameworkBO.Util.Base64Tools.Base64Encode(jsonText);

            var request = new RequestDTO()
            {
                DataExport = base64trasnsObj
            };
            
            var result = this.rXCouponServiceRepository.DocereeTransactionRequest(request);
            return result;
        }
        #endregion

        /// <summary>
        /// Core fetch, run entirely under the static lock. A default result is returned when setup
        /// fails or no offer can be obtained: not available, no formulary data, and only the
        /// medication uid set. Otherwise the OptimizeRX, Doceree and LDM parts of the combined
        /// offer are turned into forms in that order, and the Doceree step ends the method early.
        /// </summary>
        private ResultDto GetRxDocuments(ObjectContext objectContext, RelVisitMedication rvm, string loginName)
        {
            lock (_lock)
            {
                // ResultDto creates its response object in its constructor and exposes no public
                // setter, so this nested initializer sets the uid on that existing instance
                // instead of assigning a new one.
                ResultDto result = new ResultDto()
                {
                    RxCouponDownloadResponse =
                    {
                        RelVisitMedicationUid = rvm.RelVisitMedicationUid
                    }
                };

                // Must succeed before any request, because it points the repository at the
                // configured URL and sets portalBaseUrl.
                if (!SetupRxCouponServiceRepository(objectContext))
                {
                    return result;
                }

                // One request object is shared by both fetches; each call overwrites DataExport
                // before posting.
                RequestDTO request = new RequestDTO();

                // Create two instances of the OfferDTO object for use in targeted offers later
                OfferDTO output = new OfferDTO();
                OfferDTO outputNonFormulary = new OfferDTO();

                // Offers are requested only for medications that have an RxNorm code or NDC and
                // were neither administered nor given as a sample. When these checks fail, output
                // stays the empty OfferDTO created above, every block below is skipped, and the
                // default result is returned.
                if (rvm.MedicationSIG != null)
                {
                    if (rvm.MedicationSIG.RXNORMCode != null || rvm.MedicationSIG.NDC != null)
                    {
                        // Filter for unadministered meds that did not have a sample dispensed
                        if (!rvm.IsAdministered() && !rvm.MedicationSIG.IsSampleGiven)
                        {
                            // Get the InputNonFormulary XML object from the norsavia response.
                            outputNonFormulary = GetOfferViaNorsavia(rvm, request, objectContext, true);

                            // The above function call was designed for the request with both formulary and non-
                            // formulary data in mind. Grab the Doceree XML separately to account for this. We 
                            // want to use the Doceree response wether we have a formulary or non-formulary response.
                            output = GetOfferViaNorsavia(rvm, request, objectContext, false);

                            // The call with true goes through the Doceree request path. Only its
                            // doceree part is kept, grafted onto the offer from the plain request,
                            // and an empty offer is created when the plain request returned none.
                            if (outputNonFormulary?.doceree != null)
                            {
                                output = output ?? new OfferDTO();
                                output.doceree = outputNonFormulary.doceree;
                            }

                            // This is the case that no medication check passes - should not hit
                            if (output == null)
                            {
                                return result;
                            }
                        }
                    }
                }

                // Captured here and written back at the end, so VisitEduFormUid reports the
                // OptimizeRX form even after the LDM step updates result.
                Guid optimizeRxVisitEduFormUid = Guid.Empty;
                if (output.optimizeRX != null && !string.IsNullOrWhiteSpace(output.optimizeRX.PDFURL))
                {
                    result = AddOfferToVisitEduForm(rvm: rvm, offer: output, loginName: loginName);
                    optimizeRxVisitEduFormUid = result.RxCouponDownloadResponse.VisitEduFormUid;

                    // IsFormularyXmlDataPresent is true only when a new PDF form was created. A
                    // failed download or an existing form with the same name sends no confirmation
                    // and leaves IsAvailable false; otherwise the confirmation's success alone
                    // decides IsAvailable.
                    if (result.IsFormularyXmlDataPresent)
                    {
                        //Sending the optimizeRX offer confirmation.
                        bool confirmationResult = SendOptimizeRxConfirmation(output.optimizeRX.TransactionID, "esend");
                        result.RxCouponDownloadResponse.IsAvailable = confirmationResult;
                    }
                }

                // When Doceree HTML is present, the Doceree result replaces everything gathered so
                // far and is returned at once. LDM programs are not processed, and the OptimizeRX
                // form uid and flags are not reported. The Doceree result never sets
                // IsFormularyXmlDataPresent, so GetRxDocumentsAsync does not copy its bin, group
                // and PCN onto the medication.
                if (output.doceree != null && !string.IsNullOrWhiteSpace(output.doceree.sourceHTML))
                {

                    ResultDto resultDoceree = new ResultDto()
                    {
                        RxCouponDownloadResponse =
                        {
                            RelVisitMedicationUid = rvm.RelVisitMedicationUid
                        }
                    };

                    Guid docereeForm = Guid.Empty;
                    resultDoceree = AddDocereeToVisitEduForm(rvm: rvm, offer: output.doceree, loginName: loginName);
                    docereeForm = resultDoceree.RxCouponDownloadResponse.VisitEduFormUid;
                    result.RxCouponDownloadResponse.VisitEduFormUid = docereeForm;

                    result = resultDoceree;
                    return result;
                }

                // LDM forms are reported through ConnectiveRxVisitEduFormUid. Availability becomes
                // true if either the OptimizeRX confirmation succeeded or any LDM form was
                // created.
                if (output.ldm != null && output.ldm.Program != null && output.ldm.Program.Count > 0)
                {
                    ResultDto ldmResult = AddLdmToEduForm(rvm: rvm, ldm: output.ldm, loginName: loginName);
                    result.RxCouponDownloadResponse.ConnectiveRxVisitEduFormUid = ldmResult.RxCouponDownloadResponse.ConnectiveRxVisitEduFormUid;
                    result.RxCouponDownloadResponse.IsAvailable = result.RxCouponDownloadResponse.IsAvailable || ldmResult.RxCouponDownloadResponse.IsAvailable;
                }

                // At this point VisitEduFormUid is always the OptimizeRX form uid, or Guid.Empty
                // if none was created, even when LDM forms were added. The LDM form uid
                // goes in ConnectiveRxVisitEduFormUid instead.
                result.RxCouponDownloadResponse.VisitEduFormUid = optimizeRxVisitEduFormUid;

                return result;
            }
        }

        /// <summary>
        /// Builds the export XML for the medication, posts it and returns the parsed offer. It
        /// returns null when no practice settings exist or the JSON is empty. The document gets
        /// location, insuranceEligibility and preference elements. With isDoceree true it also gets
        /// personInsurance, HashedNpi, docereePlacementId, pharmacyId and bin, and goes through the
        /// Doceree request instead of the plain one. The DataExport of the passed request is
        /// overwritten.
        /// </summary>
        private OfferDTO GetOfferViaNorsavia(RelVisitMedication rvm, RequestDTO request, ObjectContext objectContext, bool isDoceree)
        {
            IEntityObjectList<PracticeSettings> pracSetting = new PracticeSettingsFactory(rvm.Context).FindAllObjects();
            if (pracSetting.Count == 0)
            {
                return null;
            }
            // Only the first practice settings row is used; its uid becomes the location element.
            PracticeSettings ps = pracSetting[0];


            InterfaceExport interfaceExport = new InterfaceExport();
            // Every added element is appended to the first child node of this exported document,
            // so its structure decides where they land.
            XmlDocument xDoc = interfaceExport.Export("RXCouponService", rvm);

            XmlElement locationElem = xDoc.CreateElement("location");
            locationElem.InnerText = ps.PracticeSettingsUid.ToString();
            xDoc.ChildNodes[0].AppendChild(locationElem);

            XmlElement eligibilityElem = CreateEligibilityElement(xDoc, rvm.Visit.Account);
            xDoc.ChildNodes[0].AppendChild(eligibilityElem);

            XmlElement preferenceElem = CreatePreferenceElement(xDoc);
            xDoc.ChildNodes[0].AppendChild(preferenceElem);

            if (isDoceree)
            {
                string docreeData = GetDocereePlacementData(objectContext);
                // Read before any Doceree elements are appended, from the AccountPeriodUid
                // attribute inside the exported medication tree.
                string accountPeriodUid = GetAccountPeriodUid(xDoc);

                XmlElement personInsuranceElem = CreatePersonInsuranceElement(xDoc, accountPeriodUid, objectContext);
                xDoc.ChildNodes[0].AppendChild(personInsuranceElem);

                IncludeHashedNpi(rvm, xDoc);

                IncludeDocereePlacementId(xDoc, docreeData);
            
                IncludePharmacyId(xDoc, GetPharmacyId(objectContext, xDoc));

                IncludeBin(xDoc, GetBin(objectContext, xDoc));
            }

            // The whole document, added elements included, is sent as Base64-encoded JSON in
            // DataExport.
            string jsonText = Newtonsoft.Json.JsonConvert.SerializeXmlNode(xDoc);

            if (jsonText != "")
            {
                string b64Text = global::FrameworkBO.Util.Base64Tools.Base64Encode(jsonText);

                request.DataExport = b64Text;

                if (isDoceree)
                {
                    OfferDTO offerDTO = CreateNorsaviaDocereeRequest(request);

                    // Only an offer with a distribution URL triggers a confirmation. The placement
                    // id element is overwritten with that URL and the edited document is posted,
                    // while the request already sent keeps the original placement id.
                    if(!string.IsNullOrEmpty(offerDTO?.doceree?.distributionUrl))
                    {
                        XmlNode slotIdNode = xDoc.SelectSingleNode("//docereePlacementId");
                        if (slotIdNode != null)
                        {
                            slotIdNode.InnerText = offerDTO?.doceree?.distributionUrl?? "";
                        }
                        SendDocereeConfirmation(xDoc);
                    }
                    
                    return offerDTO;
                    
                }
                else
                {
                    return CreateNorsaviaRequest(request);
                }
            }

            return null;
        }

        /// <summary>
        /// Each Include helper appends one text element to the document's first child node, the
        /// same node the other added elements go under.
        /// </summary>
        private static void IncludeDocereePlacementId(XmlDocument xmlDoc, string docereePlacementId)
        {
            XmlElement docereeElem = xmlDoc.CreateElement("docereePlacementId");
            docereeElem.InnerText = docereePlacementId;
            xmlDoc.ChildNodes[0].AppendChild(docereeElem);
        }

        /// <summary>
        /// The bin is written as integer text, so 0 stands for a missing or unparsable bin and
        /// leading zeros are dropped: "001234" is sent as 1234.
        /// </summary>
        private static void IncludeBin(XmlDocument xmlDoc, int bin)
        {
            XmlElement elem = xmlDoc.CreateElement("bin");
            elem.InnerText = bin.ToString();
            xmlDoc.ChildNodes[0].AppendChild(elem);
        }

        private static void IncludePharmacyId(XmlDocument xmlDoc, string pharmacyId)
        {
            XmlElement elem = xmlDoc.CreateElement("pharmacyId");
            elem.InnerText = pharmacyId;
            xmlDoc.ChildNodes[0].AppendChild(elem);
        }

        /// <summary>
        /// The provider NPI is sent only as a SHA-256 digest. Its UTF-8 bytes are hashed and each
        /// of the 32 hash bytes is written as two lowercase hex digits, giving a 64-character
        /// string. A missing NPI still appends the element, left empty.
        /// </summary>
        private static void IncludeHashedNpi(RelVisitMedication rvm, XmlDocument xmlDoc)
        {
            XmlElement hashedNpiElem = xmlDoc.CreateElement("HashedNpi");
            string np = rvm.Visit.Provider.NPI ?? string.Empty;

            if (!string.IsNullOrEmpty(np))
            {
                using (System.Security.Cryptography.SHA256 sh = System.Security.Cryptography.SHA256.Create())
                {
                    byte[] hash = sh.ComputeHash(Encoding.UTF8.GetBytes(np));
                    StringBuilder hex = new StringBuilder();

                    for (int i = 0; i < hash.Length; i++)
                    {
                        hex.Append(hash[i].ToString("x2"));
                    }

                    hashedNpiElem.InnerText = hex.ToString();
                }
            }
            else
            {
                hashedNpiElem.InnerText = string.Empty;
            }

            xmlDoc.ChildNodes[0].AppendChild(hashedNpiElem);
        }

        /// <summary>
        /// Downloads the OptimizeRX PDF and stores it as a form. The default result, with
        /// IsFormularyXmlDataPresent false, comes back when the download returns null, the offer
        /// has no transaction id, or a form with the same name already exists on the visit. Only a
        /// newly created form carries bin, group, PCN and its uid back.
        /// </summary>
        private ResultDto AddOfferToVisitEduForm(RelVisitMedication rvm, OfferDTO offer, string loginName)
        {

            ResultDto result = new ResultDto()
            {
                RxCouponDownloadResponse =
                {
                    RelVisitMedicationUid = rvm.RelVisitMedicationUid
                }
            };

            byte[] pdf = GetPdf(offer.optimizeRX.PDFURL);

            if (pdf == null || offer.optimizeRX.TransactionID == null)
            {
                return result;
            }

            // Keeps only the text after the last slash, so "a/b/c.pdf" gives "c.pdf". With no
            // slash LastIndexOf returns -1, the start index becomes 0, and the whole string is
            // kept. The result is prefixed with the portal base URL from setup.
            string pdfUrlSub = offer.optimizeRX.PDFURL.Substring(offer.optimizeRX.PDFURL.LastIndexOf("/", StringComparison.Ordinal) + 1);
            string pdfUrl = portalBaseUrl + pdfUrlSub;


            Guid? eduFormUid = AddOptimizeRxToEduForm(rvm, pdf, offer.optimizeRX.TransactionID, pdfUrl, loginName);
            if (!eduFormUid.HasValue)
            {
                return result;
            }

            result.BinNumber = offer.optimizeRX.BinNumber;
            result.GroupNumber = offer.optimizeRX.GroupNumber;
            result.Pcn = offer.optimizeRX.PCN;
            result.IsFormularyXmlDataPresent = true;

            result.RxCouponDownloadResponse.VisitEduFormUid = eduFormUid.Value;

            return result;
        }

        /// <summary>
        /// Returns the new form's uid, or null when the visit already has a form with the same
        /// name. A repeated fetch for the same drug and transaction id therefore adds no second
        /// form.
        /// </summary>
        private Guid? AddOptimizeRxToEduForm(RelVisitMedication rvm, byte[] pdf, string transId, string pdfUrl, string loginName)
        {
            string reportDocName;
            if (rvm.MedicationSIG != null)
            {
                // The name combines drug name and transaction id and doubles as the duplicate key
                // checked below.
                reportDocName = rvm.MedicationSIG.DrugName + "- OptimizeRX Coupon " + transId;
            }
            else
            {
                reportDocName = "OptimizeRX Coupon " + transId;
            }

            var fetchCount = new FetchSpecification(typeof(VisitEduForm));
            fetchCount.Qualifier = Qualifier.Format("VisitUid = {0} AND Name={1}", rvm.VisitUid, reportDocName);

            if (rvm.Context.GetObjects(fetchCount).Count > 0)
            {
                return null;
            }


            // The form is created through the visit, using the login name and the medication's
            // last modifier uid.
            VisitEduForm visitEduForm = rvm.Visit.VisitItemCreate<VisitEduForm>(loginName, rvm.LastModifiedByUid);
            if (rvm.MedicationSIG != null)
            {
                visitEduForm.MedicationSIGUid = rvm.MedicationSIGUid;
            }
            visitEduForm.Data = pdf;
            visitEduForm.DataContentType = "pdf";
            visitEduForm.Name = reportDocName;
            visitEduForm.Notes = pdfUrl;

            return visitEduForm.VisitEduFormUid;
        }

        /// <summary>
        /// Stores a Doceree copay creative as an HTML form. Only creativeType "copay" is accepted.
        /// Any other type, an existing form with the same name on the visit, or empty HTML returns
        /// the default result with IsAvailable false. A new form sets IsAvailable and carries bin,
        /// group and PCN, but IsFormularyXmlDataPresent stays false.
        /// </summary>
        private ResultDto AddDocereeToVisitEduForm(RelVisitMedication rvm, DocereeOffer offer, string loginName)
        {
            ResultDto result = new ResultDto()
            {
                RxCouponDownloadResponse =
                {
                    RelVisitMedicationUid = rvm.RelVisitMedicationUid
                }
            };

            // programID is hashed, not parsed, by SafeConvertToInt32, and the resulting number
            // becomes part of the duplicate-check name.
            int progid = SafeConvertToInt32(offer.programID);

            string reportDocName;
            if (rvm.MedicationSIG != null)
            {
                reportDocName = rvm.MedicationSIG.DrugName + "- Doceree Coupon " + progid;
            }
            else
            {
                reportDocName = "Doceree Coupon " + progid;
            }

            if (string.IsNullOrEmpty(offer.creativeType) || offer.creativeType != "copay")
            {
                return result;
            }

            FetchSpecification fetchCount = new FetchSpecification(typeof(VisitEduForm));            

            // Same duplicate rule as OptimizeRX, built with DynamicQualifier: one form per visit
            // and name.
            DynamicQualifier dq = new DynamicQualifier();
            dq.AppendCondition("VisitUid", DynamicQualifier.ComparisonType.EqualTo, rvm.VisitUid);
            dq.AppendCondition("Name", DynamicQualifier.ComparisonType.EqualTo, reportDocName);

            fetchCount.Qualifier = dq.Qualifer;

            if (rvm.Context.GetObjects(fetchCount).Count > 0)
            {
                return result;
            }


            byte[] html = ConvertHtmlToBytes(offer.sourceHTML);

            if (html == null)
            {
                return result;
            }

            VisitEduForm visitEduForm = rvm.Visit.VisitItemCreate<VisitEduForm>(loginName, rvm.LastModifiedByUid);
            if (rvm.MedicationSIG != null)
            {
                visitEduForm.MedicationSIGUid = rvm.MedicationSIGUid;
            }
            visitEduForm.Data = html;
            visitEduForm.DataContentType = "html";
            visitEduForm.Name = reportDocName;
            // Both LDM ids here hold hashed values of the Doceree program id and guid strings, so
            // they fit integer columns whatever text the offer carries.
            visitEduForm.LDM_ProgramIdNull = SafeConvertToInt32(offer.programID);
            visitEduForm.LDM_TransactionIdNull = SafeConvertToInt32(offer.guid);

            var distUrl = offer.distributionUrl;
            if (!string.IsNullOrEmpty(distUrl))
                visitEduForm.Notes = distUrl;

            result.RxCouponDownloadResponse.VisitEduFormUid = visitEduForm.VisitEduFormUid;
            result.RxCouponDownloadResponse.IsAvailable = true;
            result.BinNumber = offer.bin;
            result.GroupNumber = offer.group;
            result.Pcn = offer.pcn;
            return result;
        }

        /// <summary>
        /// Maps any string to a non-negative int through its hash code rather than by parsing
        /// digits, so "42" does not give 42, and the value depends on the runtime's string hashing.
        /// Null or empty gives 0. Widening to long before Math.Abs avoids the overflow int.MinValue
        /// would cause: -2147483648 becomes 2147483648, which modulo 2147483647 gives 1. Results
        /// lie between 0 and 2147483646.
        /// </summary>
        private int SafeConvertToInt32(string value)
        {
            if (string.IsNullOrEmpty(value)) return 0;

            var sanitizedHash = Math.Abs((long)value.GetHashCode());
            const int maxInt = int.MaxValue;
            return (int)(sanitizedHash % maxInt);
        }

        /// <summary>
        /// Creates one PDF form per LDM program from its Base64 image. The loop stops at the first
        /// program whose Type is not "P", or whose program id already has a form on this visit, and
        /// returns what was created before it. ConnectiveRxVisitEduFormUid ends as the last form
        /// created, and IsAvailable is true once any form is made.
        /// </summary>
        private ResultDto AddLdmToEduForm(RelVisitMedication rvm, LDMOffer ldm, string loginName)
        {
            ResultDto result = new ResultDto()
            {
                RxCouponDownloadResponse =
                {
                    RelVisitMedicationUid = rvm.RelVisitMedicationUid
                }
            };

            for (int i = 0; i < ldm.Program.Count; i++)
            {
                if (ldm.Program[i].Type != "P")
                {
                    return result;
                }

                FetchSpecification fetchCount = new FetchSpecification(typeof(VisitEduForm));
                fetchCount.Qualifier = Qualifier.Format("VisitUid = {0} AND LDM_ProgramId={1}", rvm.VisitUid, ldm.Program[i].ProgramID);

                if (rvm.Context.GetObjects(fetchCount).Count > 0)
                {
                    return result;
                }

                VisitEduForm visitEduForm = rvm.Visit.VisitItemCreate<VisitEduForm>(loginName, rvm.LastModifiedByUid);
                if (rvm.MedicationSIG != null)
                {
                    visitEduForm.MedicationSIGUid = rvm.MedicationSIGUid;
                }
                // Invalid Base64 image text makes Convert.FromBase64String throw FormatException,
                // and nothing in this method catches it.
                visitEduForm.Data = Convert.FromBase64String(ldm.Program[i].Image);
                visitEduForm.DataContentType = "pdf";
                visitEduForm.Name = ldm.Program[i].Description + " - ConnectiveRX";
                visitEduForm.LDM_TransactionIdNull = Convert.ToInt32(ldm.TransactionID);
                visitEduForm.LDM_ProgramIdNull = Convert.ToInt32(ldm.Program[i].ProgramID);

                if (!string.IsNullOrEmpty(ldm.Program[i].ImageUrl))
                {
                    visitEduForm.Notes = ldm.Program[i].ImageUrl.ToString();
                }

                result.RxCouponDownloadResponse.ConnectiveRxVisitEduFormUid = visitEduForm.VisitEduFormUid;
                result.RxCouponDownloadResponse.IsAvailable = true;
            }

            return result;
        }

        /// <summary>
        /// Thin wrappers over the repository: the plain offer request, the Doceree offer request
        /// and the PDF download.
        /// </summary>
        private OfferDTO CreateNorsaviaRequest(RequestDTO request)
        {
            return this.rXCouponServiceRepository.NorsaviaRequest(request);
        }

        private OfferDTO CreateNorsaviaDocereeRequest(RequestDTO request)
        {
            return this.rXCouponServiceRepository.NorsaviaDocereeRequest(request);
        }

        private byte[] GetPdf(string url)
        {
            return this.rXCouponServiceRepository.GetPDFByteArray(url);
        }

        /// <summary>
        /// Looks up the active RxCoupon integration partner by its fixed system uid and returns
        /// false, stopping the fetch, when none exists or its AdditionalOutboundXML is null.
        /// TestMode selects the test attributes and TEST; otherwise the production attributes and
        /// PROD are used. A missing attribute becomes a null URL, and malformed XML makes LoadXml
        /// throw.
        /// </summary>
        private bool SetupRxCouponServiceRepository(ObjectContext objectContext)
        {
            ObjectFactoryView<ListIntegrationPartner> factory = new ListIntegrationPartnerFactory(objectContext);
            var rxCouponService = factory.FindUnique("IntegrationPartnerUid={0} AND Inactive != {1}", SystemGuid.ListIntegrationPartnerRxCouponUid, "1");

            if (rxCouponService == null || rxCouponService.AdditionalOutboundXML == null)
            {
                return false;
            }

            var mapping = new XmlDocument();
            mapping.LoadXml(rxCouponService.AdditionalOutboundXML);
            
            if (rxCouponService.TestMode)
            {
                baseUrl = GetMessageOptionValue(mapping, "norsaviaTestBaseUrl");
                environment = "TEST";

                portalBaseUrl = GetMessageOptionValue(mapping, "portalTestBaseUrl");
            }
            else
            {
                baseUrl = GetMessageOptionValue(mapping, "norsaviaProdBaseUrl");
                environment = "PROD";

                portalBaseUrl = GetMessageOptionValue(mapping, "portalProdBaseUrl");
            }

            this.rXCouponServiceRepository.SetUrlAndEnvironment(baseUrl, environment);

            return true;
        }

        /// <summary>
        /// The preference text is a fixed value sent with every export.
        /// </summary>
        private static XmlElement CreatePreferenceElement(XmlDocument xDoc)
        {
            XmlElement preferenceElem = xDoc.CreateElement("preference");
            preferenceElem.InnerText = "P, W";

            return preferenceElem;
        }

        /// <summary>
        /// Internal carrier between the private steps and the async wrappers. It holds the response
        /// DTO returned to callers plus formulary values that only GetRxDocumentsAsync copies onto
        /// the medication.
        /// </summary>
        private class ResultDto
        {
            public bool IsFormularyXmlDataPresent { get; set; }
            public string BinNumber { get; set; }
            public string GroupNumber { get; set; }
            public string Pcn { get; set; }

            public RxCouponDownloadResponseDto RxCouponDownloadResponse { get; private set; }

            public ResultDto()
            {
                RxCouponDownloadResponse = new RxCouponDownloadResponseDto();
            }
        }

        /// <summary>
        /// Writes "1" only when the account has an eligibility record whose coverage XML contains a
        /// coverage node reported as covered. A null account, an empty eligibility uid, no coverage
        /// node or no coverage all give "0".
        /// </summary>
        private static XmlElement CreateEligibilityElement(XmlDocument xDoc, Account account)
        {
            bool result = false;

            XmlElement eligibilityElem = xDoc.CreateElement("insuranceEligibility");

            if (account != null && account.PatienteRxEligibilityUid != Guid.Empty)
            {
                PatienteRxEligibility eligibility = account.PatienteRxEligibility;
                XmlDocument xmlEligibility = Framework.Xml.XmlUtil.SafeLoadXml(eligibility.CoverageXML);
                XmlNode coverageNode = xmlEligibility.SelectSingleNode("//coverage");

                if (coverageNode != null)
                {
                    eRxRXBenefitsCoverage benCoverage = new eRxRXBenefitsCoverage((XmlElement)coverageNode);
                    result = benCoverage.HasCoverage;
                }
            }

            eligibilityElem.InnerText = result ? "1" : "0";

            return eligibilityElem;
        }

        /// <summary>
        /// Options are attributes on the mapping's root element, and a document is first unwrapped
        /// to that element. A missing attribute returns null.
        /// </summary>
        private static string GetMessageOptionValue(XmlNode xMapping, string optionName)
        {
            XmlNode node = xMapping;

            if (node.NodeType == XmlNodeType.Document)
            {
                node = ((XmlDocument)node).DocumentElement;
            }

            if (node.Attributes != null && node.Attributes[optionName] != null)
            {
                return node.Attributes[optionName].Value;
            }

            return null;
        }

        /// <summary>
        /// Reads the slotid text from the Doceree.CoPayPlatform.Data product parameter's XML. A
        /// missing parameter, empty XML or no slotid node gives an empty string, and malformed XML
        /// throws from LoadXml.
        /// </summary>
        private string GetDocereePlacementData(ObjectContext objectContext)
        {
            ObjectFactoryView<ListProductParameter> factory = new ListProductParameterFactory(objectContext);
            var productParam = factory.FindFirst("ParameterName = {0}", new object[] { "Doceree.CoPayPlatform.Data" });

            if(productParam != null && !String.IsNullOrEmpty(productParam.XMLValue))
            {
                XmlDocument d = new XmlDocument();
                d.LoadXml(productParam.XMLValue);
                XmlNode slotIdNode = d.SelectSingleNode("//slotid");

                if(slotIdNode != null)
                {
                    return slotIdNode.InnerText;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Tries three XPath lookups in turn. The first follows the full path from the root, the
        /// second takes the AccountPeriodUid attribute of any AccountPeriod element, and the third
        /// takes any attribute with that local name, namespaced ones included. Any exception is
        /// written to the console and, like no match, yields an empty string.
        /// </summary>
        private   string GetAccountPeriodUid(XmlDocument xmlDoc)
        {
            try
            {
              
                string rootElementName = xmlDoc.DocumentElement.Name;

               
                string xpathWithRoot = $"/{rootElementName}/RelVisitMedication/Visit/Patient/Person/Account/AccountPeriod/@AccountPeriodUid";
                XmlNode rootNode = xmlDoc.SelectSingleNode(xpathWithRoot);

                if (rootNode != null)
                {
                    return rootNode.Value;
                }

                string xpathAnywhere = "//AccountPeriod/@AccountPeriodUid";
                XmlNode anyNode = xmlDoc.SelectSingleNode(xpathAnywhere);
                if (anyNode != null)
                {
                    return anyNode.Value;
                }

                XmlNodeList attributeNodes = xmlDoc.SelectNodes("//*/@*[local-name()='AccountPeriodUid']");
                if (attributeNodes != null && attributeNodes.Count > 0)
                {
                    return attributeNodes[0].Value;
                }

                return string.Empty;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in GetAccountPeriodUid: " + ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Resolves the pharmacy id through the MedicationSIG, its pharmacy and that pharmacy's
        /// master pharmacy. Any missing link, or any failure such as a missing MedicationSIGUid
        /// attribute, yields an empty string.
        /// </summary>
        private string GetPharmacyId(ObjectContext objectContext, XmlDocument xmlDoc)
        {
            try
            {
                string rootElementName = xmlDoc.DocumentElement.Name;
                string xpathWithRoot = $"/{rootElementName}/RelVisitMedication/MedicationSIG/@MedicationSIGUid";

                XmlNode rootNode = xmlDoc.SelectSingleNode(xpathWithRoot);
                if (!string.IsNullOrEmpty(rootNode.Value))
                {
                    ObjectFactoryView<MedicationSIG> factory = new MedicationSIGFactory(objectContext);
                    var medicationSig = factory.FindFirst("MedicationSIGUid = {0}", new object[] { rootNode.Value });

                    return medicationSig?.Pharmacy?.MasterPharmacy?.PharmacyID ?? string.Empty;
                }

                return string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Parses the bin from the MedicationSIG's eligibility record. A missing attribute, record
        /// or bin, non-numeric text, or any exception gives 0.
        /// </summary>
        private int GetBin(ObjectContext objectContext, XmlDocument xmlDoc)
        {
            try
            {
                string rootElementName = xmlDoc.DocumentElement.Name;
                string xpathWithRoot = $"/{rootElementName}/RelVisitMedication/MedicationSIG/@MedicationSIGUid";

                XmlNode rootNode = xmlDoc.SelectSingleNode(xpathWithRoot);
                if (rootNode != null)
                {
                    ObjectFactoryView<MedicationSIG> factory = new MedicationSIGFactory(objectContext);
                    var medicationSig = factory.FindFirst("MedicationSIGUid = {0}", new object[] { rootNode.Value });

                    string binStr = medicationSig?.PatienteRxEligibility?.Bin;

                    if (!string.IsNullOrEmpty(binStr) && int.TryParse(binStr, out int binValue))
                    {
                        return binValue;
                    }
                }

                return 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Uses the first AccountInsurance for the account period whose DisplayOrder is 1. The
        /// element always gets four children, and each is empty when the insurance or any link in
        /// its chain is missing, so an empty period uid still yields the element.
        /// </summary>
        private XmlElement CreatePersonInsuranceElement(XmlDocument xmlDoc, string accountPeriodUid, ObjectContext objectContext)
        {
            XmlElement personInsuranceElement = xmlDoc.CreateElement("personInsurance");
            ObjectFactoryView<AccountInsurance> accountInsuranceFactory = new AccountInsuranceFactory(objectContext);
            var insuranceInfo = accountInsuranceFactory.FindFirst("AccountPeriodUid = {0} AND DisplayOrder = 1", new object[] { accountPeriodUid });

            XmlElement insuranceNameElement = xmlDoc.CreateElement("InsuranceName");
            insuranceNameElement.InnerText = insuranceInfo?.PersonInsurancePlan?.InsurancePlan?.InsuranceCarrier?.ElectronicPayer?.Name ?? string.Empty;
            personInsuranceElement.AppendChild(insuranceNameElement);

            XmlElement planIdElement = xmlDoc.CreateElement("PlanId");
            planIdElement.InnerText = insuranceInfo?.PersonInsurancePlan?.PlanMemberID ?? string.Empty;
            personInsuranceElement.AppendChild(planIdElement);

            XmlElement planNameElement = xmlDoc.CreateElement("PlanName");
            planNameElement.InnerText = insuranceInfo?.PersonInsurancePlan?.InsurancePlan?.Name ?? string.Empty;
            personInsuranceElement.AppendChild(planNameElement);

            XmlElement planGroupIdElement = xmlDoc.CreateElement("PlanGroupId");
            planGroupIdElement.InnerText = insuranceInfo?.PersonInsurancePlan?.PlanGroupID ?? string.Empty;
            personInsuranceElement.AppendChild(planGroupIdElement);

            return personInsuranceElement;
        }

        /// <summary>
        /// Null or empty HTML gives null, which makes AddDocereeToVisitEduForm skip creating a
        /// form.
        /// </summary>
        private byte[] ConvertHtmlToBytes(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return null;
            }

            return System.Text.Encoding.UTF8.GetBytes(html);
        }
    }
}
