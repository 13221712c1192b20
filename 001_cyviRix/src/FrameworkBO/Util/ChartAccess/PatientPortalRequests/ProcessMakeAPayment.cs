/*
 * Looks up responsible-party rows for the portal's make-a-payment widget and returns them as XML.
 * It reads an optional person uid from the request, filters ViewResponsibleParty records by it,
 * and writes one PersonWebResult element per row into the output document inherited from
 * ClientRequestBase. Any exception turns into a ServerResponse/Errors response carrying the
 * exception message.
 */
using FrameworkBO.Util.ChartAccess.ClientRequest;
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Framework;
using System;
using System.Collections.Generic;
using System.Xml;

namespace FrameworkBO.Util.ChartAccess.PatientPortalRequests
{
    class ProcessMakeAPayment : ClientRequestBase
    {
        public ProcessMakeAPayment()
        {

        }

        public string GetMakeAPaymentParams(IDBContext idbContext, XmlDocument xActionAndParams)
        {
            string sPatientPortalArgsXML = string.Empty;
            try
            {
                // This must come first, because ResultsDocument is null until this call creates
                // the writer and stream.
                InitialOutputDocument();

                ResultsDocument.WriteStartElement(ElementName_Response);
                ResultsDocument.WriteStartElement(ElementName_Response_Results);

                // Only the first Uid under PersonUids is read; any further Uid elements are
                // ignored.
                string personUid = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/PersonUids/Uid");

                DynamicQualifier dynamicQualifier = new DynamicQualifier();
                // The PersonUid condition is added only when a uid was supplied.
                if (!String.IsNullOrEmpty(personUid))
                {
                    dynamicQualifier.AppendCondition("PersonUid", personUid);
                }

                using (ObjectContext objectContext = idbContext.GetObjectContext("PatientPortal_GetMakeAPaymentParams", true))
                {
                    ViewResponsiblePartyFactory viewResponsiblePartyFactory = new ViewResponsiblePartyFactory(objectContext);
                    IEntityMap entityMap = ObjectContext.EntityMapFactory.GetMap(typeof(ViewResponsibleParty), true);
                    FetchSpecification fetchSpecification = new FetchSpecification(entityMap);

                    fetchSpecification.Qualifier = dynamicQualifier.Qualifer;

                    IEntityObjectList<ViewResponsibleParty> viewResponsibilityParties = viewResponsiblePartyFactory.Find(fetchSpecification);
                    // Each row yields its PersonUid, AccountResponsiblePartyUid and
                    // PersonBalanceAll values as ToString text inside one PersonWebResult element.
                    foreach (ViewResponsibleParty viewResponsibleParty in viewResponsibilityParties)
                    {
                        ResultsDocument.WriteStartElement("PersonWebResult");
                        {
                            ResultsDocument.WriteElementString("PersonUid", viewResponsibleParty.PersonUid.ToString());
                            ResultsDocument.WriteElementString("AccountResponsiblePartyUid", viewResponsibleParty.AccountResponsiblePartyUid.ToString());
                            ResultsDocument.WriteElementString("PersonBalanceAll", viewResponsibleParty.PersonBalanceAll.ToString());
                        }
                        ResultsDocument.WriteEndElement(); // PersonWebResult
                    }
                }
                // Results and ServerResponse are closed only after the object context block has
                // ended, so every row is written inside both elements.
                ResultsDocument.WriteEndElement(); //Results
                ResultsDocument.WriteEndElement(); //ServerResponse
                sPatientPortalArgsXML = CloseOutputDocument();
            }
            catch (Exception ex)
            {
                // Closes the partly written document so its writer and stream are released; its
                // text is discarded in favour of the error response.
                CloseOutputDocument();
                sPatientPortalArgsXML = BuildPatientPortalErrorResponse("ProcessPersonWeb.GetPersonWeb", new List<string>() { ex.Message });
            }

            return sPatientPortalArgsXML;
        }
    }
}
