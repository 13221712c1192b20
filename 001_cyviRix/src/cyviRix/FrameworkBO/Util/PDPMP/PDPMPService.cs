/*
 * Requests a PDPMP report for a patient from the integration partner that serves the state of the
 * service site, and records requests that succeed. GetPartners builds a fixed list of two
 * partners, Appriss Health then Logicoy. It loads each partner's stored integration record and
 * migrates and deserializes its credential XML into per-state configurations. It then sets the
 * active, licensed and test-mode flags. CreateReport fills in missing uids from the visit, picks a
 * partner for the state and collects provider, patient, practice and claim format data. It then
 * hands these to a partner-specific service, saving a PDMPResponse with an audit entry when a
 * report id comes back.
 */
using cyviRix.FrameworkBO.Interfaces.Util.PDPMP;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using cyviRix.FrameworkBO.Services.Appriss;
using cyviRix.FrameworkBO.Services.LogiCoy;
using cyviRix.FrameworkBO.WebServices.RestClients.ApprissHealth;
using cyviRix.FrameworkBO.WebServices.RestClients.ApprissHealth.DTO;
using cyviRix.FrameworkBO.WebServices.RestClients.Interfaces;
using cyviRix.FrameworkBO.WebServices.RestClients.LogiCoy;
using cyviRix.FrameworkBO.WebServices.RestClients.LogiCoy.DTO;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;
using Neo;
using Neo.Core;
using Neo.Framework;
using Neo.Extensions;
using ApprissCredentials = cyviRix.FrameworkBO.WebServices.RestClients.ApprissHealth.DTO.ApprissCredentials;
using LogicoyCredentials = cyviRix.FrameworkBO.WebServices.RestClients.LogiCoy.DTO.LogicoyCredentials;

namespace cyviRix.FrameworkBO.Util.PDPMP
{
	public class PDPMPService : IPDPMPService
	{
        private readonly IApprissHealthRepositoryFactory _apprissHealthRepositoryFactory;
        private readonly ILogicoyRepositoryFactory _logicoyRepositoryFactory;

		public PDPMPService(IApprissHealthRepositoryFactory apprissHealthRepositoryFactory,
            ILogicoyRepositoryFactory logicoyRepositoryFactory)
		{
            _apprissHealthRepositoryFactory = apprissHealthRepositoryFactory;
            _logicoyRepositoryFactory = logicoyRepositoryFactory;
		}

        /// <summary>
        /// visitUid may be Guid.Empty, and then the other uids are used exactly as passed; an
        /// unrecognized partner id throws NotImplementedException.
        /// </summary>
        public async System.Threading.Tasks.Task<PDPMPReport> CreateReport(ObjectContext oc, ICurrentUserBase currentUser, Guid serviceSiteUid, Guid patientUid, Guid providerUid, Guid visitUid, Guid messageUid)
        {
            //determine which service to use
            List<PDPMPPartner> partners = GetPartners(oc, currentUser);

            // The visit is read only when a visit uid is given and at least one other uid is
            // empty, and values passed in are never overwritten by the visit's.
            if (visitUid != Guid.Empty && (serviceSiteUid == Guid.Empty || patientUid == Guid.Empty || providerUid == Guid.Empty))
            {
                //get the visit to make sure we have all required values.                
                Visit visit = new VisitFactory(oc).FindObject(visitUid);
                if (visit != null)
                {
                    if (serviceSiteUid == Guid.Empty)
                    {
                        serviceSiteUid = visit.ServiceSiteUid;
                    }
                    if (patientUid == Guid.Empty)
                    {
                        patientUid = visit.PatientUid;
                    }
                    if (providerUid == Guid.Empty)
                    {
                        // The rendering provider is preferred, and the visit's ProviderUid is used
                        // only when the rendering provider is empty.
                        providerUid = visit.RenderingProviderUid  != Guid.Empty ? visit.RenderingProviderUid : visit.ProviderUid;
                    }
                }
            }

            // Only partner and partnerState decide the request; the first unlicensed and first
            // inactive partners seen for the state only shape the failure message.
            PDPMPPartner partner = null;
            PDPMPPartner inActivePartner = null;
            PDPMPPartner missingLicensePartner = null;
            PDPMPPartnerState partnerState = null;
            
            ListServiceSite listServiceSite = new ListServiceSiteFactory(oc).FindFirst("ServiceSiteUid = {0}", serviceSiteUid);
            // With no site found or an empty state, no partner is matched and the generic failure
            // report is returned.
            string state = listServiceSite?.Address.State;
            if (!string.IsNullOrEmpty(state))
            {
                // Search order is the partner list order, then each partner's configurations; the
                // state match is an exact, case-sensitive abbreviation comparison.
                foreach (var p in partners)
                {
                    foreach (var s in p.Configurations)
                    {
                        if (s.Abbreviation.Equals(state))
                        {
                            // The license check runs before the active check, and GetPartners sets
                            // IsLicensed to true only for active partners.
                            if (!p.IsLicensed)
                            {
                                if (missingLicensePartner == null)
                                {
                                    missingLicensePartner = p;
                                }
                                
                                // This break leaves only the configuration loop, so the next
                                // partner is still tried; e.g. an unlicensed Appriss match
                                // followed by a licensed, active Logicoy match picks Logicoy.
                                break;
                            }

                            if (!p.IsActive)
                            {
                                if (inActivePartner == null)
                                {
                                    inActivePartner = p;
                                }

                                break;
                            }

                            partnerState = s;
                            partner = p;
                            break;
                        }
                    }

                    // The first partner that fully matches wins, and later partners are not
                    // checked.
                    if (partner != null)
                    {
                        break;
                    }
                }
            }
            
            if (partner != null)
            {
                Provider provider = new ProviderFactory(oc).FindFirst("PersonUid = {0}", providerUid);
                Patient patient = new PatientFactory(oc).FindFirst("PersonUid = {0}", patientUid);
                // Takes the first PracticeSettings record whose uid is not null.
                PracticeSettings ps = new PracticeSettingsFactory(oc).FindFirst("PracticeSettingsUid != {0}", null);
                
                // The test-mode flag from GetPartners becomes the production code handed to the
                // repository factory.
                string productionCode = partner.IsTestMode ? "TEST" : "PROD";

                // Only the one matched state is requested, never every configured state.
                List<string> requestedStates = new List<string> { partnerState.Abbreviation };
                
                // deaOverRide is the provider's value of the ProviderRoleClaimFormatValueTypeUId
                // type, looked up without any site filter.
                ClaimFormatValue deaOverRide =
                    new ClaimFormatValueFactory(oc).FindFirst("ClaimFormatValueTypeUid = {0} AND ProviderUid = {1}",
                        SystemGuid.ProviderRoleClaimFormatValueTypeUId,
                        providerUid);

                ClaimFormatValue stateValue =
                    new ClaimFormatValueFactory(oc).FindFirst(
                        "ClaimFormatValueTypeUid = {0} and ProviderUid = {1} and ServiceSiteUid = {2}",
                        SystemGuid.SurescriptsStateLicenseNumberClaimFormatValueTypeUid, providerUid, serviceSiteUid);
                
                // A state license number tied to this service site is preferred, with the
                // provider's site-less value as the fallback; stateValue can still be null here.
                if (stateValue == null)
                {
                    stateValue =
                        new ClaimFormatValueFactory(oc).FindFirst(
                            "ClaimFormatValueTypeUid = {0} and ProviderUid = {1} and ServiceSiteUid = null",
                            SystemGuid.SurescriptsStateLicenseNumberClaimFormatValueTypeUid, providerUid);
                }

                IPDPMPPartnerService concreteParter;
                
                // Each repository is built from the partner URL, the matched state's username and
                // password, and the production code.
                if (partner.ListIntegrationPartnerId == SystemGuid.ListIntegrationPartnerAppriussUid)
                {
                    IApprissHealthRepository repo = _apprissHealthRepositoryFactory.Create(partner.Url, partnerState.Username, partnerState.Password, productionCode);
                    concreteParter = new ApprissHealthService(repo);
                }
                else if (partner.ListIntegrationPartnerId == SystemGuid.ListIntegrationPartnerLogicoyUid)
                {
                    ILogicoyRepository repo = _logicoyRepositoryFactory.Create(partner.Url, partnerState.Username, partnerState.Password, productionCode);
                    concreteParter = new LogicoyService(repo);
                }
                else
                {
                    throw new NotImplementedException($"Unknown partner: {partner.ListIntegrationPartnerId}");
                }
                
                // The partner's report is returned as it comes, whether or not it succeeded.
                PDPMPReport report =
                    await concreteParter.GetReport(listServiceSite, patient, provider, ps, deaOverRide, stateValue, requestedStates);

                // A response row is written only for a successful report that carries a ReportID.
                if (report.IsSuccess && report.ReportID != null)
                {
                    // The row links the report to the visit and message uids, which stay
                    // Guid.Empty when they were not supplied.
                    PDMPResponse response = new PDMPResponseFactory(oc).CreateObject(Guid.NewGuid());
                    response.VisitUid = visitUid;
                    response.ReportID = report.ReportID;
                    response.CreatedDate = DateTime.Now;
                    response.ServicedBy = partner.Name;
                    response.MessageUid = messageUid;

                    // The audit entry is tied to the patient, then saving stores the new response
                    // along with a message naming the partner's AuditName and the report id.
                    oc.AuditPatientId(patientUid);
                    oc.SaveChangesWithAudit("user", $"{partner.AuditName} Report Requested Successfully. Report ID is  {report.ReportID}");
                }

                return report;
            }

            // Message priority is missing license, then inactive, then the generic text; the
            // details text never changes.
            string message = "Could not find partner to make request for state.";
            string details = "Please verify settings are correct.";
            if (missingLicensePartner != null)
            {
                message = $"You do not have a license for partner: {missingLicensePartner.Name}";
            }
            else if (inActivePartner != null)
            {
                message = $"The partner is inactive: {inActivePartner.Name}";
            }

            // The failed report has no ReportID, and nothing is saved in this case.
            return new PDPMPReport
            {
                IsSuccess = false,
                Error = new PDPMPReportError { Message = message, Details = details}
            };
        }

        /// <summary>
        /// Each call rebuilds both partners from stored records, and it can save the object context
        /// when credential XML is migrated.
        /// </summary>
        public List<PDPMPPartner> GetPartners(ObjectContext oc, ICurrentUserBase currentUser)
        {
            List<PDPMPPartner> partners = new List<PDPMPPartner>
            {
                new PDPMPPartner
                {
                    ListIntegrationPartnerId = SystemGuid.ListIntegrationPartnerAppriussUid,
                    Name = "Appriss Health",
                    AuditName = "Bamboo RX"
                },
                new PDPMPPartner
                {
                    ListIntegrationPartnerId = SystemGuid.ListIntegrationPartnerLogicoyUid,
                    Name = "Logicoy",
                    AuditName = "LogiCoy"
                }
            };

            ListIntegrationPartnerFactory listIntegrationPartnerFactory = new ListIntegrationPartnerFactory(oc);
            foreach (var pdpmpPartner in partners)
            {
                // Starts each partner with an empty configuration array, so a partner with no
                // stored record has no states and CreateReport never matches it.
                pdpmpPartner.Configurations = new PDPMPPartnerState[0];

                // ProductCode stays unset when no code is known, and that exempts the partner from
                // the license count check.
                if (ListIntegrationPartner.TryGetProductCode(pdpmpPartner.ListIntegrationPartnerId, out var productCode))
                {
                    pdpmpPartner.ProductCode = productCode;    
                }
                
                ListIntegrationPartner listIntegrationPartner =
                    listIntegrationPartnerFactory.FindObject(pdpmpPartner.ListIntegrationPartnerId);

                if (listIntegrationPartner != null)
                {
                    // The credential format is chosen from the stored record's
                    // IntegrationPartnerUid, and any other value throws.
                    if (listIntegrationPartner.IntegrationPartnerUid ==
                             SystemGuid.ListIntegrationPartnerAppriussUid)
                    {
                        InitializeAppriss(oc,
                            pdpmpPartner,
                            listIntegrationPartner);
                    }
                    else if (listIntegrationPartner.IntegrationPartnerUid == SystemGuid.ListIntegrationPartnerLogicoyUid)
                    {
                        InitializeLogicoy(oc, pdpmpPartner, listIntegrationPartner);
                    }
                    else
                    {
                        throw new NotImplementedException($"Unknown partner: {listIntegrationPartner.IntegrationPartnerUid}");
                    }
                    
                    // This reads AdditionalOutboundXML after initialization, so it tests the
                    // migrated value; active needs non-empty credential XML and a record not
                    // flagged inactive.
                    pdpmpPartner.IsActive = !string.IsNullOrEmpty(listIntegrationPartner.AdditionalOutboundXML) &&
                        !listIntegrationPartner.Inactive;

                    // E.g. an active partner with a product code and a license count of 0 ends up
                    // unlicensed, and CreateReport then reports the missing license.
                    pdpmpPartner.IsLicensed = pdpmpPartner.IsActive && (pdpmpPartner.ProductCode == null || currentUser.GetLicenseCount(pdpmpPartner.ProductCode) > 0);
                    
                    pdpmpPartner.IsTestMode = listIntegrationPartner.TestMode;
                }
            }

            
            return partners;
        }

        /// <summary>
        /// Url is set only when credentials are present, and Configurations is always replaced,
        /// with an empty array when there are none.
        /// </summary>
        private void InitializeAppriss(ObjectContext oc, PDPMPPartner pdpmpPartner, ListIntegrationPartner partner)
        {
            List<PDPMPPartnerState> states = new List<PDPMPPartnerState>();
            
            ApprissCredentials credentials = PopulateApprissCredentials(oc, partner);

            if (credentials != null)
            {
                pdpmpPartner.Url = credentials.Url;
                // Each credential config entry becomes one partner state holding its abbreviation,
                // name, username and password.
                foreach (var config in credentials.Config)
                {
                    PDPMPPartnerState state = new PDPMPPartnerState
                    {
                        Abbreviation = config.State.Abbreviation,
                        Name = config.State.Name,
                        Username = config.UserName,
                        Password = config.Password
                    };

                    states.Add(state);
                }
            }
            
            pdpmpPartner.Configurations = states.ToArray();
        }

        private static ApprissCredentials PopulateApprissCredentials(ObjectContext oc, ListIntegrationPartner partner)
        {
            string xml = partner.AdditionalOutboundXML;


            ApprissCredentialsUtility apprissCredentialsUtility = new ApprissCredentialsUtility();

            // XML not yet in the converted format is migrated, written back to the record and
            // saved right away through SaveChanges on the whole object context.
            if (!apprissCredentialsUtility.IsConverted(xml))
            {
                xml = apprissCredentialsUtility.MigrateCredentials(xml);
                partner.AdditionalOutboundXML = xml;
                oc.SaveChanges();
            }

            // Empty XML after migration gives null, which leaves the partner with no states.
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }
            
            // XML that does not fit ApprissCredentials makes Deserialize throw
            // InvalidOperationException, which leaves GetPartners and CreateReport uncaught.
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(ApprissCredentials));

            using (StringReader stringReader = new StringReader(xml))
            {
                ApprissCredentials credentials = (ApprissCredentials)xmlSerializer.Deserialize(stringReader);
                return credentials;
            }
        }

        /// <summary>
        /// Mirrors InitializeAppriss, but with the Logicoy credential types.
        /// </summary>
        private void InitializeLogicoy(ObjectContext oc, PDPMPPartner pdpmpPartner, ListIntegrationPartner partner)
        {
            List<PDPMPPartnerState> states = new List<PDPMPPartnerState>();
            
            LogicoyCredentials credentials = PopulateLogicoyCredentials(oc, partner);

            if (credentials != null)
            {
                pdpmpPartner.Url = credentials.Url;
                foreach (var config in credentials.Config)
                {
                    PDPMPPartnerState state = new PDPMPPartnerState
                    {
                        Abbreviation = config.State.Abbreviation,
                        Name = config.State.Name,
                        Username = config.UserName,
                        Password = config.Password
                    };

                    states.Add(state);
                }
            }
            
            pdpmpPartner.Configurations = states.ToArray();
        }

        /// <summary>
        /// Same migrate, write back, save and deserialize steps as PopulateApprissCredentials,
        /// using LogicoyCredentialsUtility and LogicoyCredentials.
        /// </summary>
        private static LogicoyCredentials PopulateLogicoyCredentials(ObjectContext oc, ListIntegrationPartner partner)
        {
            string xml = partner.AdditionalOutboundXML;


            LogicoyCredentialsUtility apprissCredentialsUtility = new LogicoyCredentialsUtility();

            if (!apprissCredentialsUtility.IsConverted(xml))
            {
                xml = apprissCredentialsUtility.MigrateCredentials(xml);
                partner.AdditionalOutboundXML = xml;
                oc.SaveChanges();
            }

            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }
            
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(LogicoyCredentials));

            using (StringReader stringReader = new StringReader(xml))
            {
                LogicoyCredentials credentials = (LogicoyCredentials)xmlSerializer.Deserialize(stringReader);
                return credentials;
            }
        }
    }
}
