/*
 * Builds an SPO initiation request as XML for one visit medication, posts it, and records the
 * request, the response and the outcome on that medication. PostSpoRequest screens the medication
 * and resolves a client identifier into a static cache. It then wraps the medication in an
 * InitiationMessageValue, and GenerateRequest turns that into a header and a body through the
 * Generate helper methods. A code read from the response moves the medication's SPO status from
 * Requested to Acknowledged or Failed. The nested value classes read entity data only when each
 * property is read, and they choose between fallback sources such as the provider directory,
 * provider, service site and practice settings.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using AppService.Core.BusinessObjects.Extensions;
using cyviRix.Framework.Context;
using cyviRix.Framework.Service;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Services.NCPDP;
using cyviRix.FrameworkBO.Util.MobileUtils;
using cyviRix.FrameworkBO.WebServices.RestClients.SureScripts;
using Neo.Core;

namespace cyviRix.FrameworkBO.Util.Surescripts
{
    /// <summary>
    /// Every member is static, so the cached client identifier below is shared by all calls in the
    /// process.
    /// </summary>
    public class SpoInitiation
    {
        /// <summary>
        /// Filled once by SetClientIdFromPrm or SetClientIdFromServer and reused after that; both
        /// return early once it is non-empty, and no shown code clears it.
        /// </summary>
        private static string _mutuallyDefinedId;
        /// <summary>
        /// These XNamespace values give the spo, datatypes, transport, structures and xsi prefixes
        /// declared on the root element, so child elements serialize with those prefixes.
        /// </summary>
        private static readonly XNamespace Spo = "http://www.surescripts.com/messaging";
        private static readonly XNamespace Datatypes = "http://www.ncpdp.org/schema/datatypes";
        private static readonly XNamespace Transport = "http://www.ncpdp.org/schema/transport";
        private static readonly XNamespace Structures = "http://www.ncpdp.org/schema/structures";
        private static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";
        /// <summary>
        /// This value is used only for its text, as the xsi:schemaLocation attribute: a namespace
        /// URI and a schema file name separated by a space.
        /// </summary>
        private static readonly XNamespace SchemaLocation = "http://www.surescripts.com/messaging spo.xsd";

        /// <summary>
        /// Acts only on a specialty medication whose SpoStatus is Pending, so a second call after a
        /// request has been made returns at once. The context argument goes to the repository post,
        /// while client-id lookup and the value objects use relVisitMedication.Context. The
        /// optional server is used only when a client runtime context exists.
        /// </summary>
        public static void PostSpoRequest(ObjectContext context, RelVisitMedication relVisitMedication, Guid eRxOutboundUid, PRMServerContext server = null)
        {
            // Removing the dashes gives the same 32 hex digits as ToString("N"), so this value
            // matches MessageId and ReferenceId and becomes the PrescriberOrderNumber.
            var messageId = relVisitMedication.RelVisitMedicationUid.ToString().Replace("-", "");

            // Only change the status for SPE Medications
            if (relVisitMedication.FormularyXML.IsSpecialtySureScripts != true || relVisitMedication.SpoStatus != RelVisitMedication.SpoStatuss.Pending) { return; }

            // Check for pharmacy first because the service call will fail if a pharmacy is not set
            if (relVisitMedication.MedicationSIG.PharmacyUid == Guid.Empty)
            {
                // Fails the medication locally without building or posting anything, and SetStatus
                // records the reason text.
                relVisitMedication.SpoStatus = RelVisitMedication.SpoStatuss.Failed;
                relVisitMedication.SetStatus(RelVisitMedication.Statuss.SPOTransmissionFailed, "SPE Request Failed: Pharmacy Not Set");
                return;
            }

            // Determine Client ID
            if (ClientRuntimeContext.CurrentRuntimeContext != null)
            {
                // With a runtime context but no server, nothing is fetched here;
                // InitiationMessageValue then falls back to MobileUtil.GetClientId when the cache
                // is still null.
                if (server != null)
                {
                    SetClientIdFromPrm(server);
                }
            }
            else
            {
                // Outside a client runtime context, the identifier is computed in process from the
                // medication's own context.
                SetClientIdFromServer(relVisitMedication.Context);
            }

            // Built after the client id is resolved, so MutuallyDefined reads the freshly cached
            // value.
            var messageValue = new InitiationMessageValue(relVisitMedication, messageId);

            var xmlString = GenerateRequest(messageValue, relVisitMedication);
            // The request text and the Requested status are set before the post, so the request
            // stays on the medication even if the post does not return normally.
            relVisitMedication.SpoRequest = xmlString;
            relVisitMedication.SpoStatus = RelVisitMedication.SpoStatuss.Requested;

            // The post is outside the try below, so an exception from it reaches the caller with
            // SpoStatus still Requested.
            var response = SureScriptsRepository.PostInitiateEnrollment(context, xmlString);

            // The raw response is kept whatever its content, before any parsing.
            relVisitMedication.SpoResponse = response;

            try
            {
                var doc = new System.Xml.XmlDocument();
                doc.LoadXml(response);
                // Walks from the root to its last child, then that child's first child, then that
                // node's first child, and takes its text. For example, if the root's last child B
                // has first child S, and S's first child holds "010", code is "010". Any missing
                // node along the way gives null and falls to the default branch.
                var code = doc.DocumentElement?.LastChild?.FirstChild?.FirstChild?.InnerText;

                switch (code)
                {
                    // Only these two codes lead to Acknowledged and the SPOTransmissionSent
                    // status.
                    case "000":
                    case "010":
                        relVisitMedication.SpoStatus = RelVisitMedication.SpoStatuss.Acknowledged;
                        relVisitMedication.SetStatus(RelVisitMedication.Statuss.SPOTransmissionSent, "SPE Request Acknowledged");
                        break;

                    // The 700 label has no branch of its own: it shares the failure branch with
                    // every other value, including a null code.
                    case "700":
                    default:
                        relVisitMedication.SpoStatus = RelVisitMedication.SpoStatuss.Failed;
                        relVisitMedication.SetStatus(RelVisitMedication.Statuss.SPOTransmissionFailed, "SPE Request Failed");
                        break;
                }
            }
            catch (Exception)
            {
                // Reached when the response cannot be parsed as XML, for example empty or non-XML
                // text, and gives the same failure status as an unrecognized code.
                relVisitMedication.SpoStatus = RelVisitMedication.SpoStatuss.Failed;
                relVisitMedication.SetStatus(RelVisitMedication.Statuss.SPOTransmissionFailed, "SPE Request Failed");
            }
        }

        /// <summary>
        /// Assembles the root element with its namespace declarations and fixed version attributes,
        /// appends the header and the body, and returns the serialized text.
        /// </summary>
        private static string GenerateRequest(InitiationMessageValue messageValue, RelVisitMedication relVisitMedication)
        {
            var doc = new XDocument(new XDeclaration("1.0", "UTF-8", null));

            var rootElement = new XElement(Spo + "SPOMessage", new XAttribute(XNamespace.Xmlns + "spo", Spo),
                                                               new XAttribute(XNamespace.Xmlns + "datatypes", Datatypes),
                                                               new XAttribute(XNamespace.Xmlns + "transport", Transport),
                                                               new XAttribute(XNamespace.Xmlns + "structures", Structures),
                                                               new XAttribute(XNamespace.Xmlns + "xsi", Xsi),
                                                               new XAttribute("DatatypesVersion", "v2013101"),
                                                               new XAttribute("TransportVersion", "v2013101"),
                                                               new XAttribute("TransactionDomain", "Specialized"),
                                                               new XAttribute("TransactionVersion", "v2013101"),
                                                               new XAttribute("StructuresVersion", "v2013101"),
                                                               new XAttribute("ECLVersion", "v2013101"),
                                                               new XAttribute( Xsi + "schemaLocation", SchemaLocation));
            // The root is attached to the document before its children are added; Add attaches the
            // children to the same element either way.
            doc.Add(rootElement);

            // The header is appended before the body, so it comes first in the serialized message.
            rootElement.Add(GenerateHeader(messageValue));
            rootElement.Add(GenerateBody(messageValue, relVisitMedication));

            // XDocument.ToString leaves out the XML declaration, so it is put back by hand with a
            // newline before the indented document.
            return $"{doc.Declaration}\n{doc}";
        }

        /// <summary>
        /// The receiver ID comes from the test-mode setting, the sender is the prescriber's SPI,
        /// and the sender software values are fixed strings.
        /// </summary>
        private static XElement GenerateHeader(InitiationMessageValue messageValue)
        {
            return new XElement(Spo + "Header", new XElement(Transport + "To", new XAttribute("Qualifier", "ZZZ"), messageValue.ReceiverId),
                                                new XElement(Transport + "From", new XAttribute("Qualifier", "D"), messageValue.Prescriber.Spi),
                                                new XElement(Transport + "MessageID", messageValue.MessageId),
                                                new XElement(Transport + "SentTime", messageValue.SentTime),
                                                new XElement(Transport + "SenderSoftware", new XElement(Transport + "SenderSoftwareDeveloper", "Dralano"),
                                                                                           new XElement(Transport + "SenderSoftwareProduct", "PRM"),
                                                                                           new XElement(Transport + "SenderSoftwareVersionRelease", "2016")));
        }

        /// <summary>
        /// The reference ID comes first, then pharmacy, patient, prescriber and medication in that
        /// order.
        /// </summary>
        private static XElement GenerateBody(InitiationMessageValue messageValue, RelVisitMedication relVisitMedication)
        {
            var body = new XElement(Spo + "Body");
            var request = new XElement(Spo + "SPOInitiationRequest", new XElement(Spo + "SPOReferenceID", messageValue.ReferenceId));
            body.Add(request);

            // GeneratePharmacy returns null when no pharmacy is linked, and XElement.Add ignores
            // null, so the Pharmacy element is left out.
            request.Add(GeneratePharmacy(messageValue));
            request.Add(GeneratePatient(messageValue));
            request.Add(GeneratePrescriber(messageValue));
            request.Add(GenerateMedicationPrescribed(messageValue, relVisitMedication));

            return body;
        }

        /// <summary>
        /// Ncpdpid and Npi come from the master pharmacy record and may be null, which gives empty
        /// elements; the other values come from the pharmacy itself.
        /// </summary>
        private static XElement GeneratePharmacy(InitiationMessageValue messageValue)
        {
            // The guard is needed because every other PharmacyValue property dereferences the
            // pharmacy without a null check.
            if(!messageValue.Pharmacy.HasPharmacy){ return null; }
            
            var identification = new XElement(Structures + "Identification", new XElement(Datatypes + "NCPDPID", messageValue.Pharmacy.Ncpdpid));
            // NPI is optional: it is added only when it is non-blank, whereas NCPDPID is always
            // written.
            if (!string.IsNullOrWhiteSpace(messageValue.Pharmacy.Npi))
            {
                identification.Add(new XElement(Datatypes + "NPI", messageValue.Pharmacy.Npi));
            }

            var pharmacy = new XElement(Spo + "Pharmacy", identification,
                                        new XElement(Structures + "BusinessName", messageValue.Pharmacy.BusinessName));
            pharmacy.Add(GenerateAddress(messageValue.Pharmacy.Address));
            // The telephone element is always written; if none of the three pharmacy phones is
            // set, Number is an empty element.
            pharmacy.Add(new XElement(Structures + "CommunicationNumbers", new XElement(Datatypes + "PrimaryTelephone",
                                                                                        new XElement(Datatypes + "Number", messageValue.Pharmacy.Number))));
            return pharmacy;
        }

        private static XElement GeneratePatient(InitiationMessageValue messageValue)
        {
            // MutuallyDefined carries the client identifier resolved in PostSpoRequest, next to
            // the patient's external ID.
            var patient = new XElement(Spo + "Patient", new XElement(Structures + "Identification", new XElement(Datatypes + "MedicalRecordIdentificationNumberEHR", messageValue.Patient.PatientId),
                                                                                                    new XElement(Datatypes + "MutuallyDefined", messageValue.MutuallyDefined)),
                                                        new XElement(Structures + "Name", new XElement(Datatypes + "LastName", messageValue.Patient.LastName),
                                                                                          new XElement(Datatypes + "FirstName", messageValue.Patient.FirstName)),
                                                        new XElement(Structures + "Gender", messageValue.Patient.Gender),
                                                        new XElement(Structures + "DateOfBirth", new XElement(Datatypes + "Date", messageValue.Patient.DateOfBirth)));

            // A null patient address adds nothing, because GenerateAddress returns null.
            patient.Add(GenerateAddress(messageValue.Patient.Address));

            // Unlike the pharmacy, the patient's CommunicationNumbers element is left out when no
            // preferred phone is found.
            if (!string.IsNullOrWhiteSpace(messageValue.Patient.Number))
            {
                patient.Add(new XElement(Structures + "CommunicationNumbers", new XElement(Datatypes + "PrimaryTelephone",
                                                                                           new XElement(Datatypes + "Number", messageValue.Patient.Number))));
            }

            return patient;
        }

        /// <summary>
        /// Name, NPI and address prefer the provider directory entry over the provider record, as
        /// chosen in PrescriberValue.
        /// </summary>
        private static XElement GeneratePrescriber(InitiationMessageValue messageValue)
        {
            var prescriber = new XElement(Spo + "Prescriber", new XElement(Structures + "Identification", new XElement(Datatypes + "NPI", messageValue.Prescriber.Npi)),
                                                              new XElement(Structures + "Name", new XElement(Datatypes + "LastName", messageValue.Prescriber.LastName),
                                                                                                new XElement(Datatypes + "FirstName", messageValue.Prescriber.FirstName)));
            prescriber.Add(GenerateAddress(messageValue.Prescriber.Address));
            // Both numbers go through XmlUtility.Clean before being written. If no fax is found,
            // the fax falls back to the practice main phone, so Fax can equal PrimaryTelephone.
            prescriber.Add(new XElement(Structures + "CommunicationNumbers", new XElement(Datatypes + "PrimaryTelephone", 
                                                                                          new XElement(Datatypes + "Number", XmlUtility.Clean(messageValue.Prescriber.PrimaryNumber))),
                                                                             new XElement(Datatypes + "Fax", 
                                                                                          new XElement(Datatypes + "Number", XmlUtility.Clean(messageValue.Prescriber.FaxNumber)))));

            return prescriber;
        }

        /// <summary>
        /// Writes drug, quantity, days supply, up to four diagnoses, the first SIG's e-prescribe
        /// directions and the order number.
        /// </summary>
        private static XElement GenerateMedicationPrescribed(InitiationMessageValue messageValue, RelVisitMedication relVisitMedication)
        {
            var service = new PrescribeService();

            // Keeps only active, non-deleted ICD10 diagnoses in DisplayOrder, as (Code,
            // CodeDescription) pairs.
            var diags = relVisitMedication.MedicationSIG.RelMedicationDiagnosisMedicationSIG.Where(x => !x.Inactive && !x.IsDelete && x.CodeType == DiagnosisCodeType.ICD10)
                                                                                                    .OrderBy(x => x.DisplayOrder)
                                                                                                    .Select(rmd => (rmd.Code, rmd.CodeDescription))
                                                                                                    .ToList();

            // Diagnoses are paired two per Diagnosis element as Primary and Secondary. With 3
            // codes: the first element holds codes 0 and 1, and the second holds code 2 as Primary
            // with no Secondary. With 0 codes no Diagnosis is written, and codes past the fourth
            // are ignored.
            var med = new XElement(Spo + "MedicationPrescribed",
                                   new XElement(Structures + "DrugDescription", messageValue.MedicationPrescribed.DrugDescription),
                                   new XElement(Structures + "DrugCoded",
                                                new XElement(Datatypes + "ProductCode",
                                                             new XElement(Datatypes + "Code", messageValue.MedicationPrescribed.Ndc),
                                                             new XElement(Datatypes + "Qualifier", "ND")),
                                                new XElement(Datatypes + "Strength",
                                                             new XElement(Datatypes + "StrengthValue", messageValue.MedicationPrescribed.StrengthValue))),
                                   new XElement(Structures + "Quantity",
                                                new XElement(Datatypes + "Value", messageValue.MedicationPrescribed.Value),
                                                new XElement(Datatypes + "CodeListQualifier", "38"),
                                                new XElement(Datatypes + "QuantityUnitOfMeasure",
                                                             new XElement(Datatypes + "Code", messageValue.MedicationPrescribed.Code))),
                                   new XElement(Structures + "DaysSupply", messageValue.MedicationPrescribed.DaysSupply),
                                   diags.Count < 1 ? null : new XElement(Structures + "Diagnosis",
                                                                         new XElement(Structures + "ClinicalInformationQualifier", "1"),
                                                                         new XElement(Structures + "Primary",
                                                                                      new XElement(Datatypes + "Code", diags[0].Code),
                                                                                      new XElement(Datatypes + "Qualifier", "ABF"),
                                                                                      new XElement(Datatypes + "Description", diags[0].CodeDescription)),
                                                                         diags.Count < 2 ? null : new XElement(Structures + "Secondary",
                                                                                      new XElement(Datatypes + "Code", diags[1].Code),
                                                                                      new XElement(Datatypes + "Qualifier", "ABF"),
                                                                                      new XElement(Datatypes + "Description", diags[1].CodeDescription))),
                                   diags.Count < 3 ? null : new XElement(Structures + "Diagnosis",
                                                                         new XElement(Structures + "ClinicalInformationQualifier", "1"),
                                                                         new XElement(Structures + "Primary",
                                                                                      new XElement(Datatypes + "Code", diags[2].Code),
                                                                                      new XElement(Datatypes + "Qualifier", "ABF"),
                                                                                      new XElement(Datatypes + "Description", diags[2].CodeDescription)),
                                                                         diags.Count < 4 ? null : new XElement(Structures + "Secondary",
                                                                                      new XElement(Datatypes + "Code", diags[3].Code),
                                                                                      new XElement(Datatypes + "Qualifier", "ABF"),
                                                                                      new XElement(Datatypes + "Description", diags[3].CodeDescription))),
                                   new XElement(Structures + "Sig", new XElement(Structures + "SigText", relVisitMedication.MedicationSIG.FirstSIGDetail?.DirectionEPrescribe)));
            // Added after Sig, so it is the last child; its value is the dash-free medication UID.
            med.Add(new XElement(Spo + "PrescriberOrderNumber", messageValue.MedicationPrescribed.PrescriberOrderNumber));
            return med;
        }

        /// <summary>
        /// A null address returns null and adds nothing to the parent; blank lines are skipped one
        /// by one, and CountryCode US is always added.
        /// </summary>
        private static XElement GenerateAddress(AddressBase address)
        {
            if (address == null) return null;

            var addressElement = new XElement(Structures + "Address");
            addressElement.Add(string.IsNullOrWhiteSpace(address.Address1) ? null : new XElement(Datatypes + "AddressLine1", address.Address1));
            addressElement.Add(string.IsNullOrWhiteSpace(address.Address2) ? null : new XElement(Datatypes + "AddressLine2", address.Address2));
            addressElement.Add(string.IsNullOrWhiteSpace(address.City)     ? null : new XElement(Datatypes + "City", address.City));
            addressElement.Add(string.IsNullOrWhiteSpace(address.State)    ? null : new XElement(Datatypes + "StateProvince", address.State));
            addressElement.Add(string.IsNullOrWhiteSpace(address.Zip)      ? null : new XElement(Datatypes + "PostalCode", address.Zip));
            addressElement.Add(new XElement(Datatypes + "CountryCode", "US"));

            return addressElement;
        }

        /// <summary>
        /// Runs MobileUtil.GetClientIdFromPrm on the given server through a sync task, named by
        /// type and method strings, so renaming either breaks this call without a compile error.
        /// </summary>
        private static void SetClientIdFromPrm(PRMServerContext server)
        {
            // Once a non-empty identifier is cached, no further remote call is made.
            if (!string.IsNullOrEmpty(_mutuallyDefinedId))
            {
                return;
            }

            _mutuallyDefinedId =
                SyncTaskManagerClient.StartSyncTaskWithMethod<string>(server, "cyviRix.FrameworkBO.Util.MobileUtils.MobileUtil",
                    "GetClientIdFromPrm");
        }

        /// <summary>
        /// Computes the client identifier locally from the given context, only when nothing is
        /// cached yet.
        /// </summary>
        private static void SetClientIdFromServer(ObjectContext oc)
        {
            if (!string.IsNullOrEmpty(_mutuallyDefinedId)) return;

            var service = new MobileUtil();
            _mutuallyDefinedId = service.GetClientId(oc);
        }

        /// <summary>
        /// Computes scalar header values once in its constructor. The nested value objects keep
        /// references to the entities and resolve each field when the XML is built.
        /// </summary>
        private class InitiationMessageValue
        {
            public InitiationMessageValue(RelVisitMedication relVisitMedication, string messageId)
            {
                // A missing configuration or a null TestMode both leave isTest not equal to true,
                // which selects the non-test receiver.
                var isTest = new TransmissionConfigurationFactory(relVisitMedication.Context)
                                .FindObject(SystemGuid.TransmissionConfigurationSpecialtyPatientOnboard)
                                ?.TestMode;
                var uidWithoutDash = relVisitMedication.RelVisitMedicationUid.ToString("N");
                ReceiverId = isTest == true ? "SS1SPO" : "SPOINI";
                MessageId = uidWithoutDash;
                ReferenceId = uidWithoutDash;
                // UTC time with millisecond precision and a literal trailing Z.
                SentTime = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
                // Falls back to a direct lookup only when the cache is null, which happens when a
                // runtime context exists but no server was passed.
                MutuallyDefined = _mutuallyDefinedId ?? new MobileUtil().GetClientId(relVisitMedication?.Context);
                // The patient and pharmacy wrappers may wrap null; only PharmacyValue offers a
                // HasPharmacy check, and PatientValue properties expect a patient with a Person.
                Pharmacy = new PharmacyValue(relVisitMedication?.Pharmacy);
                Patient = new PatientValue(relVisitMedication?.Visit?.Patient);
                Prescriber = new PrescriberValue(relVisitMedication);
                MedicationPrescribed = new MedicationPrescribedValue(relVisitMedication, messageId);
            }

            public string ReceiverId { get; }
            public string MessageId { get; }
            public string ReferenceId { get; }
            public string SentTime { get; }
            public string MutuallyDefined { get; }
            public PharmacyValue Pharmacy { get; }
            public PatientValue Patient { get; }
            public PrescriberValue Prescriber { get; }
            public MedicationPrescribedValue MedicationPrescribed { get; }

            /// <summary>
            /// Wraps a pharmacy that may be null; every property except HasPharmacy requires a
            /// non-null pharmacy.
            /// </summary>
            public class PharmacyValue
            {
                private readonly ListPharmacy _pharmacy;

                public PharmacyValue(ListPharmacy pharmacy)
                {
                    _pharmacy = pharmacy;
                }

                public bool HasPharmacy => _pharmacy != null;
                public string Ncpdpid => _pharmacy.MasterPharmacy?.PharmacyID;
                public string Npi => _pharmacy.MasterPharmacy?.NPI;
                public string BusinessName => _pharmacy.Name;
                public AddressBase Address => _pharmacy.Address;
                /// <summary>
                /// Takes the first non-null of Phone1, Phone2 and Phone3, then cleans it for XML.
                /// </summary>
                public string Number => XmlUtility.Clean(_pharmacy.Phone1 ?? _pharmacy.Phone2 ?? _pharmacy.Phone3);
            }

            /// <summary>
            /// Every property dereferences the patient and its Person, so a visit without a patient
            /// fails when the XML is built.
            /// </summary>
            public class PatientValue
            {
                private readonly Patient _patient;

                public PatientValue(Patient patient)
                {
                    _patient = patient;
                }

                public string PatientId => _patient.ExternalID;
                public string LastName => _patient.Person.LastName;
                public string FirstName => _patient.Person.FirstName;
                /// <summary>
                /// A missing gender or code gives null, which yields an empty Gender element;
                /// otherwise the code is upper-cased.
                /// </summary>
                public string Gender => _patient.Person.Gender?.SurescriptsANSICode?.ToUpper();
                public string DateOfBirth => _patient.Person.Birthdate.ToString("yyyy-MM-dd");
                public AddressBase Address => _patient.Person.Address1;
                public string Number => XmlUtility.Clean(_patient.Person.PreferredPhoneNumber());
            }

            /// <summary>
            /// For each identity field, a provider directory entry for the visit's service site
            /// takes priority over the provider record.
            /// </summary>
            public class PrescriberValue
            {
                private readonly Provider _provider;
                private readonly ProviderDirectory _providerDirectory;
                private readonly ListServiceSite _serviceSite;
                private readonly PracticeSettings _practiceSettings;
                
                public PrescriberValue(RelVisitMedicationBase relVisitMedication)
                {
                    _provider = relVisitMedication?.MedicationSIG?.Provider;
                    _serviceSite = relVisitMedication?.Visit?.ServiceSite;
                    if (_provider != null && _serviceSite != null)
                    {
                        // The directory lookup needs both a provider and a service site; otherwise
                        // the directory stays null and the provider record is used.
                        _providerDirectory = ProviderDirectory.GetProviderDirectory(_provider, _serviceSite.ServiceSiteUid);
                    }
                    if (relVisitMedication != null)
                    {
                        // Takes the first practice settings record, if any, used only as the last
                        // phone fallback.
                        _practiceSettings = new PracticeSettingsFactory(relVisitMedication.Context).FindAllObjects().FirstOrDefault();
                    }
                }

                /// <summary>
                /// Needs either a directory entry or a non-null provider, because the fallback
                /// dereferences _provider directly.
                /// </summary>
                public string Spi => _providerDirectory?.SPI ?? _provider.SPI;
                public string Npi => _providerDirectory?.NPI ?? _provider.NPI;
                public string LastName => _providerDirectory?.LastName ?? _provider.Person.LastName;
                public string FirstName => _providerDirectory?.FirstName ?? _provider.Person.FirstName;
                public AddressBase Address => _providerDirectory?.Address ?? _provider.Person.Address1;

                /// <summary>
                /// Tries office then work phone, first at the service site, then in the directory,
                /// then on the provider, and last the practice main phone. For example, a site with
                /// only a work phone uses it before any directory office phone.
                /// </summary>
                public Phone PrimaryNumber => _serviceSite?.GetPrimaryPhone(SystemGuid.PhoneType_Office)
                                                    ?? _serviceSite?.GetPrimaryPhone(SystemGuid.PhoneType_Work)
                                                    ?? _providerDirectory?.GetPrimaryPhone(SystemGuid.PhoneType_Office)
                                                    ?? _providerDirectory?.GetPrimaryPhone(SystemGuid.PhoneType_Work)
                                                    ?? _provider?.GetPrimaryPhone(SystemGuid.PhoneType_Office)
                                                    ?? _provider?.GetPrimaryPhone(SystemGuid.PhoneType_Work)
                                                    ?? _practiceSettings?.MainPhone;

                /// <summary>
                /// The fax is looked up at the site, then the directory, then the provider, and
                /// finally falls back to the practice main phone rather than to null.
                /// </summary>
                public Phone FaxNumber => _serviceSite?.GetPrimaryPhone(SystemGuid.PhoneType_Fax)
                                                ?? _providerDirectory?.GetPrimaryPhone(SystemGuid.PhoneType_Fax)
                                                ?? _provider?.GetPrimaryPhone(SystemGuid.PhoneType_Fax)
                                                ?? _practiceSettings?.MainPhone;
            }

            /// <summary>
            /// Reads SIG fields when each property is read; every property except
            /// PrescriberOrderNumber needs a medication with a non-null MedicationSIG.
            /// </summary>
            public class MedicationPrescribedValue
            {
                private readonly MedicationSIG _sig;
                private readonly string _messageId;

                public MedicationPrescribedValue(RelVisitMedication medication, string messageId)
                {
                    _sig = medication?.MedicationSIG;
                    _messageId = messageId;
                }

                public string DrugDescription => _sig.Name;
                /// <summary>
                /// A generic lookup runs only when DispenseAsWritten is exactly false. When the
                /// lookup finds nothing, or DispenseAsWritten is true or null, the SIG's own NDC is
                /// used.
                /// </summary>
                public string Ndc => (_sig.DispenseAsWritten == false ? FindGenericNdc() : null) ?? _sig.NDC;
                public string StrengthValue => _sig.Strength;
                public string Value => _sig.FirstSIGDetail?.Quantity;
                public string Code => _sig.PotencyUnitCode;
                /// <summary>
                /// A null first SIG detail or a null duration gives a null value and an empty
                /// DaysSupply element.
                /// </summary>
                public string DaysSupply => _sig.FirstSIGDetail?.DurationNull?.ToString();
                public string SigText => _sig.FullTextSIG;
                public string PrescriberOrderNumber => _messageId;

                /// <summary>
                /// Queries equivalent dispensable drugs for the SIG's FDB_MEDID, generic names
                /// only, and returns the NDC of the first row that passes the filter below, or null
                /// if none does.
                /// </summary>
                private string FindGenericNdc()
                {
                    // Results are capped at 100 rows; obsolete, inactive, user-defined and
                    // brand-name entries are excluded through the flags.
                    var findDispensables = new ViewFindDispensableFactory(_sig.Context).FindStoredProcedure(
                                                                                "LoadViewFindDispensable",
                                                                                "@viewName", "FindEquivalentDispensableDrug",
                                                                                "@UserUid", null,
                                                                                "@medid", _sig.FDB_MEDID,
                                                                                "@classid", null,
                                                                                "@descsearch", " %",
                                                                                "@maxRows", 100,
                                                                                "@hicl", null,
                                                                                "@mnid", null,
                                                                                "@gcnseqno", null,
                                                                                "@includeUserDefined", 0,
                                                                                "@includeBrandName", 0,
                                                                                "@includeGenericName", 1,
                                                                                "@includeObsolete", 0,
                                                                                "@includeInactive", 0,
                                                                                "@AbbreviateCopay", 1,
                                                                                "@includeFormularyAlternatives", 0,
                                                                                "@FormularyVendorUid", null,
                                                                                "@FormularyIdentifierUid", null,
                                                                                "@FormularyOrgUid", null,
                                                                                "@FormularyAlternativesOrgUid", null,
                                                                                "@FormularyCopayOrgUid", null,
                                                                                "@FormularyCoverageOrgUid", null,
                                                                                "@PatienteRxEligibilityUid", null);

                    foreach (var findDispensable in findDispensables)
                    {
                        // A row counts only if it is a ViewFindDispensable with non-null
                        // NameTypeCode and NDC columns and NameTypeCode equal to "2"; the null
                        // checks come first, before either column is read.
                        if (findDispensable is ViewFindDispensable vfd && 
                            !vfd.IsDBNullValue("NameTypeCode") &&
                            !vfd.IsDBNullValue("NDC") && 
                            vfd.NameTypeCode == "2")
                        {
                            return vfd.NDC;
                        }
                    }
                    return null;
                }
            }
        }
    }
}
